using UnityEngine;

[System.Serializable]
public class EyePuzzleModel {
    public string name = "Solution Name";
    public Material leftEye;
    public Material rightEye;
    /// <summary>
    /// The array needs at least two entries, and the order of picks must match.
    /// </summary>
    public int[] glyphIndex; //0 = first symbol picked, 1 = second symbol picked
}
