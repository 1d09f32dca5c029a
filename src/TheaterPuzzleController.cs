/*
 * Runs the theater puzzle as a series of scenes. Each press of the play button while the puzzle
 * runs checks the current scene's solution model. A correct setup plays that scene's clip and
 * advances to the next scene, broadcasting the scene start and enabling that scene's objects. A
 * wrong setup counts as a failure and ends perfect play. After the last scene, the final line
 * plays, and RPCs open the trap doors and award achievements on every client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TheaterPuzzleController : BasePuzzleController {

    public TheaterSceneSolutionBaseModel[] sceneSolutions;
    public AudioClip[] onSceneSetCorrectAudioClip;
    public AudioSource theaterAudioSource;
    public AudioClip theaterIntroSentence;
    public TrapDoorView[] trapDoorsToOpenOnPuzzleFinished;
    public GameObject[] activeGameObjectsPerScene;
    public AudioClip lastLine;
    private int currentSceneIndex;
    private OptionsModel optionsModel;
    /// <summary>
    /// Cleared by the first wrong setup and never set back, so it stays true only if every check on
    /// this client passed.
    /// </summary>
    private bool perfectPlay = true;
    /// <summary>
    /// Fetched in RegisterListeners, as is optionsModel; TheaterAchievementsUnlocked needs it set.
    /// </summary>
    private PlayerInfoModel pModel;

    protected override void CheckSolution() {
        if (sceneSolutions[currentSceneIndex].CheckSolution()) {
            PlayTheaterScenePlayingSound(currentSceneIndex);
            currentSceneIndex++;
            // Example with five solution models: a correct scene at index 4 raises the index to 5,
            // which ends the puzzle; earlier scenes continue.
            if (currentSceneIndex >= sceneSolutions.Length) {
                OnPuzzleSolved();
            } else {
                // Scene objects are switched only here and in StartPuzzle; SceneProp resets prop
                // positions when it receives this event.
                EventManager.TriggerEvent(TheaterEventTypes.START_THEATER_SCENE, currentSceneIndex);
                EnableSceneGameObjects(currentSceneIndex);
            }
        } else {
            OnPuzzleFail();
        }
    }

    void PlayTheaterBackgroundSound() {
        EventManager.TriggerEvent("soundDempenPuzzleAudio", false);
    }

    void PlayTheaterScenePlayingSound(int sceneIndex) {
        // Scenes with no clip play nothing and leave the puzzle audio undamped.
        if(onSceneSetCorrectAudioClip[sceneIndex] != null) {
            EventManager.TriggerEvent("soundDempenPuzzleAudio", true, 0.5f);
            theaterAudioSource.Stop();
            theaterAudioSource.clip = onSceneSetCorrectAudioClip[sceneIndex];
            theaterAudioSource.Play();
            // Undamps the puzzle audio once the clip has finished.
            Invoke("PlayTheaterBackgroundSound", theaterAudioSource.clip.length);
        }
    }

    void PlayTheaterIntroSound() {
        EventManager.TriggerEvent("soundDempenPuzzleAudio", true, 0.5f);
        theaterAudioSource.Stop();
        theaterAudioSource.clip = theaterIntroSentence;
        theaterAudioSource.Play();
        Invoke("PlayTheaterBackgroundSound", theaterIntroSentence.length);        
    }


    protected override void OnPuzzleFail() {
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_FAILS");
        perfectPlay = false;
    }

    protected override void OnPuzzleSolved() {
        // Waits for the clip now in theaterAudioSource, which is the final scene's clip when that
        // scene has one.
        StartCoroutine("PlayLastLine");        
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", PuzzleTypes.THEATER);
        GetComponent<PhotonView>().RPC("OpenTrapDoorsTheaterPuzzleRPC", PhotonTargets.All);
        // Set after the RPCs are sent; OnScenePlayButtonClicked checks it and ignores further
        // presses.
        puzzleFinished = true;

        // Achievements
        GetComponent<PhotonView>().RPC("TheaterAchievementsUnlocked", PhotonTargets.All);        
    }

    /// <summary>
    /// Runs on every client; each one reports its own perfectPlay and awards a role-specific
    /// achievement.
    /// </summary>
    [PunRPC]
    void TheaterAchievementsUnlocked() {
        // Achievements        
        if(pModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE) {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "THEATER_PUZZLE_ROAM");
        } else {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "THEATER_PUZZLE_STUDY");
        }

        if (perfectPlay) {
            EventManager.TriggerEvent("ACHIEVEMENT_UNLOCKED", "PERFECT_PLAY_THEATER_PUZZLE");
        }

        EventManager.TriggerEvent("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", perfectPlay, true);
    }

    IEnumerator PlayLastLine() {
        yield return new WaitForSeconds(theaterAudioSource.clip.length + 0.5f);
        theaterAudioSource.Stop();
        theaterAudioSource.clip = lastLine;
        theaterAudioSource.Play();
    }

    [PunRPC]
    void OpenTrapDoorsTheaterPuzzleRPC() {
        foreach (TrapDoorView trapDoor in trapDoorsToOpenOnPuzzleFinished) {
            EventManager.TriggerEvent("INTERACTION_TRAP_DOOR_UNLOCK", trapDoor.photonView.viewID);
        }
    }

    protected override void RegisterListeners() {
        EventManager.StartListening(TheaterEventTypes.PLAY_SCENE_BUTTON_CLICKED, OnScenePlayButtonClicked);
        EventManager.StartListening(TheaterEventTypes.THEATER_INTRO, OnTheaterIntro);
        EventManager.StartListening("optionsSFXVolumeChanged", OnSoundFXVolumeChanged);
        pModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
        optionsModel = (OptionsModel)ModelManager.instance.GetModel("OptionsModel");
        theaterAudioSource.volume = optionsModel.GetSoundFXVolume();
        theaterAudioSource.loop = false;
    }

    protected override void RemoveListeners() {
        EventManager.StopListening(TheaterEventTypes.PLAY_SCENE_BUTTON_CLICKED, OnScenePlayButtonClicked);
        EventManager.StopListening(TheaterEventTypes.THEATER_INTRO, OnTheaterIntro);
        EventManager.StopListening("optionsSFXVolumeChanged", OnSoundFXVolumeChanged);
    }

    void OnSoundFXVolumeChanged(object[] arg) {
        theaterAudioSource.volume = (float) arg[0];
    }

    void OnTheaterIntro(object[] arg0) {
        PlayTheaterIntroSound();
    }

    void OnScenePlayButtonClicked(params object[] arg0) {
        if(puzzleStarted && !puzzleFinished) {
            CheckSolution();
        }
    }

    void EnableSceneGameObjects(int sceneIndex) {
        for(int i = 0; i < activeGameObjectsPerScene.Length; i++) {
            // Only the entry at sceneIndex stays active: with 5 entries and scene 2, entries 0, 1,
            // 3 and 4 are deactivated. An index past the end deactivates them all.
            activeGameObjectsPerScene[i].SetActive( i == sceneIndex );
        }
    }

    protected override void StartPuzzle(GameObject playerThatTriggeredIt) {
        // Both strings match the TheaterEventTypes constants START_THEATER_SCENE and
        // ACTIVATE_THEATER_PUPPET; the puppet receives the puzzle time.
        EventManager.TriggerEvent("THEATER_PUZZLE_START_THEATER_SCENE", currentSceneIndex);
        EventManager.TriggerEvent("THEATER_PUZZLE_ACTIVATE_THEATER_PUPPET", puzzleTimeInSeconds);
        puzzleStarted = true;
        EnableSceneGameObjects(currentSceneIndex);

        GameOverModel gModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        // The cause of death is set and saved as soon as the puzzle starts.
        gModel.SetCauseOfDeath("The marionette finished the scene");
        ModelManager.instance.SaveData();
    }

	
}
