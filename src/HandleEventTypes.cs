/*
 * Collects handle event names as constants built on the HANDLE_ prefix. They equal the literal
 * strings HandleController, Handle and RotationManager pass to EventManager; for example, PREFIX +
 * "ROTATIONS_COMPLETE" is "HANDLE_ROTATIONS_COMPLETE".
 */
using UnityEngine;

public class HandleEventTypes
{
	public const string PREFIX							= "HANDLE_";

    public const string HANDLE_START_ROTATING           = PREFIX + "START_ROTATING";

    public const string HANDLE_STOP_ROTATING     = PREFIX + "STOP_ROTATING";

    public const string HANDLE_COMPLETE_ROTATIONS = PREFIX + "COMPLETE_ROTATIONS";
	public const string SINGLE_ROTATION_COMPLETE = PREFIX + "SINGLE_ROTATION_COMPLETE";

    public const string PLAYER_IS_USING_HANDLE = PREFIX + "PLAYER_IS_USING_HANDLE";

    public const string ROTATIONS_COMPLETE = PREFIX + "ROTATIONS_COMPLETE";

    public const string CHANGE_MOUSE_TEXTURE = PREFIX + "CHANGE_MOUSE_TEXTURE";
}
