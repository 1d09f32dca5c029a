/*
 * Holds the sound effect clips assigned in the inspector and exposes them through a static
 * instance. The first copy to run Awake becomes the instance, and any later copy destroys its own
 * GameObject, so the clips come from a single component.
 */
using UnityEngine;

public class SoundEffectTypes : MonoBehaviour
{
	/// <summary>
	/// Null until the first Awake runs, so code reading it earlier gets nothing.
	/// </summary>
	public static SoundEffectTypes instance;

	public AudioClip DOOR_OPENING;
	public AudioClip DOOR_CLOSING;
	public AudioClip DOOR_LOCKED;
	public AudioClip DOOR_UNLOCKED;
	public AudioClip PUZZLE_SOLVED;
	public AudioClip PUZZLE_FAILED;
	public AudioClip PICKUP_ITEM;
	public AudioClip WALKIE_TALKIE_TURN_ON;
	public AudioClip WALKIE_TALKIE_TURN_OFF;
	public AudioClip SNAP_SOUND;
	public AudioClip SNAP_CONFIRMED_SOUND;
	public AudioClip LIT_TORCH;
	public AudioClip EXTINGUISH_TORCH;
	public AudioClip DOOR_BARS_DROP;
	public AudioClip DOOR_SLAM_SOUND;
	public AudioClip GENERATOR_BAROMETER_SUCCESS_FIRST;
	public AudioClip GENERATOR_BAROMETER_SUCCESS_SECOND;
	public AudioClip GENERATOR_BAROMETER_SUCCESS_THIRD;
	public AudioClip GENERATOR_BAROMETER_FAIL;
	public AudioClip GENERATOR_LEVER_USE;
	public AudioClip FROST_CAMERA_FREEZE_1;
	public AudioClip FROST_CAMERA_FREEZE_2;
	public AudioClip FROST_CAMERA_FREEZE_3;
	public AudioClip FROST_CAMERA_FREEZE_4;
	public AudioClip FROST_CAMERA_FREEZE_5;
	public AudioClip STONE_CARVING;
	public AudioClip WATER_VALVE_TURNING;
	public AudioClip THEATER_TRAP_DOOR_OPEN;
	public AudioClip THEATER_TRAP_DOOR_CLOSE;
	public AudioClip THEATER_CUTOUTS_MOVING;
	public AudioClip THEATER_SPOTLIGHT_ON;
	public AudioClip THEATER_SPOTLIGHT_SWITCH;
	public AudioClip THEATER_LEVER_TURN;
	public AudioClip OPEN_BOOK;
	public AudioClip RAISE_SPIKES;
	public AudioClip DUNGEON_LEVER;

	private void Awake()
	{
		// A first copy runs Awake with instance null, so it claims the slot and the next check
		// passes for it.
		if (instance == null)
		{
			instance = this;
		}
		// A second copy finds instance already set to the first copy, fails this check, and
		// removes its whole GameObject, including any other components on it.
		if (instance != this)
		{
			Destroy(gameObject);
		}
	}
}
