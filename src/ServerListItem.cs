using UnityEngine;
using UnityEngine.UI;

public class ServerListItem : MonoBehaviour
{
    Button serverItem;
    public string roomName;

    void Awake()
    {
        serverItem = GetComponent<Button>();

        // Awake runs during Instantiate, before ServerList sets roomName, so the lambda reads the
        // field at click time.
        serverItem.onClick.AddListener(() => { JoinServer(roomName); }); // Sets rooms & triggers join server function at button click
    }
    void JoinServer(string name)
    {
        EventManager.TriggerEvent(MatchmakingEventTypes.JOIN_ROOM, new object[] { name });
    }
}
