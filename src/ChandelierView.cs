using UnityEngine;

/// <summary>
/// Moves the chandelier down when the lever is pulled, and back up once it reaches the bottom.
/// </summary>
public class ChandelierView : MonoBehaviour {
    //Reference to the top and bottom position of the chandelier
    public Transform topPosition;
    public Transform bottomPosition;

    //The speed at which the chandelier goes down.
    public float downWardSpeed;

    //The speed at which the chandelier goes up.
    public float upWardSpeed;

    //The actual model.
    public GameObject chandelierModel;

    public AudioClip chandelierUpSound;
    public AudioClip chandelierDownSound;

    //The current target position of the chandelier.
    private Transform targetPosition;

    //The current speed of the chandelier.
    private float currentSpeed;

    private AudioSource chandelierAudioSource;

    //Setup the golbal values.
    private void Start() {
        // The chandelier starts aimed at the top, so a model placed elsewhere moves there before
        // any lever pull.
        targetPosition = topPosition;
        EventManager.StartListening("DUNGEON_PUZZLE_CHANDELIER_SWITCH_PULLED", OnLeverPulled);

        chandelierAudioSource = chandelierModel.GetComponent<AudioSource>();
        OptionsModel model = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        chandelierAudioSource.volume = model.GetSoundFXVolume();
        EventManager.StartListening("optionsSFXVolumeChanged", OnSoundFXChanged);
    }

    private void OnDestroy() {
        EventManager.StopListening("DUNGEON_PUZZLE_CHANDELIER_SWITCH_PULLED", OnLeverPulled);
        EventManager.StopListening("optionsSFXVolumeChanged", OnSoundFXChanged);
    }

    private void OnSoundFXChanged(object[] arg0) {
        chandelierAudioSource.volume = (float)arg0[0];
    }

    /// <summary>
    /// Simple movement to move the chandelier up and down if the player has pulled the lever or not.
    /// </summary>
    private void Update() {
        // The 0.1 tolerance stands in for exact arrival; MoveTowards lands exactly on the target,
        // so this branch is reached either way.
        if (Vector3.Distance(chandelierModel.transform.position, targetPosition.position) < 0.1f) {
            // Reaching the bottom sends it straight back up, so one lever pull gives a single
            // down-and-up trip.
            if (targetPosition == bottomPosition) {
                targetPosition = topPosition;
                currentSpeed = upWardSpeed;
                chandelierAudioSource.Stop();
                chandelierAudioSource.clip = chandelierUpSound;
                chandelierAudioSource.Play();
            } else {
                // Stopping here every frame at the top keeps the up sound from playing past the
                // end of the movement.
                chandelierAudioSource.Stop();
            }
        } else {
            chandelierModel.transform.position = Vector3.MoveTowards(chandelierModel.transform.position, targetPosition.position, currentSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Event that gets called when a player pulls the lever.
    /// </summary>
    /// <param name="arg0"></param>
    private void OnLeverPulled(object[] arg0) {
        // A pull while rising turns it back down from wherever it is, using the down speed and
        // sound.
        targetPosition = bottomPosition;
        currentSpeed = downWardSpeed;
        chandelierAudioSource.clip = chandelierDownSound;
        chandelierAudioSource.Play();
    }
}
