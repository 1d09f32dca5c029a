using UnityEngine;

//In order to inherit from the PhotonBackend
public class CreatingRoomSystem : Photon.PunBehaviour
{

    public float timeOut = 10f;
    private float timeLeft;

    private bool countDown;

    /// <summary>
    /// Runs each time the panel is enabled, so every attempt gets a fresh timeOut window; Update
    /// does not run while disabled, so the timer pauses then.
    /// </summary>
    private void OnEnable()
    {
        //Set the time how long it will wait until it gives up on creating the room
        timeLeft = timeOut;
        //Start counting down
        countDown = true;
    }

    private void Update()
    {
        if(countDown)
        {
            //We count down
            timeLeft -= Time.deltaTime;

            //If the time is at 0, we do the timeout function
            if(timeLeft <= 0)
            {
                //Stop counting down
                countDown = false;
                // countDown is already false at this point, so the timeout fires once per enable.
                CreationTimedOut();
            }
        }
    }

    private void CreationTimedOut()
    {
        //The creation was timed out, there has to be an error with the network or something
        MessageModel.instance.SetButtonState(true);
        MessageModel.instance.SetCurrentMessage("Failed to create room");

        EventManager.TriggerEvent("matchmakingMessageStatus", true);
        EventManager.TriggerEvent("matchmakingRoomCreationStatus", false);
        //Stop counting down
        countDown = false;
    }

    #region PUN_CALLBACKS
    /// <summary>
    /// Every outcome clears countDown, so once the room is created or refused, a later timeout
    /// cannot overwrite that result.
    /// </summary>
    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();

        EventManager.TriggerEvent("matchmakingRoomStatus", true);
        EventManager.TriggerEvent("matchmakingRoomCreationStatus", false);
        //Stop counting down
        countDown = false;
    }

    //Triggers when the server refuses to create the room for some reason
    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        base.OnPhotonCreateRoomFailed(codeAndMsg);
        MessageModel.instance.SetButtonState(true);
        MessageModel.instance.SetCurrentMessage("Failed to create room");

        EventManager.TriggerEvent("matchmakingMessageStatus", true);
        EventManager.TriggerEvent("matchmakingRoomCreationStatus", false);
        //Stop counting down
        countDown = false;
    }

    #endregion
}
