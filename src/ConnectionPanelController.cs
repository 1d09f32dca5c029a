using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Retries the connection every 2 seconds while shown, and hides itself once the lobby is reached.
/// </summary>
public class ConnectionPanelController : MonoBehaviour
{
     public Text message;
     public GameObject closeButtonConnectPanel;
     public GameObject startGameButton;
     private EventSystem eventSystem;

     /// <summary>
     /// Finds the EventSystem in the scene so the button focus can be set
     /// </summary>
     private void Awake()
     {
          eventSystem = FindObjectOfType<EventSystem>();
     }

     /// <summary>
     /// Sets the initial button focus to the close button and initialises the connection 
     /// checks. Also sets the connection message to 'establishing connection'
     /// </summary>
     private void OnEnable()
     {
          // Focus goes to the close button so a gamepad can dismiss the panel.
          eventSystem.SetSelectedGameObject(closeButtonConnectPanel);
          message.text = "Establishing Connection";
          // The first check runs at once, then every 2 s until the panel is disabled.
          InvokeRepeating("CheckConnectionState", 0f, 2f);
     }

     /// <summary>
     /// Ensures to turn off continuous checking if the panel is manually turned off 
     /// </summary>
     private void OnDisable()
     {
          // Stops both the repeating check and any pending ClosePanel.
          CancelInvoke();
     }

     /// <summary>
     /// Checks the current connection to the internet and PUN. If there is a connection
     /// the panel is closed after a short delay.
     /// </summary>
     private void CheckConnectionState()
     {
          // Checks internet, then master, then lobby, and reports only the first missing step.
          if (!PhotonConnectionTracker.instance.ConnectedToInternet())
          {
               this.message.text = "You are not connected to the internet, attempting to connect";
          }
          else if (!PhotonConnectionTracker.instance.ConnectedToMaster())
          {
               this.message.text = "You are not connected to the game servers, attempting to connect";
               PhotonConnectionTracker.instance.ConnectToServer();
          }
          else if (!PhotonConnectionTracker.instance.ConnectedToLobby())
          {
               this.message.text = "You are not connected to the game lobby, attempting to connect";
               // The same ConnectToServer call is used for both the master and lobby steps.
               PhotonConnectionTracker.instance.ConnectToServer();
          }
          else
          {
               this.message.text = "You are connected and ready to play";

               // The 1 s delay keeps the ready message visible before the panel closes.
               Invoke("ClosePanel",1f);
          }
     }

     /// <summary>
     /// Function is called when the player has a connection to close the message panel.
     /// Gives the focus back to the start game button and inactives the gameobject.
     /// </summary>
     public void ClosePanel()
     {
          // Focus goes back to the start button so gamepad navigation continues on the menu.
          eventSystem.SetSelectedGameObject(startGameButton);
          gameObject.SetActive(false);
     }
}
