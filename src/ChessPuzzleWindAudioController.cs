/*
 * Crossfades the calm, storm and inside ambient loops, plus a generator source, in response to
 * puzzle events. Solving DUNGEON starts the calm and inside loops. The first snow-intensity event
 * swaps calm for storm. Solving CHESS swaps storm back to calm. Stepping on the SPIKES start slab
 * fades out the calm, generator and inside sources, then disables all four sources. Each loop
 * takes its volume from OptionsModel when it starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class ChessPuzzleWindAudioController : MonoBehaviour {
	[Header("Extra - Gen Audio")]
	public AudioSource generatorSource;
	[Space(10f)]
	public AudioClip audioClipCalm;
	public AudioClip audioClipStorm;
	public AudioClip audioClipInside;
	public AudioSource audioCalm;
	public AudioSource audioStorm;
	public AudioSource audioInside;

	OptionsModel audioSettings;
	/// <summary>
	/// Latches on the first snow-intensity event and is never cleared, so the storm starts once.
	/// </summary>
	bool stormActivated;

    private void Start() {
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", StartAudioCalm);
        EventManager.StartListening("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", StopAllAudio);
        EventManager.StartListening("CHESS_PUZZLE_SET_SNOW_PARTICLE_INTENSITY", StartStormAudio);
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);

        audioSettings = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;

    }

    private void OnDestroy()
    {
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", StartAudioCalm);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", StopAllAudio);
        EventManager.StopListening("CHESS_PUZZLE_SET_SNOW_PARTICLE_INTENSITY", StartStormAudio);
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
    }

    private void UpdateVolume(object[] volume)
    {
        // The payload's first element must be a float; only the calm and storm sources follow it.
        audioCalm.volume = (float)volume[0];
        audioStorm.volume = (float)volume[0];
    }


    private void StartAudioCalm(object[] puzzleType)
    {
        if ((PuzzleTypes) puzzleType[0] == PuzzleTypes.DUNGEON) {

            // The DUNGEON branch raises the soundtrack-started event without a payload.
            EventManager.TriggerEvent("soundPuzzleSoundtrackStarted");

            //Calm
            audioCalm.clip = audioClipCalm;
            audioCalm.volume = audioSettings.GetSoundFXVolume();
            audioCalm.loop = true;
            StartCoroutine(AudioFading.FadeIn(audioCalm, 4));

            //Inside
            audioInside.clip = audioClipInside;
            audioInside.volume = audioSettings.GetSoundFXVolume();
            audioInside.loop = true;
            StartCoroutine(AudioFading.FadeIn(audioInside, 4));
        }
        else if ((PuzzleTypes)puzzleType[0] == PuzzleTypes.CHESS) {

            // The CHESS branch passes the puzzle type on to the soundtrack-ended listeners.
            EventManager.TriggerEvent("soundPuzzleSoundtrackEnded", new object[]{puzzleType[0]});

            //Calm
            audioCalm.clip = audioClipCalm;
            audioCalm.volume = audioSettings.GetSoundFXVolume();
            audioCalm.loop = true;
            StartCoroutine(AudioFading.FadeIn(audioCalm, 2));

            //Storm
            StartCoroutine(AudioFading.FadeOut(audioStorm, 2));
        }
    }

    private void StartStormAudio(object[] obj)
    {
        if(stormActivated) return;

        stormActivated = true;

        //Storm
        audioStorm.clip = audioClipStorm;
        audioStorm.volume = audioSettings.GetSoundFXVolume();
        audioStorm.loop = true;
        StartCoroutine(AudioFading.FadeIn(audioStorm, 2));

        //Calm
        StartCoroutine(AudioFading.FadeOut(audioCalm, 2));
    }
    private void StopAllAudio(object[] puzzleType)
    {
        if ((PuzzleTypes)puzzleType[0] == PuzzleTypes.SPIKES) {
            StartCoroutine(AudioFading.FadeOut(audioCalm, 2));
            StartCoroutine(AudioFading.FadeOut(generatorSource, 2));

            StartCoroutine(AudioFading.FadeOut(audioInside, 2));

            // Invoked by name, so renaming DisableAudioSources stops this call without any compile
            // error.
            Invoke("DisableAudioSources", 3);
        }
    }
    void DisableAudioSources()
    {
        generatorSource.enabled = false;
        audioCalm.enabled = false;
        // The storm source is disabled too, though it is not faded here.
        audioStorm.enabled = false;
        audioInside.enabled = false;
    }

}
