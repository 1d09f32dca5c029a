/*
 * Builds sound, ambience, level-streaming, camera-effect and auto-quality scenes in code, then
 * drives each one the way the running game would. A scene is pushed through EventManager events,
 * trigger messages and key presses, and the engine loop is advanced frame by frame or for a span
 * of simulated seconds. SoundScene collects the shared setup: components whose fields are filled
 * before Awake, short silent clips, player colliders owned by this client or by the partner, and
 * option sliders that both store a volume and broadcast the change. Every test calls Hub() before
 * it touches any model or event. The assertions then read back each audio source's clip, play
 * state, loop flag and volume, and the lists of clips played at a point or as one-shots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Managers.SoundtrackManagement;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>What the scenes of the sound, ambience, level, camera and quality tests hold, built as the engine would: fields set before Awake.</summary>
static class SoundScene
{
    /// <summary>
    /// The object is deactivated before AddComponent, so Awake cannot run until setup has filled
    /// the fields. Reactivating it then runs Awake and OnEnable with the values in place, which
    /// matches how the engine treats serialized fields.
    /// </summary>
    public static T Build<T>(string name, Action<T> setup) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        return component;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        // AudioClip.Create takes a sample count, a channel count and a frequency, so at 1000 Hz in
        // mono a clip lasts exactly the given seconds. For example, 1.5 seconds gives 1500
        // samples. The int cast drops any fraction below a millisecond.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    public static AudioSource Source(string name)
    {
        return new GameObject(name).AddComponent<AudioSource>();
    }

    public static OptionsModel Options()
    {
        // The model registered under OptionsModel.ID is cast to OptionsModel; the sliders below
        // write volumes into this shared instance.
        return (OptionsModel)ModelManager.instance.GetModel(OptionsModel.ID);
    }

    /// <summary>A player's collider: the local player's own, or the partner's.</summary>
    public static GameObject Player(bool local)
    {
        var go = new GameObject("Player");
        go.tag = "Player";
        go.AddComponent<BoxCollider>();
        // Ownership of the view tells the two players apart: the local player's id for this
        // client's own collider, and id 2 for the partner's. Triggers that react only to the local
        // player use this to ignore the partner.
        go.AddComponent<PhotonView>().TransferOwnership(local ? PhotonNetwork.player.ID : 2);
        return go;
    }

    public static void Touch(MonoBehaviour trigger, GameObject other, string message = "OnTriggerEnter")
    {
        // The collider is passed as the only argument, as the physics engine would pass it. The
        // message defaults to OnTriggerEnter, and callers name OnTriggerExit or OnTriggerStay when
        // they need those.
        EngineLoop.Call(trigger, message, new object[] { other.GetComponent<Collider>() });
    }

    /// <summary>What the audio options panel does when its sliders move.</summary>
    public static void MusicSlider(float value)
    {
        // The option is stored before the event is raised, so any listener that reads the options
        // model during the event already sees the new value. The event also carries the value
        // itself.
        Options().SetMusicVolume(value);
        EventManager.TriggerEvent("optionsMusicVolumeChanged", value);
    }

    public static void EffectsSlider(float value)
    {
        Options().SetSoundFXVolume(value);
        EventManager.TriggerEvent("optionsSFXVolumeChanged", value);
    }
}

public class SoundTests : GameTest
{
    [Fact]
    public void RoamingMusicGivesWayToThePuzzleSoundtrackAtTheMusicVolume()
    {
        Hub();
        // A 30-second hieroglyph soundtrack, plus two 60-second roaming tracks: one for the start
        // of the game and one for after the hieroglyph puzzle ends.
        AudioClip first = SoundScene.Clip("first", 60), hieroglyph = SoundScene.Clip("hieroglyph", 30);
        AudioClip afterHieroglyph = SoundScene.Clip("afterHieroglyph", 60);
        AudioSource roamingSource = SoundScene.Source("Roaming"), puzzleSource = SoundScene.Source("PuzzleMusic");
        // The water and theater controllers share this one source, so a single assertion checks
        // that neither soundtrack began when the hieroglyph puzzle started.
        AudioSource otherSource = SoundScene.Source("OtherMusic");
        var roaming = new GameObject("RoamingMusic").AddComponent<RoamingMusicController>();
        roaming.firstRoamingTrack = first;
        roaming.roamingAudioSource = roamingSource;
        // The roaming controller picks this looping track once a puzzle of type HIEROGLYPH has
        // ended.
        roaming.roamingTracks = new[] { new RoamingTrackModel { puzzleType = PuzzleTypes.HIEROGLYPH, audioClip = afterHieroglyph, shouldLoop = true } };
        var music = new GameObject("HieroglyphMusic").AddComponent<HieroglyphSoundtrackController>();
        music.audioSourceOfPuzzle = puzzleSource;
        music.soundtracksOfPuzzles = new[] { new SoundtrackModel { puzzleType = PuzzleTypes.HIEROGLYPH, audioClip = new[] { hieroglyph }, shouldLoop = true } };
        var water = new GameObject("WaterMusic").AddComponent<WaterPuzzleSoundtrackController>();
        water.audioSourceOfPuzzle = otherSource;
        water.soundtracksOfPuzzles = new[] { new SoundtrackModel { puzzleType = PuzzleTypes.WATER, audioClip = new[] { SoundScene.Clip("water", 30) } } };
        var theater = new GameObject("TheaterMusic").AddComponent<TheaterPuzzleSoundtrackController>();
        theater.audioSourceOfPuzzle = otherSource;
        theater.soundtracksOfPuzzles = new[] { new SoundtrackModel { puzzleType = PuzzleTypes.THEATER, audioClip = new[] { SoundScene.Clip("theater", 30) } } };
        // One frame lets every controller run its first update before any event is raised.
        EngineLoop.Frame();

        // GameSceneController, half a second after the game starts.
        EventManager.TriggerEvent("soundPlayFirstRoamingTrack");
        // 1.1 seconds is long enough for the first roaming track to finish fading in. It should
        // then loop at 0.25, the music volume the options start with.
        EngineLoop.RunFor(1.1f);
        Assert.Same(first, roamingSource.clip);
        Assert.True(roamingSource.isPlaying && roamingSource.loop);
        Assert.Equal(0.25f, roamingSource.volume, 3);

        // GameSceneController hands on a start slab's puzzle as an int.
        EventManager.TriggerEvent("PUZZLE_EVENT_NEW_PUZZLE_STARTED", (int)PuzzleTypes.HIEROGLYPH);
        // After ten frames the puzzle track is still fading in: its volume is above 0.01 but below
        // its 0.25 target.
        EngineLoop.Frames(10);
        Assert.InRange(puzzleSource.volume, 0.01f, 0.2f);
        // Another 2.1 seconds finishes the crossfade, by which point the roaming source has
        // stopped.
        EngineLoop.RunFor(2.1f);
        Assert.Same(hieroglyph, puzzleSource.clip);
        Assert.True(puzzleSource.isPlaying && puzzleSource.loop);
        Assert.Equal(0.25f, puzzleSource.volume, 3);
        Assert.False(roamingSource.isPlaying);
        Assert.False(otherSource.isPlaying);

        // While a puzzle track plays, moving the music slider changes its volume at once, with no
        // fade.
        SoundScene.MusicSlider(0.4f);
        Assert.Equal(0.4f, puzzleSource.volume, 3);

        // The end event carries the same int as the start event.
        EventManager.TriggerEvent("PUZZLE_EVENT_PUZZLE_HAS_ENDED", (int)PuzzleTypes.HIEROGLYPH);
        EngineLoop.RunFor(2.1f);
        Assert.False(puzzleSource.isPlaying);
        // The roaming source resumes with the track mapped to the hieroglyph puzzle, at the
        // current music volume of 0.4.
        Assert.Same(afterHieroglyph, roamingSource.clip);
        Assert.True(roamingSource.isPlaying);
        Assert.Equal(0.4f, roamingSource.volume, 3);

        // The ended soundtrack no longer follows the option.
        SoundScene.MusicSlider(0.3f);
        // The faded-out puzzle source stays at 0 when the slider moves to 0.3; only the roaming
        // source follows the new value.
        Assert.Equal(0f, puzzleSource.volume);
        Assert.Equal(0.3f, roamingSource.volume, 3);
    }

    [Fact]
    public void SharedClipsPlayAtTheTorchAndIn2DAtTheEffectsVolume()
    {
        Hub();
        var sounds = new GameObject("Sounds");
        var clips = sounds.AddComponent<SoundEffectTypes>();
        clips.LIT_TORCH = SoundScene.Clip("lit", 1);
        clips.EXTINGUISH_TORCH = SoundScene.Clip("extinguish", 1);
        clips.PUZZLE_SOLVED = SoundScene.Clip("solved", 2);
        // OneShotAudioManager shares its object with SoundEffectTypes, whose clips the torch
        // plays.
        sounds.AddComponent<OneShotAudioManager>();
        AudioSource flatSource = SoundScene.Source("2DAudio");
        // This controller plays clips raised with the soundPLAY_2D_AUDIO event on a non-positional
        // source.
        flatSource.gameObject.AddComponent<OneShot2DAudioController>().audioSource = flatSource;
        AudioSource hum = SoundScene.Source("Hum");
        // The updater keeps this source's volume equal to the effects option: 0.25 at first, then
        // 0.6 after the slider moves.
        hum.gameObject.AddComponent<SoundEffectVolumeUpdater>();
        // The torch is built with its fields set before Awake, so it starts with its flames and
        // light switched off. It can be reached from up to 3 metres away.
        var torch = SoundScene.Build<InteractableTorches>("Torch", t =>
        {
            t.particles = new GameObject("Flames");
            t.torchLight = new GameObject("TorchLight");
            t.interactionDistance = 3f;
        });
        torch.gameObject.AddComponent<BoxCollider>();
        // The camera sits at (0,1,0) and faces +z, so the torch at (0,1,2) is 2 metres straight
        // ahead. That is inside both the torch's 3-metre limit and the player's 10-metre limit.
        torch.transform.position = new Vector3(0f, 1f, 2f);

        // The local player looks at the torch from two metres.
        var eyes = new GameObject("PlayerCamera").AddComponent<Camera>();
        eyes.transform.position = new Vector3(0f, 1f, 0f);
        SoundScene.Build<PlayerInteraction>("PlayerBody", p =>
        {
            p.camera = eyes;
            p.maxInteractionDistance = 10f;
        });
        EngineLoop.Frame();
        Assert.False(torch.particles.activeSelf);
        Assert.Equal(0.25f, hum.volume);

        // Press, frame, release, frame counts as a single interaction, so the torch lights once.
        // The next press, after the release, puts it out.
        EngineLoop.PressKey(KeyCode.E);
        EngineLoop.Frame();
        EngineLoop.ReleaseKey(KeyCode.E);
        EngineLoop.Frame();
        Assert.True(torch.particles.activeSelf && torch.torchLight.activeSelf);
        EngineLoop.PressKey(KeyCode.E);
        EngineLoop.Frame();
        Assert.False(torch.particles.activeSelf || torch.torchLight.activeSelf);
        // PlayedAtPoint records each clip played at a world position, in order: lighting first,
        // then putting out.
        Assert.Equal(new[] { clips.LIT_TORCH, clips.EXTINGUISH_TORCH }, AudioSource.PlayedAtPoint.Select(p => p.clip));
        // Both clips are played at the torch's position, at the effects volume of 0.25 that
        // applied at the time.
        Assert.All(AudioSource.PlayedAtPoint, p => Assert.Equal((0.25f, torch.transform.position), (p.volume, p.position)));

        SoundScene.EffectsSlider(0.6f);
        Assert.Equal(0.6f, hum.volume);
        // PlayerController, when the partner's puzzle is solved.
        EventManager.TriggerEvent("soundPLAY_2D_AUDIO", new object[] { SoundEffectTypes.instance.PUZZLE_SOLVED });
        // The event argument is an object array whose first element is the clip; the 2D source
        // takes that clip and plays it at the new effects volume.
        Assert.Same(clips.PUZZLE_SOLVED, flatSource.clip);
        Assert.True(flatSource.isPlaying);
        Assert.Equal(0.6f, flatSource.volume);
        // A null clip is ignored, and the source keeps the clip it last played.
        EventManager.TriggerEvent("soundPLAY_2D_AUDIO", new object[] { null });
        Assert.Same(clips.PUZZLE_SOLVED, flatSource.clip);

        // A source from the Resources prefab at a point under a parent, its clip set but not played.
        var prefab = new GameObject("AudioSourcePrefab");
        prefab.AddComponent<AudioSource>();
        // Registering the prefab under this path lets the manager load it from Resources.
        Resources.Register("Prefabs/AudioSourcePrefab", prefab);
        // The created source is parented under the torch and placed at the given world point. Its
        // clip is set but it is not started; playing it is left to the caller.
        AudioSource made = OneShotAudioManager.instance.CreateAudioSourceOnLocation(clips.LIT_TORCH, new Vector3(3f, 0f, 1f), torch.gameObject);
        Assert.Same(torch.transform, made.transform.parent);
        Assert.Equal((new Vector3(3f, 0f, 1f), clips.LIT_TORCH, false), (made.transform.position, made.clip, made.isPlaying));
    }

    [Fact]
    public void APlayerEnteringPlaysTheTriggerSoundOnceThenTheTriggerGoesOff()
    {
        Hub();
        AudioSource source = SoundScene.Source("Creak");
        var trigger = new GameObject("CreakTrigger").AddComponent<SoundOnTriggerEnter>();
        trigger.audioSource = source;
        trigger.audioClip = SoundScene.Clip("creak", 1.5f);
        EngineLoop.Frame();

        var crate = new GameObject("Crate");
        crate.AddComponent<BoxCollider>();
        // The crate's collider has no Player tag, so the trigger does not react to it.
        SoundScene.Touch(trigger, crate);
        Assert.False(source.isPlaying);
        // The slider moves before the player enters, and the sound plays at 0.5. This shows the
        // volume is read when the sound starts.
        SoundScene.EffectsSlider(0.5f);
        // The partner's collider also sets the sound off, so this trigger does not check
        // ownership.
        SoundScene.Touch(trigger, SoundScene.Player(false));
        Assert.True(source.isPlaying);
        Assert.Equal(0.5f, source.volume);

        // 1.6 seconds is longer than the 1.5-second clip. Once the clip has finished, the
        // trigger's own object is deactivated, so it can never play again.
        EngineLoop.RunFor(1.6f);
        Assert.False(source.isPlaying);
        Assert.False(trigger.gameObject.activeSelf);
    }

    /// <summary>
    /// Each list holds a single clip, so the random choice always gives the same clip. The sources
    /// are handed over as GameObjects, and the util reads their AudioSource from them.
    /// </summary>
    static AdvancedSoundOnTriggerUtil Whisper(out AudioSource primary, out AudioSource followUp)
    {
        primary = SoundScene.Source("Whisper");
        followUp = SoundScene.Source("Scream");
        var util = new GameObject("WhisperTrigger").AddComponent<AdvancedSoundOnTriggerUtil>();
        util.randomAudioSource = primary.gameObject;
        util.randomAudioClips = new[] { SoundScene.Clip("whisper", 1) };
        util.randomFollowUpAudioSource = followUp.gameObject;
        util.followUpAudioClips = new[] { SoundScene.Clip("scream", 1) };
        return util;
    }

    [Fact]
    public void TheFollowUpSoundWaitsForItsDelayAfterTheFirst()
    {
        Hub();
        AudioSource primary, followUp;
        AdvancedSoundOnTriggerUtil util = Whisper(out primary, out followUp);
        util.state = AdvancedSoundOnTriggerUtil.State.TriggerBased;
        util.hasFollowUp = true;
        // Setting the minimum and maximum to the same value fixes the random follow-up delay at
        // exactly 4 seconds.
        util.minTimeBeforeFollowUpAudio = 4f;
        util.maxTimeBeforeFollowUpAudio = 4f;
        EngineLoop.Frame();

        SoundScene.Touch(util, SoundScene.Player(true));
        // PlayedOneShots records each PlayOneShot call with its volume scale. The loudness heard
        // is the source volume times that scale, which comes to 0.25 here.
        Assert.Single(primary.PlayedOneShots);
        Assert.Equal(0.25f, primary.volume * primary.PlayedOneShots[0].volume);
        // The slider moves between the two sounds, and the follow-up plays at 0.5, so its volume
        // is read when it plays.
        SoundScene.EffectsSlider(0.5f);
        // The first clip ends after a second; the delay, counted from its start, is not over.
        EngineLoop.RunFor(2.5f);
        Assert.Empty(followUp.PlayedOneShots);
        // 2.5 + 1.5 brings the elapsed time to 4 seconds after the first sound started, and the
        // follow-up then plays once.
        EngineLoop.RunFor(1.5f);
        Assert.Single(followUp.PlayedOneShots);
        Assert.Equal(0.5f, followUp.volume * followUp.PlayedOneShots[0].volume);

        // A second entry plays nothing: in trigger mode the pair plays a single time.
        SoundScene.Touch(util, SoundScene.Player(true));
        EngineLoop.RunFor(5f);
        Assert.Single(primary.PlayedOneShots);
        Assert.Single(followUp.PlayedOneShots);
    }

    [Fact]
    public void ATimedSoundCountsFromTheFirstEntryAndPlaysAgainForEachReset()
    {
        Hub();
        AudioSource primary, followUp;
        AdvancedSoundOnTriggerUtil util = Whisper(out primary, out followUp);
        util.state = AdvancedSoundOnTriggerUtil.State.TimeBased;
        util.minTimeBeforeAudio = 2f;
        util.maxTimeBeforeAudio = 2f;
        util.shouldPrimaryReset = true;
        util.timeBeforeReset = 3f;
        // One reset allowed for the primary sound and one for the follow-up: at most two plays of
        // each.
        util.amountOfTimesItShouldReset = 1;
        util.hasFollowUp = true;
        util.shouldFollowUpReset = true;
        util.amountOfTimesFollowUpShouldReset = 1;
        // Five seconds pass with nobody inside and nothing plays, so the timer does not start
        // until a player enters.
        EngineLoop.RunFor(5f);
        Assert.Empty(primary.PlayedOneShots);

        // The partner's entry starts the timer, so this mode also ignores ownership.
        SoundScene.Touch(util, SoundScene.Player(false));
        EngineLoop.RunFor(1.9f);
        Assert.Empty(primary.PlayedOneShots);
        EngineLoop.RunFor(0.2f);
        // 1.9 seconds gives no sound and 2.1 gives one, which matches the fixed 2-second delay.
        Assert.Single(primary.PlayedOneShots);
        // The follow-up comes once after each primary play.
        EngineLoop.RunFor(1.5f);
        Assert.Single(followUp.PlayedOneShots);
        // By 7.3 seconds after entry, the primary has played a second time for its single reset.
        EngineLoop.RunFor(3.7f);
        Assert.Equal(2, primary.PlayedOneShots.Count);
        // Ten more seconds add nothing, because the allowed reset has been used up by both the
        // primary and the follow-up.
        EngineLoop.RunFor(10f);
        Assert.Equal(2, primary.PlayedOneShots.Count);
        Assert.Equal(2, followUp.PlayedOneShots.Count);
    }
}

public class AmbienceTests : GameTest
{
    [Fact]
    public void TheChessWindTurnsFromCalmToStormAndBackAndFallsSilentAtTheSpikes()
    {
        Hub();
        var wind = new GameObject("ChessWind").AddComponent<ChessPuzzleWindAudioController>();
        wind.audioClipCalm = SoundScene.Clip("calm", 20);
        wind.audioClipStorm = SoundScene.Clip("storm", 20);
        wind.audioClipInside = SoundScene.Clip("inside", 20);
        wind.audioCalm = SoundScene.Source("Calm");
        wind.audioStorm = SoundScene.Source("Storm");
        wind.audioInside = SoundScene.Source("Inside");
        // The generator loops on its own source. The spikes slab must later stop and disable it
        // along with the three wind sources.
        wind.generatorSource = SoundScene.Source("Generator");
        wind.generatorSource.clip = SoundScene.Clip("generator", 20);
        wind.generatorSource.loop = true;
        var dungeon = new GameObject("DungeonPuzzle");
        dungeon.AddComponent<PhotonView>();
        var puzzle = dungeon.AddComponent<DungeonPuzzleController>();
        puzzle.puzzleType = PuzzleTypes.DUNGEON;
        puzzle.doorsToOpen = new DoorView[0];
        // With no doors and an empty perfect solution, the dungeon puzzle needs only its end
        // trigger to count as solved.
        puzzle.perfectSolution = new MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE[0];
        var dungeonEnd = new GameObject("DungeonEnd").AddComponent<DungeonEndPuzzleTrigger>();
        EngineLoop.Frame();

        // The student leaving the dungeon solves it, and the first snow intensity follows at once.
        SoundScene.Touch(dungeonEnd, SoundScene.Player(true));
        // After the crossfade, the storm wind plays at the 0.25 effects volume and the calm wind
        // has stopped.
        EngineLoop.RunFor(2.1f);
        Assert.True(wind.audioStorm.isPlaying);
        Assert.Equal(0.25f, wind.audioStorm.volume, 3);
        Assert.False(wind.audioCalm.isPlaying);
        // The inside wind starts about 2 seconds after the storm, at the same volume.
        EngineLoop.RunFor(2f);
        Assert.True(wind.audioInside.isPlaying);
        Assert.Equal(0.25f, wind.audioInside.volume, 3);
        // The generator raises it again; the storm goes on as it was.
        EventManager.TriggerEvent("CHESS_PUZZLE_SET_SNOW_PARTICLE_INTENSITY", new object[] { 10f, PhotonNetwork.player.ID });
        // A second intensity while the storm already plays leaves its volume where it was.
        EngineLoop.Frame();
        Assert.Equal(0.25f, wind.audioStorm.volume, 3);

        SoundScene.EffectsSlider(0.5f);
        // Solving the chess puzzle fades back to the calm wind, which now uses the effects volume
        // of 0.5 set just before.
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", new object[] { PuzzleTypes.CHESS });
        EngineLoop.RunFor(2.1f);
        Assert.True(wind.audioCalm.isPlaying);
        Assert.Equal(0.5f, wind.audioCalm.volume, 3);
        Assert.False(wind.audioStorm.isPlaying);

        wind.generatorSource.Play();
        // Stepping onto the spikes start slab stops all four sources and disables them within 3.1
        // seconds, including the generator started just before.
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_STEPPED_ON_START_PUZZLE_SLAB", PuzzleTypes.SPIKES, SoundScene.Player(true));
        EngineLoop.RunFor(3.1f);
        foreach (AudioSource source in new[] { wind.audioCalm, wind.audioStorm, wind.audioInside, wind.generatorSource })
        {
            Assert.False(source.isPlaying || source.enabled);
        }
    }

    [Fact]
    public void TheFinalHallwayWindRisesOnceTheTheaterIsSolved()
    {
        Hub();
        var hallway = new GameObject("FinalHallway").AddComponent<FinalHallwayWindController>();
        hallway.windSource = SoundScene.Source("Wind");
        hallway.windClip = SoundScene.Clip("wind", 20);
        hallway.snowstorm = new GameObject("Snowstorm");
        hallway.snowstorm.SetActive(false);
        EngineLoop.Frame();

        // A solved event for any puzzle other than THEATER leaves the hallway silent and its
        // snowstorm off.
        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", PuzzleTypes.SPIKES);
        EngineLoop.Frame();
        Assert.False(hallway.snowstorm.activeSelf || hallway.windSource.isPlaying);

        EventManager.TriggerEvent("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", PuzzleTypes.THEATER);
        // The snowstorm turns on in the same call as the event, before any frame runs.
        Assert.True(hallway.snowstorm.activeSelf);
        EngineLoop.RunFor(1.5f);
        // Halfway through its rise, the wind volume lies between 0.1 and 0.15.
        Assert.InRange(hallway.windSource.volume, 0.1f, 0.15f);
        // The slider moved while the wind rises: the fade ends there.
        SoundScene.EffectsSlider(0.05f);
        EngineLoop.RunFor(2f);
        Assert.True(hallway.windSource.isPlaying && hallway.windSource.loop);
        // The fade ends exactly on the new slider value, with the wind looping.
        Assert.Equal(0.05f, hallway.windSource.volume);
    }

    [Fact]
    public void AZombieWalksByOnceWhenAPlayerEntersItsTrigger()
    {
        Hub();
        var model = new GameObject("Zombie");
        var agent = model.AddComponent<NavMeshAgent>();
        var animator = model.AddComponent<Animator>();
        var end = new GameObject("ZombieEnd").transform;
        end.position = new Vector3(12f, 0f, 0f);
        // Building with the fields set before Awake lets the controller hide the model and set the
        // agent's speed to 6 during its first frame.
        var zombie = SoundScene.Build<WalkingZombieController>("ZombieTrigger", z =>
        {
            z.destination = end;
            z.agent = agent;
            z.playerModel = model;
            z.playerAnimator = animator;
            z.animationForModel = WalkingZombieController.ANIMATION.WALK;
        });
        EngineLoop.Frame();
        Assert.False(model.activeSelf);
        Assert.Equal(6f, agent.speed);

        SoundScene.Touch(zombie, SoundScene.Player(false));
        Assert.True(model.activeSelf);
        // On entry the model is shown and the animator's state integer is set to the chosen
        // animation's value.
        Assert.Equal((int)WalkingZombieController.ANIMATION.WALK, animator.GetInteger("state"));
        EngineLoop.RunFor(1f);
        Assert.True(model.activeSelf);
        // At 6 metres a second toward x = 12, the zombie is near x = 6 after one second, so the
        // range 5 to 7 allows for acceleration and frame steps.
        Assert.InRange(model.transform.position.x, 5f, 7f);
        EngineLoop.RunFor(1.2f);
        Assert.False(model.activeSelf);
        // After 2.2 seconds in total it has reached x = 12 and its model is hidden again.
        Assert.Equal(12f, model.transform.position.x, 3);

        SoundScene.Touch(zombie, SoundScene.Player(true));
        // A later entry, even by the local player, does not bring the zombie back: it walks only
        // once.
        Assert.False(model.activeSelf);
    }
}

public class LevelTests : GameTest
{
    /// <summary>
    /// Creates three meshes set shown or hidden, then a model that switches them one at a time, 0.1
    /// seconds apart, built before Awake. The meshes are returned through the out parameter so the
    /// caller can read their states.
    /// </summary>
    static DynamicMeshModel Area(DynamicMeshArea area, bool shown, out GameObject[] meshes)
    {
        GameObject[] list = Enumerable.Range(0, 3).Select(i => new GameObject(area + " mesh " + i)).ToArray();
        foreach (GameObject mesh in list) mesh.SetActive(shown);
        meshes = list;
        return SoundScene.Build<DynamicMeshModel>(area.ToString(), m =>
        {
            m.area = area;
            m.linearMeshList = list;
            m.toggleInterval = 0.1f;
        });
    }

    static DynamicMeshTrigger AreaTrigger(params DynamicMeshArea[] areas)
    {
        var trigger = new GameObject("AreaTrigger").AddComponent<DynamicMeshTrigger>();
        trigger.areasToEnable = areas;
        return trigger;
    }

    [Fact]
    public void EnteringAnAreaShowsItsMeshesOneByOneAndHidesTheRest()
    {
        Hub();
        GameObject[] entrance, eyes;
        DynamicMeshModel entranceModel = Area(DynamicMeshArea.ENTRANCE, true, out entrance);
        DynamicMeshModel eyesModel = Area(DynamicMeshArea.EYES_PUZZLE, false, out eyes);
        new GameObject("DynamicMesh").AddComponent<DynamicMeshController>().meshAreas = new[] { entranceModel, eyesModel };
        DynamicMeshTrigger eyesTrigger = AreaTrigger(DynamicMeshArea.EYES_PUZZLE);
        var updates = new List<object[]>();
        // Records the arguments of each area-state update: the area first, then whether it ended
        // up shown.
        EventManager.StartListening("DYNAMIC_MESH_FILTER_AREA_STATE_UPDATED", updates.Add);
        EngineLoop.Frame();

        SoundScene.Touch(eyesTrigger, SoundScene.Player(false));
        EngineLoop.RunFor(1f);
        Assert.All(entrance, m => Assert.True(m.activeSelf));
        // The partner's entry changes nothing, not even after a second, and raises no update.
        Assert.Empty(updates);

        SoundScene.Touch(eyesTrigger, SoundScene.Player(true));
        EngineLoop.Frame(0.05f);
        // After 0.05 seconds one step has run in each area. Hiding starts from the last mesh and
        // showing from the first, giving (true, true, false) and (true, false, false).
        Assert.Equal(new[] { true, true, false }, entrance.Select(m => m.activeSelf));
        Assert.Equal(new[] { true, false, false }, eyes.Select(m => m.activeSelf));
        Assert.Equal(DynamicMeshModel.MeshState.ENABLING, eyesModel.GetMeshState());
        // 0.35 seconds in total covers three steps of 0.1, so both areas finish switching.
        EngineLoop.RunFor(0.3f);
        Assert.All(entrance, m => Assert.False(m.activeSelf));
        Assert.All(eyes, m => Assert.True(m.activeSelf));
        Assert.Equal(DynamicMeshModel.MeshState.DISABLED, entranceModel.GetMeshState());
        Assert.Equal(DynamicMeshModel.MeshState.ENABLED, eyesModel.GetMeshState());
        // Each area reports once, when its switch completes: ENTRANCE as hidden and EYES_PUZZLE as
        // shown.
        Assert.Equal(2, updates.Count);
        Assert.Contains(updates, u => (DynamicMeshArea)u[0] == DynamicMeshArea.ENTRANCE && !(bool)u[1]);
        Assert.Contains(updates, u => (DynamicMeshArea)u[0] == DynamicMeshArea.EYES_PUZZLE && (bool)u[1]);
    }

    [Fact]
    public void TurningBackHalfwayRestoresTheAreasFromWhereTheyStood()
    {
        Hub();
        GameObject[] entrance, eyes;
        DynamicMeshModel entranceModel = Area(DynamicMeshArea.ENTRANCE, true, out entrance);
        DynamicMeshModel eyesModel = Area(DynamicMeshArea.EYES_PUZZLE, false, out eyes);
        new GameObject("DynamicMesh").AddComponent<DynamicMeshController>().meshAreas = new[] { entranceModel, eyesModel };
        EngineLoop.Frame();

        SoundScene.Touch(AreaTrigger(DynamicMeshArea.EYES_PUZZLE), SoundScene.Player(true));
        EngineLoop.Frame(0.05f);
        // The entrance trigger fires while the eyes area is one step into showing. It reverses
        // both areas, showing the entrance in full and hiding every eyes mesh.
        SoundScene.Touch(AreaTrigger(DynamicMeshArea.ENTRANCE), SoundScene.Player(true));
        EngineLoop.RunFor(1f);
        Assert.All(entrance, m => Assert.True(m.activeSelf));
        Assert.All(eyes, m => Assert.False(m.activeSelf));
        Assert.Equal(DynamicMeshModel.MeshState.ENABLED, entranceModel.GetMeshState());
        Assert.Equal(DynamicMeshModel.MeshState.DISABLED, eyesModel.GetMeshState());

        // The area's last mesh is already shown; a second toggle comes while the others are on their way.
        eyes[2].SetActive(true);
        SoundScene.Touch(AreaTrigger(DynamicMeshArea.EYES_PUZZLE), SoundScene.Player(true));
        EngineLoop.Frame(0.05f);
        // Even with a mesh already shown, a toggle of a hidden area moves it to ENABLING.
        Assert.Equal(DynamicMeshModel.MeshState.ENABLING, eyesModel.GetMeshState());
        // A repeat toggle while the area is still enabling does not disturb it; the area still
        // ends fully shown and ENABLED.
        SoundScene.Touch(AreaTrigger(DynamicMeshArea.EYES_PUZZLE), SoundScene.Player(true));
        EngineLoop.RunFor(1f);
        Assert.All(eyes, m => Assert.True(m.activeSelf));
        Assert.Equal(DynamicMeshModel.MeshState.ENABLED, eyesModel.GetMeshState());
    }

    [Fact]
    public void GhostMeshesHideAndReturnForTheLocalPlayerOnly()
    {
        Hub();
        var ghost = new GameObject("GhostWall").AddComponent<MeshRenderer>();
        var cleaner = new GameObject("Cleaner").AddComponent<GhostObjectCleaner>();
        cleaner.ghostObjects = new[] { ghost.gameObject };
        var reenabler = new GameObject("Reenabler").AddComponent<GhostObjectReenabler>();
        reenabler.ghostObjects = new[] { ghost.gameObject };
        EngineLoop.Frame();

        SoundScene.Touch(cleaner, SoundScene.Player(false));
        // The partner's entry leaves the renderer on; only the local player's entry hides ghost
        // objects.
        Assert.True(ghost.enabled);
        SoundScene.Touch(cleaner, SoundScene.Player(true));
        Assert.False(ghost.enabled);
        SoundScene.Touch(reenabler, SoundScene.Player(false));
        // The reenabler likewise ignores the partner and restores the renderer only for the local
        // player.
        Assert.False(ghost.enabled);
        SoundScene.Touch(reenabler, SoundScene.Player(true));
        Assert.True(ghost.enabled);
        SoundScene.Touch(cleaner, SoundScene.Player(true));
        // Entering the cleaner a second time leaves the renderer on, so the cleaner hides the
        // objects only once.
        Assert.True(ghost.enabled);
    }

    [Fact]
    public void TheSunShinesWhileTheLocalPlayerIsInItsAreaUnderTheAreasFog()
    {
        Hub();
        var sun = new GameObject("DirectionalLight");
        sun.AddComponent<Light>();
        sun.SetActive(false);
        var area = new GameObject("SunArea").AddComponent<DirectionalLightController>();
        area.dirLight = sun;
        var fog = new GameObject("Fog").AddComponent<FogColor>();
        fog.fogColor = new Color(0.5f, 0.55f, 0.6f, 1f);
        EngineLoop.Frame();
        // The area's fog colour is applied to RenderSettings during the first frame.
        Assert.Equal(fog.fogColor, RenderSettings.fogColor);

        GameObject partner = SoundScene.Player(false), me = SoundScene.Player(true);
        SoundScene.Touch(area, partner);
        Assert.False(sun.activeSelf);
        SoundScene.Touch(area, me);
        Assert.True(sun.activeSelf);
        SoundScene.Touch(area, partner, "OnTriggerExit");
        // The partner's enter and exit are both ignored: the light follows only the local player.
        Assert.True(sun.activeSelf);
        SoundScene.Touch(area, me, "OnTriggerExit");
        Assert.False(sun.activeSelf);
        SoundScene.Touch(area, me, "OnTriggerStay");
        // OnTriggerStay switches the light back on, so it recovers even when the enter message was
        // missed.
        Assert.True(sun.activeSelf);
    }
}

public class CameraTests : GameTest
{
    [Fact]
    public void EffectsAreOffDuringTheIntroFilmThenFollowTheGraphicsOptions()
    {
        Hub();
        var graphics = (GraphicsModel)ModelManager.instance.GetModel(GraphicsModel.ID);
        // The brightness is stored before the camera is built, and the overlay takes 0.3 on its
        // first frame.
        SoundScene.Options().SetBrightness(0.3f);
        var camera = new GameObject("PlayerCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraEffectsController>();
        var overlay = camera.AddComponent<ScreenOverlay>();
        camera.AddComponent<CameraBrigthness>();
        // SSAO and Bloom are looked up rather than added, so the components added to the camera
        // above must provide them.
        var ssao = camera.GetComponent<ScreenSpaceAmbientOcclusion>();
        var bloom = camera.GetComponent<Bloom>();
        var film = camera.AddComponent<EffectControllerDuringVideo>();
        film.ssaoEffect = ssao;
        film.bloomEffect = bloom;
        EngineLoop.Frame();
        Assert.Equal(0.3f, overlay.intensity);
        EngineLoop.RunFor(0.6f);
        // Both effects are off during the intro film.
        Assert.False(ssao.enabled || bloom.enabled);

        // Bloom switched off in the options while the film plays (GraphicsOptionsController).
        graphics.SetBloom(false);
        EventManager.TriggerEvent("optionsBloomValueChanged", false);
        graphics.SetSSAO(true);
        EventManager.TriggerEvent("optionsSSAOOptionsChanged", true);
        // An SSAO option changed during the film does not turn SSAO on until the film ends.
        Assert.False(ssao.enabled);

        // IntroVideoController, when the film ends.
        EventManager.TriggerEvent("gameGameStarted");
        // When the game starts, the stored graphics options are applied: SSAO on, and Bloom off as
        // set during the film.
        Assert.True(ssao.enabled);
        Assert.False(bloom.enabled);

        EventManager.TriggerEvent("optionsSSAOOptionsChanged", false);
        EventManager.TriggerEvent("optionsBloomValueChanged", true);
        EventManager.TriggerEvent("optionsBrightnessValueChanged", 0.7f);
        // After the start, the options events switch the effects directly, and the brightness
        // event sets the overlay intensity.
        Assert.False(ssao.enabled);
        Assert.True(bloom.enabled);
        Assert.Equal(0.7f, overlay.intensity);
    }
}

public class QualityTests : GameTest
{
    [Fact]
    public void TheFpsTestLowersSettingsUntilTheFrameRateIsHighEnoughAndSavesThem()
    {
        Hub();
        var graphics = (GraphicsModel)ModelManager.instance.GetModel(GraphicsModel.ID);
        var panel = new GameObject("AutoQualityPanel");
        panel.SetActive(false);
        var chooser = new GameObject("AutoQuality").AddComponent<AutoQualityChooser>();
        chooser.minimumFps = 30;
        chooser.testTime = 1f;
        chooser.sampleSize = 10;
        chooser.testPanel = panel;
        var updates = new List<float>();
        // Records the time of each graphics-options change, so the gaps between rounds can be
        // measured.
        EventManager.StartListening("optionsGraphicsOptionsChanged", a => updates.Add(Time.time));
        // This machine draws 20 frames a second until SSAO is off, then 60.
        Action frame = () => EngineLoop.Frame(graphics.GetSSAO() ? 0.05f : 1f / 60f);
        // Forty warm-up frames run before the test starts.
        for (int i = 0; i < 40; i++) frame();

        chooser.StartTest();
        Assert.True(panel.activeSelf);
        // The test starts from quality level 5, set both in QualitySettings and in the graphics
        // model, and shows its panel.
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.Equal(5, graphics.GetQualityLevel());
        // Twenty seconds of frames is enough for every round to finish.
        float end = Time.time + 20f;
        while (Time.time < end) frame();

        // The panel closes once a round reaches 30 fps. The level stays at 5, SSAO ends up off,
        // and the reduced antialiasing is stored in both places.
        Assert.False(panel.activeSelf);
        Assert.Equal(5, graphics.GetQualityLevel());
        Assert.Equal(2, graphics.GetAntiAliasing());
        Assert.Equal(4, QualitySettings.antiAliasing);
        Assert.False(graphics.GetSSAO());
        // Highest settings, then one step down after each round; every round takes its ten samples
        // over the test time, none left over from the round before.
        Assert.Equal(3, updates.Count);
        // Each gap between consecutive changes, rounded to 0.01 seconds, is one test time of 1
        // second.
        Assert.Equal(new[] { 1.0, 1.0 }, updates.Zip(updates.Skip(1), (a, b) => Math.Round(b - a, 2)));
    }
}
