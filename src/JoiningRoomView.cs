using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the join message. After timeToTry seconds or a failed join, it shows failedMessage and a
/// retry button.
/// </summary>
public class JoiningRoomView : Photon.PunBehaviour
{
     [Header("Retry Button")] public GameObject closeButton;
     [Header("Message textfield")] public Text messageTextfield;
     [Header("Create Room Button")] public GameObject createRoom;
     [Header("Delay before abort")] public float timeToTry = 10f;
     [Header("Join Message")] public string joinMessage = "Joining room";
     [Header("Failed Message")] public string failedMessage = "Failed to join room";

     private float timeLeft;
     private bool countdown;

     private UnityEngine.EventSystems.EventSystem eventSystem;

     /// <summary>
     /// Setup is in OnEnable, so each showing of the view starts the message and countdown afresh.
     /// </summary>
     void OnEnable()
     {
          // An object named exactly "EventSystem" must exist in the scene.
          this.eventSystem = GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();

          this.messageTextfield.text = joinMessage;
          this.closeButton.SetActive(false);
          this.timeLeft = timeToTry;
          this.countdown = true;
     }

     void Update()
     {
          if (this.countdown)
          {
               this.timeLeft -= Time.deltaTime;
               if (this.timeLeft <= 0)
               {
                    this.messageTextfield.text = this.failedMessage;
                    this.countdown = false;

                    this.closeButton.SetActive(true);
                    // Focus moves to the retry button for gamepad use.
                    this.eventSystem.SetSelectedGameObject(this.closeButton);
               }
          }
     }

     public override void OnJoinedRoom()
     {
          base.OnJoinedRoom();
          this.countdown = false;
          gameObject.SetActive(false);
     }

     public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
     {
          base.OnPhotonJoinRoomFailed(codeAndMsg);
          this.messageTextfield.text = this.failedMessage;
          this.countdown = false;

          this.closeButton.SetActive(true);
          this.eventSystem.SetSelectedGameObject(this.closeButton);
     }

     public void RetryButton()
     {
          // Focus moves to create room before this view hides.
          eventSystem.SetSelectedGameObject(this.createRoom);
          gameObject.SetActive(false);
     }
}
