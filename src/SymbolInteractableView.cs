using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A selectable glyph whose emission shows three states: off, half while pointed at, full once
/// pressed.
/// </summary>
public class SymbolInteractableView : MonoBehaviour, IInteractable {

    public int symbolID;
    public float interactionDistance;
    public float emissionValue;

    private Material symbolMaterial;
    private Color originalColor;
    private bool isSelected = false;

    private void Start() {
        EventManager.StartListening(EyesEventTypes.EYE_PUZZLE_FAILED, OnEyePuzzleFailed);
        // .material gives this symbol its own instance, so its emission changes do not spread to
        // other symbols.
        symbolMaterial = GetComponent<MeshRenderer>().material;
        originalColor = symbolMaterial.GetColor("_EmissionColor");
    }

    private void OnDestroy() {
        EventManager.StopListening(EyesEventTypes.EYE_PUZZLE_FAILED, OnEyePuzzleFailed);
    }

    private void OnEyePuzzleFailed(object[] arg0) {
        //When the puzzle fails, we set the selection and material back off
        symbolMaterial.SetColor("_EmissionColor", originalColor);
        isSelected = false;
    }

    public float GetInteractDistance() {
        return interactionDistance;
    }

    public string GetUseIndicator() {
        return "Press";
    }

    public bool IsInteractable() {
        return true;
    }

    public void OnInteraction(int playerPhotonId) {
        //When the player presses the symbol, we give it emission to show that it has been pressed
        symbolMaterial.SetColor("_EmissionColor", new Color(emissionValue, emissionValue, emissionValue));
        // Pressing again is not blocked, so each press sends another symbol event.
        isSelected = true;
        EventManager.TriggerEvent(EyesEventTypes.EYES_SYMBOL_PRESS, new object[] { symbolID });
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.SNAP_SOUND, this.transform.position);
    }

    public void OnPointedAt() {
        // A selected symbol keeps full emission when pointed at or left, until a failure resets
        // it.
        if (isSelected) {
            return;
        }
        symbolMaterial.SetColor("_EmissionColor", new Color(emissionValue / 2, emissionValue / 2, emissionValue / 2));
    }

    public void OnPointedAtLeave() {
        if (isSelected) {
            return;
        }
        //When the player looks away from the symbol, we give it back its original values
        symbolMaterial.SetColor("_EmissionColor", originalColor);
    }
}
