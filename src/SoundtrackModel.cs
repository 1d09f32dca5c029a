/*
 * Inspector-serializable entries pairing a puzzle type with its roaming clip or soundtrack clips
 * and a loop flag.
 */
using System;
using UnityEngine;

[Serializable]
public class RoamingTrackModel
{
    public PuzzleTypes puzzleType;
    public AudioClip audioClip;
    public bool shouldLoop;
}

[Serializable]
public class SoundtrackModel
{
    public PuzzleTypes puzzleType;
    public AudioClip[] audioClip;
    public bool shouldLoop;
}
