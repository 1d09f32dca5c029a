/*
 * Inspector data naming the doors to unlock and puzzles to solve when spawning at a checkpoint.
 */
using UnityEngine;

[System.Serializable]
public class CheckpointModel
{
    public string name = "What checkpoint does this belong to?";
    public SpawnPointView.CHECKPOINTS checkpoint;  
    public DoorView[] doorsToOpen;
    public PuzzleTypes[] puzzlesThatNeedSolution;
}
