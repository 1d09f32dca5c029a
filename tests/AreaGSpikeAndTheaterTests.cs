using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>Area G: the spike floor and the theater, run from their start to solved and to failed.</summary>
public class AreaGSpikeAndTheaterTests : GameTest
{
    // ---------------------------------------------------------------- shared scene parts

    private List<object[]> Heard(string eventName)
    {
        var heard = new List<object[]>();
        EventManager.StartListening(eventName, args => heard.Add(args));
        return heard;
    }

    private static AudioClip Clip(string name, float seconds = 1f)
    {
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
        foreach (FieldInfo field in typeof(SoundEffectTypes).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(sounds, Clip(field.Name));
        }
        PhotonNetwork.ConnectUsingSettings("1");
        EngineLoop.Frames(2);
        if (master)
        {
            PhotonNetwork.CreateRoom("Crypt", new RoomOptions { MaxPlayers = 2 }, null);
            EngineLoop.Frames(2);
            PhotonStandIn.AddRemotePlayer("Partner");
        }
        else
        {
            PhotonStandIn.AddRoom("Crypt", new RoomOptions { MaxPlayers = 2 }, "Host");
            PhotonNetwork.JoinRoom("Crypt");
            EngineLoop.Frames(2);
        }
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
        door.doorIsLocked = locked;
        return door;
    }

    /// <summary>The fader is area D's: raise the event that PlayerController named in its fade-out, as the fader does.</summary>
    private static void FadeOutEnds(List<object[]> fadeOuts)
    {
        EventManager.TriggerEvent((string)fadeOuts.Last()[0]);
    }

    private static int Sent(string method)
    {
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
            return controller.solutions.Single(s => s.openBookMaterial == book.material);
        }

        public void Cross(SpikeSolutionModel solution)
        {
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
            Animated(plate.spikes);
            floor.plates[slot] = plate;
        }
        floor.rows = Enumerable.Range(0, 3).Select(i => new GameObject("Row" + i).AddComponent<NavMeshObstacle>()).ToArray();
        floor.book = new GameObject("Book").AddComponent<MeshRenderer>();

        GameObject puzzle = new GameObject("SpikePuzzle");
        puzzle.AddComponent<PhotonView>();
        floor.controller = puzzle.AddComponent<SpikePuzzleController>();
        floor.controller.puzzleType = PuzzleTypes.SPIKES;
        floor.controller.resetPlayerDelay = 1f;
        floor.controller.playerResetPoint = new GameObject("ResetPoint").transform;
        floor.controller.playerResetPoint.position = new Vector3(0, 0, -5);
        floor.controller.navMeshObstacleRows = floor.rows;
        floor.controller.openBook = new[] { floor.book };
        floor.controller.solutions = new[] { new[] { 1, 12, 21 }, new[] { 2, 11, 22 } }.Select(path =>
        {
            SpikeSolutionModel solution = new GameObject("Path").AddComponent<SpikeSolutionModel>();
            solution.solutionSequence = path.Select(slot => floor.plates[slot]).ToArray();
            solution.openBookMaterial = new Material(Shader.Find("Standard"));
            return solution;
        }).ToArray();

        floor.entry = Door("EntryDoor", false);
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

        Enter(floor.slab, floor.player.GetComponent<Collider>());
        Assert.True(floor.entry.doorIsLocked);
        SpikeSolutionModel chosen = floor.Chosen();
        Assert.Equal(1, Sent("SendChosenSpikeSolutionRPC"));

        var openRows = new List<string>();
        foreach (SpikePressurePlateSlotView plate in chosen.solutionSequence)
        {
            Enter(plate, floor.player.GetComponent<Collider>());
            openRows.Add(string.Concat(floor.rows.Select(r => r.gameObject.activeSelf ? "x" : "o")));
        }
        Assert.Equal(new[] { "oxx", "oox", "ooo" }, openRows);
        Assert.All(floor.plates.Values, p => Assert.Empty(p.spikes.GetComponent<Animator>().TriggerHistory));

        Enter(floor.end, floor.player.GetComponent<Collider>());
        Assert.Equal(new[] { "SPIKE_PUZZLE_ROAM", "PERFECT_PLAY_SPIKE_PUZZLE" }, achievements.Select(a => (string)a[0]));
        Assert.Equal(new object[] { true, false }, perfectPlay.Single());
        Assert.False(floor.exit.doorIsLocked);
        Assert.Contains("Open", floor.exit.GetComponent<Animator>().TriggerHistory);
        Assert.Equal(1, Sent("SpikePuzzleUnlockDoors"));
        Assert.Equal(1, Sent("SpikeAchievementsUnlocked"));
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
        SpikePressurePlateSlotView wrong = floor.controller.solutions.Single(s => s != chosen).solutionSequence[1];
        Enter(chosen.solutionSequence[0], playerCollider);
        Enter(wrong, playerCollider);

        Assert.Equal(new[] { "Raise" }, wrong.spikes.GetComponent<Animator>().TriggerHistory);
        Assert.Contains(AudioSource.PlayedAtPoint, p => p.clip == SoundEffectTypes.instance.RAISE_SPIKES);
        Assert.All(floor.rows, r => Assert.True(r.gameObject.activeSelf));
        Assert.Equal(2, Sent("SendChosenSpikeSolutionRPC"));
        Assert.Equal(new object[] { false }, movement.Single());

        EngineLoop.RunFor(floor.controller.resetPlayerDelay + 0.1f);
        Assert.Equal(new object[] { true }, movement.Last());
        Assert.Equal(new object[] { FadeEventTypes.TELEPORT_PLAYER_FADE_OUT_COMPLETE }, fadeOuts.Single());
        Assert.Equal(new Vector3(0, 0, 10), floor.player.transform.position);
        FadeOutEnds(fadeOuts);
        Assert.Equal(floor.controller.playerResetPoint.position, floor.player.transform.position);
        Assert.Single(fadeIns);

        floor.Cross(floor.Chosen());
        Enter(floor.end, playerCollider);
        Assert.Equal(new[] { "SPIKE_PUZZLE_ROAM" }, achievements.Select(a => (string)a[0]));
        Assert.Equal(new object[] { false, false }, perfectPlay.Single());
    }

    [Fact]
    public void PartnerOnAWrongPlateRaisesTheSpikesHereButIsNotTeleportedByThisClient()
    {
        SpikeFloor floor = BuildSpikeFloor();
        var teleports = Heard("playerTeleportPlayer");
        GameObject partner = new GameObject("PartnerAvatar");
        partner.tag = "Player";
        partner.AddComponent<PhotonView>().TransferOwnership(PhotonNetwork.otherPlayers[0].ID);
        Collider partnerCollider = partner.AddComponent<BoxCollider>();

        Enter(floor.slab, partnerCollider);
        SpikePressurePlateSlotView wrong = floor.controller.solutions.Single(s => s != floor.Chosen()).solutionSequence[0];
        Enter(wrong, partnerCollider);
        EngineLoop.RunFor(floor.controller.resetPlayerDelay + 0.1f);

        Assert.Equal(new[] { "Raise" }, wrong.spikes.GetComponent<Animator>().TriggerHistory);
        Assert.Equal(2, Sent("SendChosenSpikeSolutionRPC"));
        Assert.Empty(teleports);
    }
}
