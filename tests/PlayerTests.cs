/*
 * Builds game-scene objects in code and drives them frame by frame through EngineLoop to test the
 * player: fading and teleporting, using doors, carrying and placing reels, dropping, moving,
 * crouching and inspecting a book. GameSceneTest supplies the builders (managers and their clips,
 * the player rig, doors, reels, placed props, the fader) and the helpers for aiming the camera,
 * recording events and pressing keys. Each fact builds only what it needs and runs one frame
 * before acting. It then fires events or presses keys and asserts on components, recorded event
 * arguments and the RPCs sent to others. Heard must be called before the events it is meant to
 * record.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>What the game scene holds for the player, and the tests' shared steps.</summary>
public abstract class GameSceneTest : GameTest
{
    /// <summary>The game scene's managers object: the hub, the one-shot audio and its clips.</summary>
    protected static void Managers()
    {
        // The audio components go onto the same object that Hub() returns, so one scene object
        // holds the hub and the sound effect types.
        GameObject managers = Hub().gameObject;
        managers.AddComponent<OneShotAudioManager>();
        SoundEffectTypes sounds = managers.AddComponent<SoundEffectTypes>();
        // GetFields() returns only public fields, so only public AudioClip fields on
        // SoundEffectTypes get a clip here.
        foreach (FieldInfo field in typeof(SoundEffectTypes).GetFields())
        {
            // Each clip is 4410 samples at 44100 Hz mono, which is 0.1 s. Every field gets its own
            // clip object, so the door test can tell which sound was played at a point by
            // comparing clips.
            if (field.FieldType == typeof(AudioClip)) field.SetValue(sounds, AudioClip.Create(field.Name, 4410, 1, 44100, false));
        }
    }

    /// <summary>What the "Player" prefab holds; as a prefab the local-only parts start disabled.</summary>
    protected static GameObject PlayerRig(bool asPrefab)
    {
        // The rig puts the camera 1.5 m above the root and parents both hands to the camera, so
        // the hands turn with the view. Only the root and the right hand carry a PhotonView.
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        player.AddComponent<PhotonView>();
        player.AddComponent<CharacterController>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        player.AddComponent<PlayerFootsteps>();
        GameObject cameraObject = new GameObject("Camera");
        cameraObject.transform.SetParent(player.transform, false);
        cameraObject.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        Camera camera = cameraObject.AddComponent<Camera>();
        AudioListener listener = cameraObject.AddComponent<AudioListener>();
        cameraObject.AddComponent<UnityEngine.Video.VideoPlayer>();
        GameObject right = new GameObject("RightHand");
        right.transform.SetParent(cameraObject.transform, false);
        right.AddComponent<PhotonView>();
        PlayerRightHand rightHand = right.AddComponent<PlayerRightHand>();
        GameObject left = new GameObject("LeftHand");
        left.transform.SetParent(cameraObject.transform, false);
        PlayerLeftHand leftHand = left.AddComponent<PlayerLeftHand>();
        MouseControls look = player.AddComponent<MouseControls>();
        // First person: the camera keeps its place at 1.5 m (offset plus the controller's height) and faces forward.
        look.LookAt = false;
        look.OffsetPosition = new Vector3(0f, -0.5f, 0f);
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        PlayerInteraction interaction = player.AddComponent<PlayerInteraction>();
        // A reach of 5 covers the test targets: with the player at the origin the camera sits at
        // (0, 1.5, 0), so a door or reel at z = 2 is 2 m away. That is also inside their own 3 m
        // interaction distances.
        interaction.maxInteractionDistance = 5f;
        interaction.camera = camera;
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.rightHand = rightHand;
        controller.leftHand = leftHand;
        controller.playerModel = new GameObject("Body");
        controller.playerModel.transform.SetParent(player.transform, false);
        // Seven behaviours are switched here. The PhotonViews, CharacterController, Animator,
        // AudioSource, footsteps, VideoPlayer and right hand stay enabled either way. Every test
        // in this file passes false, so the whole rig is live.
        foreach (Behaviour part in new Behaviour[] { camera, listener, look, movement, interaction, controller, leftHand })
        {
            part.enabled = !asPrefab;
        }
        return player;
    }

    /// <summary>
    /// The teleport test's timing windows (mid-fade at 0.1 s, clear by 0.6 s) are written against
    /// this fade speed of 4.
    /// </summary>
    protected static ScreenFadeController Fader()
    {
        ScreenFadeController fader = new GameObject("FadeScreen").AddComponent<ScreenFadeController>();
        fader.fadeCanvasGroup = fader.gameObject.AddComponent<CanvasGroup>();
        fader.fadeSpeed = 4f;
        return fader;
    }

    /// <summary>
    /// Gives any prop a named object at a world position and a BoxCollider, so it has a shape to
    /// aim at or enter before its component is added.
    /// </summary>
    protected static T Placed<T>(string name, Vector3 position) where T : Component
    {
        GameObject thing = new GameObject(name);
        thing.transform.position = position;
        thing.AddComponent<BoxCollider>();
        return thing.AddComponent<T>();
    }

    /// <summary>
    /// The lock state and the 3 m reach are set directly on the view, without any unlock event.
    /// </summary>
    protected static DoorView Door(Vector3 position, bool locked)
    {
        GameObject door = new GameObject("Door");
        door.transform.position = position;
        door.AddComponent<BoxCollider>();
        door.AddComponent<PhotonView>();
        door.AddComponent<Animator>();
        DoorView view = door.AddComponent<DoorView>();
        view.doorIsLocked = locked;
        view.interactDistance = 3f;
        return view;
    }

    protected static FilmRollPickUp Reel(Vector3 position)
    {
        GameObject reel = new GameObject("FilmRoll");
        reel.transform.position = position;
        reel.AddComponent<BoxCollider>();
        reel.AddComponent<PhotonView>();
        // A kinematic body is not moved by gravity, so the reel stays where it is placed until
        // code moves it.
        reel.AddComponent<Rigidbody>().isKinematic = true;
        reel.AddComponent<MeshRenderer>();
        reel.AddComponent<FilmRollView>();
        FilmRollPickUp pickup = reel.AddComponent<FilmRollPickUp>();
        pickup.interactionDistance = 3f;
        return pickup;
    }

    /// <summary>
    /// Only the camera turns, not the player root. The frame afterwards lets per-frame interaction
    /// code see the new aim. For example, a camera at (0, 1.5, 0) aimed at (0, 1.5, 2) faces
    /// straight along +z.
    /// </summary>
    protected static void LookAt(GameObject player, Vector3 point)
    {
        Camera camera = player.GetComponentInChildren<Camera>();
        camera.transform.rotation = Quaternion.LookRotation(point - camera.transform.position);
        EngineLoop.Frame();
    }

    /// <summary>
    /// The listener is never removed here. The list keeps growing with each argument array, in the
    /// order the events fire.
    /// </summary>
    protected static List<object[]> Heard(string eventName)
    {
        List<object[]> heard = new List<object[]>();
        EventManager.StartListening(eventName, args => heard.Add(args));
        return heard;
    }

    protected static GameOverModel GameOverState()
    {
        return (GameOverModel)ModelManager.instance.GetModel(GameOverModel.ID);
    }

    /// <summary>The game scene's controller, waiting for the partner.</summary>
    protected static GameSceneController SceneController()
    {
        GameObject scene = new GameObject("GameScene");
        scene.AddComponent<PhotonView>();
        GameSceneController controller = scene.AddComponent<GameSceneController>();
        controller.waitingForPlayerCamera = new GameObject("WaitingCamera").AddComponent<Camera>();
        return controller;
    }

    /// <summary>
    /// The key is down for one frame and released in the next, so code that checks for a key press
    /// and code that checks for a key release each see exactly one edge.
    /// </summary>
    protected static void Press(KeyCode key)
    {
        EngineLoop.PressKey(key);
        EngineLoop.Frame();
        EngineLoop.ReleaseKey(key);
        EngineLoop.Frame();
    }
}

/// <summary>The player (fade and teleport, using things, pickups and slots, doors, inspecting,
/// movement).</summary>
public class PlayerTests : GameSceneTest
{
    [Fact]
    public void TeleportFadesOutMovesThePlayerWhileBlackAndFadesBackIn()
    {
        // This test uses only the hub and a bare player with a PhotonView and controller. It needs
        // no managers, audio or camera rig.
        Hub();
        ScreenFadeController fader = Fader();
        GameObject player = new GameObject("Player");
        PhotonView view = player.AddComponent<PhotonView>();
        player.AddComponent<PlayerController>().playerModel = new GameObject("Body");
        Transform target = new GameObject("SpikeStart").transform;
        target.position = new Vector3(10f, 0f, 5f);
        EngineLoop.Frame();

        // The event carries the player's view id and the target transform. Right after it fires
        // the player has not moved, because the move waits for the screen to go dark.
        EventManager.TriggerEvent(PlayerEventTypes.TELEPORT_PLAYER, view.viewID, target);
        Assert.Equal(Vector3.zero, player.transform.position);
        // At 0.1 s the fade is part way and the player is still at the origin. By 0.3 s in total
        // the player is at (10, 0, 5) with the screen mostly dark, and by 0.6 s the fade is fully
        // back to 0.
        EngineLoop.RunFor(0.1f);
        Assert.InRange(fader.fadeCanvasGroup.alpha, 0.2f, 0.6f);
        Assert.Equal(Vector3.zero, player.transform.position);

        EngineLoop.RunFor(0.2f);
        Assert.Equal(target.position, player.transform.position);
        Assert.True(fader.fadeCanvasGroup.alpha > 0.5f);
        EngineLoop.RunFor(0.3f);
        Assert.Equal(0f, fader.fadeCanvasGroup.alpha);
    }

    [Fact]
    public void LookAtALockedDoorUnlockItUseItAndEnteringAPuzzleRoomClosesAndLocksIt()
    {
        Managers();
        InRoom(true);
        CrosshairManager crosshair = new GameObject("Crosshair").AddComponent<CrosshairManager>();
        crosshair.crossHair = crosshair.gameObject.AddComponent<UnityEngine.UI.Image>();
        // An empty sprite array and a fresh Image and Text give the crosshair everything it reads,
        // with no art assets.
        crosshair.crosshairSprites = new Sprite[0];
        crosshair.useIndicator = new GameObject("UseIndicator").AddComponent<UnityEngine.UI.Text>();
        GameObject player = PlayerRig(false);
        DoorView door = Door(new Vector3(0f, 1.5f, 2f), true);
        Animator animator = door.GetComponent<Animator>();
        // The trigger sits 20 m away, so the player never walks into it here. Entering it is
        // simulated below by calling OnTriggerEnter directly.
        CloseDoorOnTrigger trigger = Placed<CloseDoorOnTrigger>("PuzzleRoomEntry", new Vector3(20f, 0f, 0f));
        trigger.doorsToClose = new[] { door };
        List<object[]> looking = Heard(InteractionEventTypes.LOOKING_AT_INTERACTABLE);
        EngineLoop.Frame();
        EventManager.TriggerEvent(GameEventTypes.GAME_STARTED);

        LookAt(player, door.transform.position);
        Assert.True(crosshair.crossHair.enabled);
        // Only the newest looking event matters, and its first argument is true while the door is
        // in view.
        Assert.Equal(true, looking[looking.Count - 1][0]);
        Assert.Equal("Press E to Open", crosshair.useIndicator.text);
        // A locked door fires no animator trigger. It plays the DOOR_LOCKED clip at a point
        // instead.
        Press(KeyCode.E);
        Assert.Empty(animator.TriggerHistory);
        Assert.Contains(AudioSource.PlayedAtPoint, p => p.clip == SoundEffectTypes.instance.DOOR_LOCKED);

        // The unlock event carries the door's view id and false for the new lock state.
        EventManager.TriggerEvent(InteractionEventTypes.DOOR_UNLOCK, door.photonView.viewID, false);
        Assert.False(door.doorIsLocked);
        Assert.Equal("Open", door.GetUseIndicator());
        Press(KeyCode.E);
        // Opening records two triggers, Close then Open, in that order. The prompt then offers
        // Close.
        Assert.Equal(new[] { "Close", "Open" }, animator.TriggerHistory);
        Assert.Equal("Press E to Close", crosshair.useIndicator.text);

        Collider body = player.GetComponent<CharacterController>();
        // Entering twice adds only one more Close trigger, and the door ends up locked.
        EngineLoop.Call(trigger, "OnTriggerEnter", new object[] { body });
        EngineLoop.Call(trigger, "OnTriggerEnter", new object[] { body });
        Assert.Equal(new[] { "Close", "Open", "Close" }, animator.TriggerHistory);
        Assert.True(door.doorIsLocked);
        // The partner's client gets the unlock and the lock of this bar-less door as well.
        Assert.Equal(new[] { false, true }, PhotonStandIn.SentToOthers.FindAll(r => r.MethodName == "ToggleLockRPC" && r.ViewId == door.photonView.viewID).ConvertAll(r => (bool)r.Args[1]));
        // Looking at empty space sends a false looking event and clears the prompt.
        LookAt(player, new Vector3(0f, 1.5f, -5f));
        Assert.Equal(false, looking[looking.Count - 1][0]);
        Assert.Equal("", crosshair.useIndicator.text);
    }

    [Fact]
    public void PickUpAReelCarryItAndPlaceItInItsSlot()
    {
        Managers();
        InRoom(true);
        GameObject player = PlayerRig(false);
        // The reel and the slot stand 1 m on either side of the centre line at the same height and
        // distance.
        FilmRollPickUp reel = Reel(new Vector3(-1f, 1.5f, 2f));
        FilmRollSlotView slot = Placed<FilmRollSlotView>("ProjectorSlot", new Vector3(1f, 1.5f, 2f));
        // The slot gets its PhotonView after its view component has been added, before the first
        // frame runs.
        slot.gameObject.AddComponent<PhotonView>();
        List<object[]> placed = Heard("CHESS_PUZZLE_FILM_ROLL_PLACED");
        EngineLoop.Frame();

        LookAt(player, reel.transform.position);
        Press(KeyCode.E);
        PlayerRightHand hand = player.GetComponentInChildren<PlayerRightHand>();
        Assert.Same(reel, hand.GetPickup());
        Assert.Same(hand.transform, reel.transform.parent);
        Assert.True(reel.isPickedUp());

        LookAt(player, slot.transform.position);
        // While the reel is held, aiming at the slot already moves the reel onto the slot's
        // position, before E is pressed.
        Assert.Equal(slot.transform.position, reel.transform.position);
        Press(KeyCode.E);
        Assert.False(hand.HasPickup());
        Assert.Same(slot.transform, reel.transform.parent);
        // Placing fires the puzzle event exactly once, moves the reel under the slot and makes the
        // slot no longer usable.
        Assert.Single(placed);
        Assert.True(slot.SlotIsTaken());
        Assert.False(slot.IsInteractable());
    }

    [Fact]
    public void InteractAtNothingDropsTheHeldItemAndAnUnusableThingIsNotUsed()
    {
        Managers();
        InRoom(true);
        GameObject player = PlayerRig(false);
        DoorView door = Door(new Vector3(0f, 1.5f, 2f), false);
        FilmRollPickUp reel = Reel(new Vector3(0f, 1.5f, 1f));
        // The reel is kept inactive through the first frame and turned on only just before it is
        // marked as dropped.
        reel.gameObject.SetActive(false);
        EngineLoop.Frame();
        LookAt(player, door.transform.position);

        // The reel is dropped, and stays unusable until it has gone back to its place.
        reel.gameObject.SetActive(true);
        reel.OnItemDropped();
        EngineLoop.Frame();
        // The reel at z = 1 lies on the line from the camera to the door at z = 2, so the aim
        // meets the reel first. Pressing E neither picks up the freshly dropped reel nor opens the
        // door behind it.
        Press(KeyCode.E);
        Assert.False(reel.isPickedUp());
        Assert.Empty(door.GetComponent<Animator>().TriggerHistory);

        // After 2 s the reel can be used again. Aiming away and back makes the interaction code
        // pick it up as a new target.
        EngineLoop.RunFor(2f);
        LookAt(player, new Vector3(0f, 1.5f, -5f));
        LookAt(player, reel.transform.position);
        Press(KeyCode.E);
        Assert.True(reel.isPickedUp());
        // Pressing E while aiming at nothing drops the held reel, and the reel has no parent
        // afterwards.
        LookAt(player, new Vector3(0f, 1.5f, -5f));
        Press(KeyCode.E);
        Assert.False(reel.isPickedUp());
        Assert.Null(reel.transform.parent);
    }

    [Fact]
    public void WalkJumpCrouchLookAndRunningStepsInWater()
    {
        Managers();
        InRoom(true);
        GameObject floor = new GameObject("Pool");
        floor.tag = "Water";
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        // A unit box scaled to 100 × 1 × 100 at y = -0.5 has its top face at y = 0. The player,
        // starting at 1.5, should settle there within the 1 s run.
        floor.transform.localScale = new Vector3(100f, 1f, 100f);
        floor.AddComponent<BoxCollider>();
        GameObject player = PlayerRig(false);
        player.transform.position = new Vector3(0f, 1.5f, 0f);
        PlayerMovement movement = player.GetComponent<PlayerMovement>();
        movement.speed = 6f;
        PlayerFootsteps footsteps = player.GetComponent<PlayerFootsteps>();
        footsteps.water = new[] { AudioClip.Create("Splash", 4410, 1, 44100, false) };
        CharacterController body = player.GetComponent<CharacterController>();
        Animator animator = player.GetComponent<Animator>();
        EngineLoop.Frame();
        // Ready and controls-on are both fired before any movement key is pressed.
        EventManager.TriggerEvent(GameEventTypes.ALL_PLAYERS_READY);
        EventManager.TriggerEvent(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS, true);
        EngineLoop.RunFor(1f);
        Assert.True(body.isGrounded);
        Assert.Equal(0f, player.transform.position.y, 3);

        // Walking through the water at 6 is in the running band: a step every 0.25 s, not 0.45 s.
        EngineLoop.PressKey(KeyCode.W);
        AudioSource steps = player.GetComponent<AudioSource>();
        int stepCount = 0;
        bool wasPlaying = false;
        // A step is counted each time the source goes from silent to playing. Both ranges fit 2 s
        // of walking: 6 × 2 = 12 m, and 2 / 0.25 = 8 steps, where 0.45 s steps would give about 4.
        for (int frame = 0; frame < 120; frame++)
        {
            EngineLoop.Frame();
            if (steps.isPlaying && !wasPlaying) stepCount++;
            wasPlaying = steps.isPlaying;
        }
        EngineLoop.ReleaseKey(KeyCode.W);
        Assert.InRange(player.transform.position.z, 11f, 13f);
        Assert.InRange(stepCount, 7, 9);
        // The animation state behaviour is created with new and its update is called by hand, with
        // default state info and layer 0.
        WalkingAnimationSMB walking = new WalkingAnimationSMB();
        EngineLoop.PressKey(KeyCode.D);
        EngineLoop.Frame();
        walking.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
        Assert.True(animator.GetFloat("Horizontal") > 0f);
        EngineLoop.ReleaseKey(KeyCode.D);

        // Space is held for three frames. The player must be airborne with Jumping set, and back
        // on the ground with it cleared within 1.5 s.
        EngineLoop.PressKey(KeyCode.Space);
        EngineLoop.Frames(3);
        EngineLoop.ReleaseKey(KeyCode.Space);
        Assert.False(body.isGrounded);
        Assert.True(animator.GetBool("Jumping"));
        EngineLoop.RunFor(1.5f);
        Assert.True(body.isGrounded);
        Assert.False(animator.GetBool("Jumping"));

        // Crouch toggles by default; with hold-to-crouch on, letting go stands up.
        EngineLoop.PressKey(KeyCode.LeftControl);
        EngineLoop.Frames(2);
        Assert.True(animator.GetBool("Crouching"));
        // Crouching shrinks the controller from 2 to 1.5 in height. Standing up restores 2.
        Assert.Equal(1.5f, body.height);
        EngineLoop.ReleaseKey(KeyCode.LeftControl);
        EngineLoop.Frames(2);
        Assert.True(animator.GetBool("Crouching"));
        // With toggle crouch, releasing the key leaves the player crouched, and only a second full
        // press stands them up.
        Press(KeyCode.LeftControl);
        Assert.False(animator.GetBool("Crouching"));
        ((OptionsModel)ModelManager.instance.GetModel("OptionsModel")).SetHoldToCrouch(true);
        EngineLoop.PressKey(KeyCode.LeftControl);
        EngineLoop.Frames(2);
        Assert.True(animator.GetBool("Crouching"));
        EngineLoop.ReleaseKey(KeyCode.LeftControl);
        EngineLoop.Frames(2);
        Assert.False(animator.GetBool("Crouching"));
        Assert.Equal(2f, body.height);

        // Holding Mouse X at 1 for 30 frames must turn the player root by more than 5 degrees, not
        // just the camera.
        EngineLoop.SetAxis("Mouse X", 1f);
        EngineLoop.Frames(30);
        EngineLoop.SetAxis("Mouse X", 0f);
        Assert.True(player.transform.eulerAngles.y > 5f);

        // Once the player is gone, a later sound-effect volume change no longer reaches its footsteps.
        float volume = steps.volume;
        // UnityEngine's Destroy takes effect at the end of the frame, so one frame runs before the
        // volume event. The AudioSource reference is still read after the object is gone.
        Object.Destroy(player);
        EngineLoop.Frame();
        EventManager.TriggerEvent("optionsSFXVolumeChanged", 0.3f);
        Assert.Equal(volume, steps.volume);
    }

    [Fact]
    public void UsingABookInspectsItUpCloseAndEscapePutsItBack()
    {
        Managers();
        InRoom(true);
        GameObject player = PlayerRig(false);
        InspectableBookView book = Placed<InspectableBookView>("Diary", new Vector3(0f, 1.5f, 2f));
        book.interactionDistance = 3f;
        book.bookObject = new GameObject("DiaryModel");
        book.bookObject.transform.position = book.transform.position;
        book.cameraLockPosition = new GameObject("ReadingView").transform;
        book.cameraLockPosition.position = new Vector3(0f, 2f, 1f);
        book.bookInspectTransform = new GameObject("ReadingSpot").transform;
        book.bookInspectTransform.position = new Vector3(0f, 1.8f, 1.5f);
        // The recorded events show the player entering the book view and leaving it. The first
        // argument is true on entering and false on leaving.
        List<object[]> minigame = Heard(OptionEventTypes.IS_PLAYER_MINIGAME);
        EngineLoop.Frame();
        EventManager.TriggerEvent(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS, true);

        LookAt(player, book.transform.position);
        Press(KeyCode.E);
        Assert.Equal(book.bookInspectTransform.position, book.bookObject.transform.position);
        // Using the book moves its model to the reading spot and puts the camera exactly at the
        // locked view position.
        Assert.Equal(book.cameraLockPosition.position, player.GetComponentInChildren<Camera>().transform.position);
        Assert.Equal(true, minigame[0][0]);
        EngineLoop.PressKey(KeyCode.W);
        // Ten frames of W leave the player at z = 0, because movement has no effect while reading.
        EngineLoop.Frames(10);
        EngineLoop.ReleaseKey(KeyCode.W);
        Assert.Equal(0f, player.transform.position.z);

        EngineLoop.PressKey(KeyCode.Escape);
        EngineLoop.Frame();
        EngineLoop.ReleaseKey(KeyCode.Escape);
        // One frame of Escape puts the model back on the book, fires a second minigame event with
        // false, and leaves the book's collider enabled.
        Assert.Equal(book.transform.position, book.bookObject.transform.position);
        Assert.Equal(false, minigame[1][0]);
        Assert.True(book.GetComponent<BoxCollider>().enabled);
    }
}
