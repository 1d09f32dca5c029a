/*
 * Drives a headless run of the first scene. It registers every LoadingController.Scenes member
 * with the scene manager, giving only MAIN_MENU a builder, then loads the menu and steps frames.
 * It reports the connection state twice, then fires the Start button's listeners and prints the
 * lobby-scene state, the frame count and every captured exception. BuildMainMenu and Child create
 * named objects, and Main and Report find them again by name through GameObject.Find. A name
 * changed in one place therefore has to change in the other.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Scenes = LoadingController.Scenes;

/// <summary>
/// The start: plays the engine's part for the first scene. It registers the scenes, builds the main menu
/// scene (the managers object and the menu's controllers with their UI), runs frames while the menu connects
/// to the Photon stand-in's master and lobby, presses Start so the lobby scene loads, prints the log, exits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        EngineLoop.EchoLog = true;
        // A fresh directory named with a 32-digit GUID means ModelManager finds no saved files, so
        // it keeps its fresh models, and no two runs share saves.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-example-" + Guid.NewGuid().ToString("N"));
        foreach (Scenes scene in Enum.GetValues(typeof(Scenes)))
        {
            // The cast to Action gives the conditional expression a type, since neither a method
            // group nor null has one of its own; every other scene gets a null builder.
            SceneManager.RegisterScene((int)scene, scene.ToString(), scene == Scenes.MAIN_MENU ? (Action)BuildMainMenu : null);
        }

        Console.WriteLine("== loading " + Scenes.MAIN_MENU + " ==");
        SceneManager.LoadScene((int)Scenes.MAIN_MENU);
        EngineLoop.Frame();
        Report("first frame");
        // PUN results arrive as callbacks on later frames, so the run needs frames spread over
        // time before the connection can reach master and lobby.
        EngineLoop.RunFor(3f);
        Report("after 3 s");

        Console.WriteLine("== pressing Start ==");
        // This runs the listeners that BuildMainMenu attached, here menu.StartGame, exactly as a
        // click would; the lookup relies on the name given to the button in BuildMainMenu.
        GameObject.Find("StartGameButton").GetComponent<Button>().onClick.Invoke();
        EngineLoop.Frame();
        Console.WriteLine("== active scene: " + SceneManager.GetActiveScene().name + " ==");
        EngineLoop.RunFor(1f);
        Console.WriteLine("== in the lobby scene: Photon state " + PhotonNetwork.connectionStateDetailed + ", menu sounds played "
            + MenuSoundManager.instance.menuSFXSsource.PlayedOneShots.Count + ", player " + PhotonNetwork.playerName + " ==");
        // Time.time is printed with two decimals ("F2"), for example 4.03.
        Console.WriteLine("== ran " + Time.frameCount + " frames, " + Time.time.ToString("F2") + " s; log lines: " + EngineLoop.Log.Count + "; exceptions: " + EngineLoop.Exceptions.Count + " ==");
        foreach (Exception e in EngineLoop.Exceptions)
        {
            Console.WriteLine(e);
        }
    }

    /// <summary>
    /// GameObject.Find only returns active objects, so the panel part is left out while the menu
    /// keeps the panel hidden.
    /// </summary>
    static void Report(string when)
    {
        PhotonConnectionTracker tracker = PhotonConnectionTracker.instance;
        GameObject panel = GameObject.Find("EstablishingConnectionPanel");
        Console.WriteLine("== " + when + ": internet " + tracker.ConnectedToInternet() + ", master " + tracker.ConnectedToMaster()
            + ", lobby " + tracker.ConnectedToLobby() + ", Photon state " + PhotonNetwork.connectionStateDetailed
            + (panel != null ? ", connection panel: " + panel.GetComponent<ConnectionPanelController>().message.text : "")
            + ", focus " + (EventSystem.current.currentSelectedGameObject != null ? EventSystem.current.currentSelectedGameObject.name : "none") + " ==");
    }

    // What the main menu scene holds: the managers object and the menu with its UI. The managers object
    // wakes once its settings are in, as a loaded scene's objects do.
    static void BuildMainMenu()
    {
        GameObject managers = new GameObject("Managers");
        // Components added to an inactive object get their Awake only when SetActive(true) below
        // runs, so every field set in between is already in place by then.
        managers.SetActive(false);
        managers.AddComponent<EventManager>();
        managers.AddComponent<ModelManager>();
        PhotonConnectionTracker tracker = managers.AddComponent<PhotonConnectionTracker>();
        // The connection tracker pings the loopback address, so the internet check never leaves
        // the machine.
        tracker.pingAddress = "127.0.0.1";
        tracker.activeScenes = new[] { Scenes.LOBBY_SCENE, Scenes.GAME_SCENE };
        MenuSoundManager sounds = managers.AddComponent<MenuSoundManager>();
        sounds.menuMusicSource = managers.AddComponent<AudioSource>();
        sounds.menuSFXSsource = managers.AddComponent<AudioSource>();
        // Each clip is 4410 samples of one channel at 44100 Hz, that is 0.1 s of non-streamed
        // audio.
        sounds.BUTTON_CLICKED = AudioClip.Create("buttonClicked", 4410, 1, 44100, false);
        sounds.KICK_PLAYER = AudioClip.Create("kickPlayer", 4410, 1, 44100, false);
        sounds.PLAYER_JOINED_ROOM = AudioClip.Create("playerJoined", 4410, 1, 44100, false);
        sounds.musicDisabledScenes = new[] { Scenes.GAME_SCENE };
        sounds.menuSoundsModifier = 1f;
        MenuInputController input = managers.AddComponent<MenuInputController>();
        input.scenes = new[] { Scenes.MAIN_MENU, Scenes.OPTIONS_SCENE, Scenes.LOBBY_SCENE };
        managers.AddComponent<LoadSettingsOnStartup>();
        managers.AddComponent<SteamManager>();
        managers.AddComponent<SteamAchievementUnlockerController>();
        managers.AddComponent<SteamUserStatusController>();
        managers.AddComponent<SteamAcceptInviteController>();
        managers.AddComponent<VivoxVoiceController>();
        managers.SetActive(true);

        // Report reads the selected object from EventSystem.current, and the menu is handed this
        // instance for its focus handling.
        EventSystem eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject canvas = new GameObject("MainMenuCanvas");
        MainMenuController menu = canvas.AddComponent<MainMenuController>();
        menu.eventSystem = eventSystem;
        menu.startGameButton = Child(canvas, "StartGameButton");
        menu.startGameButton.AddComponent<Button>().onClick.AddListener(menu.StartGame);
        Child(canvas, "OptionsButton").AddComponent<Button>().onClick.AddListener(menu.Options);
        Child(canvas, "QuitButton").AddComponent<Button>().onClick.AddListener(menu.Quit);
        menu.internetConnectionIndicator = Child(canvas, "NoInternetIndicator");

        // The panel is built inactive, as the menu shows or hides it at Start.
        GameObject panel = new GameObject("EstablishingConnectionPanel");
        panel.SetActive(false);
        panel.transform.SetParent(canvas.transform);
        ConnectionPanelController panelController = panel.AddComponent<ConnectionPanelController>();
        panelController.message = Child(panel, "Message").AddComponent<Text>();
        panelController.closeButtonConnectPanel = Child(panel, "CloseButton");
        panelController.closeButtonConnectPanel.AddComponent<Button>().onClick.AddListener(panelController.ClosePanel);
        // The panel controller and the menu hold the same start button object.
        panelController.startGameButton = menu.startGameButton;
        menu.establishingConnectionPanel = panel;
        // The menu and the panel controller share one close button object, whose click goes to
        // ClosePanel.
        menu.closeConnectionPanelButton = panelController.closeButtonConnectPanel;
    }

    /// <summary>
    /// Creates an empty, component-free object with the given name under the parent's transform and
    /// returns it.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}
