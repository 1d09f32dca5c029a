using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Scenes = LoadingController.Scenes;

/// <summary>Connection tracking, main menu, lobby (server list, join, create, random), room screen, roles and checkpoints.</summary>
public class LobbyTests : GameTest
{
    // ---------------------------------------------------------------- scene building

    // The managers object of the menu scenes: hub, connection tracker (pinging this machine), menu sounds.
    static PhotonConnectionTracker Managers(params Scenes[] activeScenes)
    {
        // Inactive while set up, so the tracker and sounds have their fields before they start.
        GameObject managers = new GameObject("Managers");
        managers.SetActive(false);
        managers.AddComponent<EventManager>();
        PhotonConnectionTracker tracker = managers.AddComponent<PhotonConnectionTracker>();
        tracker.pingAddress = "127.0.0.1";
        tracker.activeScenes = activeScenes;
        MenuSoundManager sounds = managers.AddComponent<MenuSoundManager>();
        sounds.menuSFXSsource = managers.AddComponent<AudioSource>();
        // 441 samples at 44100 Hz is a 0.01-second click.
        sounds.BUTTON_CLICKED = AudioClip.Create("click", 441, 1, 44100, false);
        sounds.musicDisabledScenes = new Scenes[0];
        managers.SetActive(true);
        return tracker;
    }

    // Frames with a little real time between them, so the real ping of 127.0.0.1 can answer.
    static void RunReal(float seconds)
    {
        // Steps of 1/60 second with 3 ms of real sleep each: 6 seconds of game time is 360 frames
        // and about 1.08 seconds of real time for the ping to answer in.
        for (float t = 0f; t < seconds; t += 1f / 60f)
        {
            EngineLoop.Frame();
            Thread.Sleep(3);
        }
    }

    static T Child<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        GameObject child = new GameObject(name);
        // The child's own active flag is set before parenting, and an inactive child stays
        // inactive under an active parent.
        child.SetActive(active);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    static GameObject Panel(GameObject parent, string name)
    {
        return Child<RectTransform>(parent, name, false).gameObject;
    }

    /// <summary>What the lobby scene holds: the matchmaking panels and their systems.</summary>
    class Lobby
    {
        public MatchmakingController matchmaking;
        public LobbySystem lobby;
        public ServerList serverList;
        public RoomCreationSystem creation;
        public CreatingRoomSystem creating;
        public JoinRandomRoomSystem random;
        public PasswordInputSystem password;
        public MessageSystem message;
        public RoomSystem room;
        public GameSetup setup;

        public Lobby()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Messages").AddComponent<MessageModel>();
            GameObject canvas = new GameObject("LobbyCanvas");
            // Inactive until every panel and field is wired; activated at the end so the
            // controllers start with all references.
            canvas.SetActive(false);
            matchmaking = canvas.AddComponent<MatchmakingController>();

            GameObject lobbyPanel = Panel(canvas, "LobbyPanel");
            matchmaking.lobbyPanel = lobbyPanel;
            matchmaking.lobbyFirstSelected = Child<Button>(lobbyPanel, "CreateButton").gameObject;
            lobby = lobbyPanel.AddComponent<LobbySystem>();
            lobby.playerCount = Child<Text>(lobbyPanel, "PlayerCount");
            lobby.joinPanel = Panel(canvas, "JoinPanel");
            lobby.joinPanel.AddComponent<JoinRoomSystem>();
            lobby.joiningRoomPanel = Panel(canvas, "JoiningRoomPanel");
            serverList = lobbyPanel.AddComponent<ServerList>();
            serverList.panel = Child<RectTransform>(lobbyPanel, "ServerListContent");
            serverList.serverListStatus = Child<Text>(lobbyPanel, "ServerListStatus");
            serverList.serverObject = ServerItemPrefab();
            lobbyPanel.SetActive(true);

            matchmaking.createRoomPanel = Panel(canvas, "CreateRoomPanel");
            creation = matchmaking.createRoomPanel.AddComponent<RoomCreationSystem>();
            creation.roomNameInputField = Child<InputField>(matchmaking.createRoomPanel, "RoomName");
            creation.passwordInputField = Child<InputField>(matchmaking.createRoomPanel, "Password");
            creation.passwordToggle = Child<Toggle>(matchmaking.createRoomPanel, "UsePassword");
            creation.languageDropdown = Child<Dropdown>(matchmaking.createRoomPanel, "Language");
            creation.createRoomInteractables = Child<RectTransform>(matchmaking.createRoomPanel, "Interactables").gameObject;
            creation.creatingRoomMessage = Panel(matchmaking.createRoomPanel, "CreatingRoomMessage");
            creating = creation.creatingRoomMessage.AddComponent<CreatingRoomSystem>();
            matchmaking.createRoomFirstSelected = creation.roomNameInputField.gameObject;

            matchmaking.joinRandomPanel = Panel(canvas, "JoinRandomPanel");
            random = matchmaking.joinRandomPanel.AddComponent<JoinRandomRoomSystem>();
            random.statusMessage = Child<Text>(matchmaking.joinRandomPanel, "Status");
            random.createRoomButton = Child<Button>(matchmaking.joinRandomPanel, "CreateRoom");
            random.cancelRandomJoinButton = Child<Button>(matchmaking.joinRandomPanel, "Cancel");

            matchmaking.inputPasswordPanel = Panel(canvas, "PasswordPanel");
            password = matchmaking.inputPasswordPanel.AddComponent<PasswordInputSystem>();
            password.passwordInputField = Child<InputField>(matchmaking.inputPasswordPanel, "PasswordInput");

            matchmaking.messagePanel = Panel(canvas, "MessagePanel");
            message = matchmaking.messagePanel.AddComponent<MessageSystem>();
            message.messageText = Child<Text>(matchmaking.messagePanel, "Text");
            message.closeButton = Child<Button>(matchmaking.messagePanel, "Close");
            message.lobbyFirstSelectedButton = matchmaking.lobbyFirstSelected;

            GameObject roomPanel = Panel(canvas, "RoomPanel");
            matchmaking.roomPanel = roomPanel;
            roomPanel.AddComponent<PhotonView>();
            room = roomPanel.AddComponent<RoomSystem>();
            room.roomName = Child<Text>(roomPanel, "RoomName");
            room.roomStatus = Child<Text>(roomPanel, "RoomStatus");
            room.playerOne = Child<Text>(roomPanel, "PlayerOne");
            room.playerTwo = Child<Text>(roomPanel, "PlayerTwo");
            room.imageWhenOtherPlayerJoins = Child<Image>(roomPanel, "NotAlone");
            room.playerOneReady = Child<Toggle>(roomPanel, "PlayerOneReady");
            room.playerTwoReady = Child<Toggle>(roomPanel, "PlayerTwoReady");
            room.kickPlayer = Child<Button>(roomPanel, "Kick").gameObject;
            room.leaveRoomButton = Child<Button>(roomPanel, "Leave").gameObject;
            room.readyButton = Child<Button>(roomPanel, "Ready").gameObject;
            room.countdownTime = 10f;
            setup = roomPanel.AddComponent<GameSetup>();
            setup.playerOneRole = Child<Text>(roomPanel, "PlayerOneRole");
            setup.playerTwoRole = Child<Text>(roomPanel, "PlayerTwoRole");
            setup.roleSelectButton = Child<Button>(roomPanel, "SwitchRoles");
            setup.checkPointSelectButton = Child<Dropdown>(roomPanel, "Checkpoint");
            canvas.SetActive(true);
        }

        public GameObject[] Items()
        {
            // Only active items are collected, and the panel itself has no ServerListItem.
            return serverList.panel.GetComponentsInChildren<ServerListItem>().Select(i => i.gameObject).ToArray();
        }

        public string MessageShown()
        {
            // Null while the panel is hidden, so a hidden message is not mistaken for an empty
            // one.
            return matchmaking.messagePanel.activeSelf ? message.messageText.text : null;
        }
    }

    // A server list line: a button with the texts and the lock image the list fills in.
    static GameObject ServerItemPrefab()
    {
        GameObject item = new GameObject("ServerItem");
        item.AddComponent<RectTransform>();
        item.AddComponent<Button>();
        // The list finds these four texts and the Password image by name, so the names must stay
        // as they are.
        item.AddComponent<ServerListItem>();
        foreach (string text in new[] { "ServerText", "PlayerText", "Language", "HostName" })
        {
            Child<Text>(item, text);
        }
        Child<Image>(item, "Password");
        Resources.Register("ServerItem", item);
        return item;
    }

    static RoomOptions Listed(string language, string password, byte maxPlayers = 2)
    {
        return new RoomOptions
        {
            MaxPlayers = maxPlayers,
            CustomRoomProperties = new Hashtable { { "language", language }, { "password", password } },
            CustomRoomPropertiesForLobby = new[] { "language", "password" }
        };
    }

    // The lobby scene, reached through the menu: the managers are connected and in the Photon lobby.
    static Lobby ConnectedLobby()
    {
        PhotonConnectionTracker tracker = Managers(Scenes.LOBBY_SCENE, Scenes.GAME_SCENE);
        // Four frames let the tracker reach the master server and the lobby.
        EngineLoop.Frames(4);
        Assert.True(tracker.ConnectedToLobby());
        Lobby lobby = new Lobby();
        EngineLoop.Frame();
        return lobby;
    }

    static void CreateRoom(Lobby lobby, string name, string password)
    {
        lobby.lobby.CreateRoom();
        lobby.creation.passwordToggle.isOn = password != "";
        // The toggle is applied through UsePasswordToggle, as the UI callback would apply it.
        lobby.creation.UsePasswordToggle();
        lobby.creation.roomNameInputField.text = name;
        lobby.creation.passwordInputField.text = password;
        // Dropdown index 3 is the language the created room reads back as "German".
        lobby.creation.languageDropdown.value = 3;
        lobby.creation.CreateRoom();
        EngineLoop.Frames(3);
    }

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void MainMenuShowsTheConnectionPanelUntilConnectedThenStartOpensTheLobby()
    {
        PhotonConnectionTracker tracker = Managers(Scenes.LOBBY_SCENE);
        tracker.pingAddress = "";
        EventSystem eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject canvas = new GameObject("MainMenu");
        canvas.SetActive(false);
        MainMenuController menu = canvas.AddComponent<MainMenuController>();
        menu.eventSystem = eventSystem;
        menu.startGameButton = Child<Button>(canvas, "Start").gameObject;
        menu.internetConnectionIndicator = Child<Image>(canvas, "NoInternet").gameObject;
        menu.establishingConnectionPanel = Child<RectTransform>(canvas, "ConnectionPanel", false).gameObject;
        ConnectionPanelController panel = menu.establishingConnectionPanel.AddComponent<ConnectionPanelController>();
        panel.message = Child<Text>(menu.establishingConnectionPanel, "Message");
        panel.closeButtonConnectPanel = menu.closeConnectionPanelButton = Child<Button>(menu.establishingConnectionPanel, "Close").gameObject;
        panel.startGameButton = menu.startGameButton;
        canvas.SetActive(true);

        EngineLoop.Frame();
        Assert.True(menu.establishingConnectionPanel.activeSelf);
        Assert.True(menu.internetConnectionIndicator.activeSelf);
        Assert.Equal("You are not connected to the internet, attempting to connect", panel.message.text);
        Assert.Same(panel.closeButtonConnectPanel, eventSystem.currentSelectedGameObject);

        // Six seconds: the lobby connection comes up, but without an answer to the ping the panel
        // and the indicator stay.
        RunReal(6f);
        Assert.True(tracker.ConnectedToLobby());
        Assert.True(menu.establishingConnectionPanel.activeSelf && menu.internetConnectionIndicator.activeSelf);
        tracker.pingAddress = "127.0.0.1";
        // Twelve seconds of answered pings before the tracker reports the internet as back.
        RunReal(12f);
        Assert.True(tracker.ConnectedToInternet());
        Assert.False(menu.establishingConnectionPanel.activeSelf);
        Assert.False(menu.internetConnectionIndicator.activeSelf);
        Assert.Same(menu.startGameButton, eventSystem.currentSelectedGameObject);

        menu.OpenStorePage();
        menu.Quit();
        Assert.Single(Application.OpenedUrls);
        Assert.True(Application.QuitRequested);
        menu.startGameButton.GetComponent<Button>().onClick.AddListener(menu.StartGame);
        menu.startGameButton.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frame();
        Assert.Equal((int)Scenes.LOBBY_SCENE, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(2, MenuSoundManager.instance.menuSFXSsource.PlayedOneShots.Count);
    }

    [Fact]
    public void StartWithoutALobbyConnectionReopensTheConnectionPanel()
    {
        PhotonStandIn.FailNextConnect();
        Managers();
        GameObject canvas = new GameObject("MainMenu");
        canvas.SetActive(false);
        MainMenuController menu = canvas.AddComponent<MainMenuController>();
        menu.eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        menu.startGameButton = Child<Button>(canvas, "Start").gameObject;
        menu.closeConnectionPanelButton = Child<Button>(canvas, "Close").gameObject;
        menu.internetConnectionIndicator = Child<Image>(canvas, "NoInternet").gameObject;
        menu.establishingConnectionPanel = Child<RectTransform>(canvas, "ConnectionPanel", false).gameObject;
        canvas.SetActive(true);
        EngineLoop.Frames(3);
        // Hidden by hand, so that StartGame reopening it can be seen.
        menu.establishingConnectionPanel.SetActive(false);

        menu.StartGame();
        EngineLoop.Frame();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(menu.establishingConnectionPanel.activeSelf);
        Assert.Same(menu.closeConnectionPanelButton, menu.eventSystem.currentSelectedGameObject);
    }

    [Fact]
    public void TrackerSendsThePlayerToTheMenuOnADisconnectAndReconnectsWhenTheInternetReturns()
    {
        PhotonConnectionTracker tracker = Managers(Scenes.LOBBY_SCENE);
        RunReal(3f);
        Assert.True(tracker.ConnectedToInternet() && tracker.ConnectedToMaster() && tracker.ConnectedToLobby());
        // The lobby scene is loaded so the return to the main menu on disconnect can be seen.
        SceneManager.LoadScene((int)Scenes.LOBBY_SCENE);
        EngineLoop.Frame();

        // The line drops: an empty address gets no answer, as no address does without internet.
        tracker.pingAddress = "";
        PhotonStandIn.LoseConnection();
        EngineLoop.Frames(2);
        Assert.Equal((int)Scenes.MAIN_MENU, SceneManager.GetActiveScene().buildIndex);
        Assert.False(tracker.ConnectedToMaster() || tracker.ConnectedToLobby());
        // Without the internet, Photon is not reconnected.
        RunReal(12f);
        Assert.False(tracker.ConnectedToInternet());
        Assert.False(PhotonNetwork.connected);

        tracker.pingAddress = "127.0.0.1";
        RunReal(12f);
        Assert.True(tracker.ConnectedToInternet() && tracker.ConnectedToMaster() && tracker.ConnectedToLobby());
        Assert.Equal((int)Scenes.MAIN_MENU, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void ServerListShowsTheRoomsAfterARefreshAndSaysWhenThereAreNone()
    {
        Lobby lobby = ConnectedLobby();
        // After 7.5 seconds the list has refreshed at least once and found nothing.
        EngineLoop.RunFor(7.5f);
        Assert.Equal("No Games Found!", lobby.serverList.serverListStatus.text);
        Assert.Empty(lobby.Items());
        Assert.Equal("Players online: 1", lobby.lobby.playerCount.text);

        PhotonStandIn.AddRoom("Cellar", Listed(Languages.DUTCH, ""), "Ada");
        PhotonStandIn.AddRoom("Attic", Listed(Languages.GERMAN, "owl"), "Bo");
        // Rooms added later appear only after a refresh.
        lobby.lobby.RefreshServerList();
        EngineLoop.Frame();
        GameObject[] items = lobby.Items();
        Assert.Equal(2, items.Length);
        Assert.Equal("", lobby.serverList.serverListStatus.text);
        // Texts in order: room name, players of the maximum, language, and "Open" for a room
        // without a password.
        Assert.Equal(new[] { "Cellar", "1/2", "Dutch", "Open" }, new[] { "ServerText", "PlayerText", "Language", "HostName" }.Select(n => items[0].transform.Find(n).GetComponent<Text>().text));
        Assert.False(items[0].transform.Find("Password").GetComponent<Image>().enabled);
        Assert.True(items[1].transform.Find("Password").GetComponent<Image>().enabled);
        Assert.Equal("Attic", items[1].GetComponent<ServerListItem>().roomName);
    }

    [Fact]
    public void JoiningAListedRoomWithAPasswordAsksForItAndRejectsAWrongOne()
    {
        Lobby lobby = ConnectedLobby();
        PhotonStandIn.AddRoom("Cellar", Listed(Languages.DUTCH, ""), "Ada");
        PhotonStandIn.AddRoom("Attic", Listed(Languages.GERMAN, "owl"), "Bo");
        // 2.5 seconds lets the list refresh and show both rooms; item 1 is Attic.
        EngineLoop.RunFor(2.5f);
        lobby.Items()[1].GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frames(2);
        // The password room asks first; nothing is joined yet.
        Assert.True(lobby.matchmaking.inputPasswordPanel.activeSelf);
        Assert.False(PhotonNetwork.inRoom);

        lobby.password.passwordInputField.text = "cat";
        lobby.password.ConfirmPassword();
        // A wrong password is refused: a message shows, the field is cleared, and the room is not
        // joined.
        Assert.Equal(MessageModel.PASSWORD_IS_INCORRECT, lobby.MessageShown());
        Assert.Equal("", lobby.password.passwordInputField.text);
        lobby.message.CloseMessagePanel();

        lobby.password.passwordInputField.text = "owl";
        lobby.password.ConfirmPassword();
        Assert.False(lobby.matchmaking.inputPasswordPanel.activeSelf);
        EngineLoop.Frames(2);
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal("Attic", PhotonNetwork.room.Name);
        Assert.True(lobby.matchmaking.roomPanel.activeSelf);
        Assert.False(lobby.lobby.joinPanel.activeSelf);
        Assert.Equal("Partner: Bo", lobby.room.playerTwo.text);
    }

    [Fact]
    public void TheJoiningViewStartsAfreshEachTimeItIsShown()
    {
        Lobby lobby = ConnectedLobby();
        PhotonStandIn.AddRoom("Cellar", Listed(Languages.DUTCH, ""), "Ada");
        // Added to the inactive panel, so the view starts each time the panel is shown.
        JoiningRoomView view = lobby.lobby.joiningRoomPanel.AddComponent<JoiningRoomView>();
        view.messageTextfield = Child<Text>(lobby.lobby.joiningRoomPanel, "Message");
        view.closeButton = Child<Button>(lobby.lobby.joiningRoomPanel, "Retry").gameObject;
        view.createRoom = lobby.matchmaking.lobbyFirstSelected;

        lobby.lobby.joiningRoomPanel.SetActive(true);
        PhotonNetwork.JoinRoom("Nowhere");
        EngineLoop.Frames(2);
        Assert.Equal("Failed to join room", view.messageTextfield.text);
        view.RetryButton();
        Assert.False(lobby.lobby.joiningRoomPanel.activeSelf);

        lobby.lobby.joiningRoomPanel.SetActive(true);
        // Shown again, the view has reset its message and hidden its retry button.
        Assert.Equal("Joining room", view.messageTextfield.text);
        Assert.False(view.closeButton.activeSelf);
        // The retry button appears after about ten seconds.
        EngineLoop.RunFor(10.5f);
        Assert.True(view.closeButton.activeSelf);
        view.RetryButton();
        lobby.lobby.joiningRoomPanel.SetActive(true);
        PhotonNetwork.JoinRoom("Cellar");
        EngineLoop.Frames(2);
        Assert.True(PhotonNetwork.inRoom);
        Assert.False(lobby.lobby.joiningRoomPanel.activeSelf);
    }

    [Fact]
    public void CreatingARoomListsItWithLanguageAndPasswordAndOpensTheRoomScreen()
    {
        Lobby lobby = ConnectedLobby();
        CreateRoom(lobby, "Library", "quill");
        Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
        Assert.Equal("German", PhotonNetwork.room.CustomProperties["language"]);
        Assert.Equal("quill", PhotonNetwork.room.CustomProperties["password"]);
        Assert.Equal(2, PhotonNetwork.room.maxPlayers);
        Assert.True(lobby.matchmaking.roomPanel.activeSelf);
        Assert.False(lobby.matchmaking.createRoomPanel.activeSelf);
        Assert.Equal("Room: Library", lobby.room.roomName.text);
        Assert.Equal("Waiting for other player", lobby.room.roomStatus.text);
    }

    [Fact]
    public void RoomCreationRefusesABlankOrTakenNameAndSaysWhenTheServerRefuses()
    {
        Lobby lobby = ConnectedLobby();
        PhotonStandIn.AddRoom("Cellar", Listed(Languages.DUTCH, ""), "Ada");
        // An invisible room is missing from the list, so only the server knows its name.
        PhotonStandIn.AddRoom("Hidden", new RoomOptions { IsVisible = false, MaxPlayers = 2 }, "Cy");
        // A name of only spaces counts as blank.
        CreateRoom(lobby, "  ", "");
        Assert.Equal(MessageModel.INVALID_ROOM_NAME, lobby.MessageShown());
        lobby.message.CloseMessagePanel();
        // A name already on the list is refused before any request is sent.
        CreateRoom(lobby, "Cellar", "");
        Assert.Equal(MessageModel.NAME_ALREADY_USED, lobby.MessageShown());
        Assert.False(PhotonNetwork.inRoom);

        // Only the server knows this name: its refusal is shown a few frames later, long before the timeout.
        lobby.message.CloseMessagePanel();
        CreateRoom(lobby, "Hidden", "");
        Assert.Equal(MessageModel.FAILED_TO_CREATE_ROOM, lobby.MessageShown());
        Assert.False(lobby.matchmaking.createRoomPanel.activeSelf);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void RoomCreationRefusesWhenTooManyRoomsAreListedAndNamesTheRoomOnAGamepad()
    {
        Lobby lobby = ConnectedLobby();
        // i runs to 500 inclusive, so 501 rooms are listed.
        for (int i = 0; i <= 500; i++)
        {
            PhotonStandIn.AddRoom("Room " + i, Listed(Languages.ENGLISH, ""), "P" + i);
        }
        // With a gamepad, the room name is filled in and cannot be edited.
        EngineLoop.PressKey(KeyCode.JoystickButton0);
        EngineLoop.Frame();
        EngineLoop.ReleaseKey(KeyCode.JoystickButton0);
        lobby.lobby.CreateRoom();
        Assert.StartsWith("Room", lobby.creation.roomNameInputField.text);
        Assert.False(lobby.creation.roomNameInputField.interactable);
        Assert.Equal(Languages.ENGLISH, lobby.creation.languageDropdown.options[0].text);
        lobby.creation.CreateRoom();
        Assert.Equal(MessageModel.TOO_MANY_ROOMS_ACTIVE, lobby.MessageShown());
    }

    [Fact]
    public void JoinRandomSkipsLockedRoomsOffersCreatingJoinsAnOpenRoomAndAKickSendsItBack()
    {
        Lobby lobby = ConnectedLobby();
        PhotonStandIn.AddRoom("Attic", Listed(Languages.GERMAN, "owl"), "Bo");
        // Attic has a password and Closed is not open, so a random join finds nothing.
        PhotonStandIn.AddRoom("Closed", Listed(Languages.GERMAN, ""), "Cy").IsOpen = false;
        lobby.lobby.JoinRandomRoom();
        // Create is disabled while the search runs and enabled again when it ends.
        Assert.False(lobby.random.createRoomButton.interactable);
        EngineLoop.Frames(2);
        Assert.Equal("No games are found", lobby.random.statusMessage.text);
        Assert.True(lobby.random.createRoomButton.interactable && lobby.random.cancelRandomJoinButton.interactable);
        lobby.random.CreateRoom();
        Assert.False(lobby.matchmaking.joinRandomPanel.activeSelf);
        Assert.True(lobby.matchmaking.createRoomPanel.activeSelf);
        lobby.matchmaking.CloseCurrentPanel();

        PhotonStandIn.AddRoom("Cellar", Listed(Languages.DUTCH, ""), "Ada");
        lobby.lobby.JoinRandomRoom();
        EngineLoop.Frames(2);
        Assert.Equal("Cellar", PhotonNetwork.room.Name);
        Assert.False(lobby.matchmaking.joinRandomPanel.activeSelf);
        Assert.True(lobby.matchmaking.roomPanel.activeSelf);

        PhotonStandIn.ReceiveRpc(lobby.room.photonView.viewID, "KickPlayer");
        EngineLoop.Frames(3);
        Assert.Equal(MessageModel.KICKED_BY_HOST, lobby.MessageShown());
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(lobby.matchmaking.lobbyPanel.activeSelf);
    }

    [Fact]
    public void HostSeesThePartnerBothGetReadyAndTheHostLaunchesTheGameOnceAfterTheCountdown()
    {
        Lobby lobby = ConnectedLobby();
        CreateRoom(lobby, "Library", "");
        PhotonStandIn.AddRemotePlayer("Bo");
        Assert.Equal("Partner: Bo", lobby.room.playerTwo.text);
        Assert.True(lobby.room.kickPlayer.activeSelf);

        lobby.room.ReadyPressed();
        int view = lobby.room.photonView.viewID;
        // The partner's ready state arrives, and both toggles turn on.
        PhotonStandIn.ReceiveRpc(view, "SyncReadyStateClient");
        Assert.True(lobby.room.playerOneReady.isOn && lobby.room.playerTwoReady.isOn);
        EngineLoop.RunFor(5f);
        Assert.Equal("Game starting in: 4", lobby.room.roomStatus.text);
        EngineLoop.RunFor(5.1f);
        // Exactly one launch goes out, however many frames pass after the countdown.
        Assert.Single(PhotonStandIn.SentToOthers, r => r.MethodName == "LaunchGame");
        // The room is closed and hidden before the game scene loads.
        Assert.False(PhotonNetwork.room.IsOpen || PhotonNetwork.room.IsVisible);
        EngineLoop.Frame();
        Assert.Equal((int)Scenes.GAME_SCENE, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void HostKicksThePartnerAndLeavingTakesThePlayerBackToTheLobby()
    {
        Lobby lobby = ConnectedLobby();
        CreateRoom(lobby, "Library", "");
        PhotonStandIn.AddRemotePlayer("Bo");
        lobby.room.KickPlayerButton();
        Assert.Equal("KickPlayer", PhotonStandIn.SentToOthers.Last().MethodName);
        PhotonStandIn.RemoveRemotePlayer();
        Assert.Equal("Partner: ", lobby.room.playerTwo.text);
        Assert.False(lobby.room.kickPlayer.activeSelf);

        lobby.room.LeaveRoom();
        EngineLoop.Frames(3);
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(PhotonNetwork.insideLobby);
        Assert.False(lobby.matchmaking.roomPanel.activeSelf);
        Assert.True(lobby.matchmaking.lobbyPanel.activeSelf);
    }

    [Fact]
    public void AJoinerCountsDownButOnlyTheHostsLaunchLoadsTheGame()
    {
        Lobby lobby = ConnectedLobby();
        PhotonStandIn.AddRoom("Cellar", Listed(Languages.DUTCH, ""), "Ada");
        lobby.lobby.JoinRandomRoom();
        EngineLoop.Frames(2);
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.Equal("Waiting for all players to be ready", lobby.room.roomStatus.text);
        Assert.False(lobby.room.kickPlayer.activeSelf);

        int view = lobby.room.photonView.viewID;
        lobby.room.ReadyPressed();
        PhotonStandIn.ReceiveRpc(view, "SyncReadyStateMaster");
        EngineLoop.RunFor(10.5f);
        Assert.Equal("Attempting To Start Game", lobby.room.roomStatus.text);
        // The joiner sends only its ready state; it never launches or loads the game itself.
        Assert.Equal(new[] { "SyncReadyStateClient" }, PhotonStandIn.SentToOthers.Select(r => r.MethodName));
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        PhotonStandIn.ReceiveRpc(view, "LaunchGame");
        EngineLoop.Frame();
        Assert.Equal((int)Scenes.GAME_SCENE, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void HostChoosesRolesAndCheckpointAndTheJoinerGetsThem()
    {
        ProgressionModel progress = ModelManager.instance.GetModel(ProgressionModel.ID) as ProgressionModel;
        // A saved checkpoint of 3 gives three choices: start, Chess and Spike.
        progress.SetCheckpoint(3);
        PlayerInfoModel player = ModelManager.instance.GetModel(PlayerInfoModel.ID) as PlayerInfoModel;
        player.SetUserRole(1);
        Lobby lobby = ConnectedLobby();
        CreateRoom(lobby, "Library", "");
        Dropdown checkpoint = lobby.setup.checkPointSelectButton;
        Assert.Equal(new[] { "Play From Start", "Resume at Chess", "Resume at Spike" }, checkpoint.options.Select(o => o.text));
        Assert.True(checkpoint.interactable && lobby.setup.roleSelectButton.interactable);

        // A host with role 1 saved from an earlier game who does not switch takes role 0; the joiner is told to take 1.
        PhotonStandIn.SentToOthers.Clear();
        // A partner's arrival settles roles: the host keeps role 0 and sends the joiner role 1.
        PhotonStandIn.AddRemotePlayer("Bo");
        Assert.Equal(0, player.GetUserRole());
        Assert.Equal("SwitchRoles(0)", PhotonStandIn.SentToOthers.Select(r => r.MethodName + "(" + r.Args[0] + ")").First());

        PhotonStandIn.SentToOthers.Clear();
        // Switching makes the host role 1; dropdown index 2 ("Resume at Spike") stores last
        // reached checkpoint 3, one more than the index.
        lobby.setup.OnRoleChanged();
        checkpoint.value = 2;
        GameOverModel gameOver = ModelManager.instance.GetModel(GameOverModel.ID) as GameOverModel;
        Assert.Equal(1, player.GetUserRole());
        Assert.Equal(3, gameOver.GetLastReachedCheckpoint());
        Assert.Equal("Librarian", lobby.setup.playerOneRole.text);
        Assert.Equal(new[] { "SwitchRoles(1)", "SetCheckPoint(2)" }, PhotonStandIn.SentToOthers.Select(r => r.MethodName + "(" + r.Args[0] + ")"));
    }

    [Fact]
    public void AJoinerWithItsOwnChessSaveListsEachCheckpointOnceAndTakesTheHostsChoice()
    {
        ProgressionModel progress = ModelManager.instance.GetModel(ProgressionModel.ID) as ProgressionModel;
        // The joiner's own save reaches Chess, yet it lists each choice once, up to Spike.
        progress.SetCheckpoint(2);
        Lobby lobby = ConnectedLobby();
        PhotonStandIn.AddRoom("Cellar", Listed(Languages.DUTCH, ""), "Ada");
        EngineLoop.RunFor(2.5f);
        lobby.Items()[0].GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frames(2);
        Assert.True(lobby.matchmaking.roomPanel.activeSelf && !PhotonNetwork.isMasterClient);
        Dropdown lobbyCheckpoint = lobby.setup.checkPointSelectButton;
        Assert.Equal(new[] { "Play From Start", "Resume at Chess", "Resume at Spike" }, lobbyCheckpoint.options.Select(o => o.text));
        // The host's choice selects Spike even though this joiner's own save reaches only Chess.
        PhotonStandIn.ReceiveRpc(lobby.setup.photonView.viewID, "SetCheckPoint", 2);
        Assert.Equal("Resume at Spike", lobbyCheckpoint.options[lobbyCheckpoint.value].text);

        // A second panel with the role and checkpoint controllers that take the host's RPCs.
        GameObject panel = new GameObject("RoomPanel");
        panel.SetActive(false);
        panel.AddComponent<PhotonView>();
        PlayerRoleController roles = panel.AddComponent<PlayerRoleController>();
        roles.playerOneText = Child<Text>(panel, "PlayerOneRole");
        roles.playerTwoText = Child<Text>(panel, "PlayerTwoRole");
        roles.roleChangeButton = Child<Button>(panel, "SwitchRoles");
        ResumeFromCheckpointManager resume = panel.AddComponent<ResumeFromCheckpointManager>();
        resume.checkPointSelector = Child<Dropdown>(panel, "Checkpoint");
        panel.SetActive(true);

        Assert.Equal(new[] { "Play From Start", "Resume at Chess", "Resume at Spike" }, resume.checkPointSelector.options.Select(o => o.text));
        // A joiner cannot change the roles or the checkpoint.
        Assert.False(resume.checkPointSelector.interactable || roles.roleChangeButton.interactable);
        int view = panel.GetComponent<PhotonView>().viewID;
        // Told that the host took role 0, the joiner takes role 1 and sends nothing back.
        PhotonStandIn.ReceiveRpc(view, "SwitchRole", 0);
        PhotonStandIn.ReceiveRpc(view, "SetCheckPoint", 2);
        Assert.Equal("Resume at Spike", resume.checkPointSelector.options[resume.checkPointSelector.value].text);
        Assert.Equal(3, (ModelManager.instance.GetModel(GameOverModel.ID) as GameOverModel).GetLastReachedCheckpoint());
        Assert.Equal(1, (ModelManager.instance.GetModel(PlayerInfoModel.ID) as PlayerInfoModel).GetUserRole());
        Assert.Equal("Librarian", roles.playerOneText.text);
        Assert.Empty(PhotonStandIn.SentToOthers);
    }

    // A player prefab with the parts the solo helper turns on (they are off in the prefab).
    static void PlayerPrefab()
    {
        GameObject player = new GameObject("Player");
        player.AddComponent<PhotonView>();
        player.AddComponent<CharacterController>();
        player.AddComponent<Animator>();
        // Every part is off in the prefab; the solo helper turns them on after spawning.
        Behaviour[] parts =
        {
            player.AddComponent<MouseControls>(), player.AddComponent<PlayerInteraction>(), player.AddComponent<PlayerMovement>(),
            player.AddComponent<PlayerController>(), Child<Camera>(player, "Camera"), Child<AudioListener>(player, "Camera"),
            Child<PlayerLeftHand>(player, "LeftHand")
        };
        ((PlayerController)parts[3]).playerModel = Child<Transform>(player, "Body").gameObject;
        ((PlayerInteraction)parts[1]).camera = (Camera)parts[4];
        foreach (Behaviour part in parts)
        {
            part.enabled = false;
        }
        Resources.Register("Player", player);
    }

    [Fact]
    public void SoloHelperJoinsAHiddenRoomAndSpawnsThePlayerWithTheOverlaysAndSupportLogger()
    {
        Hub();
        PlayerPrefab();
        GameObject tools = new GameObject("DevTools");
        tools.SetActive(false);
        SinglePlayerUtil solo = tools.AddComponent<SinglePlayerUtil>();
        solo.playerPosition = new GameObject("SpawnHere");
        solo.playerPosition.transform.position = new Vector3(4f, 1f, -2f);
        tools.AddComponent<SupportLogger>();
        tools.AddComponent<PhotonUserName>();
        ShowStatusWhenConnecting status = tools.AddComponent<ShowStatusWhenConnecting>();
        status.Skin = new GUISkin { customStyles = new[] { new GUIStyle() } };
        tools.SetActive(true);
        bool started = false;
        EventManager.StartListening("gameGameStarted", a => started = true);

        EngineLoop.Frame();
        EngineLoop.Call(status, "OnGUI", new object[0]);
        EngineLoop.Call(tools.AddComponent<ServerTime>(), "OnGUI", new object[0]);
        Assert.True(status.enabled);
        EngineLoop.Frames(4);
        Assert.True(PhotonNetwork.inRoom);
        // The solo room is hidden from the server list.
        Assert.False(PhotonNetwork.room.IsVisible);
        EngineLoop.Call(status, "OnGUI", new object[0]);
        // The connecting status hides itself once in a room.
        Assert.False(status.enabled);

        PlayerMovement movement = Object.FindObjectOfType<PlayerMovement>();
        Assert.True(movement.enabled && movement.GetComponentInChildren<Camera>().enabled);
        Assert.Equal(new Vector3(4f, 1f, -2f), movement.transform.position);
        // The game counts as started only after some seconds have passed.
        EngineLoop.RunFor(3f);
        Assert.True(started);
        Assert.Single(Object.FindObjectsOfType<SupportLogging>());
        Assert.Contains(PhotonNetwork.playerName, RandomNamesList.names);
    }
}
