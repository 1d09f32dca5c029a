using System.Collections;
using UnityEngine;

/// <summary>
/// Black screen over the game scene's UI. FADE_OUT fades it in and then raises the event name it
/// was given (arg0[0]); FADE_IN fades it away again.
/// </summary>
public class ScreenFadeController : MonoBehaviour
{
    public float fadeSpeed = 2f;
    public CanvasGroup fadeCanvasGroup;

    private void Start()
    {
        fadeCanvasGroup.alpha = 0f;
        EventManager.StartListening(FadeEventTypes.FADE_OUT, OnFadeOut);
        EventManager.StartListening(FadeEventTypes.FADE_IN, OnFadeIn);
    }

    private void OnDestroy()
    {
        EventManager.StopListening(FadeEventTypes.FADE_OUT, OnFadeOut);
        EventManager.StopListening(FadeEventTypes.FADE_IN, OnFadeIn);
    }

    private void OnFadeOut(object[] arg0)
    {
        // A newer fade replaces the running one.
        StopAllCoroutines();
        StartCoroutine(FadeOut((string)arg0[0]));
    }

    private void OnFadeIn(object[] arg0)
    {
        StopAllCoroutines();
        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeOut(string completeEvent)
    {
        // The first step waits a frame, so the caller has finished its own work (PlayerController
        // stores the teleport target after raising FADE_OUT) before completeEvent is raised.
        do
        {
            yield return null;
            fadeCanvasGroup.alpha = Mathf.MoveTowards(fadeCanvasGroup.alpha, 1f, Time.deltaTime * fadeSpeed);
        } while (fadeCanvasGroup.alpha < 1f);

        EventManager.TriggerEvent(completeEvent);
    }

    private IEnumerator FadeIn()
    {
        while (fadeCanvasGroup.alpha > 0f)
        {
            yield return null;
            fadeCanvasGroup.alpha = Mathf.MoveTowards(fadeCanvasGroup.alpha, 0f, Time.deltaTime * fadeSpeed);
        }
    }
}
