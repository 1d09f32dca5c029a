/*
 * Plays background music between puzzles on one AudioSource. A dedicated event starts the first
 * looping track. When a puzzle soundtrack starts, the roaming music fades out over 2 seconds; when
 * that soundtrack ends, the roaming track configured for the same puzzle type fades in. The
 * started and ended event names equal those BaseSoundtrackController raises, which carry the
 * PuzzleTypes used for the lookup.
 */
using UnityEngine;

public class RoamingMusicController : MonoBehaviour
{
    [Header("Track To Play On Start up")] 
    public AudioClip firstRoamingTrack;
    
    [Header("Audiosource for Roaming tracks")] 
    public AudioSource roamingAudioSource;

    [Header("Roaming audio clip(s). Track will play after selected puzzle")]
    public RoamingTrackModel[] roamingTracks;

    private OptionsModel audioOptions;

    private void Start()
    {
        EventManager.StartListening("soundPuzzleSoundtrackStarted", MuteRoamingMusic);
        EventManager.StartListening("soundPuzzleSoundtrackEnded", StartRoamingMusic);
        EventManager.StartListening("optionsMusicVolumeChanged", UpdateMusicVolume);
        EventManager.StartListening(SoundEventTypes.PLAY_FIRST_ROAMING_TRACK, StartFirstTrack);

        audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
    }

    private void OnDestroy()
    {
        EventManager.StopListening("soundPuzzleSoundtrackStarted", MuteRoamingMusic);
        EventManager.StopListening("soundPuzzleSoundtrackEnded", StartRoamingMusic);
        EventManager.StopListening("optionsMusicVolumeChanged", UpdateMusicVolume);
        EventManager.StopListening(SoundEventTypes.PLAY_FIRST_ROAMING_TRACK, StartFirstTrack);
    }

    private void StartFirstTrack(object[] obj)
    {
        roamingAudioSource.loop = true;
        roamingAudioSource.clip = firstRoamingTrack;
        roamingAudioSource.volume = audioOptions.GetMusicVolume();

        StartCoroutine(AudioFading.FadeIn(roamingAudioSource, 1f));
    }

    private void MuteRoamingMusic(object[] puzzleIndex)
    {
        StartCoroutine(AudioFading.FadeOut(roamingAudioSource, 2f));
    }
    
    private void StartRoamingMusic(object[] puzzleIndex)
    {
        // Every matching entry restarts the source; if none matches, the music stays faded out.
        for (int i = 0; i < roamingTracks.Length; i++)
        {
            if (roamingTracks[i].puzzleType == (PuzzleTypes) puzzleIndex[0])
            {
                roamingAudioSource.loop = roamingTracks[i].shouldLoop;
                roamingAudioSource.clip = roamingTracks[i].audioClip;
                roamingAudioSource.volume = audioOptions.GetMusicVolume();

                StartCoroutine(AudioFading.FadeIn(roamingAudioSource, 2f));
            }
        }
    }

    private void UpdateMusicVolume(object[] value)
    {
        // Applied whether or not music is playing; each start also reads the options volume again.
        roamingAudioSource.volume = (float) value[0];
    }
}
