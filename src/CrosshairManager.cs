/*
 * Drives the crosshair and interaction prompt from look events. The crosshair stays hidden until
 * gameGameStarted. After that, each INTERACTION_LOOKING_AT_INTERACTABLE event carries a payload of
 * [looking bool, action string] and rewrites the prompt text. Only a change in the looking flag
 * starts a sprite animation: forward through crosshairSprites when looking begins, backward when
 * it ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class CrosshairManager : MonoBehaviour
{
    private bool lookingAtSomething;
    public Image crossHair;
    public Sprite[] crosshairSprites;
    public Text useIndicator;

    private void Start()
    {
        EventManager.StartListening("INTERACTION_LOOKING_AT_INTERACTABLE", UpdateCrosshair);
        EventManager.StartListening("gameGameStarted", ActivateCrosshair);

        crossHair.enabled = false;
    }

    private void OnDestroy()
    {
        EventManager.StopListening("INTERACTION_LOOKING_AT_INTERACTABLE", UpdateCrosshair);
        EventManager.StopListening("gameGameStarted", ActivateCrosshair);
    }

    private void ActivateCrosshair(object[] arg0)
    {
        crossHair.enabled = true;
    }

    private void UpdateCrosshair(object[] state)
    {
        // The prompt follows every event, so a changed action text shows at once; an empty one shows none.
        string action = (bool)state[0] ? state[1] as string : null;
        useIndicator.text = string.IsNullOrEmpty(action) ? "" : string.Format(GameTexts.INTERACTION, GetInteractKey(), action);

        // Repeat events with an unchanged flag return here, so the animation is not restarted for
        // each of them.
        if (lookingAtSomething == (bool)state[0])
        {
            return;
        }

        lookingAtSomething = (bool)state[0];

        if ((bool)state[0])
        {
            // Coroutines are started by name, so renaming the animation methods breaks this
            // without a compile error.
            StartCoroutine("AnimateCrosshairIn");
        }
        else
        {
            StartCoroutine("AnimateCrosshairOut");
        }
    }

    /// <summary>
    /// The key text comes from the binding for player one's current input configuration and fills
    /// {0} of GameTexts.INTERACTION.
    /// </summary>
    private string GetInteractKey()
    {
        var keyBindingModel = ModelManager.instance.GetModel("KeyBindingModel") as KeyBindingModel;
        return keyBindingModel.GetSpecificInteractKey(TeamUtility.IO.InputManager.PlayerOneConfiguration.name);
    }

    IEnumerator AnimateCrosshairIn()
    {
        for(int i = 0; i < crosshairSprites.Length; i++)
        {
            yield return new WaitForSeconds(0.01f);
            crossHair.sprite = crosshairSprites[i];
        }
    }

    IEnumerator AnimateCrosshairOut()
    {
        for(int i = crosshairSprites.Length - 1; i >= 0; i--)
        {
            yield return new WaitForSeconds(0.01f);
            crossHair.sprite = crosshairSprites[i];
        }
    }
}
