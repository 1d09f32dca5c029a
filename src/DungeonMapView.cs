using TeamUtility.IO;
using UnityEngine;


/// <summary>
/// A map whose transparency follows the chandelier's distance, and which can be inspected through a
/// fixed camera position.
/// </summary>
public class DungeonMapView : MonoBehaviour, IInteractable {
    public MAP_TYPE mapType;

    public ChandelierModelView chandelierModel;
    public Transform cameraLockPosition;

    public string useIndicator;
    public string exitIndicator;
    public float interactionDistance;


    public bool isInteractable = false;

    //To check if the chandelier is in range of the map
    private bool isTracking = false;

    //The material and color to edit according to chandelier position
    private Material mat;

    public enum MAP_TYPE
    {
        LIT,
        UNLIT
    }

    //Store the radius of the chandelier trigger collider
    private float chandelierTriggerRadius;

    bool isBeingInspected;

    void Start() {
        EventManager.StartListening("DUNGEON_PUZZLE_CHANDELIER_IN_RANGE_OF_MAP", OnChandelierInRange);
        EventManager.StartListening("DUNGEON_PUZZLE_CHANDELIER_OUT_RANGE_OF_MAP", OnChandelierOutRange);
        // Reading .material gives this renderer its own material instance, so alpha changes do not
        // touch other maps sharing it.
        mat = GetComponent<Renderer>().material;
        // The sphere radius sets the distance at which alpha reaches its end value.
        chandelierTriggerRadius = chandelierModel.GetComponent<SphereCollider>().radius;
        ResetAlpha();
        // The collider is enabled only when the map is interactable, so it cannot be pointed at
        // otherwise.
        GetComponent<MeshCollider>().enabled = isInteractable;
    }


    private void OnDestroy() {
        EventManager.StopListening("DUNGEON_PUZZLE_CHANDELIER_IN_RANGE_OF_MAP", OnChandelierInRange);
        EventManager.StopListening("DUNGEON_PUZZLE_CHANDELIER_OUT_RANGE_OF_MAP", OnChandelierOutRange);
    }

    //Triggers when the chandelier enters the trigger range
    private void OnChandelierInRange(object[] arg0) {
        isTracking = true;
    }


    //Resets the correct values of the map according to its type
    private void ResetAlpha()
    {
        // LIT maps start hidden (alpha 0) and UNLIT maps start visible (alpha 1); the chandelier
        // reverses each one as it gets closer.
        float a = mapType == MAP_TYPE.LIT? 0 : 1;
        mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, a);
    }

    //If the chandelier is out of range, resets the material alphas again and set isTracking to false
    private void OnChandelierOutRange(object[] arg0) {
        ResetAlpha();
        isTracking = false;
    }

    private void Update() {
        if (isTracking)  //If the chadelier is in range
        {
            //Get the distance between the chandelier and the map
            float distance= Vector3.Distance(transform.position, chandelierModel.gameObject.transform.position);
       
            //Find the correct alpha for the distance according to the dimensions of the trigger
            float newAlpha = (1 / chandelierTriggerRadius) * distance;
         
            //Get the new alpha value according to the map type
            float targetAlpha = mapType == MAP_TYPE.LIT ?  1-newAlpha : newAlpha;
           
            //Set this alpha value to the maps transparency
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, targetAlpha);
        }

        if (isBeingInspected) {
            // Only player one's Escape or Cancel input ends inspection.
            if (InputManager.GetButtonDown("Escape", PlayerID.One) || InputManager.GetButtonDown("Cancel", PlayerID.One)) {
                StopInspecting();
            }
        }
    }

    public void OnInteraction(int playerPhotonId) {
        if (isBeingInspected) {
            StopInspecting();
        } else {
            Inspect();
        }
        EventManager.TriggerEvent("INTERACTION_UPDATE_USE_INDICATOR");
    }

    private void StopInspecting() {
        isBeingInspected = false;
        EventManager.TriggerEvent("playerTransitionCameraBackToPlayer");
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.OPEN_BOOK, this.transform.position);
        EventManager.TriggerEvent("playerTogglePlayerMovement", new object[] { true });
        // Minigame mode is turned off 0.1 s later, so the same Escape press is not also picked up
        // by the options menu.
        Invoke("EnableMenuWithDelay", 0.1f);
    }

    private void EnableMenuWithDelay() {
        EventManager.TriggerEvent("optionsIsPlayerMinigame", new object[] { false });
    }

    private void Inspect() {
        // Minigame mode is turned on and movement is locked before the flag is set, so Update
        // cannot exit on the same frame.
        EventManager.TriggerEvent("playerTransitionCameraToPosition", new object[] { cameraLockPosition.transform.position, cameraLockPosition.transform.rotation });
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.OPEN_BOOK, this.transform.position);
        EventManager.TriggerEvent("optionsIsPlayerMinigame", new object[] { true });
        EventManager.TriggerEvent("playerTogglePlayerMovement", new object[] { false });
        isBeingInspected = true;
    }

    public string GetUseIndicator() {
        if (isBeingInspected) {
            return exitIndicator;
        }
        return useIndicator;
    }

    public float GetInteractDistance() {
        return interactionDistance;
    }

    public void OnPointedAt() {
    }

    public void OnPointedAtLeave() {
    }

    public bool IsInteractable() {
        return isInteractable;
    }


}
