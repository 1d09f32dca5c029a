/*
 * Plays menu music and one-shot menu effects through one scene instance reached via a lazy static
 * property, which finds the object and creates its clip table on first use. Start registers the
 * three inspector clips under string IDs, which later calls fetch for playback or lookup, and
 * subscribes to scene loads and volume events. Each scene load stops or resumes the music
 * according to the list of excluded scenes. Both sources take the stored volume scaled by
 * menuSoundsModifier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuSoundManager : MonoBehaviour
{
    public AudioClip BUTTON_CLICKED;
    public AudioClip KICK_PLAYER;
    public AudioClip PLAYER_JOINED_ROOM;
    public AudioSource menuMusicSource;
    public AudioSource menuSFXSsource;
    [Header("Scenes in which no menu music should be played")]
    public LoadingController.Scenes[] musicDisabledScenes;
    Dictionary<string, AudioClip> soundDictionary;
    OptionsModel audioOptions;
    [Range(0, 2)]
    public float menuSoundsModifier;

    static MenuSoundManager manager;
    public static MenuSoundManager instance
    {
        get
        {
            if (!manager)
            {
                manager = FindObjectOfType(typeof(MenuSoundManager)) as MenuSoundManager;
                manager.Init();
            }

            return manager;
        }
    }

    void Init()
    {
        if (soundDictionary == null)
        {
            soundDictionary = new Dictionary<string, AudioClip>();
        }
    }

    void Start()
    {
        // Reading the property makes sure the table exists before the clips are added below.
        _ = instance;

        SceneManager.sceneLoaded += OnSceneLoaded;
        EventManager.StartListening("optionsMusicVolumeChanged", UpdateMusicVolume);
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateSFXVolume);

        audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        // The effects source holds the effects volume from the start; UpdateSFXVolume keeps it current.
        menuSFXSsource.volume = audioOptions.GetSoundFXVolume() * menuSoundsModifier;

        AddSound("menuButtonClicked", BUTTON_CLICKED);
        AddSound("menuKickPlayer", KICK_PLAYER);
        AddSound("menuPlayerJoinedRoom", PLAYER_JOINED_ROOM);
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        EventManager.StopListening("optionsMusicVolumeChanged", UpdateMusicVolume);
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateSFXVolume);
    }

    void UpdateMusicVolume(object[] volume)
    {
        menuMusicSource.volume = (float)volume[0] * menuSoundsModifier;
    }

    void UpdateSFXVolume(object[] volume)
    {
        menuSFXSsource.volume = (float)volume[0] * menuSoundsModifier;
    }

    public static void AddSound(string ID, AudioClip clip)
    {
        // Null clips are skipped, and adding an ID twice throws, because the dictionary rejects
        // duplicate keys.
        if (clip != null) instance.soundDictionary.Add(ID, clip);
    }

    public static void PlayMenuSoundFX(string ID)
    {
        // An unregistered ID plays nothing.
        if (instance.soundDictionary.ContainsKey(ID))
        {
            instance.menuSFXSsource.PlayOneShot(instance.soundDictionary[ID]);
        }
    }

    public static AudioClip GetSound(string ID)
    {
        // Unlike PlayMenuSoundFX, an unregistered ID throws here.
        return instance.soundDictionary[ID];
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        bool soundEnabled = true;

        for (int i = 0; i < musicDisabledScenes.Length; i++)
        {
            // Scene build indices are compared with the enum values cast to int, so the enum must
            // follow the build order.
            if (scene.buildIndex == (int)musicDisabledScenes[i])
            {
                menuMusicSource.Stop();
                soundEnabled = false;
            }
        }

        // After a match the music is already stopped, so this call only matters for allowed
        // scenes, where it restarts music that isn't playing.
        ToggleMenuBackgroundMusic(soundEnabled);
    }

    public static void ToggleMenuBackgroundMusic(bool state)
    {
        if (instance.menuMusicSource == null) return;

        if (state && !instance.menuMusicSource.isPlaying)
        {
            // The volume is reloaded from the options model on each restart.
            instance.menuMusicSource.volume = instance.audioOptions.GetMusicVolume() * instance.menuSoundsModifier;
            instance.menuMusicSource.Play();
        }
        else if (!state && instance.menuMusicSource.isPlaying)
        {
            instance.menuMusicSource.Stop();
        }
    }
}

public class MenuSoundTypes
{
    /// <summary>
    /// These strings match the IDs registered in Start.
    /// </summary>
    public const string BUTTON_CLICKED = "menuButtonClicked";
    public const string KICK_PLAYER = "menuKickPlayer";
    public const string PLAYER_JOINED_ROOM = "menuPlayerJoinedRoom";
}
