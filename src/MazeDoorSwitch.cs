/*
 * Implements a maze lever. Each pull announces the switch colour, plays the pull animation and
 * lever sound, and flips every linked drop gate by sending open for shut gates and close for open
 * ones. A lever marked as the confetti lever also counts pulls; after enough pulls it fires, once,
 * all confetti particle systems, its own sound and an achievement.
 */
using UnityEngine;

public class MazeDoorSwitch : MonoBehaviour, IInteractable {
    public DropGateView[] linkedGates;
    public MAZE_DOOR_SWITCH_TYPE switchType;
    public float interactionDistance;
    public string useIndicator;
    public Animator animator;

    public GameObject[] confettiArray;
    public int pullLeverAmountBeforeConfettiLaunch;
    public bool isConfettiLever;
    /// <summary>
    /// Counts pulls on a confetti lever and is never reset.
    /// </summary>
    private int confettiCounter = 0;
    private bool confettiTriggered = false;
    private AudioSource confettiAudioSource;

    public enum MAZE_DOOR_SWITCH_TYPE {
        RED,
        BLUE,
        GREEN,
        WHITE
    }

    private void Start() {
        // Volume setup and the volume listener run only when the object has an AudioSource, which
        // confettiAudioSource depends on.
        if(gameObject.GetComponent<AudioSource>() != null) {
            confettiAudioSource = gameObject.GetComponent<AudioSource>();
            OptionsModel model = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
            confettiAudioSource.volume = model.GetSoundFXVolume();
            EventManager.StartListening("optionsSFXVolumeChanged", OnSoundFXChanged);
        }
    }

    public float GetInteractDistance() {
        return interactionDistance;
    }

    public string GetUseIndicator() {
        return useIndicator;
    }

    public bool IsInteractable() {
        return true;
    }

    public void OnInteraction(int playerPhotonId) {
        if(isConfettiLever) {
            confettiCounter++;
            // The comparison is strictly greater, so with pullLeverAmountBeforeConfettiLaunch at 5
            // the confetti fires on the sixth pull, and confettiTriggered keeps it from firing
            // again.
            if(confettiCounter > pullLeverAmountBeforeConfettiLaunch && !confettiTriggered) {
                Debug.Log("Launch confetti");
                confettiTriggered = true;
                EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", new object[] { "RED_LEVER_EASTER_EGG" });
                foreach (GameObject confettiCanon in confettiArray) {
                    confettiCanon.GetComponent<ParticleSystem>().Play();
                }
                if (gameObject.GetComponent<AudioSource>() != null) {

                    confettiAudioSource.Play();
                }
            }
        }
        EventManager.TriggerEvent("DUNGEON_PUZZLE_DROP_GATE_SWITCH_PULLED", new object[] { switchType });
        animator.SetTrigger("pull");
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.DUNGEON_LEVER, this.transform.position);
        foreach (DropGateView gate in linkedGates) {
            // Each gate is toggled from its current isOpen value, so two levers that share a gate
            // each flip it from whatever state it is in.
            if (gate.isOpen) {
                EventManager.TriggerEvent("DUNGEON_PUZZLE_DROP_GATE_CLOSE", new object[] { gate.photonView.viewID });
            } else {
                EventManager.TriggerEvent("DUNGEON_PUZZLE_DROP_GATE_OPEN", new object[] { gate.photonView.viewID });
            }
        }
    }

    public void OnPointedAt() {

    }

    public void OnPointedAtLeave() {

    }

    private void OnSoundFXChanged(object[] arg0) {
        confettiAudioSource.volume = (float)arg0[0];
    }
}
