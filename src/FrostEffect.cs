using UnityEngine;

/// <summary>
/// Frost on the player camera while the chess puzzle's timer runs. The frost grows to full over the
/// puzzle's time and thaws four times faster once removed; the overlay is drawn from frostAmount.
/// </summary>
public class FrostEffect : MonoBehaviour
{
    public float stepInterval = 0.5f;

    [Range(0, 1)]
    public float frostAmount;

    private float frostStep;

    /// <summary>
    /// Starts the frost from clear, so it is full after the given seconds.
    /// </summary>
    public void EnableEffect(float seconds)
    {
        frostAmount = 0.0f;
        frostStep = stepInterval / seconds;
        CancelInvoke("DecreaseFrost");
        InvokeRepeating("IncreaseFrost", stepInterval, stepInterval);
    }

    public void RemoveEffect()
    {
        CancelInvoke("IncreaseFrost");
        InvokeRepeating("DecreaseFrost", stepInterval, stepInterval);
    }

    public void IncreaseFrost()
    {
        frostAmount = Mathf.Min(frostAmount + frostStep, 1.0f);
        if (frostAmount >= 1.0f)
        {
            CancelInvoke("IncreaseFrost");
        }
    }

    public void DecreaseFrost()
    {
        frostAmount = Mathf.Max(frostAmount - frostStep * 4, 0.0f);
        if (frostAmount <= 0.0f)
        {
            CancelInvoke("DecreaseFrost");
        }
    }
}
