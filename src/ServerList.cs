using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the room list UI from Photon's cached room list each time REFRESH_SERVER_LIST fires.
/// </summary>
public class ServerList : MonoBehaviour
{
    public Transform panel;                                         // Transform of the panel containing the object
    public Text serverListStatus;                                   // Shows Status during refresh of list
    public GameObject serverObject;                                 // Prefab for the items

    List<GameObject> serverList;                                    // Contains all seen items in the list

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so refresh events rebuild the list even
        // while this panel is inactive.
        EventManager.StartListening(MatchmakingEventTypes.REFRESH_SERVER_LIST, PopulateServerList);
    }

    private void OnDestroy()
    {
        EventManager.StopListening(MatchmakingEventTypes.REFRESH_SERVER_LIST, PopulateServerList);
    }

    public void OnEnable()
    {
        if (serverList == null)
            serverList = new List<GameObject>();

        // Each time the panel is enabled, waits 2 seconds and then raises a refresh, which every
        // REFRESH_SERVER_LIST listener receives.
        StartCoroutine("WaitForServerList");        // Waits two seconds so the refreshing or photon server is done
    }

    IEnumerator WaitForServerList()
    {
        serverListStatus.text = "Searching for Games!";
        yield return new WaitForSeconds(2);
        EventManager.TriggerEvent(MatchmakingEventTypes.REFRESH_SERVER_LIST);

    }
    public void OnDisable()
    {
        // Cancels a pending "No Games Found" update.
        CancelInvoke();
    }

    public void PopulateServerList(object[] arg0)
    {
        // Resets the scroll list height so it is the length of the complete list
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x, 0);

        serverListStatus.text = "Searching for Games!";
        // Stops an earlier refresh's timer from overwriting this result.
        CancelInvoke("DisplayNoGameFound");

        int id = 0;

        RoomInfo[] roomList = PhotonNetwork.GetRoomList();                              // Gets a list of all rooms from photon server
        // Old rows are destroyed before new ones are created. A refresh with no rooms leaves the
        // list empty.
        for (int i = 0; i < serverList.Count; i++)                                      // Removes all seen items
        {
            Destroy(serverList[i]);
        }
        serverList.Clear();


        // Adds all room in the connected photon classic server to the cokk
        if (roomList != null)
        {
            id = 0;
            for (; id < roomList.Length; id++)
            {
                // A room is listed if it is either open or visible.
                if (roomList[id].open || roomList[id].visible)
                {

                    GameObject roomItem = Instantiate(serverObject);                                                                    // Instantiates room item
                    serverList.Add(roomItem);                                                                                           // Adds it to seen items list
                    roomItem.transform.SetParent(panel, false);                                                                         // Sets it in the container
                    roomItem.transform.Find("ServerText").GetComponent<Text>().text = roomList[id].name;                                // Room name
                    roomItem.transform.Find("PlayerText").GetComponent<Text>().text = roomList[id].playerCount + "/" + roomList[id].maxPlayers; // Players/?
                    // The language is optional and shows blank when the property is missing.
                    if (roomList[id].customProperties["language"] != null)
                    {
                        roomItem.transform.Find("Language").GetComponent<Text>().text = roomList[id].customProperties["language"].ToString();    // Language
                    }
                    else
                    {
                        roomItem.transform.Find("Language").GetComponent<Text>().text = string.Empty;                                            // No Language chosen
                    }
                    roomItem.transform.Find("HostName").GetComponent<Text>().text = roomList[id].open ? "Open" : "Locked";                         // Lock Status
                    // Expects a string "password" property. The lock icon shows whenever it is not
                    // empty.
                    roomItem.transform.Find("Password").GetComponent<Image>().enabled = ((string)roomList[id].customProperties["password"] != "") ? true : false;// Shows lock if protected with password
                    roomItem.GetComponent<ServerListItem>().roomName = roomList[id].name;                                               // Roomname
                    // The Y offset comes from the room's index in the full list, so a skipped room
                    // leaves its slot empty: the room at index 2 sits at -156.
                    roomItem.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, id * -78, 0);
                    // With three rows shown, the panel height becomes 231.
                    panel.GetComponent<RectTransform>().sizeDelta = new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x, panel.GetComponent<RectTransform>().sizeDelta.y + 77);
                    serverListStatus.text = "";   // Removes "Searching for Games!" Status

                }
            }

            // If no rooms had been found -> Show no rooms found after 5 seconds
            if (serverList.Count == 0)
            {
                // Shown after 5 seconds unless another refresh cancels it first. When the room
                // list is null, neither rows nor this message appear.
                Invoke("DisplayNoGameFound", 5);
            }
        }
    }

    // Status Update that no games have been found
    void DisplayNoGameFound()
    {
        serverListStatus.text = "No Games Found!";
    }


}
