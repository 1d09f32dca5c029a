/*
 * Plays the eyes, hieroglyph painting and water puzzles end to end through the game's own
 * components, then checks the rules the puzzles share. Every test first calls Scene, which
 * registers listeners that append each event of interest to the shared heard list in arrival
 * order. A Build method then adds one puzzle's objects and runs a frame. Outcomes such as solved,
 * failed, game over and achievements are read back from that list. Outgoing network calls are read
 * from the recorded RPCs sent to others, incoming ones are simulated with ReceiveRpc, and game
 * time is advanced through EngineLoop.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Valve = WaterPuzzleController.VALVE_COLORS;

/// <summary>
/// Each puzzle is started from its slab by a "Player"-tagged object and played through the
/// game's own classes to solved and to failed or game over, on this client in a room with the partner.
/// </summary>
public class EyesPaintingAndWaterTests : GameTest
{
    // Every event of interest heard since the scene was built, in order.
    readonly List<KeyValuePair<string, object[]>> heard = new List<KeyValuePair<string, object[]>>();

    /// <summary>
    /// Filters the shared log by event name and keeps arrival order; each element is the argument
    /// array the listener received.
    /// </summary>
    List<object[]> Heard(string name)
    {
        return heard.Where(h => h.Key == name).Select(h => h.Value).ToList();
    }

    /// <summary>
    /// Takes the first argument of each unlock event as the achievement name, in unlock order, so
    /// Assert.Equal on the list also checks the order; a non-string first argument would make the
    /// cast throw.
    /// </summary>
    List<string> Achievements()
    {
        return Heard("ACHIEVEMENT_UNLOCKED").Select(a => (string)a[0]).ToList();
    }

    /// <summary>The hub, the sound singletons, this client in a room with the partner (as master or
    /// as guest) and its player, tagged "Player".</summary>
    PhotonView Scene(bool master, int role = 0)
    {
        Hub();
        new GameObject("OneShotAudio").AddComponent<OneShotAudioManager>();
        SoundEffectTypes sounds = new GameObject("SoundEffects").AddComponent<SoundEffectTypes>();
        // Fills every AudioClip field of the sound singleton by reflection with a half-second clip
        // named after the field, so puzzle code that plays those sounds finds a clip instead of
        // null.
        foreach (System.Reflection.FieldInfo clip in typeof(SoundEffectTypes).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            clip.SetValue(sounds, Clip(clip.Name, 0.5f));
        }
        (ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel).SetUserRole(role);
        // The master flag decides which client picks puzzle solutions and sends them to the
        // partner; the guest tests expect nothing to be sent.
        InRoom(master);
        foreach (string name in new[] { "ACHIEVEMENT_UNLOCKED", GameEventTypes.GAME_OVER, PuzzleEventTypes.PLAYER_SOLVED_PUZZLE,
            PuzzleEventTypes.PLAYER_FAILS, PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS,
            WaterEventTypes.WATER_PUZZLE_STARTED, InteractionEventTypes.DOOR_LOCK })
        {
            // Each lambda captures its own n, so every entry in heard is keyed by the event that
            // produced it.
            string n = name;
            // Listeners are registered before any puzzle object exists, so events raised while the
            // puzzles are being built are recorded as well.
            EventManager.StartListening(n, args => heard.Add(new KeyValuePair<string, object[]>(n, args)));
        }

        GameObject player = new GameObject("Player");
        // The slabs react only to objects tagged Player; the slab test shows that an untagged
        // crate starts nothing.
        player.tag = "Player";
        // Enter passes this object's Collider as the trigger argument, so the player needs one.
        player.AddComponent<BoxCollider>();
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.playerModel = Child(player, "Model");
        controller.rightHand = Child(player, "RightHand").AddComponent<PlayerRightHand>();
        // Each hand gets its own network view; WalkiePickedUp reads the left hand's id, ownership
        // flag and owner from it.
        controller.rightHand.gameObject.AddComponent<PhotonView>();
        controller.leftHand = Child(player, "LeftHand").AddComponent<PlayerLeftHand>();
        controller.leftHand.gameObject.AddComponent<PhotonView>();
        // The player's own view is returned, and its viewID is passed to every OnInteraction call
        // as the interacting player.
        return player.AddComponent<PhotonView>();
    }

    /// <summary>
    /// Parents the new object at once, so later lookups such as GetChild(0) and
    /// GetComponentsInChildren find it.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static Material Paint(string name)
    {
        // Solutions are told apart by material reference, so each call yields a new
        // Standard-shader material; the name only makes it readable.
        return new Material(Shader.Find("Standard")) { name = name };
    }

    static AudioClip Clip(string name, float seconds)
    {
        // Produces (int)(seconds * 1000) mono samples at 1000 Hz, not streamed; for example,
        // Clip(x, 0.5f) gives 500 samples, which is half a second.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>
    /// Tests track changes from this starting state: entry doors start unlocked and the slab locks
    /// them, while exit doors start locked and open after a solve.
    /// </summary>
    static DoorView Door(bool locked)
    {
        GameObject door = new GameObject("Door");
        door.AddComponent<PhotonView>();
        door.AddComponent<Animator>();
        DoorView view = door.AddComponent<DoorView>();
        view.doorIsLocked = locked;
        return view;
    }

    /// <summary>The trigger message the engine sends when the object's collider enters the slab's.</summary>
    static void Enter(MonoBehaviour trigger, GameObject other)
    {
        // other must carry a Collider; without one, null is passed as the message argument.
        EngineLoop.Call(trigger, "OnTriggerEnter", new object[] { other.GetComponent<Collider>() });
    }

    /// <summary>What the player's left hand raises when it takes the walkie-talkie.</summary>
    static void WalkiePickedUp(PhotonView player)
    {
        PhotonView hand = player.GetComponent<PlayerController>().leftHand.photonView;
        // Sends the same three values the pickup event carries; until this event has been seen,
        // the eyes slab ignores the player.
        EventManager.TriggerEvent(PlayerEventTypes.WALKIE_TALKIE_PICKUP, hand.viewID, hand.isMine, hand.ownerId);
    }

    // ---- eyes ----

    class Eyes
    {
        public EyePuzzleController controller;
        public EyeStartingSlabView slab;
        /// <summary>
        /// Renderers of the two eye objects; their current materials are matched against the
        /// solutions to read which one is shown.
        /// </summary>
        public MeshRenderer left, right;
        /// <summary>
        /// The material both eyes wear before the puzzle starts.
        /// </summary>
        public Material closed;
        /// <summary>
        /// Indexed by symbolID 0 to 3, so a solution's glyphIndex entry picks the glyph directly.
        /// </summary>
        public SymbolInteractableView[] glyphs;
        public DoorView exit;
    }

    static Eyes BuildEyes()
    {
        Eyes e = new Eyes { exit = Door(true), closed = Paint("Closed") };
        e.controller = new GameObject("EyePuzzle").AddComponent<EyePuzzleController>();
        e.controller.puzzleType = PuzzleTypes.EYES;
        e.controller.doorToOpen = new[] { e.exit };
        e.controller.symbolWall = new GameObject("SymbolWall");
        // Solution 0 shows red and blue and needs glyph 2 then glyph 0; solution 1 shows green and
        // gold and needs glyph 1 then glyph 3. The master sends the partner this index.
        e.controller.eyePuzzleSolutions = new[]
        {
            new EyePuzzleModel { name = "Red, blue", leftEye = Paint("Red"), rightEye = Paint("Blue"), glyphIndex = new[] { 2, 0 } },
            new EyePuzzleModel { name = "Green, gold", leftEye = Paint("Green"), rightEye = Paint("Gold"), glyphIndex = new[] { 1, 3 } }
        };
        e.left = Eye(e.closed, false);
        e.right = Eye(e.closed, true);
        e.glyphs = Enumerable.Range(0, 4).Select(i =>
        {
            GameObject glyph = Child(e.controller.symbolWall, "Glyph" + i);
            glyph.AddComponent<MeshRenderer>();
            SymbolInteractableView view = glyph.AddComponent<SymbolInteractableView>();
            // symbolID equals the array index, which the glyph clicks in the tests rely on.
            view.symbolID = i;
            // The guest test expects every glyph's emission colour back at default after a wrong
            // pair.
            view.emissionValue = 1f;
            return view;
        }).ToArray();
        e.slab = new GameObject("EyeSlab").AddComponent<EyeStartingSlabView>();
        e.slab.puzzle = PuzzleTypes.EYES;
        // One frame lets the new components start before the test drives them.
        EngineLoop.Frame();
        return e;
    }

    static MeshRenderer Eye(Material closed, bool right)
    {
        GameObject eye = new GameObject(right ? "RightEye" : "LeftEye");
        MeshRenderer mesh = eye.AddComponent<MeshRenderer>();
        EyesView view = eye.AddComponent<EyesView>();
        view.rightEye = right;
        view.eyeClosedMaterial = closed;
        return mesh;
    }

    /// <summary>The solution the open eyes show, as the players read it.</summary>
    static EyePuzzleModel Shown(Eyes e)
    {
        // Single throws unless exactly one solution matches both eyes, so the call fails while the
        // eyes are still closed.
        return e.controller.eyePuzzleSolutions.Single(s => s.leftEye == e.left.material && s.rightEye == e.right.material);
    }

    [Fact]
    public void EyesOpenFromTheSlabAfterTheWalkiePickupAndTheMatchingGlyphsSolveThem()
    {
        PhotonView player = Scene(master: true);
        Eyes e = BuildEyes();
        GameObject walkieObject = new GameObject("WalkieTalkie");
        walkieObject.AddComponent<PhotonView>();
        WalkieTalkie walkie = walkieObject.AddComponent<WalkieTalkie>();
        // The walkie-talkie needs its light and model child before the player can take it.
        walkie.walkietalkieLight = walkieObject.AddComponent<Light>();
        walkie.WalkieTalkieObject = Child(walkieObject, "Model");
        EngineLoop.Frame();

        // The master picks the colours at spawn (SpawnController) and sends the partner their index.
        EventManager.TriggerEvent(GameEventTypes.CALCULATE_PUZZLE_SOLUTION, PuzzleTypes.EYES);
        // Exactly one solution RPC goes to the partner; its first argument is the index of the
        // chosen solution.
        SentRpc sent = PhotonStandIn.SentToOthers.Single(r => r.MethodName == "ReceiveSolutionFromMaster");

        // Stepping on the slab before the walkie-talkie is taken does nothing: no start event is
        // raised and both eyes stay closed.
        Enter(e.slab, player.gameObject);
        EngineLoop.Frame();
        Assert.Empty(Heard(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB));
        Assert.Same(e.closed, e.left.material);

        // The walkie-talkie is taken through the game's own interaction; after that, the same slab
        // entry starts the puzzle.
        walkie.OnInteraction(player.viewID);
        Enter(e.slab, player.gameObject);
        EngineLoop.Frame();
        Assert.True(e.controller.symbolWall.activeSelf);
        EyePuzzleModel shown = Shown(e);
        // The colours shown locally belong to the index sent to the partner, so both players read
        // the same solution.
        Assert.Same(e.controller.eyePuzzleSolutions[(int)sent.Args[0]], shown);

        // Glyphs are used in the solution's order; for solution 0 that is glyph 2, then glyph 0.
        e.glyphs[shown.glyphIndex[0]].OnInteraction(player.viewID);
        e.glyphs[shown.glyphIndex[1]].OnInteraction(player.viewID);

        Assert.Equal(PuzzleTypes.EYES, Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE).Single()[0]);
        Assert.False(e.exit.doorIsLocked);
        // A master with role 0 gets the roam variant, and the roam achievement is unlocked before
        // the perfect-play one.
        Assert.Equal(new[] { "EYES_PUZZLE_ROAM", "PERFECT_PLAY_EYES_PUZZLE" }, Achievements());
        Assert.Contains(PhotonStandIn.SentToOthers, r => r.MethodName == "EyePuzzleCompleted");
    }

    [Fact]
    public void EyesOnTheGuestShowTheMastersColoursAndAWrongPairFailsAndCostsPerfectPlay()
    {
        // Role 1 is why this client gets the study achievement variant below.
        PhotonView player = Scene(master: false, role: 1);
        Eyes e = BuildEyes();
        EventManager.TriggerEvent(GameEventTypes.CALCULATE_PUZZLE_SOLUTION, PuzzleTypes.EYES);
        // The guest sends no solution, so the index has to arrive from the master.
        Assert.Empty(PhotonStandIn.SentToOthers.Where(r => r.MethodName == "ReceiveSolutionFromMaster"));
        // Simulates the master's RPC, which chooses solution 1 (green and gold).
        PhotonStandIn.ReceiveRpc(e.controller.GetComponent<PhotonView>().viewID, "ReceiveSolutionFromMaster", 1);
        WalkiePickedUp(player);
        Enter(e.slab, player.gameObject);
        EngineLoop.Frame();
        EyePuzzleModel shown = Shown(e);
        Assert.Same(e.controller.eyePuzzleSolutions[1], shown);

        // The right glyphs in the wrong order.
        e.glyphs[shown.glyphIndex[1]].OnInteraction(player.viewID);
        e.glyphs[shown.glyphIndex[0]].OnInteraction(player.viewID);
        Assert.Equal(PuzzleTypes.EYES, Heard(PuzzleEventTypes.PLAYER_FAILS).Single()[0]);
        Assert.Empty(Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE));
        // A failure resets every glyph's emission colour to default(Color), which is all zeros,
        // and the exit stays locked.
        Assert.All(e.glyphs, g => Assert.Equal(default(Color), g.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor")));
        Assert.True(e.exit.doorIsLocked);

        // Used again in the right order, the same glyphs still solve the puzzle, but perfect play
        // is already lost.
        e.glyphs[shown.glyphIndex[0]].OnInteraction(player.viewID);
        e.glyphs[shown.glyphIndex[1]].OnInteraction(player.viewID);
        Assert.Single(Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE));
        Assert.Equal(new[] { "EYES_PUZZLE_STUDY" }, Achievements());
        // Losing perfect play raises a single status event carrying false and false, and only the
        // study achievement is unlocked.
        Assert.Equal(new object[] { false, false }, Heard(PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS).Single());
    }

    // ---- hieroglyph painting ----

    class Painting
    {
        public HieroglyphPuzzleController controller;
        public PuzzleHieroglyphSlabView slab;
        public DoorView entry, exit;
        /// <summary>
        /// Three slabs with IDs 1 to 3; solutions refer to their models, and SlabFor maps a model
        /// back to its pickup by ID.
        /// </summary>
        public HieroglyphSlabPickup[] slabs;
        public HieroglyphSlabSlotView[] slots;
        public MeshRenderer canvas;
        /// <summary>
        /// One light per cluster, used to watch the room dim as candles go out.
        /// </summary>
        public Light[] clusterLights;
        /// <summary>
        /// Every candle flame in both clusters: four in all.
        /// </summary>
        public ParticleSystem[] flames;
        public Light flicker;
        public TimeBasedGameOver timer;
        /// <summary>
        /// A looping tick that plays while the puzzle runs and stops on a solve.
        /// </summary>
        public AudioSource clock;
        public HieroglyphKnockingOnDoor knocking;
    }

    static Painting BuildPainting()
    {
        Painting p = new Painting { entry = Door(false), exit = Door(true) };
        p.slabs = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject slab = new GameObject("Slab" + i);
            // Slabs sit in a row at x = 0, 1 and 2; these are the home positions the wrong-order
            // test expects them back at.
            slab.transform.position = new Vector3(i, 1f, 5f);
            slab.AddComponent<PhotonView>();
            slab.AddComponent<MeshRenderer>();
            // Kinematic, so physics does not move the slabs before they are picked up.
            slab.AddComponent<Rigidbody>().isKinematic = true;
            // Slab i gets ID i + 1, so IDs run from 1 to 3.
            slab.AddComponent<HieroglyphSlabModel>().ID = (uint)(i + 1);
            slab.AddComponent<HieroglyphSlabView>();
            return slab.AddComponent<HieroglyphSlabPickup>();
        }).ToArray();
        p.slots = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject slot = new GameObject("Slot" + i);
            slot.transform.position = new Vector3(i, 1.5f, 9f);
            slot.AddComponent<PhotonView>();
            HieroglyphSlabSlotView view = slot.AddComponent<HieroglyphSlabSlotView>();
            // Each slot's identity comes from casting its array index into the Slot enum.
            view.slot = (HieroglyphSlabSlotView.Slot)i;
            return view;
        }).ToArray();

        GameObject puzzle = new GameObject("HieroglyphPuzzle");
        puzzle.AddComponent<PhotonView>();
        p.controller = puzzle.AddComponent<HieroglyphPuzzleController>();
        p.controller.puzzleType = PuzzleTypes.HIEROGLYPH;
        // The whole puzzle gets 20 s; the failure test sees no game over at 19.9 s and sees one a
        // few frames later.
        p.controller.puzzleTimeInSeconds = 20f;
        p.controller.doorsToOpen = new[] { p.exit };
        // Each order lists slab indices: for example, {2, 0, 1} means IDs 3, 1, 2, and that
        // painting is named "Painting 201".
        p.controller.solutions = new[] { new[] { 2, 0, 1 }, new[] { 1, 2, 0 }, new[] { 0, 2, 1 } }.Select(order =>
        {
            HieroglyphSolutionModel solution = Child(puzzle, "Solution").AddComponent<HieroglyphSolutionModel>();
            solution.solution = order.Select(i => p.slabs[i].GetComponent<HieroglyphSlabModel>()).ToArray();
            solution.painting = Paint("Painting " + string.Join("", order));
            return solution;
        }).ToArray();
        GameObject painting = new GameObject("Painting");
        painting.AddComponent<MultiImagePaintingView>().paintingCube = Child(painting, "Cube");
        // The painting's first child is its cube, and that child's renderer is the canvas whose
        // material shows which solution was picked.
        p.canvas = painting.transform.GetChild(0).gameObject.AddComponent<MeshRenderer>();

        // Two clusters of two candles; they start going out 2 s after the start, one every 4 s.
        CandleClusterManager candles = new GameObject("Candles").AddComponent<CandleClusterManager>();
        candles.timeToWaitAfterTrigger = 2f;
        // With four candles this matches the 4 s spacing above: they go out at about 6, 10, 14 and
        // 18 s, so one is out after 7.1 s and all are out by 19.9 s.
        candles.timeBeforeDarkness = 16f;
        candles.clusters = Enumerable.Range(0, 2).Select(k =>
        {
            GameObject cluster = new GameObject("Cluster" + k);
            ClusterModel model = cluster.AddComponent<ClusterModel>();
            model.clusterID = k;
            model.candles = Enumerable.Range(0, 2).Select(c =>
            {
                GameObject candle = Child(cluster, "Candle" + c);
                Child(candle, "Flame").AddComponent<ParticleSystem>();
                return candle;
            }).ToArray();
            Light light = Child(cluster, "Light").AddComponent<Light>();
            // Each cluster light starts at 2; the success test sees cluster 0 at 1 once one of its
            // two candles is out.
            light.intensity = 2f;
            cluster.AddComponent<ClusterManager>().clusterLight = light;
            return cluster;
        }).ToArray();
        p.clusterLights = candles.clusters.Select(c => c.GetComponent<ClusterManager>().clusterLight).ToArray();
        p.flames = candles.clusters.SelectMany(c => c.GetComponentsInChildren<ParticleSystem>()).ToArray();
        p.flicker = Child(candles.clusters[0], "Glow").AddComponent<Light>();
        CandleLightFlicker flicker = p.flicker.gameObject.AddComponent<CandleLightFlicker>();
        // A flickering glow in cluster 0 on the red channel with a sine wave; after 7.1 s the
        // success test expects its red value between 0.77 and 0.83.
        flicker.colorChannel = enColorchannels.red;
        flicker.waveFunction = enWaveFunctions.sin;
        flicker.clusterLight = p.flicker.gameObject;

        GameObject clock = new GameObject("Clock");
        p.clock = clock.AddComponent<AudioSource>();
        p.clock.loop = true;
        HieroglyphClockView clockView = clock.AddComponent<HieroglyphClockView>();
        clockView.clockSource = p.clock;
        clockView.clockAudio = Clip("Ticking", 1f);
        GameObject knock = new GameObject("Knocking");
        p.knocking = knock.AddComponent<HieroglyphKnockingOnDoor>();
        p.knocking.audioSource = knock.AddComponent<AudioSource>();
        p.knocking.puzzleComplete = Clip("Complete", 2f);
        // Success and failure use different clips, so a test can tell the outcome from which clip
        // the knocking source holds.
        p.knocking.puzzleFailed = Clip("Knocking", 5f);

        GameObject timer = new GameObject("GameOverTimer");
        timer.AddComponent<PhotonView>();
        p.timer = timer.AddComponent<TimeBasedGameOver>();
        // When the 20 s run out, the failure test expects a game over and the game-over scene to
        // be loaded.
        new GameObject("GameScene").AddComponent<GameSceneController>();

        p.slab = new GameObject("HieroglyphSlab").AddComponent<PuzzleHieroglyphSlabView>();
        p.slab.puzzle = PuzzleTypes.HIEROGLYPH;
        // On start the slab locks this entry door, which StartPainting checks right after the
        // step.
        p.slab.door = p.entry;
        EngineLoop.Frame();
        return p;
    }

    /// <summary>Uses the slab, then the slot, as PlayerInteraction does when the player looks at each
    /// and presses Interact: the slab goes to the hand, previews in the slot, and is placed.</summary>
    static void Place(PhotonView player, HieroglyphSlabPickup slab, HieroglyphSlabSlotView slot)
    {
        slab.OnInteraction(player.viewID);
        // Pointing at the slot before using it shows the preview, and leaving afterwards matches a
        // player who looks away.
        slot.OnPointedAt();
        slot.OnInteraction(player.viewID);
        slot.OnPointedAtLeave();
    }

    static HieroglyphSlabPickup SlabFor(Painting p, HieroglyphSlabModel wanted)
    {
        // Single throws if no slab, or more than one, has the wanted ID.
        return p.slabs.Single(s => s.GetComponent<HieroglyphSlabModel>().ID == wanted.ID);
    }

    /// <summary>The master picks the painting at spawn; the step on the slab starts the puzzle.</summary>
    HieroglyphSolutionModel StartPainting(PhotonView player, Painting p)
    {
        EventManager.TriggerEvent(GameEventTypes.CALCULATE_PUZZLE_SOLUTION, PuzzleTypes.HIEROGLYPH);
        // A frame passes between picking the solution and the slab entry.
        EngineLoop.Frame();
        Enter(p.slab, player.gameObject);
        // The entry door is locked by the entry itself, with no frame in between.
        Assert.True(p.entry.doorIsLocked);
        // The shown solution is read from the canvas material, as players read the painting.
        return p.controller.solutions.Single(s => s.painting == p.canvas.material);
    }

    [Fact]
    public void PaintingFromTheSlabIsSolvedBySlabsInThePaintedOrderBeforeTheCandlesGoOut()
    {
        PhotonView player = Scene(master: true);
        Painting p = BuildPainting();
        HieroglyphSolutionModel shown = StartPainting(player, p);

        // The solution is resent every 2 s until the partner says it has it.
        EngineLoop.RunFor(2.5f);
        PhotonStandIn.ReceiveRpc(p.controller.GetComponent<PhotonView>().viewID, "ClientHasSolution");
        EngineLoop.RunFor(4.6f);
        Assert.Equal(2, PhotonStandIn.SentToOthers.Count(r => r.MethodName == "SendSolutionRPC"));
        // At 7.1 s the clock ticks, one of four flames is out, cluster 0's light is halved from 2
        // to 1, and 20 − 7.1 = 12.9 s are left on the timer, inside the 12.8 to 13 range.
        Assert.True(p.clock.isPlaying);
        Assert.Equal(1, p.flames.Count(f => !f.isPlaying));
        Assert.Equal(1f, p.clusterLights[0].intensity, 3);
        Assert.InRange(p.flicker.color.r, 0.77f, 0.83f);
        Assert.InRange(p.timer.timeLeft, 12.8f, 13f);

        // The first slab is dropped and taken again at once: its pending return home is called off.
        HieroglyphSlabPickup first = SlabFor(p, shown.solution[0]);
        first.OnInteraction(player.viewID);
        EventManager.TriggerEvent("INTERACTION_ITEM_DROPPED");
        // After the drop the slab is no longer parented to the hand.
        Assert.Null(first.transform.parent);
        for (int i = 0; i < 3; i++)
        {
            // Slot i gets the slab for solution[i], which is the painted order.
            Place(player, SlabFor(p, shown.solution[i]), p.slots[i]);
        }
        // A placed slab is parented under its slot.
        Assert.Same(p.slots[2].transform, SlabFor(p, shown.solution[2]).transform.parent);
        Assert.Equal(PuzzleTypes.HIEROGLYPH, Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE).Single()[0]);
        // On a solve the completion clip is loaded and the clock object is switched off, but the
        // exit stays locked until time passes.
        Assert.Same(p.knocking.puzzleComplete, p.knocking.audioSource.clip);
        Assert.False(p.clock.gameObject.activeSelf);
        Assert.True(p.exit.doorIsLocked);
        // After 30 s the exit is open, the first slab still sits in slot 0 because its called-off
        // return did not move it, and no more candles went out.
        EngineLoop.RunFor(30f);
        Assert.False(p.exit.doorIsLocked);
        Assert.Same(p.slots[0].transform, first.transform.parent);
        Assert.Equal(1, p.flames.Count(f => !f.isPlaying));
        Assert.Empty(Heard(GameEventTypes.GAME_OVER));
        // A master with role 0 gets the roam achievement, then the perfect-play one.
        Assert.Equal(new[] { "PAINTING_PUZZLE_ROAM", "PERFECT_PLAY_PAINTING_PUZZLE" }, Achievements());
    }

    [Fact]
    public void PaintingInTheWrongOrderSendsTheSlabsBackAndWhenTheCandlesAreOutTheGameIsOver()
    {
        PhotonView player = Scene(master: true);
        Painting p = BuildPainting();
        HieroglyphSolutionModel shown = StartPainting(player, p);
        // Home positions, recorded before placing so the test can check that failure sends every
        // slab back.
        Vector3[] homes = p.slabs.Select(s => s.transform.position).ToArray();

        for (int i = 0; i < 3; i++)
        {
            // Reverse order: slot 0 gets solution[2] and slot 2 gets solution[0]; only the middle
            // slab is right, and the row still fails.
            Place(player, SlabFor(p, shown.solution[2 - i]), p.slots[i]);
        }
        Assert.Equal(PuzzleTypes.HIEROGLYPH, Heard(PuzzleEventTypes.PLAYER_FAILS).Single()[0]);
        Assert.Empty(Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE));
        // A wrong full row returns every slab home, unparents it, sets placedInSlot to EMPTY and
        // makes all slots usable again.
        Assert.Equal(homes, p.slabs.Select(s => s.transform.position).ToArray());
        Assert.All(p.slabs, s => Assert.Null(s.transform.parent));
        Assert.All(p.slabs, s => Assert.Equal(HieroglyphSlabSlotView.Slot.EMPTY, s.GetComponent<HieroglyphSlabModel>().placedInSlot));
        Assert.All(p.slots, s => Assert.True(s.IsInteractable()));

        // At 19.9 s, just under the 20 s limit, every flame is out, the lights are at zero and the
        // failed clip is loaded, but no game over has been raised yet.
        EngineLoop.RunFor(19.9f);
        Assert.All(p.flames, f => Assert.False(f.isPlaying));
        Assert.All(p.clusterLights, l => Assert.Equal(0f, l.intensity, 3));
        Assert.Same(p.knocking.puzzleFailed, p.knocking.audioSource.clip);
        Assert.Empty(Heard(GameEventTypes.GAME_OVER));
        // Ten more frames pass the limit: game over arrives with false as its first argument and
        // the game-over scene becomes active.
        EngineLoop.Frames(10);
        Assert.False((bool)Heard(GameEventTypes.GAME_OVER).First()[0]);
        Assert.Equal((int)LoadingController.Scenes.GAME_OVER, SceneManager.GetActiveScene().buildIndex);
        GameOverModel gameOver = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        Assert.Equal("Darkness took over", gameOver.GetCauseOfDeath());
        Assert.False(gameOver.PlayerWonGame());
        Assert.DoesNotContain("PERFECT_PLAY_PAINTING_PUZZLE", Achievements());

        // The clusters went with the game scene: a later candle event finds none of them listening.
        EventManager.TriggerEvent(CandleClusterEventTypes.BLOW_OUT_CANDLE, 1);
    }

    // ---- water ----

    class Water
    {
        public WaterPuzzleController controller;
        public WaterPuzzleStartingSlabView slab;
        public DoorView entry, exit;
        public WaterValveView[] valves;
        public MeshRenderer nameplate;
        public WaterPuzzleRaiseWaterView water;
        /// <summary>
        /// Both head triggers ride with the water components, one below the surface and one just
        /// above it.
        /// </summary>
        public WaterPlayerHeadTrackView underWater, surface;
        public WaterTorchesView torch;
        /// <summary>
        /// The torch's light and particles live on this child, so it is the object switched off
        /// underwater.
        /// </summary>
        public GameObject torchFlame;
        public WaterPuzzleSoundEffects sound;
    }

    static Water BuildWater()
    {
        Water w = new Water { entry = Door(false), exit = Door(true) };
        GameObject puzzle = new GameObject("WaterPuzzle");
        w.controller = puzzle.AddComponent<WaterPuzzleController>();
        w.controller.puzzleType = PuzzleTypes.WATER;
        // Three seconds are allowed under water; the drowning tests expect a game over 2.9 to 3.6
        // s after the head goes under.
        w.controller.maxUnderwaterTime = 3f;
        w.controller.doorsToOpen = new[] { w.exit };
        // Solution 0 needs the red and yellow valves and shows the orange nameplate; solution 1
        // needs only the blue valve and shows the purple one.
        w.controller.solutions = new[]
        {
            new WaterPuzzleSolutionModel { valvesNeeded = new[] { Valve.RED, Valve.YELLOW }, namePlateMaterial = Paint("Orange") },
            new WaterPuzzleSolutionModel { valvesNeeded = new[] { Valve.BLUE }, namePlateMaterial = Paint("Purple") }
        };
        w.valves = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject valve = new GameObject("Valve" + i);
            valve.AddComponent<Animator>();
            WaterValveView view = valve.AddComponent<WaterValveView>();
            // Valve i takes the i-th VALVE_COLORS value as its colour.
            view.valveColor = (Valve)i;
            return view;
        }).ToArray();
        GameObject nameplate = new GameObject("Nameplate");
        w.nameplate = nameplate.AddComponent<MeshRenderer>();
        nameplate.AddComponent<WaterDoorNameplateView>().namePlateMaterial = w.nameplate;

        // The water rises 0.5 m a second from the floor to 3 m, carrying its plane and two triggers:
        // one under the surface and one just above it.
        GameObject water = new GameObject("Water");
        w.water = water.AddComponent<WaterPuzzleRaiseWaterView>();
        // From y = 0 to 3 at 0.5 m/s the rise takes 6 s; after 2 s the components are at y = 1.
        w.water.moveSpeed = 0.5f;
        w.water.StartPosition = new GameObject("Floor").transform;
        w.water.EndPosition = new GameObject("Ceiling").transform;
        w.water.EndPosition.position = new Vector3(0f, 3f, 0f);
        w.water.waterComponents = Child(water, "Components").transform;
        w.water.waterPlane = Child(w.water.waterComponents.gameObject, "Plane").transform;
        w.underWater = HeadTrigger(w.water.waterComponents.gameObject, "UnderWater", true);
        w.surface = HeadTrigger(w.water.waterComponents.gameObject, "Surface", false);
        w.torch = new GameObject("Torch").AddComponent<WaterTorchesView>();
        w.torchFlame = Child(w.torch.gameObject, "Flame");
        w.torch.lightAndParticles = new[] { w.torchFlame };
        GameObject sound = new GameObject("WaterSound");
        w.sound = sound.AddComponent<WaterPuzzleSoundEffects>();
        w.sound.audioSource = sound.AddComponent<AudioSource>();
        w.sound.waterRaising = Clip("Raising", 4f);
        // Separate rising and draining clips let the test tell the phase from the clip the source
        // holds.
        w.sound.waterDraining = Clip("Draining", 4f);

        w.slab = new GameObject("WaterSlab").AddComponent<WaterPuzzleStartingSlabView>();
        w.slab.puzzle = PuzzleTypes.WATER;
        // The slab locks this entry door when the water puzzle starts.
        w.slab.door = w.entry;
        EngineLoop.Frame();
        return w;
    }

    static WaterPlayerHeadTrackView HeadTrigger(GameObject parent, string name, bool under)
    {
        GameObject trigger = Child(parent, name);
        // Both triggers carry the same tag, so only the underWaterCollider flag tells them apart.
        trigger.tag = "underWater";
        trigger.AddComponent<BoxCollider>();
        WaterPlayerHeadTrackView view = trigger.AddComponent<WaterPlayerHeadTrackView>();
        view.underWaterCollider = under;
        return view;
    }

    /// <summary>The players' valves as the nameplate's colour tells them.</summary>
    static void TurnHintedValves(Water w, PhotonView player)
    {
        // The hinted solution is read from the nameplate's material; each valve it needs is then
        // turned once, in listed order.
        WaterPuzzleSolutionModel hinted = w.controller.solutions.Single(s => s.namePlateMaterial == w.nameplate.material);
        foreach (Valve colour in hinted.valvesNeeded)
        {
            // Single throws if no valve, or more than one, has that colour.
            w.valves.Single(v => v.valveColor == colour).OnInteraction(player.viewID);
        }
    }

    [Fact]
    public void WaterRisesFromTheSlabPutsTheTorchOutAndTheValvesOnTheNameplateSolveAndDrainIt()
    {
        // The navigator turns the valves and judges perfect play.
        PhotonView player = Scene(master: true, role: 1);
        Water w = BuildWater();
        EventManager.TriggerEvent(GameEventTypes.CALCULATE_PUZZLE_SOLUTION, PuzzleTypes.WATER);
        // The master sends the water solution to the partner exactly once.
        Assert.Single(PhotonStandIn.SentToOthers, r => r.MethodName == "GetSolutionFromMaster");

        Enter(w.slab, player.gameObject);
        Assert.True(w.entry.doorIsLocked);
        // After 2 s at 0.5 m/s the water components are 1 m up, and the rising clip is playing.
        EngineLoop.RunFor(2f);
        Assert.Equal(1f, w.water.waterComponents.position.y, 2);
        Assert.Same(w.sound.waterRaising, w.sound.audioSource.clip);
        Assert.True(w.sound.audioSource.isPlaying);
        // The torch stays lit when the above-surface trigger reaches it and goes out when the
        // underwater one does.
        Enter(w.torch, w.surface.gameObject);
        Assert.True(w.torchFlame.activeSelf);
        Enter(w.torch, w.underWater.gameObject);
        Assert.False(w.torchFlame.activeSelf);

        TurnHintedValves(w, player);
        Assert.Equal(PuzzleTypes.WATER, Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE).Single()[0]);
        // A solve switches the sound to the draining clip; the exit opens only after 3 s more, and
        // by then the water and sound objects are off.
        Assert.Same(w.sound.waterDraining, w.sound.audioSource.clip);
        Assert.True(w.exit.doorIsLocked);
        EngineLoop.RunFor(3f);
        Assert.False(w.exit.doorIsLocked);
        Assert.False(w.water.gameObject.activeSelf);
        Assert.False(w.sound.gameObject.activeSelf);
        Assert.Empty(Heard(GameEventTypes.GAME_OVER));
        // Role 1 gets the study variant, and this client also judges perfect play.
        Assert.Equal(new[] { "WATER_PUZZLE_STUDY", "PERFECT_PLAY_WATER_PUZZLE" }, Achievements());
        // The perfect-play verdict, true, is sent to the partner as an RPC.
        Assert.Equal(new object[] { true }, PhotonStandIn.SentToOthers.Single(r => r.MethodName == "WaterPuzzleAchievementsUnlocked").Args);
    }

    [Fact]
    public void OnTheRoamersClientTheWaterAchievementsWaitForTheNavigatorsVerdict()
    {
        // The guest defaults to role 0 and so gets the roam variant once the verdict arrives.
        Scene(master: false);
        int view = BuildWater().controller.GetComponent<PhotonView>().viewID;
        // The partner's solve arrives as an RPC: solved is raised, but no achievement is unlocked
        // and nothing is sent back.
        PhotonStandIn.ReceiveRpc(view, "PlayerSolvedWaterPuzzle");
        Assert.Single(Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE));
        Assert.Empty(Achievements());
        Assert.Empty(PhotonStandIn.SentToOthers);

        // With a false verdict only the roam achievement is unlocked, and perfect play is reported
        // as false and false.
        PhotonStandIn.ReceiveRpc(view, "WaterPuzzleAchievementsUnlocked", false);
        Assert.Equal(new[] { "WATER_PUZZLE_ROAM" }, Achievements());
        Assert.Equal(new object[] { false, false }, Heard(PuzzleEventTypes.PUZZLE_PERFECT_PLAY_STATUS).Single());
    }

    /// <summary>This player's camera with its effects, and its head under the player's view.</summary>
    static VignetteAndChromaticAberration CameraAndHead(PhotonView player, out GameObject head)
    {
        GameObject camera = Child(player.gameObject, "Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraEffectsController>();
        // The WaterEffect is read here right after CameraEffectsController is added, so it must
        // already be on the camera; the tests still expect drowning at about 3 s.
        camera.GetComponent<WaterEffect>().timeBeforeDrowning = 10f;
        // The player's view is given to the local player, so this camera and head count as this
        // client's.
        player.TransferOwnership(PhotonNetwork.player.ID);
        head = Child(player.gameObject, "Head");
        head.tag = "PlayerHead";
        // Tagged PlayerHead and given a collider, so Enter can pass the head to the water
        // triggers.
        head.AddComponent<BoxCollider>();
        EngineLoop.Frame();
        return camera.GetComponent<VignetteAndChromaticAberration>();
    }

    float SecondsUntilGameOver()
    {
        // Steps frames until a game over is heard, capped at 15 s of game time; a result near 15
        // means none arrived.
        float start = Time.time;
        while (Heard(GameEventTypes.GAME_OVER).Count == 0 && Time.time - start < 15f)
        {
            EngineLoop.Frame();
        }
        return Time.time - start;
    }

    [Fact]
    public void AHeadUnderWaterDrownsAfterTheMaxUnderwaterTimeAndTheGameIsOver()
    {
        PhotonView player = Scene(master: true);
        Water w = BuildWater();
        GameObject head;
        VignetteAndChromaticAberration vignette = CameraAndHead(player, out head);

        Enter(w.underWater, head);
        // When the head goes under, the water plane is rotated 180 degrees from identity.
        Assert.Equal(180f, Quaternion.Angle(Quaternion.identity, w.water.waterPlane.rotation), 1);
        // The 3 s maximum underwater time plus a few frames of slack.
        Assert.InRange(SecondsUntilGameOver(), 2.9f, 3.6f);
        // The first argument of the game over is false.
        Assert.False((bool)Heard(GameEventTypes.GAME_OVER).Single()[0]);
    }

    [Fact]
    public void AfterSurfacingTheVignetteClearsToZeroSoTheNextDiveDrownsOnTime()
    {
        PhotonView player = Scene(master: true);
        Water w = BuildWater();
        GameObject head;
        VignetteAndChromaticAberration vignette = CameraAndHead(player, out head);

        Enter(w.underWater, head);
        // After 1.2 s under water the vignette intensity has built past 0.3.
        EngineLoop.RunFor(1.2f);
        Assert.True(vignette.intensity > 0.3f);
        // Two seconds after surfacing the vignette is back at exactly zero.
        Enter(w.surface, head);
        EngineLoop.RunFor(2f);
        Assert.Equal(0f, vignette.intensity);

        // The next dive drowns on the full 3 s schedule again.
        Enter(w.underWater, head);
        Assert.InRange(SecondsUntilGameOver(), 2.9f, 3.6f);
    }

    // ---- rules the puzzles rest on ----

    [Fact]
    public void ASlabLocksItsDoorAndStartsItsPuzzleOnceAndOnlyForAPlayer()
    {
        PhotonView player = Scene(master: true);
        Water w = BuildWater();
        GameObject crate = new GameObject("Crate");
        crate.AddComponent<BoxCollider>();

        // A collider without the Player tag leaves the door unlocked and starts nothing.
        Enter(w.slab, crate);
        Assert.False(w.entry.doorIsLocked);
        Assert.Empty(Heard(WaterEventTypes.WATER_PUZZLE_STARTED));

        // Two entries by the player lock the door once, and the start event is raised only once.
        Enter(w.slab, player.gameObject);
        Enter(w.slab, player.gameObject);
        Assert.True(w.entry.doorIsLocked);
        Assert.Single(Heard(InteractionEventTypes.DOOR_LOCK));
        Assert.Single(Heard(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB));

        // Another start for the same puzzle (another slab, the partner's copy) does not restart it;
        // a start for another puzzle is not its business.
        EventManager.TriggerEvent(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, PuzzleTypes.WATER, player.gameObject);
        EventManager.TriggerEvent(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, PuzzleTypes.CHESS, player.gameObject);
        // Neither extra start event raises a second water start.
        Assert.Single(Heard(WaterEventTypes.WATER_PUZZLE_STARTED));
    }

    [Fact]
    public void TheGameOverTimerEndsOnlyAStartedUnfinishedPuzzle()
    {
        PhotonView player = Scene(master: true);
        Eyes e = BuildEyes();
        Water w = BuildWater();
        EventManager.TriggerEvent(GameEventTypes.CALCULATE_PUZZLE_SOLUTION, PuzzleTypes.EYES);
        EventManager.TriggerEvent(GameEventTypes.CALCULATE_PUZZLE_SOLUTION, PuzzleTypes.WATER);

        // Before any puzzle has started, an expired timer ends nothing.
        EventManager.TriggerEvent(GameOverTimerEventTypes.GAMEOVER_TIMER_EXPIRED);
        Assert.Empty(Heard(GameEventTypes.GAME_OVER));

        WalkiePickedUp(player);
        Enter(e.slab, player.gameObject);
        Enter(w.slab, player.gameObject);
        EngineLoop.Frame();
        EventManager.TriggerEvent(GameOverTimerEventTypes.GAMEOVER_TIMER_EXPIRED);
        // With the eyes and water puzzles both started and unsolved, one expiry gives one game
        // over for each: two in all.
        Assert.Equal(2, Heard(GameEventTypes.GAME_OVER).Count);

        EyePuzzleModel shown = Shown(e);
        e.glyphs[shown.glyphIndex[0]].OnInteraction(player.viewID);
        e.glyphs[shown.glyphIndex[1]].OnInteraction(player.viewID);
        TurnHintedValves(w, player);
        // Once both puzzles are solved, another expiry adds no game over.
        Assert.Equal(2, Heard(PuzzleEventTypes.PLAYER_SOLVED_PUZZLE).Count);
        EventManager.TriggerEvent(GameOverTimerEventTypes.GAMEOVER_TIMER_EXPIRED);
        Assert.Equal(2, Heard(GameEventTypes.GAME_OVER).Count);
    }
}
