/*
 * Lets a player pick up a book for close inspection. An interaction moves the camera to a fixed
 * spot, freezes player movement and places the book at an inspect pose. Look input then spins the
 * book until Escape or Cancel restores the camera, movement and the book's saved pose.
 * OnInteraction toggles between InspectBook and StopInspectingBook, and bookIsBeingInspected is
 * the shared state Update reads to decide whether to rotate.
 */
using UnityEngine;

using TeamUtility.IO;
public class InspectableBookView : MonoBehaviour, IInteractable {

    public Transform cameraLockPosition;
    public Transform cameraLockPositionVR;
    public Transform bookInspectTransform;
    public GameObject bookObject;
    public string useIndicator;
    public float interactionDistance;
    public bool flipY;
    public bool rotateOnZ;
    public float rotationSpeedMouse = 30f;
    public float rotationSpeedController = 80f;
	
    /// <summary>
    /// True between InspectBook and StopInspectingBook; gates all input handling in Update.
    /// </summary>
    private bool bookIsBeingInspected;
    private Collider boxCollider;
    private Vector3 bookResetPosition;
    private Quaternion bookResetRotation;
	private float rotationSpeed;
	/// <summary>
	/// Tracks whether the left mouse button is held; with mouse input the book only turns while it
	/// is.
	/// </summary>
	private bool mouseIsDown;

    // Use this for initialization
    void Start() {
        boxCollider = GetComponent<BoxCollider>();
        // Saved once here, so StopInspectingBook always returns the book to its pose at scene
        // start.
        bookResetPosition = bookObject.transform.position;
        bookResetRotation = bookObject.transform.rotation;
    }

    // Update is called once per frame
    void Update() {

        if (bookIsBeingInspected) {
            if(InputManager.GetButtonDown("Escape") || InputManager.GetButtonDown("Cancel")) {
                StopInspectingBook();
                // Returning skips rotation for the frame in which inspection ends.
                return;
            }
			
			// With the gamepad configuration the stick turns the book every frame; otherwise
			// rotation needs a held mouse button.
			if(InputManager.PlayerOneConfiguration.name == "Windows_Gamepad") {
				rotationSpeed = rotationSpeedController;
			} else {			
				if (InputManager.GetMouseButtonDown(0)) {
					mouseIsDown = true;
				} else if(InputManager.GetMouseButtonUp(0)) {
					mouseIsDown = false;
				}

				if(!mouseIsDown) {
					return;
				}
				rotationSpeed = rotationSpeedMouse;
			}

            // Transform.Rotate takes degrees, so an axis value of 1 at rotationSpeedMouse 30 turns
            // the book 30 × 0.01745 ≈ 0.52 degrees this frame, with no scaling by frame time.
            float axisX = InputManager.GetAxis("LookHorizontal") * rotationSpeed * Mathf.Deg2Rad;
            float axisY = InputManager.GetAxis("LookVertical") * rotationSpeed * Mathf.Deg2Rad;
            // With rotateOnZ the vertical input turns the book about world Z instead of world X;
            // flipY inverts its sign in both cases.
            if (rotateOnZ) {
                bookObject.transform.Rotate(0.0f, -axisX, flipY ? axisY : -axisY, Space.World);
                return;
            }            
            bookObject.transform.Rotate(flipY ? axisY : -axisY, -axisX, 0.0f, Space.World);
             
        }

    }

    void InspectBook() {
        EventManager.TriggerEvent("optionsIsPlayerMinigame", true);
        EventManager.TriggerEvent("playerTransitionCameraToPosition", cameraLockPosition.position, cameraLockPosition.rotation);
        EventManager.TriggerEvent("playerTogglePlayerMovement", false);
        bookIsBeingInspected = true;
        // The collider stays off for the whole inspection and is re-enabled in StopInspectingBook.
        boxCollider.enabled = false;
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.OPEN_BOOK, transform.position);

        bookObject.transform.position = bookInspectTransform.position;
        bookObject.transform.rotation = bookInspectTransform.rotation;
    }

    void StopInspectingBook() {
        EventManager.TriggerEvent("playerTransitionCameraBackToPlayer");
        EventManager.TriggerEvent("playerTogglePlayerMovement", true);
        bookIsBeingInspected = false;
        boxCollider.enabled = true;
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.OPEN_BOOK, transform.position);
        EventManager.TriggerEvent("optionsIsPlayerMinigame", false);

        bookObject.transform.position = bookResetPosition;
        bookObject.transform.rotation = bookResetRotation;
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

    /// <summary>
    /// Each interaction flips the state, so the same input opens and closes the inspection.
    /// </summary>
    public void OnInteraction(int playerPhotonId) {
        if (bookIsBeingInspected) {
            StopInspectingBook();
        } else {
            InspectBook();
        }
    }

    public void OnPointedAt() {
    }

    public void OnPointedAtLeave() {
    }    

}
