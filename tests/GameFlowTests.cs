using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>Starting the game scene together, the intro film, the game-over timer, the game-over
/// scene and retry, the pause menu, notifications, checkpoints and the escape ending.</summary>
public class GameFlowTests : GameSceneTest
{
    GameSceneController scene;
    SpawnController spawner;
    SpawnPointView[] points;
    DoorView door;
    IntroVideoController intro;

    /// <summary>What the game scene holds for starting: the scene controller, the spawner with the
    /// checkpoint-one spawn points and door, the intro film, and the "Player" prefab.</summary>
    void GameScene(bool playVideo)
    {
        Managers();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        scene = SceneController();

        // One spawn point per role, indexed by role and placed ten units apart on x, so the spawn
        // position shows which role's point was used: role 1 stands at (10, 0, 3).
        points = new SpawnPointView[2];
        for (int role = 0; role < 2; role++)
        {
            points[role] = new GameObject("Spawn" + role).AddComponent<SpawnPointView>();
            points[role].playerRole = (SpawnPointView.PLAYER_ROLE)role;
            points[role].checkpoint = SpawnPointView.CHECKPOINTS.ONE;
            points[role].transform.position = new Vector3(role * 10f, 0f, 3f);
        }
        door = new GameObject("HallDoor").AddComponent<PhotonView>().gameObject.AddComponent<DoorView>();
        door.gameObject.AddComponent<Animator>();
        door.doorIsLocked = true;
        GameObject spawnObject = new GameObject("Spawner");
        spawnObject.AddComponent<PhotonView>();
        spawner = spawnObject.AddComponent<SpawnController>();
        spawner.spawnPoints = new[] { new SpawnPointModel { spawnPoints = points } };
        spawner.checkpointModel = new[] { new CheckpointModel { checkpoint = SpawnPointView.CHECKPOINTS.ONE, doorsToOpen = new[] { door }, puzzlesThatNeedSolution = new[] { PuzzleTypes.EYES } } };
        spawner.meshAreas = new DynamicMeshArea[0];
        spawner.playVideoOnSpawn = playVideo;

        GameObject introObject = new GameObject("Intro");
        introObject.AddComponent<PhotonView>();
        intro = introObject.AddComponent<IntroVideoController>();
        intro.videoClip = new VideoClip(30);
        intro.videoAudioSource = introObject.AddComponent<AudioSource>();
        // Matches the thirty-second film: 44100 samples a second times 30 is 1,323,000 mono
        // samples.
        intro.videoAudioClip = AudioClip.Create("IntroSound", 44100 * 30, 1, 44100, false);
        intro.skipButton = new GameObject("SkipButton");
        new GameObject("Label").AddComponent<Text>().transform.SetParent(intro.skipButton.transform, false);
        intro.skipButton.SetActive(false);

        // The spawner creates the player from the "Player" resource.
        Resources.Register("Player", PlayerRig(true));
    }

    /// <summary>The partner's game scene has loaded: its ready message reaches the master.</summary>
    void PartnerReady()
    {
        PhotonStandIn.ReceiveRpc(scene.photonView.viewID, "SendReadyStatusToMaster");
        EngineLoop.Frame();
    }

    [Fact]
    public void BothReadySpawnsThePlayerAtItsRolesPointOpensTheDoorsAndStartsTheGame()
    {
        ((PlayerInfoModel)ModelManager.instance.GetModel(PlayerInfoModel.ID)).SetUserRole(1);
        InRoom(true);
        GameScene(false);
        // Rotated only after the scene is built; the player's facing is checked one frame after
        // spawning.
        points[1].transform.rotation = Quaternion.Euler(0f, 135f, 0f);
        // Listeners are in place before any frame runs, so no early event is missed.
        List<object[]> solutions = Heard("calculatePuzzleSolution");
        List<object[]> controls = Heard(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS);
        EngineLoop.Frames(3);
        Assert.Contains(PhotonStandIn.SentToOthers, r => r.MethodName == "SendReadyStatusToClient");
        // The master has told the client it is ready, but no player spawns until the partner is
        // ready too.
        Assert.Null(Object.FindObjectOfType<PlayerController>());

        PartnerReady();
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        Assert.NotNull(player);
        Assert.Equal(points[1].transform.position, player.transform.position);
        Assert.True(player.enabled && player.GetComponent<PlayerMovement>().enabled && player.GetComponentInChildren<Camera>().enabled);
        Assert.True(player.GetComponent<PhotonView>().isMine);
        Assert.False(door.doorIsLocked);
        Assert.Equal(new[] { "Open" }, door.GetComponent<Animator>().TriggerHistory);
        Assert.Equal(PuzzleTypes.EYES, solutions[0][0]);
        // Compared with == rather than Assert.Null because Unity's overloaded == also counts a
        // destroyed object as null, which Assert.Null would not.
        Assert.True(scene.waitingForPlayerCamera == null);
        // Controls are not handed over at spawn; 0.6 seconds later they are.
        Assert.Empty(controls);
        EngineLoop.RunFor(0.6f);
        Assert.Equal(true, controls[0][0]);
        EngineLoop.Frame();
        Assert.Equal(135f, player.transform.rotation.eulerAngles.y, 3);
    }

    [Fact]
    public void IntroFilmPlaysOnAFirstStartAndBothSkipVotesStartTheGame()
    {
        // Here this client is not the master: it sends its ready message to the master and waits
        // for the reply.
        InRoom(false);
        GameScene(true);
        List<object[]> started = Heard(GameEventTypes.GAME_STARTED);
        EngineLoop.Frames(3);
        Assert.Contains(PhotonStandIn.SentToOthers, r => r.MethodName == "SendReadyStatusToMaster");
        PhotonStandIn.ReceiveRpc(scene.photonView.viewID, "SendReadyStatusToClient");
        EngineLoop.Frame();

        VideoPlayer film = Object.FindObjectOfType<PlayerController>().GetComponentInChildren<VideoPlayer>();
        Assert.True(film.isPlaying);
        Assert.True(intro.videoAudioSource.isPlaying);
        Assert.False(intro.skipButton.activeSelf);
        // The skip button shows only after about three seconds of the film.
        EngineLoop.RunFor(3.1f);
        Assert.True(intro.skipButton.activeSelf);

        intro.SkipVideo();
        // A second local click adds no second vote: the label still reads one of two.
        intro.SkipVideo();
        Assert.Equal("SKIP 1/2", intro.skipButton.GetComponentInChildren<Text>().text);
        Assert.Empty(started);
        // The partner's vote arrives as an RPC, and with both votes in the game starts in the same
        // call, without waiting for a frame.
        PhotonStandIn.ReceiveRpc(intro.GetComponent<PhotonView>().viewID, "RequestForSkip");
        Assert.Single(started);
        Assert.False(film.enabled);
        Assert.False(intro.skipButton.activeSelf);
        // Running past the film's 30 seconds must not raise GAME_STARTED a second time.
        EngineLoop.RunFor(30f);
        Assert.Single(started);
    }

    [Fact]
    public void AStartedPuzzlesTimeRunningOutEndsTheGameLostAndSolvingStopsIt()
    {
        InRoom(true);
        Hub();
        SceneController();
        new GameObject("Timer").AddComponent<PhotonView>().gameObject.AddComponent<TimeBasedGameOver>();
        GameObject player = new GameObject("Player");
        player.AddComponent<PhotonView>();
        List<object[]> expired = Heard(GameOverTimerEventTypes.GAMEOVER_TIMER_EXPIRED);
        List<object[]> gameOver = Heard(GameEventTypes.GAME_OVER);

        // The chess puzzle started from its slab starts the timer with its own time limit.
        ChessPuzzleController StartChess()
        {
            ChessPuzzleController chess = new GameObject("Chess").AddComponent<PhotonView>().gameObject.AddComponent<ChessPuzzleController>();
            chess.puzzleType = PuzzleTypes.CHESS;
            // A 2-second limit: 1.5 seconds after the start the game is not over yet.
            chess.puzzleTimeInSeconds = 2f;
            chess.doorsOpenOnComplete = new DoorView[0];
            // One frame lets the new controller start before the slab event reaches it.
            EngineLoop.Frame();
            EventManager.TriggerEvent(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, PuzzleTypes.CHESS, player);
            EngineLoop.RunFor(1.5f);
            Assert.Empty(gameOver);
            return chess;
        }

        // Solved in time: the timer stops.
        ChessPuzzleController solved = StartChess();
        EventManager.TriggerEvent(ChessPuzzleEventTypes.CHESS_SOLUTION_CORRECT);
        EngineLoop.RunFor(3f);
        Assert.Empty(expired);
        Assert.Empty(gameOver);

        // Only the new chess controller should hear the next slab event, so the solved one is
        // removed first.
        Object.Destroy(solved.gameObject);
        StartChess();
        // With 1.5 seconds already run, this passes the 2-second limit at 2.5 seconds.
        EngineLoop.RunFor(1f);
        // False marks a lost game; the same flag goes to the partner in GameOverRPC.
        Assert.Equal(false, gameOver[0][0]);
        Assert.Equal("Froze to Death", GameOverState().GetCauseOfDeath());
        Assert.Contains(PhotonStandIn.SentToOthers, r => r.MethodName == "GameOverRPC" && (bool)r.Args[0] == false);
        Assert.Equal((int)LoadingController.Scenes.GAME_OVER, SceneManager.GetActiveScene().buildIndex);
        Assert.False(GameOverState().PlayerWonGame());
    }

    /// <summary>The game scene's pause menu: the options menu (hidden) and its in-game opener.</summary>
    static InGameOptionsController PauseMenu(out OptionController options)
    {
        // The game scene is registered so the pause menu's scene check sees GAME_SCENE as active.
        SceneManager.RegisterScene((int)LoadingController.Scenes.GAME_SCENE, "Game", () => Hub());
        LoadingController.LoadScene(LoadingController.Scenes.GAME_SCENE);
        EngineLoop.Frame();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        MenuSoundManager sounds = new GameObject("MenuSounds").AddComponent<MenuSoundManager>();
        sounds.menuSFXSsource = sounds.gameObject.AddComponent<AudioSource>();
        sounds.BUTTON_CLICKED = AudioClip.Create("Click", 4410, 1, 44100, false);
        sounds.musicDisabledScenes = new LoadingController.Scenes[0];

        // The opener comes first, so it hears a key in a frame before the open menu does.
        GameObject holder = new GameObject("InGameOptions");
        // Inactive while it is wired, so the controllers do not wake before their fields are set;
        // they wake at SetActive(true) below.
        holder.SetActive(false);
        InGameOptionsController pause = holder.AddComponent<InGameOptionsController>();
        GameObject menu = new GameObject("OptionsMenu");
        menu.SetActive(false);
        options = menu.AddComponent<OptionController>();
        // Every public GameObject field of the options menu gets its own child, so none of them is
        // left unassigned.
        foreach (System.Reflection.FieldInfo field in typeof(OptionController).GetFields())
        {
            if (field.FieldType != typeof(GameObject)) continue;
            GameObject part = new GameObject(field.Name);
            part.transform.SetParent(menu.transform, false);
            field.SetValue(options, part);
        }
        options.leaveGamePanel.SetActive(false);
        new GameObject("Label").AddComponent<Text>().transform.SetParent(options.exitMenuButton.transform, false);
        options.fpsCounter = menu.AddComponent<Text>();
        options.changeEscInScenes = new[] { LoadingController.Scenes.GAME_SCENE };

        pause.optionsMenuSelector = menu;
        pause.activeInTheseScenes = new[] { LoadingController.Scenes.GAME_SCENE };
        holder.SetActive(true);
        return pause;
    }

    [Fact]
    public void EscapeOpensThePauseMenuOutsideMinigamesAndTheIntroReturnToGameAndLeaveTheGame()
    {
        InRoom(true);
        OptionController options;
        InGameOptionsController pause = PauseMenu(out options);
        SceneController();
        List<object[]> controls = Heard(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS);
        EngineLoop.Frame();

        // Before GAME_STARTED, escape does not open the menu.
        Press(KeyCode.Escape);
        Assert.False(options.gameObject.activeSelf);
        EventManager.TriggerEvent(GameEventTypes.GAME_STARTED);
        // During a minigame escape is ignored.
        EventManager.TriggerEvent(OptionEventTypes.IS_PLAYER_MINIGAME, true);
        Press(KeyCode.Escape);
        Assert.False(options.gameObject.activeSelf);
        EventManager.TriggerEvent(OptionEventTypes.IS_PLAYER_MINIGAME, false);
        EngineLoop.RunFor(0.6f);

        Press(KeyCode.Escape);
        Assert.True(options.gameObject.activeSelf);
        // Opening the menu takes the controls away, and closing it gives them back.
        Assert.Equal(false, controls[controls.Count - 1][0]);
        Assert.Equal("Return to Game", options.exitMenuButton.GetComponentInChildren<Text>().text);
        Press(KeyCode.Escape);
        Assert.False(options.gameObject.activeSelf);
        Assert.Equal(true, controls[controls.Count - 1][0]);

        Press(KeyCode.Escape);
        options.LeaveGame();
        Assert.True(options.leaveGamePanel.activeSelf);
        options.ExitGame();
        EngineLoop.Frame();
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal((int)LoadingController.Scenes.MAIN_MENU, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void AGamepadAtStartOpensThePauseMenuWithCancel()
    {
        TeamUtility.IO.InputManager.GetInputConfiguration(TeamUtility.IO.PlayerID.One);
        // The first press comes from a gamepad, before the menu exists; cancel (JoystickButton1)
        // then opens it.
        Press(KeyCode.JoystickButton0);
        OptionController options;
        PauseMenu(out options);
        EngineLoop.Frame();
        EventManager.TriggerEvent(GameEventTypes.GAME_STARTED);

        Press(KeyCode.JoystickButton1);
        Assert.True(options.gameObject.activeSelf);
    }
}
