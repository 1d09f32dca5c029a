/*
 * Plays the spike floor and the theater puzzles from their start to solved and to failed, with
 * scenes assembled in code, network sends counted, and the engine loop advanced in simulated time.
 * GameScene prepares the managers, fills every SoundEffectTypes clip, and enters a room as master
 * or guest. BuildSpikeFloor and BuildTheater assemble each puzzle into a small holder class, whose
 * helpers replay a player's moves: crossing plates, staging props with the panel's arrows, and
 * pulling the lever. Heard subscribes to an event and collects its argument arrays, and Sent
 * counts the RPCs sent to other clients by method name. Fades are never built, so FadeOutEnds
 * raises the completion event the fader would raise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>The spike floor and the theater, run from their start to solved and to failed.</summary>
public class SpikeAndTheaterTests : GameTest
{
    // ---------------------------------------------------------------- shared scene parts

    private List<object[]> Heard(string eventName)
    {
        // The list gathers the argument array of every later raising, in order. Callers therefore
        // subscribe before the action they want to observe.
        var heard = new List<object[]>();
        EventManager.StartListening(eventName, args => heard.Add(args));
        return heard;
    }

    private static AudioClip Clip(string name, float seconds = 1f)
    {
        // At 100 Hz in mono, seconds × 100 samples gives the requested length. For example, the
        // 3-second intro is 300 samples.
        return AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);
    }

    private static Animator Animated(GameObject go)
    {
        return go.AddComponent<Animator>();
    }

    private static void Enter(MonoBehaviour trigger, Collider collider)
    {
        EngineLoop.Call(trigger, "OnTriggerEnter", new object[] { collider });
    }

    /// <summary>The managers the game scene holds, and a room this client created, so it is the master.</summary>
    private static void GameScene(bool master = true)
    {
        Hub();
        new GameObject("OneShotAudio").AddComponent<OneShotAudioManager>();
        SoundEffectTypes sounds = new GameObject("Sounds").AddComponent<SoundEffectTypes>();
        // Every public AudioClip field gets its own clip named after the field. Any sound the
        // puzzles read from SoundEffectTypes.instance is then non-null and can be compared by
        // reference, as RAISE_SPIKES and THEATER_SPOTLIGHT_ON are.
        foreach (FieldInfo field in typeof(SoundEffectTypes).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(sounds, Clip(field.Name));
        }
        InRoom(master);
        // The room must exist before any scene is built, because the puzzles send RPCs and check
        // who is master.
        Assert.True(PhotonNetwork.inRoom);
    }

    /// <summary>The local player: tagged, with its view, a collider and the controller that teleports it.</summary>
    private static GameObject Player(Vector3 position)
    {
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        player.transform.position = position;
        player.AddComponent<PhotonView>();
        player.AddComponent<BoxCollider>();
        // The PlayerController, with a body model, handles the movement-toggle and teleport events
        // that the spike floor and trap door rely on.
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.playerModel = new GameObject("Body");
        return player;
    }

    private static DoorView Door(string name, bool locked)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<PhotonView>();
        Animated(go);
        DoorView door = go.AddComponent<DoorView>();
        // Each door has a view and an Animator, so its Open trigger is recorded. The locked flag
        // sets its starting state.
        door.doorIsLocked = locked;
        return door;
    }

    /// <summary>The fader is not built here: raise the event that PlayerController named in its fade-out, as the fader does.</summary>
    private static void FadeOutEnds(List<object[]> fadeOuts)
    {
        // The first argument of the last fade-out request names the event the fader would raise on
        // completion. Raising it performs the teleport that was waiting on the fade.
        EventManager.TriggerEvent((string)fadeOuts.Last()[0]);
    }

    private static int Sent(string method)
    {
        // Counts outgoing RPCs with this method name since the room was entered.
        return PhotonStandIn.SentToOthers.Count(r => r.MethodName == method);
    }

    // ---------------------------------------------------------------- spike floor

    private class SpikeFloor
    {
        public SpikePuzzleController controller;
        public Dictionary<int, SpikePressurePlateSlotView> plates = new Dictionary<int, SpikePressurePlateSlotView>();
        public NavMeshObstacle[] rows;
        public MeshRenderer book;
        public PuzzleSpikesSlabView slab;
        public SpikePuzzleEndTriggerView end;
        public DoorView entry;
        public DoorView exit;
        public GameObject player;

        public SpikeSolutionModel Chosen()
        {
            // The rolled path is found by matching the book's material against each solution's.
            // Single throws if the book shows no solution or more than one.
            return controller.solutions.Single(s => s.openBookMaterial == book.material);
        }

        public void Cross(SpikeSolutionModel solution)
        {
            // Steps onto each plate of the given path in order, as the local player.
            foreach (SpikePressurePlateSlotView plate in solution.solutionSequence)
            {
                Enter(plate, player.GetComponent<Collider>());
            }
        }
    }

    /// <summary>Three rows of two plates (slot ids: row in the tens), two secret paths, the book that shows the path.</summary>
    private SpikeFloor BuildSpikeFloor()
    {
        GameScene();
        SpikeFloor floor = new SpikeFloor();
        foreach (int slot in new[] { 1, 2, 11, 12, 21, 22 })
        {
            GameObject go = new GameObject("Plate" + slot);
            go.AddComponent<PhotonView>();
            SpikePressurePlateSlotView plate = go.AddComponent<SpikePressurePlateSlotView>();
            plate.slotID = slot;
            plate.spikes = new GameObject("Spikes" + slot);
            // Each plate's spikes get an Animator, so a Raise trigger can be detected.
            Animated(plate.spikes);
            floor.plates[slot] = plate;
        }
        // One NavMeshObstacle per row; a row is open once its obstacle object is inactive.
        floor.rows = Enumerable.Range(0, 3).Select(i => new GameObject("Row" + i).AddComponent<NavMeshObstacle>()).ToArray();
        floor.book = new GameObject("Book").AddComponent<MeshRenderer>();

        GameObject puzzle = new GameObject("SpikePuzzle");
        puzzle.AddComponent<PhotonView>();
        floor.controller = puzzle.AddComponent<SpikePuzzleController>();
        floor.controller.puzzleType = PuzzleTypes.SPIKES;
        // The reset point at z = −5 differs from the player's z = 10, so a teleport can be seen in
        // the position.
        floor.controller.resetPlayerDelay = 1f;
        floor.controller.playerResetPoint = new GameObject("ResetPoint").transform;
        floor.controller.playerResetPoint.position = new Vector3(0, 0, -5);
        floor.controller.navMeshObstacleRows = floor.rows;
        floor.controller.openBook = new[] { floor.book };
        // The two paths, 1→12→21 and 2→11→22, share no plate, so any plate of the other path is
        // wrong at every row.
        floor.controller.solutions = new[] { new[] { 1, 12, 21 }, new[] { 2, 11, 22 } }.Select(path =>
        {
            SpikeSolutionModel solution = new GameObject("Path").AddComponent<SpikeSolutionModel>();
            solution.solutionSequence = path.Select(slot => floor.plates[slot]).ToArray();
            // Each solution has its own material, so Chosen can tell from the book which path was
            // rolled.
            solution.openBookMaterial = new Material(Shader.Find("Standard"));
            return solution;
        }).ToArray();

        floor.entry = Door("EntryDoor", false);
        // The entry door starts open and closes at the slab; the exit starts locked and opens on a
        // solve.
        floor.exit = Door("ExitDoor", true);
        floor.slab = new GameObject("StartSlab").AddComponent<PuzzleSpikesSlabView>();
        floor.slab.puzzle = PuzzleTypes.SPIKES;
        floor.slab.doorToClose = floor.entry;
        floor.end = new GameObject("End").AddComponent<SpikePuzzleEndTriggerView>();
        floor.end.doorsToOpen = new[] { floor.exit };
        floor.player = Player(new Vector3(0, 0, 10));
        EngineLoop.Frame();
        return floor;
    }

    [Fact]
    public void SpikeFloorCrossedInTheRolledOrderOpensTheRowsAndSolves()
    {
        SpikeFloor floor = BuildSpikeFloor();
        var achievements = Heard("ACHIEVEMENT_UNLOCKED");
        var perfectPlay = Heard(PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS);

        // Entering the slab locks the entry door, rolls a solution, and sends it to the other
        // client once.
        Enter(floor.slab, floor.player.GetComponent<Collider>());
        Assert.True(floor.entry.doorIsLocked);
        SpikeSolutionModel chosen = floor.Chosen();
        Assert.Equal(1, Sent("SendChosenSpikeSolutionRPC"));

        var openRows = new List<string>();
        foreach (SpikePressurePlateSlotView plate in chosen.solutionSequence)
        {
            Enter(plate, floor.player.GetComponent<Collider>());
            // Rows are written as x for a blocking obstacle and o for an open one. Each correct
            // plate opens the next row, giving oxx, then oox, then ooo.
            openRows.Add(string.Concat(floor.rows.Select(r => r.gameObject.activeSelf ? "x" : "o")));
        }
        Assert.Equal(new[] { "oxx", "oox", "ooo" }, openRows);
        // A clean crossing raises no spikes anywhere.
        Assert.All(floor.plates.Values, p => Assert.Empty(p.spikes.GetComponent<Animator>().TriggerHistory));

        Enter(floor.end, floor.player.GetComponent<Collider>());
        // The end trigger unlocks the roaming achievement, then the perfect-play one, and reports
        // perfect-play status as (true, false).
        Assert.Equal(new[] { "SPIKE_PUZZLE_ROAM", "PERFECT_PLAY_SPIKE_PUZZLE" }, achievements.Select(a => (string)a[0]));
        Assert.Equal(new object[] { true, false }, perfectPlay.Single());
        Assert.False(floor.exit.doorIsLocked);
        Assert.Contains("Open", floor.exit.GetComponent<Animator>().TriggerHistory);
        Assert.Equal(1, Sent("SpikePuzzleUnlockDoors"));
        Assert.Equal(1, Sent("SpikeAchievementsUnlocked"));
        // Solving does not move the player.
        Assert.Equal(new Vector3(0, 0, 10), floor.player.transform.position);
    }

    [Fact]
    public void WrongSpikePlateRaisesSpikesRerollsAndSendsThePlayerBackThroughTheFade()
    {
        SpikeFloor floor = BuildSpikeFloor();
        var movement = Heard("playerTogglePlayerMovement");
        var fadeOuts = Heard("fadeFadeOut");
        var fadeIns = Heard("fadeFadeIn");
        var achievements = Heard("ACHIEVEMENT_UNLOCKED");
        var perfectPlay = Heard(PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS);
        Collider playerCollider = floor.player.GetComponent<Collider>();

        Enter(floor.slab, playerCollider);
        SpikeSolutionModel chosen = floor.Chosen();
        // The player stands correctly on the first plate, and the wrong plate is the other path's
        // second-row plate.
        SpikePressurePlateSlotView wrong = floor.controller.solutions.Single(s => s != chosen).solutionSequence[1];
        Enter(chosen.solutionSequence[0], playerCollider);
        Enter(wrong, playerCollider);

        Assert.Equal(new[] { "Raise" }, wrong.spikes.GetComponent<Animator>().TriggerHistory);
        Assert.Contains(AudioSource.PlayedAtPoint, p => p.clip == SoundEffectTypes.instance.RAISE_SPIKES);
        Assert.All(floor.rows, r => Assert.True(r.gameObject.activeSelf));
        // The wrong plate raises its spikes, plays the raise sound at a point, closes every row
        // again, and re-rolls. The re-roll is a second solution send.
        Assert.Equal(2, Sent("SendChosenSpikeSolutionRPC"));
        // Movement is frozen the moment the spikes rise.
        Assert.Equal(new object[] { false }, movement.Single());

        EngineLoop.RunFor(floor.controller.resetPlayerDelay + 0.1f);
        Assert.Equal(new object[] { true }, movement.Last());
        // After the reset delay, movement returns and a fade-out is requested. Its argument names
        // the event that will finish the teleport, and the player does not move before that.
        Assert.Equal(new object[] { FadeEventTypes.TELEPORT_PLAYER_FADE_OUT_COMPLETE }, fadeOuts.Single());
        Assert.Equal(new Vector3(0, 0, 10), floor.player.transform.position);
        FadeOutEnds(fadeOuts);
        // When the fade completes, the player stands at the reset point and exactly one fade-in
        // follows.
        Assert.Equal(floor.controller.playerResetPoint.position, floor.player.transform.position);
        Assert.Single(fadeIns);

        // The path is read again, because the re-roll may have picked the other one.
        floor.Cross(floor.Chosen());
        Enter(floor.end, playerCollider);
        Assert.Equal(new[] { "SPIKE_PUZZLE_ROAM" }, achievements.Select(a => (string)a[0]));
        // After a failure only the roaming achievement unlocks, and perfect-play status is (false,
        // false).
        Assert.Equal(new object[] { false, false }, perfectPlay.Single());
    }

    [Fact]
    public void PartnerOnAWrongPlateRaisesTheSpikesHereButIsNotTeleportedByThisClient()
    {
        SpikeFloor floor = BuildSpikeFloor();
        var teleports = Heard("playerTeleportPlayer");
        GameObject partner = new GameObject("PartnerAvatar");
        partner.tag = "Player";
        // The partner's avatar is owned by the other player in the room, so the floor treats it as
        // remote.
        partner.AddComponent<PhotonView>().TransferOwnership(PhotonNetwork.otherPlayers[0].ID);
        Collider partnerCollider = partner.AddComponent<BoxCollider>();

        Enter(floor.slab, partnerCollider);
        SpikePressurePlateSlotView wrong = floor.controller.solutions.Single(s => s != floor.Chosen()).solutionSequence[0];
        Enter(wrong, partnerCollider);
        EngineLoop.RunFor(floor.controller.resetPlayerDelay + 0.1f);

        // The spikes rise and the floor re-rolls on this client too, but no teleport event is
        // raised for a player this client does not own.
        Assert.Equal(new[] { "Raise" }, wrong.spikes.GetComponent<Animator>().TriggerHistory);
        Assert.Equal(2, Sent("SendChosenSpikeSolutionRPC"));
        Assert.Empty(teleports);
    }

    // ---------------------------------------------------------------- theater

    private class Theater
    {
        public TheaterPuzzleController controller;
        public SceneProp[] props;
        public TheaterHandleDirectionView[] arrows;
        public TheaterControlPanelView panel;
        public TheaterRecordPlayerView recordPlayer;
        public TheaterRedLightSwitch redLightSwitch;
        public TheaterSolutionLever lever;
        public TheaterPuppetView puppet;
        public VignetteAndChromaticAberration vignette;
        public Text sceneText;
        public TrapDoorView trapDoor;
        public GameObject[] sceneObjects;
        public TheaterBackgroundMusicTrigger musicTrigger;
        public GameObject player;

        public int PlayerId
        {
            // The player's view id is the value passed to each OnInteraction.
            get { return player.GetComponent<PhotonView>().viewID; }
        }

        public int[] Positions()
        {
            return props.Select(p => p.currentPositionIndex).ToArray();
        }

        /// <summary>At the panel, clicks each prop's arrows until the props stand at the indexes, then leaves the panel.</summary>
        public void Stage(params int[] indexes)
        {
            panel.OnInteraction(PlayerId);
            for (int prop = 0; prop < indexes.Length; prop++)
            {
                // Arrows sit at 2×prop for LEFT and 2×prop+1 for RIGHT. RIGHT is clicked while the
                // prop is below its target and LEFT while it is above. For example, a prop at 1
                // with target 3 takes two RIGHT clicks. The ten-click cap ends the loop if a prop
                // never reaches its target.
                for (int turns = 0; turns < 10 && props[prop].currentPositionIndex != indexes[prop]; turns++)
                {
                    TheaterHandleDirectionView arrow = arrows[2 * prop + (props[prop].currentPositionIndex < indexes[prop] ? 1 : 0)];
                    EngineLoop.Call(arrow, "OnMouseDown", new object[0]);
                    // Waiting past the arrow's 0.2-second delay keeps the next click from being
                    // dropped.
                    EngineLoop.RunFor(arrow.interactionDelay + 0.05f);
                }
            }
            Press(KeyCode.Escape);
            Assert.Equal(indexes, Positions());
        }

        public void Pull()
        {
            lever.OnInteraction(PlayerId);
            // The 0.6-second run gives the lever time to check the scene and advance it.
            EngineLoop.RunFor(0.6f);
        }
    }

    private static void Press(KeyCode key)
    {
        EngineLoop.PressKey(key);
        EngineLoop.Frame();
        EngineLoop.ReleaseKey(key);
        // One frame with the key held, then a release and 0.3 seconds, so that repeated presses
        // each count once.
        EngineLoop.RunFor(0.3f);
    }

    /// <summary>
    /// Index i holds the solution model type for scene i + 1.
    /// </summary>
    private static readonly System.Type[] SceneModels =
    {
        typeof(TheaterSceneOneSolutionModel), typeof(TheaterSceneTwoSolutionModel), typeof(TheaterSceneThreeSolutionModel),
        typeof(TheaterSceneFourSolutionModel), typeof(TheaterSceneFiveSolutionModel)
    };

    /// <summary>Solutions per scene, props in SCENE_PROP order (PEOPLE, KING, QUEEN, CASTLE, EVIL_KING).</summary>
    private static readonly int[][] Solutions =
    {
        new[] { 0, 3, 4, 0, 0 }, new[] { 3, 0, 0, 4, 0 }, new[] { 3, 2, 0, 4, 3 }, new[] { 0, 4, 3, 0, 0 }, new[] { 0, 4, 3, 0, 4 }
    };

    /// <summary>
    /// The stage with five props on handles, the panel and its ten arrows, record player, red light, lever, the
    /// marionette walking towards the panel (z 40 to 3, darkness radius 8), the trap door and the player at z 0.
    /// </summary>
    private Theater BuildTheater(float puzzleTime)
    {
        GameScene();
        Theater theater = new Theater();
        theater.props = new SceneProp[5];
        theater.arrows = new TheaterHandleDirectionView[10];
        for (int i = 0; i < 5; i++)
        {
            GameObject propObject = new GameObject("Prop" + i);
            SceneProp prop = theater.props[i] = propObject.AddComponent<SceneProp>();
            prop.scene_prop = (SceneProp.SCENE_PROP)i;
            // Every prop starts at index 1 and may move from 0 to 4.
            prop.maxPositionIndex = 4;
            prop.currentPositionIndex = 1;
            TheaterHandleController handle = new GameObject("Handle" + i).AddComponent<TheaterHandleController>();
            handle.sceneProp = prop.scene_prop;
            handle.animator = Animated(handle.gameObject);
            foreach (TheaterHandleDirectionView.DIR dir in new[] { TheaterHandleDirectionView.DIR.LEFT, TheaterHandleDirectionView.DIR.RIGHT })
            {
                TheaterHandleDirectionView arrow = new GameObject("Arrow" + i + dir).AddComponent<TheaterHandleDirectionView>();
                arrow.sceneProp = prop.scene_prop;
                arrow.rotationDirection = dir;
                arrow.interactionDelay = 0.2f;
                // The arrow renderers are what the panel shows and hides when it is inspected and
                // left.
                arrow.compRenderer = arrow.gameObject.AddComponent<MeshRenderer>();
                theater.arrows[2 * i + (dir == TheaterHandleDirectionView.DIR.RIGHT ? 1 : 0)] = arrow;
            }
        }
        theater.panel = new GameObject("Panel").AddComponent<TheaterControlPanelView>();
        theater.panel.gameObject.AddComponent<BoxCollider>();
        theater.panel.cameraLockPosition = new GameObject("PanelView").transform;
        theater.panel.handleDirections = theater.arrows;

        theater.recordPlayer = new GameObject("RecordPlayer").AddComponent<TheaterRecordPlayerView>();
        theater.recordPlayer.audioClipsInOrder = Enumerable.Range(1, 5).Select(i => Clip("Record" + i)).ToArray();
        theater.redLightSwitch = new GameObject("RedLightSwitch").AddComponent<TheaterRedLightSwitch>();
        theater.redLightSwitch.gameObject.AddComponent<PhotonView>();
        theater.redLightSwitch.redLight = new GameObject("RedLight");
        theater.redLightSwitch.switchAnimator = Animated(theater.redLightSwitch.gameObject);
        theater.lever = new GameObject("Lever").AddComponent<TheaterSolutionLever>();
        theater.lever.animator = Animated(theater.lever.gameObject);
        theater.sceneText = new GameObject("SceneText").AddComponent<Text>();
        new GameObject("SceneTextView").AddComponent<TheaterSceneTextView>().sceneText = theater.sceneText;
        theater.musicTrigger = new GameObject("MusicTrigger").AddComponent<TheaterBackgroundMusicTrigger>();

        theater.trapDoor = new GameObject("TrapDoor").AddComponent<TrapDoorView>();
        theater.trapDoor.animator = Animated(theater.trapDoor.gameObject);
        theater.trapDoor.isLocked = true;
        theater.trapDoor.teleportToPosition = new GameObject("BelowStage").transform;
        theater.trapDoor.teleportToPosition.position = new Vector3(0, -10, 0);

        theater.puppet = new GameObject("Marionette").AddComponent<TheaterPuppetView>();
        theater.puppet.gameObject.AddComponent<AudioSource>();
        theater.puppet.gameObject.AddComponent<SphereCollider>().radius = 8f;
        // The marionette's stops run along z from 40 down to 3, toward the player at z = 0.
        theater.puppet.positions = new[] { 40f, 30f, 20f, 6f, 3f }.Select(z =>
        {
            Transform position = new GameObject("PuppetAt" + z).transform;
            position.position = new Vector3(0, 0, z);
            return position;
        }).ToArray();
        theater.puppet.poses = Enumerable.Range(0, 5).Select(i => new GameObject("Pose" + i)).ToArray();
        theater.puppet.movementSounds = new[] { Clip("Creak") };
        theater.puppet.lastSentenceAudio = Clip("PuppetLastSentence");

        theater.player = Player(Vector3.zero);
        GameObject camera = new GameObject("Camera");
        camera.transform.SetParent(theater.player.transform, false);
        // The camera is a child of the player with CameraEffectsController, and the vignette is
        // read from it; the marionette and the trap-door teleport change that vignette.
        camera.AddComponent<CameraEffectsController>();
        theater.vignette = camera.GetComponent<VignetteAndChromaticAberration>();

        GameObject puzzle = new GameObject("TheaterPuzzle");
        puzzle.AddComponent<PhotonView>();
        theater.controller = puzzle.AddComponent<TheaterPuzzleController>();
        theater.controller.puzzleType = PuzzleTypes.THEATER;
        // 600 seconds leaves time for all five scenes; the failing run passes 50, so the
        // marionette reaches the player.
        theater.controller.puzzleTimeInSeconds = puzzleTime;
        theater.controller.theaterAudioSource = puzzle.AddComponent<AudioSource>();
        theater.controller.theaterIntroSentence = Clip("Intro", 3f);
        theater.controller.onSceneSetCorrectAudioClip = Enumerable.Range(1, 5).Select(i => Clip("SceneLine" + i, 2f)).ToArray();
        theater.controller.lastLine = Clip("LastLine");
        theater.controller.trapDoorsToOpenOnPuzzleFinished = new[] { theater.trapDoor };
        // One set per scene, held both by the controller and in the sceneObjects array for
        // assertions.
        theater.sceneObjects = theater.controller.activeGameObjectsPerScene = Enumerable.Range(1, 5).Select(i => new GameObject("Set" + i)).ToArray();
        theater.controller.sceneSolutions = Enumerable.Range(0, 5).Select(i =>
        {
            // AddComponent with a Type returns a Component, which is cast to the shared base so
            // its props and solution can be set.
            TheaterSceneSolutionBaseModel model = (TheaterSceneSolutionBaseModel)new GameObject("Scene" + (i + 1)).AddComponent(SceneModels[i]);
            model.sceneProps = theater.props;
            model.propCorrectPositionIndex = Solutions[i];
            return model;
        }).ToArray();
        EngineLoop.Frame();
        return theater;
    }

    [Fact]
    public void TheaterRunFromTheRecordPlayerThroughFiveScenesOpensTheTrapDoor()
    {
        Theater theater = BuildTheater(600f);
        var dampen = Heard("soundDempenPuzzleAudio");
        var movement = Heard("playerTogglePlayerMovement");
        var solved = Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE);
        var achievements = Heard("ACHIEVEMENT_UNLOCKED");
        var perfectPlay = Heard(PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS);
        var fadeOuts = Heard("fadeFadeOut");
        AudioSource stageAudio = theater.controller.theaterAudioSource;

        Enter(theater.musicTrigger, theater.player.GetComponent<Collider>());
        // The music trigger plays the 3-second intro on the stage source.
        Assert.Equal(theater.controller.theaterIntroSentence, stageAudio.clip);
        Assert.True(stageAudio.isPlaying);
        EngineLoop.RunFor(3.1f);
        // Puzzle audio is dampened while the intro plays, then restored: true, then false.
        Assert.Equal(new[] { true, false }, dampen.Select(d => (bool)d[0]));

        theater.recordPlayer.OnInteraction(theater.PlayerId);
        Assert.True(theater.recordPlayer.GetComponent<AudioSource>().isPlaying);
        // The record player starts the puzzle: one start RPC, the text for scene 1, every prop at
        // 0, only the first set shown, and the marionette at its first stop.
        Assert.Equal(1, Sent("StartTheaterPuzzleRPC"));
        Assert.Equal("Scene 1", theater.sceneText.text);
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, theater.Positions());
        Assert.Equal(new[] { true, false, false, false, false }, theater.sceneObjects.Select(o => o.activeSelf));
        Assert.Equal(theater.puppet.positions[0].position, theater.puppet.transform.position);
        // Starting the puzzle stores the cause of death the game-over screen will show.
        Assert.Equal("The marionette finished the scene", ((GameOverModel)ModelManager.instance.GetModel("GameOverState")).GetCauseOfDeath());

        // The first turn by keyboard: the panel focuses the first arrow, three steps right reach KING's right arrow.
        theater.panel.OnInteraction(theater.PlayerId);
        Assert.Equal(new object[] { false }, movement.Last());
        Assert.All(theater.arrows, a => Assert.True(a.compRenderer.enabled));
        // From arrow 0, three steps right reach arrow 3, which is KING's RIGHT (2×1+1). E then
        // moves KING from 0 to 1.
        for (int i = 0; i < 3; i++) Press(KeyCode.RightArrow);
        Press(KeyCode.E);
        Assert.Equal(1, theater.props[(int)SceneProp.SCENE_PROP.KING].currentPositionIndex);
        // Escape leaves the panel, restores movement and hides the arrows again.
        Press(KeyCode.Escape);
        Assert.Equal(new object[] { true }, movement.Last());
        Assert.All(theater.arrows, a => Assert.False(a.compRenderer.enabled));

        // What stays of a scene's props when the next one starts (scene text is one-based): 3 and 5 keep all, 4 keeps
        // only the KING, the others start from 0.
        int[][] startOfNextScene = { new[] { 0, 0, 0, 0, 0 }, Solutions[1], new[] { 0, 2, 0, 0, 0 }, Solutions[3] };
        for (int scene = 0; scene < 5; scene++)
        {
            if (scene == 4)
            {
                // The red light is switched on before scene five, whose solution needs it.
                theater.redLightSwitch.OnInteraction(theater.PlayerId);
            }
            theater.Stage(Solutions[scene]);
            theater.Pull();
            // Each solved scene plays its own line on the stage source.
            Assert.Equal(theater.controller.onSceneSetCorrectAudioClip[scene], stageAudio.clip);
            if (scene < 4)
            {
                Assert.Equal("Scene " + (scene + 2), theater.sceneText.text);
                Assert.Equal(startOfNextScene[scene], theater.Positions());
                Assert.True(theater.sceneObjects[scene + 1].activeSelf);
                Assert.Equal(theater.recordPlayer.audioClipsInOrder[scene + 1], theater.recordPlayer.GetComponent<AudioSource>().clip);
            }
        }

        // After scene five, THEATER is reported solved once and the trap door unlocks and opens.
        Assert.Equal(PuzzleTypes.THEATER, (PuzzleTypes)solved.Single()[0]);
        Assert.False(theater.trapDoor.isLocked);
        Assert.Contains("Open", theater.trapDoor.animator.TriggerHistory);
        Assert.Equal(new[] { "THEATER_PUZZLE_ROAM", "PERFECT_PLAY_THEATER_PUZZLE" }, achievements.Select(a => (string)a[0]));
        // A run with no failures unlocks both achievements and reports perfect-play status as
        // (true, true).
        Assert.Equal(new object[] { true, true }, perfectPlay.Single());
        EngineLoop.RunFor(2.5f);
        // 2.5 seconds later, past the 2-second scene line, the last line is playing.
        Assert.Equal(theater.controller.lastLine, stageAudio.clip);
        Assert.True(stageAudio.isPlaying);

        theater.trapDoor.OnInteraction(theater.PlayerId);
        // The trap door asks for a fade. On completion the player is teleported below the stage
        // and the vignette is cleared to 0.
        FadeOutEnds(fadeOuts);
        Assert.Equal(theater.trapDoor.teleportToPosition.position, theater.player.transform.position);
        Assert.Equal(0f, theater.vignette.intensity);
    }

    [Fact]
    public void WrongSceneFailsAndStaysThenTheMarionettesDarknessEndsTheGame()
    {
        Theater theater = BuildTheater(50f);
        var fails = Heard("PUZZLE_EVENT_PLAYER_FAILS");
        var gameOver = Heard("gameGameOver");
        theater.recordPlayer.OnInteraction(theater.PlayerId);

        // PEOPLE at 3 where scene one wants 0: a 0 in the solution takes 0 to 2 only.
        theater.Stage(3, 3, 4, 0, 0);
        theater.Pull();
        // This wrong staging fails once and keeps scene 1.
        Assert.Single(fails);
        Assert.Equal("Scene 1", theater.sceneText.text);
        // PEOPLE at 2 is accepted where the solution has 0, so the scene advances with no new
        // failure.
        theater.Stage(2, 3, 4, 0, 0);
        theater.Pull();
        Assert.Single(fails);
        Assert.Equal("Scene 2", theater.sceneText.text);

        // Frames run until the marionette reaches its fourth stop at z = 6, with 3000 frames as
        // the cap.
        for (int i = 0; i < 3000 && theater.puppet.transform.position != theater.puppet.positions[3].position; i++) EngineLoop.Frame();
        Enter(theater.puppet, theater.player.GetComponent<Collider>());
        EngineLoop.Frame();
        // Inside the marionette's collider the vignette rises to 0.75, but the game is not yet
        // over.
        Assert.Equal(0.75f, theater.vignette.intensity, 3);
        Assert.Empty(gameOver);

        EngineLoop.RunFor(10f);
        Assert.Equal(theater.puppet.positions[4].position, theater.puppet.transform.position);
        Assert.Equal(theater.puppet.lastSentenceAudio, theater.puppet.GetComponent<AudioSource>().clip);
        Assert.Equal(1f, theater.vignette.intensity);
        // Ten seconds later the marionette is at its last stop and plays its last sentence. The
        // vignette is full, and game over is raised with false.
        Assert.Equal(new object[] { false }, gameOver.Single());
    }

    [Fact]
    public void OnTheGuestAHandleTurnGoesToTheMasterAndThePropMovesWhenTheMastersRpcComesBack()
    {
        GameScene(false);
        SceneProp king = new GameObject("King").AddComponent<SceneProp>();
        king.scene_prop = SceneProp.SCENE_PROP.KING;
        king.maxPositionIndex = 4;
        king.originalPositionOnStage = SceneProp.STAGE_ORIGIN.RIGHT;
        TheaterHandleController handle = new GameObject("Handle").AddComponent<TheaterHandleController>();
        handle.sceneProp = SceneProp.SCENE_PROP.KING;
        handle.animator = Animated(handle.gameObject);
        TheaterHandleDirectionView arrow = new GameObject("Arrow").AddComponent<TheaterHandleDirectionView>();
        arrow.sceneProp = SceneProp.SCENE_PROP.KING;
        arrow.rotationDirection = TheaterHandleDirectionView.DIR.RIGHT;
        arrow.compRenderer = arrow.gameObject.AddComponent<MeshRenderer>();
        EngineLoop.Frame();

        // The inspected event shows the arrows and lets them take clicks on this client.
        EventManager.TriggerEvent(TheaterEventTypes.CONTROL_PANEL_INSPECTED, true);
        EngineLoop.Call(arrow, "OnMouseDown", new object[0]);
        SentRpc turn = PhotonStandIn.SentToOthers.Single();
        Assert.Equal("HandleHasBeenTurned", turn.MethodName);
        Assert.Equal(PhotonTargets.MasterClient, turn.Target);
        // On the guest, a click only asks the master. It sends the turn direction as an int, sets
        // the handle's Right animation, and leaves the prop where it was.
        Assert.Equal(new object[] { (int)RotationManager.LOCALROTATION.RIGHT }, turn.Args);
        Assert.True(handle.animator.GetBool("Right"));
        Assert.Equal(0, king.currentPositionIndex);

        // The master's RPC with index 1 moves the prop. After 2 seconds the prop sits at index 1
        // at local (0,0,5), and the handle shows Stop.
        PhotonStandIn.ReceiveRpc(king.photonView.viewID, "MoveTheaterPropRPC", 1);
        EngineLoop.RunFor(2f);
        Assert.Equal(1, king.currentPositionIndex);
        Assert.Equal(new Vector3(0, 0, 5), king.transform.localPosition);
        Assert.True(handle.animator.GetBool("Stop"));

        // The pointer leaves the clicked arrow while the arrows wait: Interact then turns nothing.
        EngineLoop.Call(arrow, "OnMouseEnter", new object[0]);
        EngineLoop.Call(arrow, "OnMouseDown", new object[0]);
        EngineLoop.Call(arrow, "OnMouseExit", new object[0]);
        EngineLoop.Frame();
        Press(KeyCode.E);
        // The click while hovered sends the second turn. The E press after the pointer has left
        // sends nothing, which keeps the total at two.
        Assert.Equal(2, Sent("HandleHasBeenTurned"));
    }

    [Fact]
    public void RedLightTogglesOnEitherPlayersSwitchAndSceneFiveNeedsItOn()
    {
        GameScene();
        TheaterRedLightSwitch redLightSwitch = new GameObject("RedLightSwitch").AddComponent<TheaterRedLightSwitch>();
        redLightSwitch.gameObject.AddComponent<PhotonView>();
        redLightSwitch.redLight = new GameObject("RedLight");
        redLightSwitch.switchAnimator = Animated(redLightSwitch.gameObject);
        TheaterSceneFiveSolutionModel sceneFive = new GameObject("Scene5").AddComponent<TheaterSceneFiveSolutionModel>();
        // Scene five has one prop already at its index of 0, so only the red light decides its
        // check.
        sceneFive.sceneProps = new[] { new GameObject("Castle").AddComponent<SceneProp>() };
        sceneFive.propCorrectPositionIndex = new[] { 0 };
        EngineLoop.Frame();
        Assert.False(redLightSwitch.redLight.activeSelf);
        Assert.False(sceneFive.CheckSolution());

        redLightSwitch.OnInteraction(1);
        Assert.True(redLightSwitch.redLight.activeSelf);
        // The local switch turns the light on and plays the spotlight sound. It sends one RPC, and
        // the scene-five check now passes.
        Assert.True(sceneFive.CheckSolution());
        Assert.Contains(AudioSource.PlayedAtPoint, p => p.clip == SoundEffectTypes.instance.THEATER_SPOTLIGHT_ON);
        Assert.Equal(1, Sent("OnRedLightSwitchInteractionRPC"));

        PhotonStandIn.ReceiveRpc(redLightSwitch.photonView.viewID, "OnRedLightSwitchInteractionRPC");
        // An incoming switch RPC toggles the light off again, so either player can flip it.
        Assert.False(redLightSwitch.redLight.activeSelf);
        Assert.False(sceneFive.CheckSolution());
        // The animator records Off at setup, then On, then Off.
        Assert.Equal(new[] { "Off", "On", "Off" }, redLightSwitch.switchAnimator.TriggerHistory);
    }
}
