/*
 * Animates one theater handle and relays its turns to the master client. When a rotation is
 * requested for this handle's prop, the direction goes by RPC to the master. The master's
 * HandleHasBeenTurned fires the move-prop event that SceneProp turns into a move. Meanwhile the
 * local animator shows the turn and resets after 0.3 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class TheaterHandleController : Photon.PunBehaviour {

    public Animator animator;
    public SceneProp.SCENE_PROP sceneProp;

    void Start() {
        EventManager.StartListening(TheaterEventTypes.HANDLE_ROTATION_REQUESTED, OnRotationRequested);
	}

    private void OnDestroy() {
        EventManager.StopListening(TheaterEventTypes.HANDLE_ROTATION_REQUESTED, OnRotationRequested);
    }

    void OnRotationRequested(params object[] arg0) {
        if((SceneProp.SCENE_PROP)arg0[0] == sceneProp) {
            // Drops a pending ResetTrigger, so a quick second turn gets its own full 0.3 seconds
            // of animation.
            CancelInvoke();
            int direction = (int)arg0[1];
            RotationManager.LOCALROTATION localRotation = RotationManager.LOCALROTATION.LEFT;
            // Only -1 maps to LEFT; any other value counts as RIGHT.
            if(direction == -1) {
                localRotation = RotationManager.LOCALROTATION.LEFT;
            } else {
                localRotation = RotationManager.LOCALROTATION.RIGHT;
            }
            
            // Inform Master
            photonView.RPC("HandleHasBeenTurned", PhotonTargets.MasterClient, (int)localRotation);

            // Animate
            animator.SetBool("Stop", false);
            if(direction == -1) {
                animator.SetBool("Right", false);
                animator.SetBool("Left", true);
            } else {
                animator.SetBool("Right", true);
                animator.SetBool("Left", false);
            }            
            Invoke("ResetTrigger", 0.3f);
        }
    }

    void ResetTrigger() {
        animator.SetBool("Right", false);
        animator.SetBool("Left", false);
        animator.SetBool("Stop", true);
    }

    [PunRPC]
    void HandleHasBeenTurned(int index) {
        // Converts the rotation enum back to -1 or 1 for the MOVE_THEATER_PROP event; other values
        // send nothing.
        switch(index) {
            case (int)RotationManager.LOCALROTATION.LEFT:
                EventManager.TriggerEvent(TheaterEventTypes.MOVE_THEATER_PROP, sceneProp, -1);
                break;

            case (int)RotationManager.LOCALROTATION.RIGHT:
                EventManager.TriggerEvent(TheaterEventTypes.MOVE_THEATER_PROP, sceneProp, 1);
                break;
        }
    }
}
