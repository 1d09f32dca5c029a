using UnityEngine;

/// <summary>
/// Movement state read by PlayerMovement. Made with new, it is on no GameObject and compares equal to
/// null, so each read of Instance makes a new one and each PlayerMovement keeps its own.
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
