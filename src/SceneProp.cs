/*
 * Moves a theater cutout along its local Z axis between numbered stage positions. Handle events
 * for its prop type become an RPC sent to all clients. MoveProp shifts targetPosition by moveStep
 * per position step, and Update eases the cutout toward that target each frame. Scene-start events
 * send it back to position 0 for most scenes.
 */
using UnityEngine;
using Photon;
using UnityEngine.Events;

[RequireComponent(typeof(PhotonView))]
public class SceneProp : Photon.PunBehaviour {
    public enum SCENE_PROP {
        PEOPLE,
        KING,
        QUEEN,
        CASTLE,
        EVIL_KING
    }

    public enum STAGE_ORIGIN {
        LEFT,
        RIGHT // Inverts the move left and move rights values
    }

    public SCENE_PROP scene_prop;
    public float moveSpeed = 3.0f;
    public float moveStep = 5.0f;
    public int currentPositionIndex;
    public int maxPositionIndex;
    public STAGE_ORIGIN originalPositionOnStage;
    /// <summary>
    /// Goal local position; it differs from the actual position only while Update is still easing
    /// toward it.
    /// </summary>
    Vector3 targetPosition;

    // Use this for initialization
    void Start() {
        targetPosition = transform.localPosition;

        EventManager.StartListening(TheaterEventTypes.START_THEATER_SCENE, OnResetPropForScene);
        EventManager.StartListening(TheaterEventTypes.MOVE_THEATER_PROP, OnTheaterHandleRotated);
    }

    void OnDestroy() {
        EventManager.StopListening(TheaterEventTypes.START_THEATER_SCENE, OnResetPropForScene);
        EventManager.StopListening(TheaterEventTypes.MOVE_THEATER_PROP, OnTheaterHandleRotated);
    }

    void OnResetPropForScene(object[] arg0) {
        // Scenes count from 1 here (the index sent is 0-based): scene 4 resets every prop except
        // KING; scenes 3 and 5 keep positions; any other scene sends every prop to 0.
        switch((int)arg0[0] + 1) {
            case 4:
                if(scene_prop != SCENE_PROP.KING) {
                    MoveProp(0);
                }
                break;

            case 3:
                break;

            case 5:
                // Dont do anything, five uses all
                break;

            default:
                MoveProp(0);
                break;
        }
    }

    // Update is called once per frame
    void Update() {
        if (transform.localPosition != targetPosition) {
            // Moves at most moveSpeed units per second, so with the default 3 a 5-unit step takes
            // about 1.7 seconds.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, moveSpeed * Time.deltaTime);            
        }
    }

    void OnTheaterHandleRotated(object[] args) {
        if((SCENE_PROP)args[0] != this.scene_prop) {
            return;
        }

        // Sends the requested absolute index computed from this client's currentPositionIndex;
        // args[1] is -1 or 1, so at index 0 a -1 request sends -1, which MoveProp rejects.
        photonView.RPC("MoveTheaterPropRPC", PhotonTargets.All, currentPositionIndex + (int)args[1]);
    }

    [PunRPC]
    void MoveTheaterPropRPC(int index) {
        MoveProp(index);
    }

    void MoveProp(int targetIndex) {
        // Ignores no-op and out-of-range targets, so valid indices run from 0 to maxPositionIndex
        // inclusive, and no sound plays for rejected ones.
        if(currentPositionIndex == targetIndex || targetIndex > maxPositionIndex || targetIndex < 0) {
            return;
        }

        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.THEATER_CUTOUTS_MOVING, transform.position);

        if(currentPositionIndex < targetIndex) {
            float moveAmount = moveStep * (targetIndex - currentPositionIndex);
            // Example with moveStep 5: going from 1 to 3 moves 10 units, toward +Z for a RIGHT
            // origin and toward -Z for LEFT.
            targetPosition.z += (originalPositionOnStage == STAGE_ORIGIN.RIGHT) ? (moveAmount) : (-moveAmount);
        } else {
            float moveAmount = moveStep * (currentPositionIndex - targetIndex);
            targetPosition.z += (originalPositionOnStage == STAGE_ORIGIN.RIGHT) ? (-moveAmount) : (moveAmount);
        }
        currentPositionIndex = targetIndex;
    }
}
