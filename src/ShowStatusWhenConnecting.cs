/*
 * Draws a centred "Connecting" box with animated dots and Photon's detailed connection state. It
 * disables itself once the client is in a room. The style used needs the skin to have at least one
 * custom style.
 */
using UnityEngine;


public class ShowStatusWhenConnecting : MonoBehaviour
{
    public GUISkin Skin;

    void OnGUI()
    {
        if (Skin != null)
        {
            GUI.skin = Skin;
        }

        float width = 400;
        float height = 100;

        GUILayout.BeginArea(new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height), GUI.skin.box);
        GUILayout.Label("Connecting" + GetConnectingDots(), GUI.skin.customStyles[0]);
        GUILayout.Label("Status: " + PhotonNetwork.connectionStateDetailed);
        GUILayout.EndArea();

        if (PhotonNetwork.inRoom)
        {
            this.enabled = false;
        }
    }

    string GetConnectingDots()
    {
        string dots = "";
        // Three steps per second, wrapped at 4, give 0 to 3 dots. For example, at 1.0 s the count
        // is 3, and at 1.5 s the value 4.5 wraps to 0.5, giving 0 dots.
        int count = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3f % 4);
        for (int i = 0; i < count; i++)
        {
            dots += " .";
        }
        return dots;
    }
}
