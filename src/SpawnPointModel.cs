using UnityEngine;

[System.Serializable]
public class SpawnPointModel
{
    public string name = "What checkpoint is this (change the name!)";
    /// <summary>
    /// Index 0 and 1 must hold the two player roles; SpawnController reads only these two entries.
    /// </summary>
    [Header("Length must always be 2")]
    public SpawnPointView[] spawnPoints;
}
