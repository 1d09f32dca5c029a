/*
 * Shows one eye of the eye puzzle. The eye starts closed and takes its open material from the
 * solution sent with EYE_SOLUTION_SET, using the right or left material according to rightEye. It
 * switches to that material when EYES_TOGGLE fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class EyesView : MonoBehaviour {
    public bool rightEye;

    public Material eyeClosedMaterial;
    private MeshRenderer eyeMesh;
    /// <summary>
    /// Stays unset until a solution arrives.
    /// </summary>
    private Material eyeOpenMaterial;

    private void Start() {
        EventManager.StartListening(EyesEventTypes.EYE_SOLUTION_SET, SetEyeColor);
        EventManager.StartListening(EyesEventTypes.EYES_TOGGLE, OpenEye);
        eyeMesh = GetComponent<MeshRenderer>();
        eyeMesh.material = eyeClosedMaterial;
    }

    private void OnDestroy() {
        EventManager.StopListening(EyesEventTypes.EYE_SOLUTION_SET, SetEyeColor);
        EventManager.StopListening(EyesEventTypes.EYES_TOGGLE, OpenEye);
    }

    private void SetEyeColor(object[] sol) {
        EyePuzzleModel model = (EyePuzzleModel)sol[0];

        if (rightEye) {
            eyeOpenMaterial = model.rightEye;
        } else {
            eyeOpenMaterial = model.leftEye;
        }
    }

    private void OpenEye(object[] arg0) {
        eyeMesh.material = eyeOpenMaterial;
    }
}
