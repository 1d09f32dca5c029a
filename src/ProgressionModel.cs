/*
 * Serializable save record for game progress: a checkpoint number plus one perfect-play flag for
 * the whole run and one for each puzzle. A new instance has version 1, checkpoint 1 and every flag
 * false. UpgradeModel carries over only the checkpoint from an older record, so the flags keep
 * their fresh values.
 */
using System;
using UnityEngine;
[Serializable]
public class ProgressionModel : SaveModel
{
	public const string ID = "ProgressionModel";
	private int checkpoint;
	public bool perfectPlayThrough;
	public bool perfectPlayEyesPuzzle;
	public bool perfectPlayPaintingPuzzle;
	public bool perfectPlayWaterPuzzle;
	public bool perfectPlayDungeonPuzzle;
	public bool perfectPlayChessPuzzle;
	public bool perfectPlaySpikePuzzle;
	public bool perfectPlayTheaterPuzzle;

	public ProgressionModel()
	{
		version = 1;
		checkpoint = 1;
	}

	public void SetCheckpoint(int value)
	{
		checkpoint = value;
	}

	public int GetCheckpoint()
	{
		return checkpoint;
	}

	public void ResetProgression()
	{
		checkpoint = 1;
	}

	/// <summary>
	/// Sets every perfect-play flag to true. This differs from a freshly constructed model, where
	/// they are all false.
	/// </summary>
	public void ResetPerfectPlaythroughs()
	{
		perfectPlayThrough = true;
		perfectPlayEyesPuzzle = true;
		perfectPlayPaintingPuzzle = true;
		perfectPlayWaterPuzzle = true;
		perfectPlayDungeonPuzzle = true;
		perfectPlayChessPuzzle = true;
		perfectPlaySpikePuzzle = true;
		perfectPlayTheaterPuzzle = true;
	}

    public override void UpgradeModel(SaveModel oldVersion)
    {
        // oldVersion must be a ProgressionModel. Any other SaveModel subtype throws
        // InvalidCastException.
        checkpoint = ((ProgressionModel)oldVersion).GetCheckpoint();
    }
}
