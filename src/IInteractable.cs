/// <summary>
/// Something the player can use while pointing at it. PlayerInteraction finds it on the collider it
/// hits and calls OnInteraction with the player's view id when Interact is pressed.
/// </summary>
public interface IInteractable
{
    /// <summary>
    /// Text of the prompt shown while the object is pointed at and interactable.
    /// </summary>
    string GetUseIndicator();

    /// <summary>
    /// Reach for this object; a hit further away hides the prompt.
    /// </summary>
    float GetInteractDistance();

    void OnPointedAt();

    void OnPointedAtLeave();

    bool IsInteractable();

    void OnInteraction(int playerViewId);
}
