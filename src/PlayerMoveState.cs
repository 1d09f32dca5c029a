using UnityEngine;

/// <summary>
/// Shared movement state read by PlayerMovement, with one instance for the whole process.
/// </summary>
public class PlayerMoveState : MonoBehaviour
{
    public enum States { Idle, Walking, Jumping, Crouching };
    public States state { get; set; }
    private static PlayerMoveState instance;

    private PlayerMoveState() { }

    public static PlayerMoveState Instance
    {
        get
        {
            if (instance == null)
            {
                // Made with new instead of AddComponent, so this object is not attached to any
                // GameObject.
                instance = new PlayerMoveState();
            }
            return instance;
        }
    }
}
