using TeamUtility.IO;
using UnityEngine;

/// <summary>
/// The PhotonView's viewID is what the open and close events are matched against.
/// </summary>
[RequireComponent(typeof(PhotonView), typeof(AudioSource))]
public class DropGateView : Photon.PunBehaviour {
    //References to the open and close positions of the gate
    public Transform openPosition;
    public Transform closePosition;

    public AudioClip gateOpenSound;
    public AudioClip gateCloseSound;

    [Space(5)]
    //How fast the gate should move
    public float moveSpeed;

    //Whether or not the gate is open when the scene starts
    public bool isOpen;

    //The current target position
    Transform targetPosition;

    private OptionsModel optionsModel;
    private AudioSource audioSource;

    /// <summary>
    /// Listeners are registered in Start, so events raised before this object's Start are missed.
    /// </summary>
    private void Start() {
        //Sets the initial target position based on if isOpen has been checked or not
        targetPosition = isOpen ? openPosition : closePosition;

        optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        audioSource = GetComponent<AudioSource>();

        //The event to listen to when the gate should close
        EventManager.StartListening("DUNGEON_PUZZLE_DROP_GATE_CLOSE", OnGateClose);

        //The event to listen to when the gate should open
        EventManager.StartListening("DUNGEON_PUZZLE_DROP_GATE_OPEN", OnGateOpen);
    }

    private void OnDestroy() {
        EventManager.StopListening("DUNGEON_PUZZLE_DROP_GATE_CLOSE", OnGateClose);
        EventManager.StopListening("DUNGEON_PUZZLE_DROP_GATE_OPEN", OnGateOpen);
    }

    /// <summary>
    /// Called when the OPEN event is triggered
    /// </summary>
    /// <param name="arg0"></param>
    private void OnGateOpen(object[] arg0) {
        // Every gate receives every open event; only the gate whose viewID equals the first
        // argument reacts, and the first argument must be an int.
        if (photonView.viewID == (int)arg0[0]) {
            //Sets the target position to the open position
            targetPosition = openPosition;
            isOpen = true;
            PlayGateSound();
        }
    }

    /// <summary>
    /// Called when the CLOSE event is triggered
    /// </summary>
    /// <param name="arg0"></param>
    private void OnGateClose(object[] arg0) {
        // Any arguments after the viewID are ignored here.
        if (photonView.viewID == (int)arg0[0]) {
            //Sets the target position to the close position
            targetPosition = closePosition;
            isOpen = false;
            PlayGateSound();
        }
    }

    private void PlayGateSound() {
        // isOpen is set before this call, so the clip follows the new state rather than the old
        // one.
        audioSource.clip = isOpen ? gateOpenSound : gateCloseSound;
        audioSource.volume = optionsModel.GetSoundFXVolume();
        audioSource.Play();
    }

    /// <summary>
    /// Utilize the global Update function to check if the position of the gate is not the same as the target position
    /// </summary>
    private void Update() {
        //Moves the gate in the direction towards its target position
        if (transform.position != targetPosition.position) {
            // Moves at moveSpeed units per second regardless of frame rate; a click back mid-move
            // reverses from the current position.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition.position, moveSpeed * Time.deltaTime);
        }
    }
}
