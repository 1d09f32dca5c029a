/*
 * Toggles an inspect view for an object the player interacts with. The first interaction sends
 * events that move the camera to a fixed anchor, freeze player movement and flag a minigame, and
 * it disables the collider. The next interaction, or Escape from player one, sends the reverse
 * events and restores the collider. The isInspecting flag decides which way each interaction goes.
 */
using UnityEngine;

public class SimpleInspectUtillity : MonoBehaviour, IInteractable
{
    public Transform cameraLockPosition;
    public string useIndicator;
    public float interactionDistance;
    public Collider objectCollider;
    bool isInspecting;

    private void Update()
    {
        // Escape is read only while inspecting, so it does nothing otherwise.
        if (isInspecting && TeamUtility.IO.InputManager.GetButtonDown("Escape", TeamUtility.IO.PlayerID.One))
        {
            StopInspecting();
        }
    }

    public float GetInteractDistance()
    {
        return interactionDistance;
    }

    public string GetUseIndicator()
    {
        return useIndicator;
    }

    /// <summary>
    /// Always reports itself as interactable, whether inspecting or not.
    /// </summary>
    public bool IsInteractable()
    {
        return true;
    }

    public void OnInteraction(int playerPhotonId)
    {
        if (isInspecting)
        {
            StopInspecting();
        }
        else
        {
            Inspect();
        }
    }

    public void OnPointedAt()
    {
    }

    public void OnPointedAtLeave()
    {
    }

    void Inspect()
    {
        EventManager.TriggerEvent("playerTransitionCameraToPosition", new object[] { cameraLockPosition.position, cameraLockPosition.rotation });
        EventManager.TriggerEvent("playerTogglePlayerMovement", new object[] { false});
        EventManager.TriggerEvent("optionsIsPlayerMinigame", new object[] { true });

        isInspecting = true;
        objectCollider.enabled = false;
    }

    void StopInspecting()
    {
        EventManager.TriggerEvent("playerTransitionCameraBackToPlayer");
        EventManager.TriggerEvent("playerTogglePlayerMovement", new object[] { true });
        EventManager.TriggerEvent("optionsIsPlayerMinigame", new object[] { false });

        Invoke("ToggleMenuWithDelay", 0.1f);

        isInspecting = false;
        objectCollider.enabled = true;
    }

    void ToggleMenuWithDelay()
    {
    }
}
