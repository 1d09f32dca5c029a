/*
 * Shows the current theater scene in a UI text and turns the zero-based index from the scene-start
 * event into a one-based label.
 */
using Assets.Scripts.Managers.EventManager;
using UnityEngine;
using UnityEngine.UI;

public class TheaterSceneTextView : MonoBehaviour
{
    public Text sceneText;

    private void Start()
    {
        EventManager.StartListening("THEATER_PUZZLE_START_THEATER_SCENE", OnSceneSwitch);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("THEATER_PUZZLE_START_THEATER_SCENE", OnSceneSwitch);
    }

    private void OnSceneSwitch(object[] arg0)
    {
        // Example: index 0 shows "Scene 1".
        sceneText.text = "Scene " + (1 + (int)arg0[0]);
    }
}
