/*
 * Plays an intro clip through the video player found under the spawned player object, with its
 * sound on a separate audio source, then raises the game-start event when the clip ends or when
 * two skip requests arrive over the network. The gamePlayersSpawned event must come before
 * gamePlayVideo, because setup fills the player reference that playback uses. Each client's skip
 * press is sent to every client, itself included, so all clients keep the same count.
 */
using UnityEngine;
using UnityEngine.Video;

[RequireComponent(typeof(PhotonView))]
public class IntroVideoController : MonoBehaviour
{
    [Header("What video should be played?")]
    public VideoClip videoClip;
    [Header("The skip button associated with the intro video")]
    public GameObject skipButton;
    [Header("To have control over volume this has to be done manualy for now")]
    public AudioSource videoAudioSource;
    public AudioClip videoAudioClip;

    VideoPlayer videoPlayer;
    /// <summary>
    /// Counts skip RPCs received on this client, its own included; the second one ends the video.
    /// </summary>
    int skipRequest;
    bool hasSkipped;

    OptionsModel audioOptions;
    GameObject player;

    void Start()
    {
        EventManager.StartListening("gamePlayVideo", PlayVideo);
        EventManager.StartListening("gamePlayersSpawned", SetupVideoPlayer);

        audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
    }

    void OnDestroy()
    {
        EventManager.StopListening("gamePlayVideo", PlayVideo);
        EventManager.StopListening("gamePlayersSpawned", SetupVideoPlayer);
    }

    void PlayVideo(object[] arg0)
    {
        videoPlayer.Play();
        videoAudioSource.Play();
        // The skip button stays hidden for the first three seconds of playback.
        Invoke("EnableSkipButton", 3.0f);
    }

    void EnableSkipButton()
    {
        skipButton.SetActive(true);
        FindObjectOfType<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(skipButton);
    }

    void SetupVideoPlayer(object[] sPlayer)
    {
        player = (GameObject)sPlayer[0];
        videoPlayer = player.GetComponentInChildren<VideoPlayer>();
        videoPlayer.enabled = true;
        videoPlayer.isLooping = false;
        videoPlayer.clip = videoClip;
        videoAudioSource.enabled = true;
        videoAudioSource.loop = false;
        videoAudioSource.clip = videoAudioClip;
        videoAudioSource.volume = audioOptions.GetMusicVolume();

        // The finish timer starts here at setup, not at play: a 42.5 s clip fires VideoFinished
        // 42.5 s after this call.
        Invoke("VideoFinished", (float)videoClip.length);
    }

    void VideoFinished()
    {
        EventManager.TriggerEvent("gameGameStarted");

        videoPlayer.enabled = false;
        videoAudioSource.enabled = false;
        skipButton.SetActive(false);
    }

    public void SkipVideo()
    {
        if (!hasSkipped)
        {
            hasSkipped = true;
            // The local hasSkipped flag stops one client from sending more than one request.
            GetComponent<PhotonView>().RPC("RequestForSkip", PhotonTargets.All);
        }
    }

    [PunRPC]
    void RequestForSkip()
    {
        skipRequest++;

        skipButton.GetComponentInChildren<UnityEngine.UI.Text>().text = $"SKIP {skipRequest}/2";

        if (skipRequest >= 2)
        {
            // Cancelling first keeps the timed call from raising the game-start event a second
            // time.
            CancelInvoke("VideoFinished");
            VideoFinished();
        }
    }
}
