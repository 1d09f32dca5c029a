/*
 * Serializable outro definition: a name, an outro type and its lines.
 */
using UnityEngine;

[System.Serializable]
public class OutroLinesModel
{
    public string name = "What Outro is this?";
    public GameOverSceneController.OUTRO_TYPE outroType;
    public OutroTextDelayModel[] lines;
}
