using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Searches for a random room each time the panel is enabled, with a countdown to give up.
/// </summary>
public class JoinRandomRoomSystem : Photon.PunBehaviour
{
     [Header("Visual Elements")]
     public Text statusMessage;
     public Button createRoomButton;
     public Button cancelRandomJoinButton;

     [Header("When should the search time out")]
     public float timeOut = 10;

     private bool countingDown;
     private float timeLeft;

     private void OnEnable()
     {
          // Re-enabling the panel always starts a fresh search.
          StartSearch();
     }

     private void OnDisable()
     {
          this.countingDown = false;
          this.timeLeft = timeOut;
     }

     /// <summary>
     /// The update function checks for timeouts in the connection. If a timeout has been
     /// detected the settings are reset to allow for a new connection attempt again
     /// </summary>
     void Update()
     {
          if (this.countingDown)
          {
               this.timeLeft -= Time.deltaTime;
               // Round shows whole seconds, e.g. 9.6 left shows 10.
               statusMessage.text = "Looking for a game to join. " + Mathf.Round(timeLeft);
               if (this.timeLeft <= 0)
               {
                    // On timeout the buttons unlock so the player can create a room or leave.
                    this.countingDown = false;
                    createRoomButton.interactable = true;
                    cancelRandomJoinButton.interactable = true;
                    statusMessage.text = "No games are found";
               }
          }
     }

     private void StartSearch()
     {
          // Both buttons stay locked while a search runs.
          this.createRoomButton.interactable = false;
          this.cancelRandomJoinButton.interactable = false;
          this.statusMessage.text = "Looking for a game to join";
          this.timeLeft = timeOut;
          this.countingDown = true;
          Hashtable props = new Hashtable();
          props.Add("password", "");
          // Only rooms whose password property matches this value and whose maximum is 2 players
          // are candidates.
          PhotonNetwork.JoinRandomRoom(props, (byte) 2);
     }

     public void ClosePanel()
     {
          EventManager.TriggerEvent("matchmakingJoinRandomStatus", false);
     }

     public void CreateRoom()
     {
          // Closes this panel before opening room creation.
          EventManager.TriggerEvent("matchmakingJoinRandomStatus", false);
          EventManager.TriggerEvent("matchmakingRoomCreationStatus", true);
     }

     public override void OnJoinedRoom()
     {
          base.OnJoinedRoom();
          EventManager.TriggerEvent("matchmakingJoinRandomStatus", false);
          EventManager.TriggerEvent("matchmakingRoomStatus", true);
     }

     /// <summary>
     /// Triggers on random join fail and displays messages.
     /// </summary>
     public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
     {
          base.OnPhotonRandomJoinFailed(codeAndMsg);
          createRoomButton.interactable = true;
          cancelRandomJoinButton.interactable = true;
          statusMessage.text = "No games are found";
          // Resets the same state as a timeout and restores the timer for the next search.
          timeLeft = timeOut;
          countingDown = false;
     }
}
