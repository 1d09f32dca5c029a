/*
 * Runs a timing minigame in which, while the meter is active, a pointer swings between -60 and +60
 * degrees and pressing Interact checks its angle against a randomly chosen solution's range,
 * raising a success or failure event. External events switch the meter on and off. While the meter
 * is on, the object's collider and interactability are off, and once the meter is completed they
 * stay off. After each shot the pointer freezes for the success or fail lock time, and a fresh
 * solution is picked on the next unlocked frame. Interacting with the object only broadcasts the
 * interacting player's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarometerView : MonoBehaviour, IInteractable {

    public Image barometerPointer;
    public Image barometerBackground;
    public BarometerSolutionModel[] solutions;
    public float pointerSpeed;
    public float difficultyModifier;
    public float pointerFailLockTime;
    public float pointerSuccessLockTime;
    public string interactionText;
    public float interactionDistance;

    private bool isInteractable = true;
    private bool meterAcitve = false;
    private BarometerSolutionModel currentSolution;
    private float pointerCurrentZRotation;
    private float pointerLockTimeLeft;

    void Start () {
        // rotation.z here is a quaternion component, not an angle in degrees; the first unlocked
        // Update overwrites it through PingPongPointer.
        pointerCurrentZRotation = barometerPointer.rectTransform.rotation.z;
        EventManager.StartListening ("CHESS_PUZZLE_GENERATOR_BAROMETER_TOGGLE", OnBarometerToggled);
        EventManager.StartListening ("CHESS_PUZZLE_GENERATOR_BAROMETER_COMPLETED", OnBarometerSolved);
    }

    void OnDestroy () {
        EventManager.StopListening ("CHESS_PUZZLE_GENERATOR_BAROMETER_TOGGLE", OnBarometerToggled);
        EventManager.StopListening ("CHESS_PUZZLE_GENERATOR_BAROMETER_COMPLETED", OnBarometerSolved);
    }

    private void OnBarometerSolved (object[] arg0) {
        meterAcitve = false;
        ToggleInteraction (false);
    }

    void OnBarometerToggled (object[] arg0) {
        // The first event argument is cast to bool, and the object is interactable only while the
        // meter is off.
        meterAcitve = (bool) arg0[0];
        ToggleInteraction (!meterAcitve);
    }

    void SetRandomSolution () {
        // The integer overload of Random.Range excludes the upper bound, so any index from 0 to
        // Length-1 can be chosen; an empty array would throw here.
        currentSolution = solutions[Random.Range (0, solutions.Length)];
        barometerBackground.sprite = currentSolution.solutionImage;
    }

    void PingPongPointer () {
        // PingPong over 120 minus 60 yields -60..60 degrees; for example Time.time * pointerSpeed
        // = 150 gives PingPong 90, so the pointer sits at 30 degrees.
        pointerCurrentZRotation = (Mathf.PingPong (Time.time * pointerSpeed, 120.0f) - 60.0f);
        barometerPointer.rectTransform.localRotation = Quaternion.Euler (0, 0, pointerCurrentZRotation);
    }

    void OnSkillShot () {
        if (pointerCurrentZRotation >= currentSolution.pointerRotationMin &&
            pointerCurrentZRotation <= currentSolution.pointerRotationMax) {
            pointerLockTimeLeft = pointerSuccessLockTime;
            EventManager.TriggerEvent ("CHESS_PUZZLE_GENERATOR_BAROMETER_SKILLSHOT_SUCCESS");
        } else {
            pointerLockTimeLeft = pointerFailLockTime;
            EventManager.TriggerEvent ("CHESS_PUZZLE_GENERATOR_BAROMETER_SKILLSHOT_FAILED");
        }

        // Clearing the solution makes Update pick a new one as soon as the lock time runs out.
        currentSolution = null;
    }

    void Update () {
        if (meterAcitve == false)
            return;

        // While locked, the pointer stays where it stopped and Interact presses are ignored.
        if (pointerLockTimeLeft > 0) {
            pointerLockTimeLeft -= Time.deltaTime;
            return;
        }

        PingPongPointer ();

        // The pointer moves before a solution is chosen, so the first check uses a pointer angle
        // computed this frame.
        if (currentSolution == null) {
            SetRandomSolution ();
        }

        if (TeamUtility.IO.InputManager.GetButtonDown ("Interact", TeamUtility.IO.PlayerID.One) == true) {
            OnSkillShot ();
        }
    }

    public string GetUseIndicator () {
        return interactionText;
    }

    public float GetInteractDistance () {
        return interactionDistance;
    }

    public void OnPointedAt () { }

    public void OnPointedAtLeave () { }

    public bool IsInteractable () {
        return isInteractable;
    }

    public void ToggleInteraction (bool isInteractable) {
        this.isInteractable = isInteractable;
        GetComponent<Collider> ().enabled = isInteractable;
    }

    public void OnInteraction (int playerPhotonId) {
        EventManager.TriggerEvent ("CHESS_PUZZLE_GENERATOR_BAROMETER_INTERACTED", playerPhotonId);
    }
}
