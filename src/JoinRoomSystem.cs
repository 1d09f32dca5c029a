using Photon;
using UnityEngine;

/// <summary>
/// Waits timeOut seconds for a join. On failure or timeout it shows a message with a button, and it
/// hides itself in every outcome.
/// </summary>
public class JoinRoomSystem : Photon.PunBehaviour
{
     public float timeOut = 10f;
     private float timeLeft;
     private bool countDown;

     private void OnEnable()
     {
          // The timer restarts each time the object is enabled.
          this.timeLeft = this.timeOut;
          this.countDown = true;
     }

     void Update()
     {
          if (this.countDown)
          {
               this.timeLeft -= Time.deltaTime;
               if (this.timeLeft <= 0)
               {
                    this.countDown = false;
                    this.JoinTimeOut();
               }
          }
     }

     private void JoinTimeOut()
     {
          // Timeout and failure show the same message.
          MessageModel.instance.SetButtonState(true);
          MessageModel.instance.SetCurrentMessage("Failed to join room");
          EventManager.TriggerEvent("matchmakingMessageStatus", true);
          this.countDown = false;
          gameObject.SetActive(false);
     }

     public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
     {
          base.OnPhotonJoinRoomFailed(codeAndMsg);
          MessageModel.instance.SetButtonState(true);
          MessageModel.instance.SetCurrentMessage("Failed to join room");
          EventManager.TriggerEvent("matchmakingMessageStatus", true);
          this.countDown = false;
          gameObject.SetActive(false);
     }

     public override void OnJoinedRoom()
     {
          base.OnJoinedRoom();
          // On success the room panel opens.
          EventManager.TriggerEvent("matchmakingRoomStatus", true);
          this.countDown = false;
          gameObject.SetActive(false);
     }
}
