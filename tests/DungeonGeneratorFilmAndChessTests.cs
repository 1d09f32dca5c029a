/*
 * Drives four puzzle areas: the generator room with its barometer, the film projector, the chess
 * board and the dungeon maze. Each is built from bare GameObjects with its fields wired by hand.
 * The tests then act as the player would: calling OnInteraction with the player's view id,
 * pressing keys, sending trigger messages by name, and letting EngineLoop run frames or seconds.
 * Results are read from EventManager events collected per name, from the RPCs that PhotonStandIn
 * records as sent to others, and from object state. Scene must run first, and Listen must name an
 * event before anything raises it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The dungeon maze, the generator with its barometer, the film projector and the chess
/// puzzle, each built as the game scene holds it and run from its start slab or interaction.
/// </summary>
public class DungeonGeneratorFilmAndChessTests : GameTest
{
    /// <summary>
    /// Each name given to Listen maps to the argument arrays its listener received, in order. Heard
    /// on any other name throws KeyNotFoundException.
    /// </summary>
    readonly Dictionary<string, List<object[]>> heard = new Dictionary<string, List<object[]>>();
    /// <summary>
    /// Set by Scene. Use hands playerViewId to OnInteraction, and Enter sends player's collider in
    /// trigger messages.
    /// </summary>
    GameObject player;
    int playerViewId;

    // ---- scene helpers ----

    /// <summary>Hub, sounds and models, a room with the partner in it, and the local player.</summary>
    void Scene(int role = 0)
    {
        Hub();
        GameObject sounds = new GameObject("Sounds");
        SoundEffectTypes sfx = sounds.AddComponent<SoundEffectTypes>();
        // Every AudioClip field of SoundEffectTypes gets a one-second mono clip (44100 samples at
        // 44100 Hz) named after the field. Effects played through it, such as the barometer's fail
        // sound, can then be matched by clip.
        foreach (var field in typeof(SoundEffectTypes).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(sfx, AudioClip.Create(field.Name, 44100, 1, 44100, false));
        }
        sounds.AddComponent<OneShotAudioManager>();
        ((PlayerInfoModel)ModelManager.instance.GetModel(PlayerInfoModel.ID)).SetUserRole(role);

        InRoom(true);

        player = new GameObject("Player");
        player.tag = "Player";
        player.AddComponent<BoxCollider>();
        // Ownership goes to the local player before viewID is read, so the id passed to
        // interactions is this client's own.
        PhotonView view = player.AddComponent<PhotonView>();
        view.TransferOwnership(PhotonNetwork.player.ID);
        playerViewId = view.viewID;
        GameObject camera = Child(player, "Camera", Vector3.up);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraEffectsController>();
    }

    /// <summary>
    /// A later Listen for the same name swaps in a fresh list. The earlier listener stays
    /// registered and keeps filling the old list, which nothing reads any more.
    /// </summary>
    void Listen(params string[] names)
    {
        foreach (string name in names)
        {
            List<object[]> list = new List<object[]>();
            heard[name] = list;
            EventManager.StartListening(name, args => list.Add(args));
        }
    }

    List<object[]> Heard(string name) { return heard[name]; }

    /// <summary>
    /// The first argument of every ACHIEVEMENT_UNLOCKED event, in the order raised. Needs
    /// Listen("ACHIEVEMENT_UNLOCKED") first.
    /// </summary>
    List<string> Achievements()
    {
        return Heard("ACHIEVEMENT_UNLOCKED").Select(a => (string)a[0]).ToList();
    }

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        // Parenting keeps local values, and the world position is set afterwards, so position is
        // in world space whatever the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>What the player's interaction does: only an interactable object is used, with the player's view id.</summary>
    void Use(IInteractable target)
    {
        // The assertion fails the test if the target would refuse the player, and one frame lets
        // the result take effect.
        Assert.True(target.IsInteractable(), target + " should be interactable");
        target.OnInteraction(playerViewId);
        EngineLoop.Frame();
    }

    void Press(KeyCode key)
    {
        // The key is held for one frame and released for one: two frames per press.
        EngineLoop.PressKey(key);
        EngineLoop.Frame();
        EngineLoop.ReleaseKey(key);
        EngineLoop.Frame();
    }

    void Enter(MonoBehaviour trigger, string message = "OnTriggerEnter")
    {
        // Stands in for physics: the named trigger message is sent with the player's collider.
        // Pass "OnTriggerExit" to leave.
        EngineLoop.Call(trigger, message, new object[] { player.GetComponent<Collider>() });
    }

    /// <summary>Component-wise, as the spun reel's rotation drifts off unit length.</summary>
    static bool Same(Quaternion a, Quaternion b)
    {
        // The four component differences are summed and compared with 0.0001. For example, 0.00002
        // in each component sums to 0.00008 and counts as the same rotation.
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z) + Mathf.Abs(a.w - b.w) < 1e-4f;
    }

    static bool SentToPartner(string rpc)
    {
        // True when any RPC recorded as sent to others has this method name, whatever its
        // arguments and however often.
        return PhotonStandIn.SentToOthers.Any(r => r.MethodName == rpc);
    }

    // ---- generator room ----

    BarometerView barometer;
    /// <summary>
    /// Generator-room parts, set by BuildGeneratorRoom and used by the generator, film and chess
    /// tests.
    /// </summary>
    Image pointer;
    GameObject[] generatorLights;
    GeneratorHandleController crank;
    GeneratorController generator;
    GeneratorRedBlinkingLight blinker;
    DoorView powerDoor;

    void BuildGeneratorRoom()
    {
        GameObject room = new GameObject("GeneratorRoom");
        // The power door starts locked, and the generator is wired to open it when power comes on.
        powerDoor = Door(room, "PowerDoor");

        GameObject gauge = Child(room, "Barometer", new Vector3(0, 1, 2));
        gauge.AddComponent<BoxCollider>();
        barometer = gauge.AddComponent<BarometerView>();
        pointer = Child(gauge, "Pointer", gauge.transform.position).AddComponent<Image>();
        barometer.barometerPointer = pointer;
        barometer.barometerBackground = Child(gauge, "Background", gauge.transform.position).AddComponent<Image>();
        BarometerSolutionModel solution = Child(gauge, "Solution", Vector3.zero).AddComponent<BarometerSolutionModel>();
        // There is one target band, -10 to 10 degrees. The pointer swings at 60 degrees per second
        // and is locked for 0.5 s after a hit or a miss, which SkillShot waits out.
        solution.pointerRotationMin = -10f;
        solution.pointerRotationMax = 10f;
        barometer.solutions = new[] { solution };
        barometer.pointerSpeed = 60f;
        barometer.pointerFailLockTime = 0.5f;
        barometer.pointerSuccessLockTime = 0.5f;

        BarometerController gaugeLights = Child(room, "GeneratorLights", Vector3.zero).AddComponent<BarometerController>();
        gaugeLights.cameraLockPosition = Child(room, "BarometerCamera", new Vector3(0, 1, 1));
        // Three lights, all off at first; the barometer test lights one per hit.
        generatorLights = Enumerable.Range(0, 3).Select(i => Child(gaugeLights.gameObject, "Light" + i, Vector3.zero)).ToArray();
        foreach (GameObject light in generatorLights) light.SetActive(false);
        gaugeLights.generatorLights = generatorLights;

        GameObject machine = Child(room, "Generator", new Vector3(2, 0, 2));
        machine.AddComponent<PhotonView>();
        machine.AddComponent<AudioSource>();
        generator = machine.AddComponent<GeneratorController>();
        // The clips last 1, 2 and 1 seconds (44100 or 88200 samples at 44100 Hz). The two-second
        // warm-up is why the barometer test waits 2.1 s before expecting "running".
        generator.generatorHummingLoop = AudioClip.Create("hum", 44100, 1, 44100, false);
        generator.generatorWarmingUpSound = AudioClip.Create("warmup", 88200, 1, 44100, false);
        generator.generatorOnLoop = AudioClip.Create("running", 44100, 1, 44100, false);
        generator.doorsOpenedOnPowerTurnedOn = new[] { powerDoor };

        GameObject handle = Child(machine, "Crank", new Vector3(2, 1, 2));
        handle.AddComponent<BoxCollider>();
        crank = handle.AddComponent<GeneratorHandleController>();
        crank.animator = handle.AddComponent<Animator>();
        crank.animationDuration = 1f;

        GameObject lamp = Child(machine, "Lamp", Vector3.zero);
        // The lamp is inactive while its component is added and its lights and colours are set,
        // then activated. The blinking light therefore starts with every field already filled.
        lamp.SetActive(false);
        blinker = lamp.AddComponent<GeneratorRedBlinkingLight>();
        blinker.spotLight = Child(lamp, "Spot", Vector3.zero).AddComponent<Light>();
        blinker.pointLight = Child(lamp, "Point", Vector3.zero).AddComponent<Light>();
        blinker.redColor = Color.red;
        blinker.greenColor = Color.green;
        blinker.maxIntensity = 3f;
        blinker.maxRange = 5f;
        lamp.SetActive(true);
    }

    /// <summary>
    /// Every door made here starts locked, so unlock events can be checked against it.
    /// </summary>
    static DoorView Door(GameObject parent, string name)
    {
        GameObject go = Child(parent, name, Vector3.zero);
        go.AddComponent<PhotonView>();
        go.AddComponent<Animator>();
        DoorView door = go.AddComponent<DoorView>();
        door.doorIsLocked = true;
        return door;
    }

    float PointerAngle()
    {
        // Maps the 0 to 360 euler angle onto -180 to 180: 350 reads as -10, and 20 stays 20.
        float z = pointer.rectTransform.localRotation.eulerAngles.z;
        return z > 180f ? z - 360f : z;
    }

    /// <summary>Waits out the pointer's lock, then presses Interact with the swinging pointer inside
    /// (or well outside) the target range.</summary>
    void SkillShot(bool inRange)
    {
        // Waiting 0.6 s outlasts the 0.5 s lock left by the previous press. For a hit, frames run
        // until the pointer is within 7 degrees of 0, a margin inside the ±10 band. For a miss,
        // they run until the pointer is at -30 or below. At most 600 frames are run, and then E is
        // pressed either way.
        EngineLoop.RunFor(0.6f);
        for (int i = 0; i < 600 && (inRange ? Mathf.Abs(PointerAngle()) > 7f : PointerAngle() > -30f); i++)
        {
            EngineLoop.Frame();
        }
        Press(KeyCode.E);
    }

    /// <summary>The generator job up to power: barometer completed (by event here), crank used.</summary>
    void PowerOn()
    {
        // Raising the barometer's completion event skips the skill shots, so the crank becomes
        // usable and using it powers the generator.
        EventManager.TriggerEvent(ChessPuzzleEventTypes.GENERATOR_BAROMETER_COMPLETED);
        Use(crank);
    }

    [Fact]
    public void BarometerHitsLightTheGeneratorAndTheCrankRestoresPower()
    {
        Scene();
        BuildGeneratorRoom();
        // Snow with a wind zone, whose windMain the test expects at 10 once power is on.
        GameObject snow = new GameObject("Snow");
        snow.AddComponent<ParticleSystem>();
        SnowParticleController snowController = snow.AddComponent<SnowParticleController>();
        snowController.windZone = snow.AddComponent<WindZone>();
        Listen("CHESS_PUZZLE_GENERATOR_TURNED_ON", "INTERACTION_DOOR_UNLOCK", "optionsIsPlayerMinigame", "playerTogglePlayerMovement");
        EngineLoop.Frame();
        // Before the barometer is done, the crank refuses use.
        Assert.False(crank.IsInteractable());

        // Using the barometer enters its minigame: the minigame flag goes true and player movement
        // goes off.
        Use(barometer);
        Assert.False(barometer.IsInteractable());
        Assert.Equal(new object[] { true }, Heard("optionsIsPlayerMinigame").Last());
        Assert.Equal(new object[] { false }, Heard("playerTogglePlayerMovement").Last());

        // The first hit lights the first lamp. The miss turns it off again and plays the fail
        // effect at a point, so progress restarts. Three more hits light all three lamps, and the
        // crank stays unusable until the third.
        SkillShot(true);
        Assert.True(generatorLights[0].activeSelf);
        SkillShot(false);
        Assert.False(generatorLights[0].activeSelf);
        Assert.Contains(AudioSource.PlayedAtPoint, p => p.clip == SoundEffectTypes.instance.GENERATOR_BAROMETER_FAIL);
        SkillShot(true);
        SkillShot(true);
        Assert.False(crank.IsInteractable());
        SkillShot(true);

        Assert.All(generatorLights, l => Assert.True(l.activeSelf));
        // Finishing leaves the minigame, gives movement back, locks the barometer and starts the
        // hum loop. Only now is the crank usable.
        Assert.Equal(new object[] { false }, Heard("optionsIsPlayerMinigame").Last());
        Assert.Equal(new object[] { true }, Heard("playerTogglePlayerMovement").Last());
        Assert.False(barometer.IsInteractable());
        Assert.Equal("hum", generator.GetComponent<AudioSource>().clip.name);
        Assert.True(crank.IsInteractable());

        // Cranking powers on once. It raises the event and sends the RPC to the partner. It raises
        // an unlock event for the power door (its view id and true) and unlocks that door. It also
        // sets wind to 10, turns the warning light green and starts the warm-up sound.
        Use(crank);
        Assert.False(crank.IsInteractable());
        Assert.Single(Heard("CHESS_PUZZLE_GENERATOR_TURNED_ON"));
        Assert.True(SentToPartner("ToggleGeneratorRPC"));
        Assert.Equal(new object[] { powerDoor.photonView.viewID, true }, Heard("INTERACTION_DOOR_UNLOCK").Single());
        Assert.False(powerDoor.doorIsLocked);
        Assert.Equal(10f, snowController.windZone.windMain);
        Assert.Equal(Color.green, blinker.spotLight.color);
        Assert.Equal("warmup", generator.GetComponent<AudioSource>().clip.name);

        // After the 2 s warm-up the running loop plays. The crank's 1 s animation has triggered
        // Play and then Stop.
        EngineLoop.RunFor(2.1f);
        Assert.Equal("running", generator.GetComponent<AudioSource>().clip.name);
        Assert.Equal(new[] { "Play", "Stop" }, crank.animator.TriggerHistory);
    }

    // ---- film projector ----

    [Fact]
    public void ReelInSlotCrankedAndPlayedRunsTheFilmOnce()
    {
        Scene();
        BuildGeneratorRoom();
        // The player gets a body whose right hand, 0.3 units to the right, is where a picked-up
        // reel is parented.
        GameObject hand = Child(player, "RightHand", new Vector3(0.3f, 1f, 0.5f));
        PlayerController body = player.AddComponent<PlayerController>();
        body.rightHand = hand.AddComponent<PlayerRightHand>();
        body.playerModel = Child(player, "Model", Vector3.zero);

        GameObject projector = new GameObject("Projector");
        GameObject reelObject = Child(null, "FilmReel", new Vector3(-3, 1, 0));
        reelObject.AddComponent<MeshRenderer>();
        reelObject.AddComponent<Rigidbody>().isKinematic = true;
        reelObject.AddComponent<FilmRollView>();
        FilmRollPickUp reel = reelObject.AddComponent<FilmRollPickUp>();
        GameObject slotObject = Child(projector, "ReelSlot", new Vector3(0, 1.5f, 0));
        slotObject.AddComponent<PhotonView>();
        FilmRollSlotView slot = slotObject.AddComponent<FilmRollSlotView>();

        GameObject handle = Child(projector, "ProjectorCrank", new Vector3(0.5f, 1, 0));
        handle.AddComponent<BoxCollider>();
        handle.AddComponent<PhotonView>();
        ProjectorHandleController projectorCrank = handle.AddComponent<ProjectorHandleController>();
        projectorCrank.animator = handle.AddComponent<Animator>();
        // The projector crank animates for 0.5 s, so the 0.6 s waits later cover one winding.
        projectorCrank.animationDuration = 0.5f;
        FilmProjectorPlayButtonView play = Child(projector, "PlayButton", Vector3.zero).AddComponent<FilmProjectorPlayButtonView>();
        projector.AddComponent<PhotonView>();
        projector.AddComponent<VideoProjectorController>();
        projector.AddComponent<AudioSource>();
        FilmProjectorView lamp = projector.AddComponent<FilmProjectorView>();
        lamp.projectorLight = Child(projector, "Beam", Vector3.zero).AddComponent<Light>();
        lamp.projectorPlayingSound = AudioClip.Create("playing", 44100, 1, 44100, false);
        lamp.projectorShutdownSound = AudioClip.Create("shutdown", 44100, 1, 44100, false);
        FilmScreenVideoView screen = new GameObject("Screen").AddComponent<FilmScreenVideoView>();
        screen.videoScreen = screen.gameObject.AddComponent<RawImage>();
        // Forty 4x4 frames at 100 fps for the projector's screen.
        screen.imageSequence = Enumerable.Range(0, 40).Select(i => new Texture2D(4, 4)).ToArray();
        screen.fps = 100f;
        // A separate looping two-image film. playbackSpeed 0.5 shows each image for 0.5 s, so at
        // 0.55 s the second image is up and 0.5 s later the first is back.
        VideoFromImageSequenceController loop = new GameObject("LoopingFilm").AddComponent<VideoFromImageSequenceController>();
        loop.display = loop.gameObject.AddComponent<RawImage>();
        loop.imageSequence = screen.imageSequence.Take(2).ToArray();
        loop.playbackSpeed = 0.5f;
        loop.shouldLoop = true;
        Listen("CHESS_PUZZLE_PLAY_FILM_PROJECTOR", "CHESS_PUZZLE_STOP_FILM_PROJECTOR");
        EngineLoop.Frame();
        Assert.Same(loop.imageSequence[0], loop.display.texture);
        EngineLoop.RunFor(0.55f);
        Assert.Same(loop.imageSequence[1], loop.display.texture);
        EngineLoop.RunFor(0.5f);
        Assert.Same(loop.imageSequence[0], loop.display.texture);

        // Picking up the reel parents it to the hand. The slot is pointed at before it is used, as
        // the player's aim would be.
        Use(reel);
        Assert.Same(hand.transform, reel.transform.parent);
        slot.OnPointedAt();
        Use(slot);
        Assert.Same(slot.transform, reel.transform.parent);
        // Once filled, the slot takes no more and tells the partner. Without power, the crank
        // refuses use.
        Assert.False(slot.IsInteractable());
        Assert.True(SentToPartner("PlacePickupInSlotRPC"));
        Assert.False(projectorCrank.IsInteractable());
        // Called directly, skipping Use's interactable check, to show that a press before power
        // and winding raises no play event.
        play.OnInteraction(playerViewId);
        EngineLoop.Frame();
        Assert.Empty(Heard("CHESS_PUZZLE_PLAY_FILM_PROJECTOR"));

        // The partner cranks the generator: its RPC powers this client and turns the warning light green.
        PhotonStandIn.ReceiveRpc(generator.photonView.viewID, "ToggleGeneratorRPC", true);
        Assert.Equal(Color.green, blinker.spotLight.color);
        // 0.3 s into the 0.5 s crank animation, the reel's x angle is above 300, meaning it has
        // turned backwards past 0. By 0.6 s it has stopped: it stays put over another 0.3 s yet
        // differs from where it started.
        Quaternion before = reel.transform.localRotation;
        Use(projectorCrank);
        EngineLoop.RunFor(0.3f);
        Assert.True(reel.transform.localEulerAngles.x > 300f, "the reel winds back while the crank turns");
        EngineLoop.RunFor(0.3f);
        Quaternion wound = reel.transform.localRotation;
        EngineLoop.RunFor(0.3f);
        Assert.True(Same(wound, reel.transform.localRotation));
        Assert.False(Same(before, wound));
        // The winding animation ran once, and for now the crank refuses another use.
        Assert.Equal(new[] { "Play", "Stop" }, projectorCrank.animator.TriggerHistory);
        Assert.False(projectorCrank.IsInteractable());

        // With power on and the reel wound, play raises the play event once, lights the beam,
        // shows the first screen image and sets the reel turning. A second press during the
        // showing raises nothing more.
        Use(play);
        Assert.Single(Heard("CHESS_PUZZLE_PLAY_FILM_PROJECTOR"));
        Assert.True(lamp.projectorLight.gameObject.activeSelf);
        Assert.True(screen.videoScreen.enabled);
        Assert.Same(screen.imageSequence[0], screen.videoScreen.texture);
        Assert.False(Same(wound, reel.transform.localRotation));
        Use(play);
        Assert.Single(Heard("CHESS_PUZZLE_PLAY_FILM_PROJECTOR"));

        // One second in, the screen shows an image past the fifth. At 2.6 s the playing sound
        // still runs. By 5.1 s the shutdown sound has replaced it, the screen and beam are off,
        // and the stop event has been raised once.
        EngineLoop.RunFor(1f);
        Assert.Contains(screen.videoScreen.texture, screen.imageSequence.Skip(5));
        EngineLoop.RunFor(1.6f);
        Assert.Equal("playing", projector.GetComponent<AudioSource>().clip.name);
        Assert.True(screen.videoScreen.enabled);
        EngineLoop.RunFor(2.5f);
        Assert.Equal("shutdown", projector.GetComponent<AudioSource>().clip.name);
        Assert.False(screen.videoScreen.enabled);
        Assert.Single(Heard("CHESS_PUZZLE_STOP_FILM_PROJECTOR"));
        Assert.False(lamp.projectorLight.gameObject.activeSelf);
        // Once stopped, the reel stays still, and the crank can be wound again.
        Quaternion stopped = reel.transform.localRotation;
        EngineLoop.Frames(10);
        Assert.True(Same(stopped, reel.transform.localRotation));
        Assert.True(projectorCrank.IsInteractable());

        // Power lost 1 s into the next showing: the running sound never starts and the screen goes
        // dark; with power back the film plays again from its first frame.
        Use(projectorCrank);
        EngineLoop.RunFor(0.6f);
        Use(play);
        EngineLoop.RunFor(1f);
        PhotonStandIn.ReceiveRpc(generator.photonView.viewID, "ToggleGeneratorRPC", false);
        EngineLoop.RunFor(2f);
        Assert.Equal("shutdown", projector.GetComponent<AudioSource>().clip.name);
        Assert.False(screen.videoScreen.enabled);
        PhotonStandIn.ReceiveRpc(generator.photonView.viewID, "ToggleGeneratorRPC", true);
        Use(projectorCrank);
        EngineLoop.RunFor(0.6f);
        Use(play);
        // Three play events in all: the first showing, the one cut short by the power loss, and
        // the one after power came back.
        Assert.Equal(3, Heard("CHESS_PUZZLE_PLAY_FILM_PROJECTOR").Count);
        Assert.Same(screen.imageSequence[0], screen.videoScreen.texture);

        // Gone with its scene, the projector hears no more generator events.
        Object.Destroy(projector);
        // A frame lets the destruction take effect before the RPC arrives. The test passes as long
        // as delivering the RPC throws nothing.
        EngineLoop.Frame();
        PhotonStandIn.ReceiveRpc(generator.photonView.viewID, "ToggleGeneratorRPC", false);
    }

    // ---- chess ----

    ChessBoardTileView[,] tiles;
    /// <summary>
    /// Chess parts, set by BuildChess.
    /// </summary>
    ChessPuzzleController chess;
    RookView rook;
    PawnView pawn;
    KingView king;

    /// <summary>A 4x4 board (rows and columns from 1): white rook at 4,1; black pawn at 1,3 and
    /// black king at 1,4. The solution: rook to 1,1; pawn to 2,3; rook takes the king on 1,4.</summary>
    void BuildChess(int totalMoves, int checkBelow)
    {
        GameObject boardObject = new GameObject("ChessBoard");
        ChessBoardRowView[] rows = new ChessBoardRowView[4];
        // Sized 5 by 5 so that tiles[r, c] takes the 1-based row and column directly; row 0 and
        // column 0 stay empty.
        tiles = new ChessBoardTileView[5, 5];
        for (int r = 1; r <= 4; r++)
        {
            rows[r - 1] = Child(boardObject, "Row" + r, Vector3.zero).AddComponent<ChessBoardRowView>();
            rows[r - 1].tiles = new ChessBoardTileView[4];
            for (int c = 1; c <= 4; c++)
            {
                // Tile r, c sits at x = c, z = -r, so rows run toward negative z.
                GameObject tile = Child(rows[r - 1].gameObject, "Tile" + r + c, new Vector3(c, 0, -r));
                tile.AddComponent<MeshRenderer>();
                tile.AddComponent<BoxCollider>();
                ChessBoardTileView view = tile.AddComponent<ChessBoardTileView>();
                view.row = r;
                view.column = c;
                view.attackColor = Color.red;
                // Three entries, one per move, each giving the piece the tile should hold after
                // that move, with null for empty. Tiles given no Solution must stay empty
                // throughout.
                view.solutionPiece = new ChessPiece[3];
                tiles[r, c] = rows[r - 1].tiles[c - 1] = view;
            }
        }
        boardObject.AddComponent<ChessBoardController>().rows = rows;
        rook = Piece<RookView>(4, 1, ChessPiece.Side.WHITE);
        pawn = Piece<PawnView>(1, 3, ChessPiece.Side.BLACK);
        king = Piece<KingView>(1, 4, ChessPiece.Side.BLACK);
        // The rook is on 1,1 after moves 1 and 2 and gone after move 3. The pawn leaves 1,3 at
        // move 2 for 2,3. The king holds 1,4 until move 3, when the rook takes it.
        Solution(1, 1, rook, rook, null);
        Solution(1, 3, pawn, null, null);
        Solution(2, 3, null, pawn, pawn);
        Solution(1, 4, king, king, rook);

        GameObject puzzle = new GameObject("ChessPuzzle");
        puzzle.AddComponent<PhotonView>();
        chess = puzzle.AddComponent<ChessPuzzleController>();
        chess.puzzleType = PuzzleTypes.CHESS;
        // A 20 s game-over timer. totalMoves is the move budget, and checkBelow sets when checking
        // begins. With 3 of 3, a wrong first move fails at once; with 1, the board is checked only
        // after the third move.
        chess.puzzleTimeInSeconds = 20f;
        chess.totalChessMoves = totalMoves;
        chess.checkSolutionMovesLeft = checkBelow;
        chess.doorsOpenOnComplete = new[] { Door(puzzle, "ExitDoor") };
    }

    T Piece<T>(int row, int column, ChessPiece.Side side) where T : ChessPiece
    {
        // Pieces start 3 units above their tile. A reset moves them onto the board, as the rook's
        // (1, 0.5, -4) on 4,1 shows.
        GameObject go = Child(null, typeof(T).Name, new Vector3(column, 3, -row));
        go.AddComponent<MeshRenderer>();
        go.AddComponent<AudioSource>();
        T piece = go.AddComponent<T>();
        piece.side = side;
        // The tile is given its occupant directly.
        tiles[row, column].currentPiece = piece;
        return piece;
    }

    void Solution(int row, int column, params ChessPiece[] afterEachMove)
    {
        tiles[row, column].solutionPiece = afterEachMove;
    }

    void Move(ChessPiece piece, int row, int column)
    {
        // Select the piece, select the target tile, then allow 1.5 s for the move to finish.
        Use(piece);
        Use(tiles[row, column]);
        EngineLoop.RunFor(1.5f);
    }

    PuzzleChessSlabView ChessSlab()
    {
        // The slab whose trigger starts the chess puzzle.
        PuzzleChessSlabView slab = new GameObject("ChessSlab").AddComponent<PuzzleChessSlabView>();
        slab.puzzle = PuzzleTypes.CHESS;
        return slab;
    }

    [Fact]
    public void ChessUnderFrostIsSolvedAfterAWrongMoveResetsTheBoard()
    {
        Scene();
        BuildGeneratorRoom();
        BuildChess(3, 3);
        PuzzleChessSlabView slab = ChessSlab();
        GameObject snow = new GameObject("Snow");
        ParticleSystem particles = snow.AddComponent<ParticleSystem>();
        snow.AddComponent<SnowParticleController>().windZone = snow.AddComponent<WindZone>();
        ChessPuzzleLightBoxView lightBoxArea = new GameObject("LightBoxArea").AddComponent<ChessPuzzleLightBoxView>();
        lightBoxArea.lightBox = new GameObject("LightBox");
        ChessPuzzleDisableChessPuzzleSystems exit = new GameObject("ExitHall").AddComponent<ChessPuzzleDisableChessPuzzleSystems>();
        exit.doorToClose = chess.doorsOpenOnComplete[0];
        // Looked up under the player; its frostAmount shows the chess room's cold.
        FrostEffect frost = player.GetComponentInChildren<FrostEffect>();
        Listen("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", "PUZZLE_EVENT_PLAYER_FAILS", "ACHIEVEMENT_UNLOCKED",
            "PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS", "gotStartGameOverTimer", "INTERACTION_DOOR_LOCK");
        EngineLoop.Frame();

        // Entering the slab starts a 20 s game-over timer for CHESS, with freezing as the cause.
        // The pieces stay locked until the generator gives power.
        Enter(slab);
        EngineLoop.Frame();
        Assert.Equal(new object[] { 20f, PuzzleTypes.CHESS }, Heard("gotStartGameOverTimer").Single());
        Assert.Equal("Froze to Death", ((GameOverModel)ModelManager.instance.GetModel(GameOverModel.ID)).GetCauseOfDeath());
        Assert.False(rook.IsInteractable());
        PowerOn();
        // White moves first: the rook is usable, and the black pawn is not.
        Assert.True(rook.IsInteractable());
        Assert.False(pawn.IsInteractable());
        // The light box is hidden while the player is in its area and shown again when the player
        // leaves.
        Enter(lightBoxArea);
        Assert.False(lightBoxArea.lightBox.activeSelf);

        // A wrong first move fails at once and resets the board. The rook is back on 4,1 at (1,
        // 0.5, -4), 2,1 is empty, and the rook is usable again.
        Move(rook, 2, 1);
        Assert.Equal(new object[] { PuzzleTypes.CHESS }, Heard("PUZZLE_EVENT_PLAYER_FAILS").Single());
        Assert.Same(rook, tiles[4, 1].currentPiece);
        Assert.Null(tiles[2, 1].currentPiece);
        Assert.True(rook.IsInteractable());
        Assert.Equal(new Vector3(1, 0.5f, -4), rook.transform.position);

        // The solution runs in three steps. The rook goes to 1,1. The pawn may reach 3,3 but goes
        // to 2,3. The rook then may reach 1,2 but not 2,2, shows the king's tile 1,4 in the attack
        // colour, and takes the king.
        Move(rook, 1, 1);
        Assert.True(pawn.IsInteractable());
        Use(pawn);
        Assert.True(tiles[3, 3].IsInteractable());
        Use(tiles[2, 3]);
        EngineLoop.RunFor(1f);
        Use(rook);
        Assert.True(tiles[1, 2].IsInteractable());
        Assert.Equal(Color.red, tiles[1, 4].GetComponent<Renderer>().material.color);
        Assert.False(tiles[2, 2].IsInteractable());
        Use(tiles[1, 4]);
        EngineLoop.RunFor(2f);

        // Solved once and told to the partner; the exit door is open. Only the roam achievement is
        // awarded, and the perfect-play status is false, false. The rook is locked, the king sinks
        // below y 0, frost sits between 0.2 and 0.5, and the snow still falls.
        Assert.Equal(new object[] { PuzzleTypes.CHESS }, Heard("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE").Single());
        Assert.True(SentToPartner("OnSolutionCorrectRPC"));
        Assert.False(chess.doorsOpenOnComplete[0].doorIsLocked);
        Assert.Equal(new[] { "CHESS_PUZZLE_ROAM" }, Achievements());
        Assert.Equal(new object[] { false, false }, Heard("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS").Single());
        Assert.False(rook.IsInteractable());
        Assert.True(king.transform.position.y < 0f);
        Assert.InRange(frost.frostAmount, 0.2f, 0.5f);
        Assert.True(particles.emission.enabled);

        // Leaving the light-box area shows the box. Entering the exit hall raises a lock event for
        // the exit door (its view id and true) and stops the snow, and within 2 s the frost is
        // gone.
        Enter(lightBoxArea, "OnTriggerExit");
        Assert.True(lightBoxArea.lightBox.activeSelf);
        Enter(exit);
        Assert.Equal(new object[] { chess.doorsOpenOnComplete[0].photonView.viewID, true }, Heard("INTERACTION_DOOR_LOCK").Single());
        Assert.False(particles.emission.enabled);
        EngineLoop.RunFor(2f);
        Assert.Equal(0f, frost.frostAmount);
    }

    [Fact]
    public void ChessBoardIsCheckedOnlyWhenTheMoveBudgetRunsOutAndThenResets()
    {
        Scene();
        BuildGeneratorRoom();
        // Budget 3, checked only with 1 move left. So rook 4,1 to 3,1 and pawn 1,3 to 3,3 pass
        // unchecked, though wrong, and the third move, rook to 3,2, fails.
        BuildChess(3, 1);
        PuzzleChessSlabView slab = ChessSlab();
        Listen("PUZZLE_EVENT_PLAYER_FAILS", "PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE");
        EngineLoop.Frame();
        Enter(slab);
        PowerOn();

        Move(rook, 3, 1);
        Move(pawn, 3, 3);
        Assert.Empty(Heard("PUZZLE_EVENT_PLAYER_FAILS"));
        Move(rook, 3, 2);

        Assert.Single(Heard("PUZZLE_EVENT_PLAYER_FAILS"));
        Assert.Empty(Heard("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE"));
        // The reset puts every piece back where it began, leaves 3,2 empty and gives the turn back
        // to white.
        Assert.Same(rook, tiles[4, 1].currentPiece);
        Assert.Same(pawn, tiles[1, 3].currentPiece);
        Assert.Null(tiles[3, 2].currentPiece);
        Assert.True(rook.IsInteractable());
        Assert.False(pawn.IsInteractable());
    }

    // ---- dungeon ----

    DropGateView[] gates;
    /// <summary>
    /// Dungeon parts, set by BuildDungeon.
    /// </summary>
    MazeDoorSwitch red, blue;
    ChandelierSwitch chandelierLever;
    ChandelierModelView chandelier;
    DungeonMapView map;
    DungeonPuzzleController dungeon;
    DungeonEndPuzzleTrigger end;

    void BuildDungeon()
    {
        GameObject maze = new GameObject("Maze");
        // Two gates, at x 0 and 4, each rising from y 0 to y 3 at 2 units per second. Opening
        // takes 1.5 s, and the tests wait 2 s.
        gates = new[] { Gate(maze, 0f), Gate(maze, 4f) };
        red = Lever(maze, MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE.RED, gates[0]);
        red.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("confetti", 44100, 1, 44100, false);
        // The red lever is the confetti lever. Past 2 pulls, that is from the third on, the
        // stopped cannon plays, as the easter-egg test checks.
        red.isConfettiLever = true;
        red.pullLeverAmountBeforeConfettiLaunch = 2;
        GameObject cannon = Child(maze, "Confetti", Vector3.zero);
        cannon.AddComponent<ParticleSystem>().Stop();
        red.confettiArray = new[] { cannon };
        // Blue is linked to both gates. After red has opened gate 0, blue closes it and opens gate
        // 1.
        blue = Lever(maze, MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE.BLUE, gates[0], gates[1]);

        chandelierLever = Child(maze, "ChandelierLever", new Vector3(5, 1, 0)).AddComponent<ChandelierSwitch>();
        chandelierLever.animator = chandelierLever.gameObject.AddComponent<Animator>();
        ChandelierView hoist = Child(maze, "Chandelier", Vector3.zero).AddComponent<ChandelierView>();
        // The chandelier hangs at y 10 and drops to y 2 at 4 units per second, rising back at 2.
        // Its sphere trigger of radius 3 is what LowerChandelier imitates.
        hoist.topPosition = Child(hoist.gameObject, "Top", new Vector3(0, 10, 0)).transform;
        hoist.bottomPosition = Child(hoist.gameObject, "Bottom", new Vector3(0, 2, 0)).transform;
        hoist.downWardSpeed = 4f;
        hoist.upWardSpeed = 2f;
        hoist.chandelierModel = Child(hoist.gameObject, "Model", new Vector3(0, 10, 0));
        hoist.chandelierModel.AddComponent<AudioSource>();
        hoist.chandelierModel.AddComponent<SphereCollider>().radius = 3f;
        chandelier = hoist.chandelierModel.AddComponent<ChandelierModelView>();

        GameObject mapObject = Child(maze, "Map", Vector3.zero);
        mapObject.tag = "DungeonMap";
        mapObject.AddComponent<MeshRenderer>();
        mapObject.AddComponent<MeshCollider>();
        map = mapObject.AddComponent<DungeonMapView>();
        map.mapType = DungeonMapView.MAP_TYPE.LIT;
        map.isInteractable = true;
        map.chandelierModel = chandelier;
        map.cameraLockPosition = Child(mapObject, "MapCamera", new Vector3(0, 1.5f, -1)).transform;

        GameObject puzzle = new GameObject("DungeonPuzzle");
        puzzle.AddComponent<PhotonView>();
        dungeon = puzzle.AddComponent<DungeonPuzzleController>();
        dungeon.puzzleType = PuzzleTypes.DUNGEON;
        // Red then blue is the perfect order, the one the first dungeon test plays.
        dungeon.perfectSolution = new[] { MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE.RED, MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE.BLUE };
        dungeon.doorsToOpen = new[] { Door(puzzle, "ChessHallDoor") };
        end = new GameObject("DungeonEnd").AddComponent<DungeonEndPuzzleTrigger>();
        // Listening starts here, so each dungeon test has these lists without calling Listen
        // itself.
        Listen("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", "ACHIEVEMENT_UNLOCKED", "PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS",
            "CHESS_PUZZLE_TOGGLE_SNOW_PARTICLES", "playerTransitionCameraToPosition", "optionsIsPlayerMinigame");
    }

    static DropGateView Gate(GameObject maze, float x)
    {
        GameObject go = Child(maze, "Gate" + x, new Vector3(x, 0, 3));
        DropGateView gate = go.AddComponent<DropGateView>();
        // The closed and open points are separate objects, so moving the gate does not move them.
        gate.closePosition = Child(maze, "Closed" + x, new Vector3(x, 0, 3)).transform;
        gate.openPosition = Child(maze, "Open" + x, new Vector3(x, 3, 3)).transform;
        gate.moveSpeed = 2f;
        gate.gateOpenSound = AudioClip.Create("up", 44100, 1, 44100, false);
        gate.gateCloseSound = AudioClip.Create("down", 44100, 1, 44100, false);
        return gate;
    }

    static MazeDoorSwitch Lever(GameObject maze, MazeDoorSwitch.MAZE_DOOR_SWITCH_TYPE type, params DropGateView[] linked)
    {
        // Every lever sits at (-2, 1, 0); the type in its name tells them apart.
        MazeDoorSwitch lever = Child(maze, type + "Lever", new Vector3(-2, 1, 0)).AddComponent<MazeDoorSwitch>();
        lever.switchType = type;
        lever.linkedGates = linked;
        lever.animator = lever.gameObject.AddComponent<Animator>();
        return lever;
    }

    float MapAlpha()
    {
        return map.GetComponent<Renderer>().material.color.a;
    }

    /// <summary>Plays physics' part: the chandelier's sphere trigger meets the map.</summary>
    float LowerChandelier()
    {
        // Uses the lever, then runs 600 frames. It sends OnTriggerEnter when the chandelier comes
        // within 3 units of the map at the origin, and OnTriggerExit when it moves away, as the
        // sphere trigger would. It returns the highest map alpha seen, since the map darkens again
        // once the chandelier rises.
        Use(chandelierLever);
        bool inside = false;
        float brightest = MapAlpha();
        for (int i = 0; i < 600; i++)
        {
            bool near = Vector3.Distance(chandelier.transform.position, map.transform.position) < 3f;
            if (near != inside)
            {
                inside = near;
                EngineLoop.Call(chandelier, near ? "OnTriggerEnter" : "OnTriggerExit", new object[] { map.GetComponent<Collider>() });
            }
            EngineLoop.Frame();
            brightest = Mathf.Max(brightest, MapAlpha());
        }
        return brightest;
    }

    [Fact]
    public void DungeonLeversMoveGatesTheChandelierLightsTheMapAndTheRoamerSolvesIt()
    {
        Scene(0);
        BuildDungeon();
        EngineLoop.Frame();

        Use(red);
        EngineLoop.RunFor(2f);
        // Red raises gate 0 to y 3 with the "up" sound. Blue then lowers gate 0 and raises gate 1.
        Assert.Equal(3f, gates[0].transform.position.y, 3);
        Assert.Equal("up", gates[0].GetComponent<AudioSource>().clip.name);
        Use(blue);
        EngineLoop.RunFor(2f);
        Assert.Equal(0f, gates[0].transform.position.y, 3);
        Assert.Equal(3f, gates[1].transform.position.y, 3);

        // The map is dark at first and lit to about a third (0.3 to 0.34) at its brightest under
        // the chandelier. It is dark again afterwards, with the chandelier back near y 10.
        Assert.Equal(0f, MapAlpha());
        float brightest = LowerChandelier();
        Assert.InRange(brightest, 0.3f, 0.34f);
        Assert.Equal(0f, MapAlpha());
        Assert.InRange(chandelier.transform.position.y, 9.9f, 10f);

        // Using the map sends the camera to its view point, and Escape leaves it, with the
        // minigame flag false after 0.2 s.
        Use(map);
        Assert.Equal(map.cameraLockPosition.position, (Vector3)Heard("playerTransitionCameraToPosition").Single()[0]);
        Press(KeyCode.Escape);
        EngineLoop.RunFor(0.2f);
        Assert.Equal(new object[] { false }, Heard("optionsIsPlayerMinigame").Last());

        // Entering the end twice solves the puzzle only once.
        Enter(end);
        Enter(end);
        Assert.Equal(new object[] { PuzzleTypes.DUNGEON }, Heard("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE").Single());
        // Role 0 finishing in the perfect order unlocks the next door and tells the partner. It
        // awards roam and perfect-play achievements in that order, sets the perfect status to
        // true, false, and turns snow on with the local player id.
        Assert.False(dungeon.doorsToOpen[0].doorIsLocked);
        Assert.True(SentToPartner("DungeonAchievementsUnlocked"));
        Assert.Equal(new[] { "DUNGEON_PUZZLE_ROAM", "PERFECT_PLAY_DUNGEON_PUZZLE" }, Achievements());
        Assert.Equal(new object[] { true, false }, Heard("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS").Single());
        Assert.Equal(new object[] { true, PhotonNetwork.player.ID }, Heard("CHESS_PUZZLE_TOGGLE_SNOW_PARTICLES").Single());
    }

    [Fact]
    public void DungeonRedLeverEasterEggCostsPerfectPlayAndOnlyTheRoamerEndsIt()
    {
        Scene(0);
        BuildDungeon();
        EngineLoop.Frame();

        // Pulls 1 and 2 leave the confetti still; pulls 3 and 4 play it, and the lever's audio
        // sounds.
        for (int pull = 1; pull <= 4; pull++)
        {
            Use(red);
            Assert.Equal(pull >= 3, red.confettiArray[0].GetComponent<ParticleSystem>().isPlaying);
        }
        Assert.Equal(new[] { "RED_LEVER_EASTER_EGG" }, Achievements());
        Assert.True(red.GetComponent<AudioSource>().isPlaying);
        // With the extra red pulls before blue, finishing awards roam only. The perfect status is
        // false, false, and the partner RPC carries false.
        Use(blue);
        Enter(end);
        Assert.Equal(new[] { "RED_LEVER_EASTER_EGG", "DUNGEON_PUZZLE_ROAM" }, Achievements());
        Assert.Equal(new object[] { false, false }, Heard("PUZZLE_EVENT_PUZZLE_PERFECT_PLAY_STATUS").Single());
        Assert.Equal(new object[] { false }, PhotonStandIn.SentToOthers.Single(r => r.MethodName == "DungeonAchievementsUnlocked").Args);

        ((PlayerInfoModel)ModelManager.instance.GetModel(PlayerInfoModel.ID)).SetUserRole(1);
        // With role 1, entering a fresh end trigger raises no second solved event, only a second
        // snow toggle.
        DungeonEndPuzzleTrigger secondEnd = new GameObject("AnotherEnd").AddComponent<DungeonEndPuzzleTrigger>();
        EngineLoop.Frame();
        Enter(secondEnd);
        Assert.Single(Heard("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE"));
        Assert.Equal(2, Heard("CHESS_PUZZLE_TOGGLE_SNOW_PARTICLES").Count);
    }
}
