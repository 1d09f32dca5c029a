/*
 * Drives the end-of-game flow through its components and checks what can be observed. Reaching a
 * checkpoint records and saves it and shows a timed notice, and a partner leaving shows another
 * notice and returns to the main menu. Opening the final gate and staying in the escape hallway
 * long enough loads the game-over scene with the result recorded. That scene then picks its panel
 * from the recorded win state. Each test builds objects by hand, runs one frame so their start-up
 * code wires them, then calls trigger callbacks by name and advances time with EngineLoop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Checkpoints and notifications, the escape ending, the game-over scene with retry,
/// and the outro lines.</summary>
public class EndingTests : GameSceneTest
{
    /// <summary>
    /// Creates a named, inactive object under parent, or at the root when parent is null. Passing
    /// false to SetParent keeps its local transform values. Panels start hidden so the assertions
    /// can tell which one the game-over controller activates.
    /// </summary>
    static GameObject Panel(string name, Transform parent = null)
    {
        GameObject panel = new GameObject(name);
        panel.transform.SetParent(parent, false);
        panel.SetActive(false);
        return panel;
    }

    [Fact]
    public void ACheckpointReachedIsSavedAndNotifiedAndAPartnerLeavingEndsTheGame()
    {
        InRoom(true);
        Hub();
        SceneController();
        IngameNotificationController notices = new GameObject("Notifications").AddComponent<IngameNotificationController>();
        notices.textPanel = new GameObject("TextPanel");
        notices.textPanel.AddComponent<RectTransform>();
        notices.textItemPrefab = new GameObject("NoticePrefab");
        // Each spawned notice is a copy of this prefab, so its Text is what
        // GetComponentsInChildren finds under textPanel. The 2-second lifeTime is why the test
        // later waits 2.1 seconds.
        notices.textItemPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(300f, 30f);
        notices.textItemPrefab.AddComponent<Text>();
        notices.textItemPrefab.AddComponent<NotificationTextView>().lifeTime = 2f;
        Resources.Register("NoticePrefab", notices.textItemPrefab);
        SpawnPointView checkpointTwo = new GameObject("CheckpointTwo").AddComponent<SpawnPointView>();
        checkpointTwo.checkpoint = SpawnPointView.CHECKPOINTS.TWO;
        GameObject player = PlayerRig(false);
        // One frame lets the new components run their start-up code before any trigger is called.
        EngineLoop.Frame();

        // Entering the same checkpoint twice must record it once and show a single notice, as the
        // one-element array below checks.
        EngineLoop.Call(checkpointTwo, "OnTriggerEnter", new object[] { player.GetComponent<CharacterController>() });
        EngineLoop.Call(checkpointTwo, "OnTriggerEnter", new object[] { player.GetComponent<CharacterController>() });
        Assert.Equal(2, GameOverState().GetLastReachedCheckpoint());
        Text[] shown = notices.textPanel.GetComponentsInChildren<Text>();
        Assert.Equal(new[] { NotificationText.CHECKPOINT_REACHED }, System.Array.ConvertAll(shown, t => t.text));
        // The checkpoint is also written to disk: the first file in the persistent data path whose
        // name starts with GameOver must hold the field with value 2.
        Assert.Contains("\"lastReachedCheckpoint\": 2", System.IO.File.ReadAllText(System.IO.Directory.GetFiles(Application.persistentDataPath, "GameOver*")[0]));

        // 2.1 seconds passes the notice's 2-second lifeTime, so no notice Text is left.
        EngineLoop.RunFor(2.1f);
        Assert.Empty(notices.textPanel.GetComponentsInChildren<Text>());

        // After the remote player is removed, one frame is enough to show the disconnect notice.
        // After 3.1 more seconds the room has been left and the main menu is loaded.
        PhotonStandIn.RemoveRemotePlayer();
        EngineLoop.Frame();
        Assert.Equal(NotificationText.PARTNER_DISCONNECTED, notices.textPanel.GetComponentInChildren<Text>().text);
        EngineLoop.RunFor(3.1f);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal((int)LoadingController.Scenes.MAIN_MENU, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void EscapingThroughTheFinalHallwayOpensTheGateAndEndsTheGameWon()
    {
        InRoom(true);
        Hub();
        SceneController();
        GameObject gateObject = new GameObject("FinalGate");
        gateObject.AddComponent<PhotonView>();
        gateObject.AddComponent<AudioSource>();
        DropGateView gate = gateObject.AddComponent<DropGateView>();
        // The gate is closed at its own transform and opens toward a point 4 units up. At
        // moveSpeed 2 the 4-unit trip takes 2 seconds, which the 2.1-second run covers.
        gate.closePosition = gate.transform;
        gate.openPosition = new GameObject("GateUp").transform;
        gate.openPosition.position = new Vector3(0f, 4f, 0f);
        gate.moveSpeed = 2f;
        FinalDoorOpenTrigger gateTrigger = new GameObject("GateTrigger").AddComponent<FinalDoorOpenTrigger>();
        gateTrigger.finalGateToOpen = gate;
        // The escape hallway, and a player's feet owned by the given client.
        EscapedHallwayTrigger Hallway()
        {
            GameObject hallway = new GameObject("EscapedHallway");
            hallway.AddComponent<PhotonView>();
            EscapedHallwayTrigger trigger = hallway.AddComponent<EscapedHallwayTrigger>();
            // The 1-second fadeDelay is how long players must stay inside. Later steps show that
            // 0.5 seconds is not enough and 1.2 seconds is.
            trigger.fadeDelay = 1f;
            return trigger;
        }
        // Builds a body tagged Player whose PhotonView is owned by ownerId, so the hallway can
        // tell this client's player from the partner's.
        Collider Feet(int ownerId)
        {
            GameObject body = new GameObject("Player");
            body.tag = "Player";
            body.AddComponent<PhotonView>().TransferOwnership(ownerId);
            return body.AddComponent<CharacterController>();
        }
        int partnerId = PhotonNetwork.otherPlayers[0].ID;
        EscapedHallwayTrigger escape = Hallway();
        GameObject player = PlayerRig(false);
        Collider feet = player.GetComponent<CharacterController>();
        // Collects the arguments of each ACHIEVEMENT_UNLOCKED event. The first argument is the
        // achievement name.
        List<object[]> achievements = Heard("ACHIEVEMENT_UNLOCKED");
        EngineLoop.Frame();

        EngineLoop.Call(gateTrigger, "OnTriggerEnter", new object[] { feet });
        EngineLoop.RunFor(2.1f);
        Assert.Equal(gate.openPosition.position, gate.transform.position);
        // After the player leaves the gate trigger, isOpen reads false.
        EngineLoop.Call(gateTrigger, "OnTriggerExit", new object[] { feet });
        Assert.False(gate.isOpen);

        // A 0.5-second visit, shorter than fadeDelay, followed by 1 second outside must not end
        // the game, so no achievement is reported.
        EngineLoop.Call(escape, "OnTriggerEnter", new object[] { feet });
        EngineLoop.RunFor(0.5f);
        EngineLoop.Call(escape, "OnTriggerExit", new object[] { feet });
        EngineLoop.RunFor(1f);
        Assert.Empty(achievements);

        // This player in first, then the partner: one countdown, and both escaped.
        EngineLoop.Call(escape, "OnTriggerEnter", new object[] { feet });
        // One frame passes between the two entries. The second entry must not start another
        // countdown, as the single achievement and the single FinalAchievementsUnlocked RPC show.
        EngineLoop.Frame();
        EngineLoop.Call(escape, "OnTriggerEnter", new object[] { Feet(partnerId) });
        EngineLoop.RunFor(1.2f);
        // At 1.2 seconds the 1-second fadeDelay has passed. The game-over scene is loaded, the win
        // is recorded and both players count as escaped.
        Assert.Equal("ENDING_ESCAPED_ALONE", Assert.Single(achievements)[0]);
        Assert.Single(PhotonStandIn.SentToOthers, r => r.MethodName == "FinalAchievementsUnlocked");
        Assert.Equal((int)LoadingController.Scenes.GAME_OVER, SceneManager.GetActiveScene().buildIndex);
        Assert.True(GameOverState().PlayerWonGame());
        Assert.Equal(2, GameOverState().GetAmountOfPlayersEscaped());

        // Both in, then this player steps back out before the delay ends: the partner escaped alone.
        SceneController();
        escape = Hallway();
        feet = Feet(PhotonNetwork.player.ID);
        EngineLoop.Frame();
        EngineLoop.Call(escape, "OnTriggerEnter", new object[] { feet });
        EngineLoop.Call(escape, "OnTriggerEnter", new object[] { Feet(partnerId) });
        EngineLoop.RunFor(0.5f);
        // This client leaves after 0.5 seconds, and 0.7 seconds later, 1.2 seconds after entry,
        // only the partner counts. This client gets ENDING_STAYED_BEHIND and the escaped count is
        // 1.
        EngineLoop.Call(escape, "OnTriggerExit", new object[] { feet });
        EngineLoop.RunFor(0.7f);
        Assert.Equal(2, achievements.Count);
        Assert.Equal("ENDING_STAYED_BEHIND", achievements[1][0]);
        Assert.Equal(1, GameOverState().GetAmountOfPlayersEscaped());
    }

    /// <summary>What the game-over scene holds: the three result panels with their buttons, the
    /// retry view on the checkpoint panel and the outro on the escape panels.</summary>
    static GameOverSceneController GameOverScene(out RetryFromCheckpointView retry, out EndingController outro)
    {
        Hub();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject canvas = new GameObject("Canvas");
        // The canvas stays inactive while fields are assigned. The components on it and its panels
        // start only when it is activated below, by which time all references are set.
        canvas.SetActive(false);
        GameOverSceneController scene = canvas.AddComponent<GameOverSceneController>();
        scene.restartFromCheckpointPanel = Panel("RestartPanel", canvas.transform);
        scene.onePlayerEscapedPanel = Panel("OneEscapedPanel", canvas.transform);
        scene.twoPlayerEscapedPanel = Panel("TwoEscapedPanel", canvas.transform);
        scene.quitButton = new GameObject("QuitButton");
        scene.restartFromCheckpointButton = new GameObject("RetryButton");
        scene.restartFromCheckpointPanel.AddComponent<PhotonView>();
        retry = scene.restartFromCheckpointPanel.AddComponent<RetryFromCheckpointView>();
        // The retry view's button is the same object the scene controller selects when the loss
        // panel is shown.
        retry.retryButton = scene.restartFromCheckpointButton;
        retry.retryText = new GameObject("RetryText").AddComponent<Text>();
        retry.causeOfDeathText = new GameObject("CauseText").AddComponent<Text>();
        scene.onePlayerEscapedPanel.AddComponent<PhotonView>();
        outro = scene.onePlayerEscapedPanel.AddComponent<EndingController>();
        outro.outroText = new GameObject("OutroText").AddComponent<Text>();
        outro.outroTextAnimator = outro.outroText.gameObject.AddComponent<Animator>();
        outro.gameTitle = new GameObject("Title").AddComponent<Image>();
        outro.gameTitle.gameObject.AddComponent<Animator>();
        // The outro has two lines, each with a 1-second fade-in delay and a 2-second fade-out
        // delay. Its one-escape type goes with the panel that holds it.
        outro.textSequence = new OutroLinesModel
        {
            outroType = GameOverSceneController.OUTRO_TYPE.ONE_PLAYER_ESCAPE,
            lines = new[]
            {
                new OutroTextDelayModel { line = "You made it out.", delayFadeOut = 2f, delayFadeIn = 1f },
                new OutroTextDelayModel { line = "Alone.", delayFadeOut = 2f, delayFadeIn = 1f }
            }
        };
        canvas.SetActive(true);
        return scene;
    }

    [Fact]
    public void TheGameOverSceneShowsALossAndRetryFromTheCheckpointNeedsBothVotes()
    {
        InRoom(true);
        // A recorded loss must show the checkpoint panel and select the retry button.
        GameOverState().SetWinState(false);
        RetryFromCheckpointView retry;
        EndingController outro;
        GameOverSceneController scene = GameOverScene(out retry, out outro);
        List<object[]> pushToTalk = Heard("VIVOX_ENABLE_PUSH_TO_TALK");
        EngineLoop.Frame();

        Assert.True(scene.restartFromCheckpointPanel.activeSelf);
        Assert.False(scene.onePlayerEscapedPanel.activeSelf);
        Assert.Same(scene.restartFromCheckpointButton, EventSystem.current.currentSelectedGameObject);
        // Two calls from this player count as one vote, giving 1/2, and the next frame still does
        // not load the game scene.
        retry.ResumeFromCheckpoint();
        retry.ResumeFromCheckpoint();
        Assert.Equal("Retry from Checkpoint (1/2)", retry.retryText.text);
        EngineLoop.Frame();
        Assert.NotEqual((int)LoadingController.Scenes.GAME_SCENE, SceneManager.GetActiveScene().buildIndex);

        // The partner's vote arrives as the UpdateRetryFromCheckpoint RPC. With both votes,
        // push-to-talk is enabled once and the game scene loads on the next frame.
        PhotonStandIn.ReceiveRpc(retry.GetComponent<PhotonView>().viewID, "UpdateRetryFromCheckpoint");
        Assert.Single(pushToTalk);
        EngineLoop.Frame();
        Assert.Equal((int)LoadingController.Scenes.GAME_SCENE, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TheGameOverSceneShowsAWinWithTheOutroLinesAndExitResetsAndGoesToTheMenu()
    {
        InRoom(true);
        GameOverState().SetWinState(true);
        GameOverState().SetAmountOfPlayersEscaped(1);
        RetryFromCheckpointView retry;
        EndingController outro;
        GameOverSceneController scene = GameOverScene(out retry, out outro);
        EngineLoop.Frame();

        Assert.True(scene.onePlayerEscapedPanel.activeSelf);
        Assert.False(scene.restartFromCheckpointPanel.activeSelf);
        Assert.Same(scene.quitButton, EventSystem.current.currentSelectedGameObject);
        // The first line is shown at once. After 3.1 seconds, past its 1-second and 2-second
        // delays, the second line is shown and the title has not been triggered yet.
        Assert.Equal("You made it out.", outro.outroText.text);
        EngineLoop.RunFor(3.1f);
        Assert.Equal("Alone.", outro.outroText.text);
        Assert.Empty(outro.gameTitle.GetComponent<Animator>().TriggerHistory);
        // After 3 more seconds the text has faded in and out twice and the title has faded in
        // once.
        EngineLoop.RunFor(3f);
        Assert.Equal(new[] { "In", "Out", "In", "Out" }, outro.outroTextAnimator.TriggerHistory);
        Assert.Equal(new[] { "In" }, outro.gameTitle.GetComponent<Animator>().TriggerHistory);

        // Exiting clears the win flag, leaves the room and loads the main menu on the next frame.
        scene.ExitToMenu();
        EngineLoop.Frame();
        Assert.False(GameOverState().PlayerWonGame());
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal((int)LoadingController.Scenes.MAIN_MENU, SceneManager.GetActiveScene().buildIndex);
    }
}
