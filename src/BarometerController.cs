/*
 * Runs a generator barometer minigame as a row of lights that skill shots fill and empty.
 * Event-bus messages drive it: an interaction event toggles the minigame on or off, moving the
 * camera and locking or unlocking player movement. A successful shot lights the next light in
 * array order, and a failed one turns off the highest lit one. When every light is lit, the class
 * closes the minigame by raising the interaction event it listens to itself, then announces
 * completion. Listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;
public class BarometerController : MonoBehaviour
{
    public GameObject[] generatorLights;
    public GameObject cameraLockPosition;
    public GameObject cameraLockPositionVR;

    /// <summary>
    /// Flipped by every ToggleMiniGame call, so opening and closing must alternate; an extra
    /// interaction event while the minigame is open closes it.
    /// </summary>
    bool minigameIsActive = false;
    bool puzzleCompleted = false;
    private void Start()
    {
        EventManager.StartListening(ChessPuzzleEventTypes.GENERATOR_BAROMETER_INTERACTED, ToggleMiniGame);
        EventManager.StartListening(ChessPuzzleEventTypes.GENERATOR_BAROMETER_SKILLSHOT_SUCCESS, OnSkillShotSuccess);
        EventManager.StartListening(ChessPuzzleEventTypes.GENERATOR_BAROMETER_SKILLSHOT_FAILED, OnSkillShotFailed);
    }

    void OnDestroy()
    {
        EventManager.StopListening(ChessPuzzleEventTypes.GENERATOR_BAROMETER_INTERACTED, ToggleMiniGame);
        EventManager.StopListening(ChessPuzzleEventTypes.GENERATOR_BAROMETER_SKILLSHOT_SUCCESS, OnSkillShotSuccess);
        EventManager.StopListening(ChessPuzzleEventTypes.GENERATOR_BAROMETER_SKILLSHOT_FAILED, OnSkillShotFailed);
    }

    private void Update()
    {
        // Escape closes the minigame only while it is open and the puzzle has not been marked
        // completed.
        if(!puzzleCompleted)
        {
            if(minigameIsActive && TeamUtility.IO.InputManager.GetButtonDown("Escape") && minigameIsActive)
            {
                ToggleMiniGame(null);
                EventManager.TriggerEvent("optionsIsPlayerMinigame", new object[] { false });
                return;
            }
        }
    }

    private void SetPuzzleCompleted(bool completed)
    {
        puzzleCompleted = completed;
    }

    private void OnSkillShotFailed(object[] arg0)
    {
        DisableLastGeneratorLight();
    }

    private void OnSkillShotSuccess(object[] arg0)
    {
        ActivateNextGeneratorLight();
        // Raising INTERACTED here reaches this object's own ToggleMiniGame, which closes the open
        // minigame and restores the camera and movement before COMPLETED goes out.
        if (AllLightsAreActive()){
            EventManager.TriggerEvent(ChessPuzzleEventTypes.GENERATOR_BAROMETER_INTERACTED);
            EventManager.TriggerEvent(ChessPuzzleEventTypes.GENERATOR_BAROMETER_COMPLETED);
        }
    }

    /// <summary>
    /// Reads activeInHierarchy, so a light under an inactive parent counts as off even after
    /// SetActive(true). An empty array counts as all lit.
    /// </summary>
    private bool AllLightsAreActive()
    {
        for(int i=0; i< generatorLights.Length; i++)
        {
            if (!generatorLights[i].activeInHierarchy) return false;
        }
        return true;
    }

    /// <summary>
    /// Scans from the end so the highest lit light goes out first; for example, with lights [on,
    /// on, off] a failure leaves [on, off, off]. With none lit, nothing changes and no fail sound
    /// plays.
    /// </summary>
    private void DisableLastGeneratorLight()
    {
        for(int i=generatorLights.Length-1; i>=0; i--)
        {
            if(generatorLights[i].activeInHierarchy)
            {
                OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.GENERATOR_BAROMETER_FAIL, transform.position);
                generatorLights[i].SetActive(false);
                return;
            }
        }
    }

    /// <summary>
    /// Lights the lowest unlit index, so lights fill in array order. With all of them lit, it does
    /// nothing and plays no sound.
    /// </summary>
    private void ActivateNextGeneratorLight()
    {
        for(int i=0; i< generatorLights.Length; i++)
        {
            if(!generatorLights[i].activeInHierarchy)
            {
                PlayBarometerLightActivatedSound(i);
                generatorLights[i].SetActive(true);
                return;
            }
        }
    }

    /// <summary>
    /// Only indices 0 to 2 have a sound, so a fourth or later light comes on silently.
    /// </summary>
    void PlayBarometerLightActivatedSound(int lightIndex)
    {
        switch(lightIndex)
        {
            case 0:
                OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.GENERATOR_BAROMETER_SUCCESS_FIRST, transform.position);
                break;
            case 1:
                OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.GENERATOR_BAROMETER_SUCCESS_SECOND, transform.position);
                break;
            case 2:
                OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.GENERATOR_BAROMETER_SUCCESS_THIRD, transform.position);
                break;
        }
    }

    private void ToggleMiniGame(object[] args)
    {
        minigameIsActive = !minigameIsActive;
        if (minigameIsActive)
        {
            //camera
            EventManager.TriggerEvent("playerTransitionCameraToPosition",new object[2] { cameraLockPosition.transform.position, cameraLockPosition.transform.rotation });
            EventManager.TriggerEvent(ChessPuzzleEventTypes.GENERATOR_BAROMETER_TOGGLE, new object[] {true});

            //movement
            EventManager.TriggerEvent("playerTogglePlayerMovement", new object[] { false });
            EventManager.TriggerEvent("optionsIsPlayerMinigame", new object[] { true });
        }
        else
        {
            EventManager.TriggerEvent(ChessPuzzleEventTypes.GENERATOR_BAROMETER_TOGGLE, new object[] { false });
            EventManager.TriggerEvent("playerTransitionCameraBackToPlayer");
            EventManager.TriggerEvent("playerTogglePlayerMovement", new object[] { true });
            EventManager.TriggerEvent("optionsIsPlayerMinigame", new object[] { false });
            // Invoke finds EnableMenu by its name string, so renaming that method stops the call
            // without a compile error.
            Invoke("EnableMenu", 0.3f);
        }
        
    }
    private void EnableMenu()
    {
    }
}
