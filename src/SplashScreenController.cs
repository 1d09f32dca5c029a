/*
 * Plays a video, and when it reaches its end it fades the video group out and the second group in
 * at fadeSpeed alpha per second. After a 2.5 s hold it loads nextScene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class SplashScreenController : MonoBehaviour
{
  [SerializeField]
  private float fadeSpeed;

  [SerializeField]
  private VideoPlayer videoPlayer;

  [SerializeField]
  private CanvasGroup videoCanvasGroup;

  [SerializeField]
  private CanvasGroup vivoxCanvasGroup;

  [SerializeField]
  private LoadingController.Scenes nextScene;

  private void Start() {
    videoCanvasGroup.alpha = 1f;
    vivoxCanvasGroup.alpha = 0f;

    // loopPointReached fires when the video reaches its end, which starts the fade coroutine.
    videoPlayer.loopPointReached += OnLoopPointReached;
    videoPlayer.Play();
  }

  private void OnDestroy() {
    // Removes the handler so the video player no longer calls a destroyed component.
    videoPlayer.loopPointReached -= OnLoopPointReached;
  }

  private void OnLoopPointReached(VideoPlayer source) {
    StartCoroutine(FadeOutLogo());
  }

  private IEnumerator FadeOutLogo() {
    while(videoCanvasGroup.alpha > 0.01f) {
      // MoveTowards never overshoots, and with fadeSpeed 2 an alpha of 1 reaches 0 in about 0.5 s.
      videoCanvasGroup.alpha = Mathf.MoveTowards(videoCanvasGroup.alpha, 0f, Time.deltaTime * fadeSpeed);
      yield return null;
    }
    // The loop stops below 0.01, so the alpha is snapped to exactly 0 here and to exactly 1 after
    // the second loop.
    videoCanvasGroup.alpha = 0f;

    while(vivoxCanvasGroup.alpha < 0.98f) {
      vivoxCanvasGroup.alpha = Mathf.MoveTowards(vivoxCanvasGroup.alpha, 1f, Time.deltaTime * fadeSpeed);
      yield return null;
    }
    vivoxCanvasGroup.alpha = 1f;

    yield return new WaitForSeconds(2.5f);
    LoadingController.LoadScene(nextScene);
  }
}
