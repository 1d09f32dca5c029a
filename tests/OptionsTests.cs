/*
 * Runs the options system end to end against a simulated engine loop. Each test builds its scene
 * objects in code, drives sliders, toggles, dropdowns and keys, then checks the engine settings,
 * input axes and models that the change reached. Most tests save through ModelManager, call
 * EngineLoop.Reset to simulate a fresh start, and check that a startup component or a reopened
 * panel restores the saved values. The managers, menu and panel builders create their objects
 * inactive, wire the fields, then activate them, so each component's Awake sees a complete setup.
 * Rebind, Tap and Axis turn a user action or a lookup into the frame sequence or axis query the
 * tests need.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets.ImageEffects;
using Xunit;
using Scenes = LoadingController.Scenes;

/// <summary>Saved models, scene changes, splash/info screens, options screens, keybindings, menu input and sounds.</summary>
public class OptionsTests : GameTest
{
    /// <summary>
    /// Configuration names for InputManager and KeyBindingModel lookups: KB holds the
    /// keyboard-and-mouse bindings and PAD the gamepad bindings.
    /// </summary>
    const string KB = "KeyboardAndMouse";
    const string PAD = "Windows_Gamepad";

    // ---- jobs ----

    [Fact]
    public void ModelsAreOneSetAcrossScenesAndComeBackFromTheSaveAtTheNextStart()
    {
        // Managers activates EventManager and ModelManager, so the model lookups below run against
        // a live instance.
        Managers();
        // Each lookup key must equal the model type's static ID field, even where the type name
        // differs: "GameOverState" gives a GameOverModel and "GraphicsOptionsModel" gives a
        // GraphicsModel.
        string[] ids = { "OptionsModel", "GraphicsOptionsModel", "KeyBindingModel", "PlayerInfoModel", "GameOverState", "ProgressionModel" };
        foreach (string id in ids)
        {
            // Reads the static ID by reflection with a null target, so a model type without a
            // public static ID field makes GetField return null and the test fails with a
            // NullReferenceException.
            Assert.Equal(id, ModelManager.instance.GetModel(id).GetType().GetField("ID").GetValue(null));
        }
        OptionsModel options = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        // 0.55 is the mouse sensitivity a fresh OptionsModel is expected to hold before any save
        // exists.
        Assert.Equal(0.55f, options.GetMouseSensitivity());
        // One non-default value is set per model, so the second start can show that each model was
        // written and read back, not rebuilt from defaults.
        options.SetFieldOfView(90f);
        (ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel).SetUserName("Ada");
        ProgressionModel progress = ModelManager.instance.GetModel("ProgressionModel") as ProgressionModel;
        progress.SetCheckpoint(3);
        progress.perfectPlayChessPuzzle = true;
        (ModelManager.instance.GetModel("GameOverState") as GameOverModel).SetlastReachedCheckpoint(2);
        (ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel).SetQualityLevel(1);
        (ModelManager.instance.GetModel("KeyBindingModel") as KeyBindingModel).SetInteractKey(KB, "F");

        // Build index 3 is MAIN_MENU. After the load, the managers object must still return the
        // same OptionsModel instance.
        SceneManager.LoadScene(3);
        EngineLoop.Frame();
        Assert.Same(options, ModelManager.instance.GetModel("OptionsModel"));
        // Saving happens here, before Reset discards every object, so the files on disk are the
        // only way values reach the next start.
        ModelManager.instance.SaveData();

        // Second start: no managers object yet, as when an early Awake asks first.
        EngineLoop.Reset();
        // NotSame shows the model was rebuilt after Reset, so the values asserted next can only
        // come from the saved files.
        Assert.NotSame(options, ModelManager.instance.GetModel("OptionsModel"));
        Assert.Equal(90f, (ModelManager.instance.GetModel("OptionsModel") as OptionsModel).GetFieldOfView());
        Assert.Equal("Ada", (ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel).GetUserName());
        progress = ModelManager.instance.GetModel("ProgressionModel") as ProgressionModel;
        Assert.Equal(3, progress.GetCheckpoint());
        Assert.True(progress.perfectPlayChessPuzzle);
        Assert.Equal(2, (ModelManager.instance.GetModel("GameOverState") as GameOverModel).GetLastReachedCheckpoint());
        Assert.Equal(1, (ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel).GetQualityLevel());
        Assert.Equal("F", (ModelManager.instance.GetModel("KeyBindingModel") as KeyBindingModel).GetSpecificInteractKey(KB));
    }

    /// <summary>
    /// Scenes load through LoadingController by Scenes value, and each enum value is the build
    /// index. Menu music plays in menu scenes and stops in scenes passed to Managers as music-off.
    /// </summary>
    [Fact]
    public void ScenesLoadByBuildIndexAndThePersistentManagersFollowThem()
    {
        // GAME_SCENE is the only music-off scene here. The extra frame lets the managers' startup
        // run before the first load.
        MenuSoundManager sound = Managers(Scenes.GAME_SCENE);
        EngineLoop.Frame();

        LoadingController.LoadScene(Scenes.MAIN_MENU);
        EngineLoop.Frame();
        // MAIN_MENU is build index 3, and menu music plays there because it is not in the
        // music-off list.
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.True(sound.menuMusicSource.isPlaying);

        // The Photon route must land on the same build index 6, read through SceneManagerHelper.
        // Music stops because GAME_SCENE is music-off.
        LoadingController.LoadSceneWithPhoton(Scenes.GAME_SCENE);
        EngineLoop.Frame();
        Assert.Equal(6, SceneManagerHelper.ActiveSceneBuildIndex);
        Assert.False(sound.menuMusicSource.isPlaying);

        // MenuInputController looks up every build index it lands on.
        foreach (Scenes scene in Enum.GetValues(typeof(Scenes)))
        {
            // Two frames per scene let the load finish and MenuInputController react to the new
            // index before the next load.
            LoadingController.LoadScene(scene);
            EngineLoop.Frames(2);
            Assert.Equal((int)scene, SceneManager.GetActiveScene().buildIndex);
        }
        // These spot checks pin two enum values, so reordering the Scenes enum fails here instead
        // of loading the wrong scene.
        Assert.Equal(5, (int)Scenes.LOBBY_SCENE);
        Assert.Equal(7, (int)Scenes.GAME_OVER);
    }

    /// <summary>
    /// The splash waits for its 4-second clip and fades, then loads INFO_SCREEN (index 2). The info
    /// screen then loads MAIN_MENU (index 3) after its 3-second duration.
    /// </summary>
    [Fact]
    public void SplashThenInfoScreenMoveOnAfterTheirVideoAndDuration()
    {
        // Scene 2's builder runs when the splash loads it. It creates an InfoScreenController with
        // a 3-second duration that leads to the main menu.
        SceneManager.RegisterScene(2, "Info", () =>
        {
            InfoScreenController info = new GameObject("Info").AddComponent<InfoScreenController>();
            info.screenDuration = 3f;
            info.nextScene = Scenes.MAIN_MENU;
        });
        GameObject splashObject = new GameObject("Splash");
        VideoPlayer video = splashObject.AddComponent<VideoPlayer>();
        video.clip = new VideoClip(4.0);
        CanvasGroup videoGroup = new GameObject("Video").AddComponent<CanvasGroup>();
        CanvasGroup vivoxGroup = new GameObject("Vivox").AddComponent<CanvasGroup>();
        SplashScreenController splash = splashObject.AddComponent<SplashScreenController>();
        // The splash's fields are private, so SetField writes them by reflection. All of them are
        // set before the first frame runs its Start.
        SetField(splash, "fadeSpeed", 2f);
        SetField(splash, "videoPlayer", video);
        SetField(splash, "videoCanvasGroup", videoGroup);
        SetField(splash, "vivoxCanvasGroup", vivoxGroup);
        SetField(splash, "nextScene", Scenes.INFO_SCREEN);

        // At 5.2 s the 4-second clip has ended and the fade at speed 2 has swapped the groups:
        // video group at alpha 0, the other group at alpha 1. The scene has not changed yet.
        EngineLoop.RunFor(5.2f);
        Assert.Equal(0f, videoGroup.alpha);
        Assert.Equal(1f, vivoxGroup.alpha);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // By 7.8 s in total, the splash has loaded scene 2.
        EngineLoop.RunFor(2.6f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // 2.4 s into the info screen, its 3-second duration has not run out, so scene 2 stays
        // active.
        EngineLoop.RunFor(2.4f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // At 3.0 s the duration is reached and MAIN_MENU, index 3, becomes active.
        EngineLoop.RunFor(0.6f);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Game panel values reach the InputManager axes and the field-of-view event while the panel is
    /// open, but inversion is applied only on close. A later start restores the values through
    /// LoadSettingsOnStartup, and ResetToDefault returns them to defaults.
    /// </summary>
    [Fact]
    public void GameOptionsReachTheLookAxesAndAreAppliedAgainAtTheNextStart()
    {
        Managers();
        EventSystemObject();
        new GameObject("Input").AddComponent<InputPropertyManager>();
        GameOptionsController game = GamePanel();
        OptionController menu = Menu(game: game.gameObject);
        float fov = 0f;
        // Captures the first argument of the field-of-view event, which shows the panel broadcasts
        // the new value and does not only store it.
        EventManager.StartListening("optionsFieldOfViewChanged", a => fov = (float)a[0]);
        // One frame lets the managers and the menu run their startup before the panel opens.
        EngineLoop.Frame();
        menu.GameOptions();
        EngineLoop.Frame();
        // Opening the panel loads the stored value into the slider, here the default 0.55.
        Assert.Equal(0.55f, game.mouseSensitivitySlider.value);

        // Each assignment fires the control's onValueChanged listener, which calls the panel
        // handler wired in GamePanel.
        game.mouseSensitivitySlider.value = 0.8f;
        game.controllerSensitivitySlider.value = 7f;
        game.fieldOfViewSlider.value = 90f;
        game.mouseInvertedToggle.isOn = true;
        game.crouchToggle.isOn = true;
        // Mouse sensitivity lands on the keyboard look axes and controller sensitivity on the
        // gamepad look axes.
        Assert.Equal(0.8f, Axis(KB, "LookHorizontal").sensitivity);
        Assert.Equal(7f, Axis(PAD, "LookVertical").sensitivity);
        Assert.Equal(90f, fov);
        // Inversion is not applied when the toggle changes. It appears only after ClosePanel, two
        // lines below.
        Assert.False(Axis(KB, "LookVertical").invert);
        menu.ClosePanel();
        Assert.True(Axis(KB, "LookVertical").invert);

        EngineLoop.Reset();
        Managers();
        new GameObject("Input").AddComponent<InputPropertyManager>();
        new GameObject("Startup").AddComponent<LoadSettingsOnStartup>();
        // LoadSettingsOnStartup gets 0.3 s to apply the saved options. Afterwards 0.8 is on the
        // keyboard look axis and 7 on the gamepad look axis.
        EngineLoop.RunFor(0.3f);
        Assert.Equal(0.8f, Axis(KB, "LookHorizontal").sensitivity);
        Assert.Equal(7f, Axis(PAD, "LookHorizontal").sensitivity);
        Assert.True(Axis(KB, "LookVertical").invert);
        OptionsModel saved = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        Assert.True(saved.GetHoldToCrouch());
        Assert.Equal(90f, saved.GetFieldOfView());

        // A fresh panel is activated and given a frame, so its startup runs before ResetToDefault.
        game = GamePanel();
        game.gameObject.SetActive(true);
        EngineLoop.Frame();
        game.ResetToDefault();
        // Defaults after reset: mouse sensitivity 0.5, field of view 75, hold-to-crouch off.
        Assert.Equal(0.5f, Axis(KB, "LookHorizontal").sensitivity);
        Assert.Equal(75f, saved.GetFieldOfView());
        Assert.False(saved.GetHoldToCrouch());
    }

    /// <summary>
    /// Audio sliders change the menu sources at once, the voice slider and mic dropdown raise
    /// events, and a new start refills the panel, including the chosen microphone.
    /// </summary>
    [Fact]
    public void AudioOptionsReachTheMenuSoundsAndComeBackWithTheMicrophoneAtTheNextStart()
    {
        // Two fake devices are registered, and dropdown index 1 is "Headset", which the second
        // start must show again.
        Microphone.SetDevices("Desk mic", "Headset");
        MenuSoundManager sound = Managers();
        EventSystemObject();
        AudioOptionsController audio = AudioPanel();
        OptionController menu = Menu(audio: audio.gameObject);
        float voice = 0f;
        bool micUpdated = false;
        EventManager.StartListening("optionsPushToTalkVolumeChanged", a => voice = (float)a[0]);
        EventManager.StartListening("optionsMicrophoneOptionsUpdated", a => micUpdated = true);
        EngineLoop.Frame();
        menu.AudioOptions();
        // A one-shot sounds at its source's volume times its own scale.
        AudioSource clicks = sound.menuSFXSsource;
        // Opening the panel plays a click with an effective volume of 0.25 before any change.
        Assert.Equal(0.25f, clicks.volume * clicks.PlayedOneShots.Last().volume);

        // Music and effects sliders set the menu sources directly. The voice slider goes out as an
        // event, and the dropdown raises the microphone event.
        audio.musicSlider.value = 0.5f;
        audio.soundEffectSlider.value = 0.1f;
        audio.voiceChatVolume.value = 0.9f;
        audio.micSelectorDropdown.value = 1;
        Assert.Equal(0.5f, sound.menuMusicSource.volume);
        Assert.Equal(0.1f, sound.menuSFXSsource.volume);
        Assert.Equal(0.7f, voice);
        Assert.True(micUpdated);
        menu.ClosePanel();
        // The close click now sounds at the new effects volume, 0.1.
        Assert.Equal(0.1f, clicks.volume * clicks.PlayedOneShots.Last().volume);

        EngineLoop.Reset();
        // The fake devices are set again for the second start, before any managers exist.
        Microphone.SetDevices("Desk mic", "Headset");
        Managers();
        audio = AudioPanel();
        audio.gameObject.SetActive(true);
        // Activating the panel fills its controls from the saved OptionsModel.
        Assert.Equal(0.5f, audio.musicSlider.value);
        Assert.Equal(0.1f, audio.soundEffectSlider.value);
        Assert.Equal(0.7f, audio.voiceChatVolume.value);
        Assert.Equal("Headset", audio.micSelectorDropdown.captionText.text);

        // ResetToDefault writes defaults to the model: music and effects 0.25, voice chat 0.7.
        audio.ResetToDefault();
        OptionsModel saved = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        Assert.Equal(0.25f, saved.GetMusicVolume());
        Assert.Equal(0.25f, audio.soundEffectSlider.value);
        Assert.Equal(0.7f, saved.GetVoiceChatVolume());
    }

    /// <summary>
    /// Graphics panel changes reach QualitySettings, Screen and the camera image effects at once.
    /// After a restart, SetGraphicsOptionsFromModel (one frame) and LoadSettingsOnStartup (0.3 s)
    /// each reapply the saved values.
    /// </summary>
    [Fact]
    public void GraphicsOptionsReachTheEngineAndEffectsAndBothStartupAppliersRestoreThem()
    {
        Managers();
        EventSystemObject();
        GameObject camera = CameraObject();
        GraphicsOptionsController graphics = GraphicsPanel();
        OptionController menu = Menu(graphics: graphics.gameObject);
        EngineLoop.Frame();
        EventManager.TriggerEvent("gameGameStarted");
        menu.GraphicsOptions();

        // Dropdown indices map to engine values checked in AssertSavedGraphicsApplied. Quality
        // index 4 is level 4, shadow index 1 is HardOnly, texture index 2 is limit 2,
        // anti-aliasing index 3 is 8 samples, and reduce input lag sets one queued frame.
        graphics.resolutionDropdown.value = 0;
        graphics.fullscreenToggle.isOn = false;
        graphics.qualityLevelDropdown.value = 4;
        graphics.shadowQualityDropdown.value = 1;
        graphics.textureQualityDropdown.value = 2;
        graphics.antiAliasingDropdown.value = 3;
        graphics.vSyncToggle.isOn = false;
        graphics.anisotropicFilteringToggle.isOn = false;
        graphics.reduceInputLagToggle.isOn = true;
        graphics.ssaoToggle.isOn = false;
        graphics.bloomToggle.isOn = false;
        graphics.brightnessSlider.value = 0.3f;
        // Resolution index 0 gives a screen 1280 pixels wide.
        Assert.Equal(1280, Screen.width);
        Assert.False(camera.GetComponent<ScreenSpaceAmbientOcclusion>().enabled);
        Assert.False(camera.GetComponent<Bloom>().enabled);
        Assert.Equal(0.3f, camera.GetComponent<ScreenOverlay>().intensity);
        // All engine settings are applied while the panel is still open, before ClosePanel.
        AssertSavedGraphicsApplied();
        menu.ClosePanel();

        EngineLoop.Reset();
        // Reset restores the engine's vsync of 1, so a later 0 can only come from the saved model.
        Assert.Equal(1, QualitySettings.vSyncCount);
        Managers();
        camera = CameraObject();
        // The first applier needs only one frame, and it also restores brightness 0.3 on the
        // camera overlay.
        new GameObject("Graphics").AddComponent<SetGraphicsOptionsFromModel>();
        EngineLoop.Frame();
        AssertSavedGraphicsApplied();
        Assert.Equal(0.3f, camera.GetComponent<ScreenOverlay>().intensity);

        EngineLoop.Reset();
        Managers();
        // The second applier runs with no camera in this start and is given 0.3 s instead of a
        // frame.
        new GameObject("Startup").AddComponent<LoadSettingsOnStartup>();
        EngineLoop.RunFor(0.3f);
        AssertSavedGraphicsApplied();

        graphics = GraphicsPanel();
        graphics.gameObject.SetActive(true);
        // Defaults after reset: vsync on (vSyncCount 1), shadow mode 0, brightness 0.
        graphics.ResetToDefault();
        GraphicsModel model = ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel;
        Assert.True(model.GetVSync());
        Assert.Equal(0, model.GetShadowMode());
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.Equal(0f, graphics.brightnessSlider.value);
    }

    /// <summary>
    /// Keys are rebound through the panel's scan, and duplicate and rejected keys end up unbound.
    /// The bindings are saved by name, reapplied by LoadKeybindingsFromModel, and reset to
    /// defaults.
    /// </summary>
    [Fact]
    public void KeysAreReboundThroughAScanSavedAndAppliedAtTheNextStart()
    {
        Managers();
        EventSystem events = EventSystemObject();
        KeybindingsController keys = KeysPanel();
        OptionController menu = Menu(keys: keys.gameObject);
        EngineLoop.Frame();
        menu.KeybindingsOptions();
        // Opening the keybindings panel shows the default E on the keyboard Interact label.
        Assert.Equal("E", keys.interactKeyboard.text);

        // A rebind updates the axis positive key and the label. Navigation events are switched
        // back on once the scan ends.
        Rebind(keys, keys.interactKeyboard, "Interact", KeyCode.F);
        Assert.Equal(KeyCode.F, Axis(KB, "Interact").positive);
        Assert.Equal("F", keys.interactKeyboard.text);
        Assert.True(events.sendNavigationEvents);
        // Giving F to Jump clears it from Interact, so two keyboard actions never hold the same
        // key.
        Rebind(keys, keys.jumpKeyboard, "Jump", KeyCode.F);
        Assert.Equal(KeyCode.None, Axis(KB, "Interact").positive);
        // The test expects Backspace to leave Crouch unbound.
        Rebind(keys, keys.crouchKeyboard, "Crouch", KeyCode.Backspace);
        Assert.Equal(KeyCode.None, Axis(KB, "Crouch").positive);

        Tap(KeyCode.JoystickButton3);
        // JoystickButton4 is shown as "LB" on the label and saved in the model by its enum name.
        Rebind(keys, keys.pushToTalkController, "Push-To-Talk", KeyCode.JoystickButton4);
        Assert.Equal(KeyCode.JoystickButton4, Axis(PAD, "Push-To-Talk").positive);
        Assert.Equal("LB", keys.pushToTalkController.text);
        menu.ClosePanel();

        EngineLoop.Reset();
        Managers();
        // LoadKeybindingsFromModel applies the saved bindings within one frame, including the
        // cleared ones as KeyCode.None.
        new GameObject("Keys").AddComponent<LoadKeybindingsFromModel>();
        EngineLoop.Frame();
        Assert.Equal(KeyCode.None, Axis(KB, "Interact").positive);
        Assert.Equal(KeyCode.F, Axis(KB, "Jump").positive);
        Assert.Equal(KeyCode.None, Axis(KB, "Crouch").positive);
        Assert.Equal(KeyCode.JoystickButton4, Axis(PAD, "Push-To-Talk").positive);
        Assert.Equal("JoystickButton4", (ModelManager.instance.GetModel("KeyBindingModel") as KeyBindingModel).GetSpecificPushToTalkKey(PAD));

        keys = KeysPanel();
        keys.gameObject.SetActive(true);
        // Defaults after reset: E, Space and LeftControl on the keyboard, and JoystickButton5 for
        // gamepad push-to-talk.
        keys.ResetToDefault();
        Assert.Equal(KeyCode.E, Axis(KB, "Interact").positive);
        Assert.Equal(KeyCode.Space, Axis(KB, "Jump").positive);
        Assert.Equal(KeyCode.LeftControl, Axis(KB, "Crouch").positive);
        Assert.Equal(KeyCode.JoystickButton5, Axis(PAD, "Push-To-Talk").positive);
    }

    /// <summary>
    /// The options scene is driven by click, Escape and gamepad buttons, scrolls to the selected
    /// item, and returns to the main menu. In the main menu, Escape then requests quit.
    /// </summary>
    [Fact]
    public void OptionsScreenNavigatesWithKeyboardAndGamepadAndReturnsToTheMenu()
    {
        // These are filled in by the scene 4 builder when the load happens, so they stay null
        // until then.
        OptionController menu = null;
        GameObject content = null;
        // Scene 3 gets a QuitOnEscapeOrBack, which the final Escape tap must trigger.
        SceneManager.RegisterScene(3, "MainMenu", () => new GameObject("Quit").AddComponent<QuitOnEscapeOrBack>());
        SceneManager.RegisterScene(4, "Options", () =>
        {
            EventSystemObject();
            menu = Menu();
            ScrollRect scroll = new GameObject("Scroll").AddComponent<ScrollRect>();
            content = new GameObject("Content");
            scroll.content = content.AddComponent<RectTransform>();
            scroll.gameObject.AddComponent<EnsureScrollRectVisible>();
        });
        MenuSoundManager sound = Managers();
        EngineLoop.Frame();
        LoadingController.LoadScene(Scenes.OPTIONS_SCENE);
        // Two frames: one for the load, one for the builder's objects to run their startup.
        EngineLoop.Frames(2);

        menu.GameOptions();
        Assert.True(menu.gameOptionsPanel.activeSelf);
        // Opening a panel plays exactly one click.
        Assert.Single(sound.menuSFXSsource.PlayedOneShots);
        // Escape closes the open panel and saves, creating OptionsModel.json in the persistent
        // data path.
        Tap(KeyCode.Escape);
        Assert.False(menu.gameOptionsPanel.activeSelf);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "OptionsModel.json")));

        // A gamepad button hides the cursor and selects the exit button, so the menu can be driven
        // without a mouse.
        Tap(KeyCode.JoystickButton3);
        Assert.False(Cursor.visible);
        Assert.Same(menu.exitMenuButton, EventSystem.current.currentSelectedGameObject);
        // An item is placed at y -200 with height 40. Selecting it must make
        // EnsureScrollRectVisible move the content to y 180 within one frame.
        GameObject item = new GameObject("Item");
        RectTransform itemRect = item.AddComponent<RectTransform>();
        item.transform.SetParent(content.transform);
        itemRect.localPosition = new Vector3(0f, -200f, 0f);
        itemRect.sizeDelta = new Vector2(100f, 40f);
        EventSystem.current.SetSelectedGameObject(item);
        EngineLoop.Frame();
        Assert.Equal(180f, content.GetComponent<RectTransform>().anchoredPosition.y);

        // JoystickButton1 leaves the options scene and returns to MAIN_MENU, index 3.
        Tap(KeyCode.JoystickButton1);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        // Moving the mouse shows the cursor again after the gamepad hid it.
        EngineLoop.SetMousePosition(new Vector3(10f, 10f, 0f));
        EngineLoop.Frame();
        Assert.True(Cursor.visible);
        // In the main menu, Escape requests application quit.
        Tap(KeyCode.Escape);
        Assert.True(Application.QuitRequested);
    }

    /// <summary>
    /// In the game scene the menu offers leaving and returning to the game. Video and minigame
    /// events set the cursor lock and visibility.
    /// </summary>
    [Fact]
    public void InGameMenuClosesBackIntoTheGameAndTheCursorFollowsVideosAndMinigames()
    {
        // Scene 6 is registered with no builder, so the game scene starts empty and the menu is
        // added after the load.
        SceneManager.RegisterScene(6, "Game", null);
        Managers();
        EngineLoop.Frame();
        LoadingController.LoadScene(Scenes.GAME_SCENE);
        EngineLoop.Frame();
        EventSystemObject();
        // Listing GAME_SCENE in changeEscInScenes makes the menu show the leave button and relabel
        // the exit button "Return to Game".
        OptionController menu = Menu(inGame: new[] { Scenes.GAME_SCENE });
        new GameObject("Mouse").AddComponent<MouseStateController>();
        int closed = 0, exited = 0;
        EventManager.StartListening(OptionEventTypes.INGAME_MENU_CLOSED, a => closed++);
        EventManager.StartListening("gameExitGame", a => exited++);
        EngineLoop.Frame();
        Assert.True(menu.leaveGameButton.activeSelf);
        Assert.Equal("Return to Game", menu.exitMenuButton.GetComponentInChildren<Text>().text);

        // A video frees the cursor: confined and visible.
        EventManager.TriggerEvent("gamePlayVideo");
        EngineLoop.Frame();
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        Assert.True(Cursor.visible);
        Tap(KeyCode.JoystickButton3);
        // A minigame signal with true locks and hides the cursor again.
        EventManager.TriggerEvent("optionsIsPlayerMinigame", true);
        EngineLoop.Frame();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);

        // ExitGame followed by a gamepad back tap raises gameExitGame once and the
        // in-game-menu-closed event once. The menu is hidden and scene 6 stays active.
        menu.ExitGame();
        Tap(KeyCode.JoystickButton1);
        Assert.Equal(1, exited);
        Assert.Equal(1, closed);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal(6, SceneManager.GetActiveScene().buildIndex);
    }

    // ---- error paths ----

    [Fact]
    public void ASaveOfAnotherVersionIsUpgradedAndAnUnreadableOneGivesDefaults()
    {
        // Saves a version-1 GameOverState file, rewrites it as version 0, and corrupts
        // PlayerInfoModel.json. The next start must upgrade the first file and fall back to
        // defaults for the second.
        Managers();
        GameOverModel over = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        over.SetlastReachedCheckpoint(3);
        over.SetWinState(true);
        (ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel).SetUserName("Ada");
        ModelManager.instance.SaveData();
        string overPath = Path.Combine(Application.persistentDataPath, "GameOverState.json");
        string saved = File.ReadAllText(overPath);
        // The saved JSON must contain "version": 1 with exactly this spacing, or the Replace below
        // changes nothing.
        Assert.Contains("\"version\": 1", saved);
        File.WriteAllText(overPath, saved.Replace("\"version\": 1", "\"version\": 0"));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerInfoModel.json"), "{ not json");

        EngineLoop.Reset();
        over = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        // The upgrade keeps checkpoint 3, but the win state comes back false.
        Assert.Equal(1, over.GetVersion());
        Assert.Equal(3, over.GetLastReachedCheckpoint());
        Assert.False(over.PlayerWonGame());
        // Unreadable JSON yields a default model with an empty user name instead of an exception.
        Assert.Equal("", (ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel).GetUserName());
    }

    // ---- scene building ----

    /// <summary>The first scene's managers object: hub, models, menu sounds and menu input.</summary>
    static MenuSoundManager Managers(params Scenes[] musicOff)
    {
        // Built inactive so EventManager, ModelManager, MenuSoundManager and MenuInputController
        // run Awake only after every field below is set.
        GameObject managers = new GameObject("Managers");
        managers.SetActive(false);
        managers.AddComponent<EventManager>();
        managers.AddComponent<ModelManager>();
        MenuSoundManager sound = managers.AddComponent<MenuSoundManager>();
        // A 0.1 s mono click (4410 samples at 44100 Hz), and below it 600 s of looping stereo menu
        // music.
        sound.BUTTON_CLICKED = AudioClip.Create("click", 4410, 1, 44100, false);
        sound.menuSFXSsource = managers.AddComponent<AudioSource>();
        sound.menuMusicSource = managers.AddComponent<AudioSource>();
        sound.menuMusicSource.clip = AudioClip.Create("menu music", 44100 * 600, 2, 44100, false);
        sound.menuMusicSource.loop = true;
        // Scenes where menu music stops. The array is empty when no arguments are passed.
        sound.musicDisabledScenes = musicOff;
        sound.menuSoundsModifier = 1f;
        MenuInputController input = managers.AddComponent<MenuInputController>();
        // MenuInputController handles these three scenes, and the cursor starts unlocked.
        input.scenes = new[] { Scenes.MAIN_MENU, Scenes.OPTIONS_SCENE, Scenes.LOBBY_SCENE };
        input.cursorState = CursorLockMode.None;
        managers.SetActive(true);
        return sound;
    }

    static EventSystem EventSystemObject()
    {
        return new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    static OptionController Menu(GameObject game = null, GameObject audio = null, GameObject graphics = null, GameObject keys = null, Scenes[] inGame = null)
    {
        // Stays inactive until every panel, button and scene list is assigned, so
        // OptionController's Awake sees each field set.
        GameObject go = new GameObject("Options");
        go.SetActive(false);
        OptionController menu = go.AddComponent<OptionController>();
        menu.gameOptionsPanel = game ?? new GameObject("GamePanel");
        menu.audioOptionsPanel = audio ?? new GameObject("AudioPanel");
        menu.graphicsOptionsPanel = graphics ?? new GameObject("GraphicsPanel");
        menu.keybindingsPanel = keys ?? new GameObject("KeysPanel");
        menu.leaveGamePanel = new GameObject("LeavePanel");
        menu.gameOptionsBackButton = new GameObject("GameBack");
        menu.audioOptionsBackButton = new GameObject("AudioBack");
        menu.graphicsOptionsBackButton = new GameObject("GraphicsBack");
        menu.keybindingsBackButton = new GameObject("KeysBack");
        menu.leaveGameBackButton = new GameObject("LeaveBack");
        // The exit button is the label's parent, so its child Text is the one relabelled in game.
        menu.exitMenuButton = Label("Exit").transform.parent.gameObject;
        menu.leaveGameButton = new GameObject("Leave");
        menu.optimiseSettings = new GameObject("Optimise");
        menu.fpsCounter = new GameObject("Fps").AddComponent<Text>();
        // Empty unless given. With no in-game scenes listed, the menu acts as the main-menu
        // options screen.
        menu.changeEscInScenes = inGame ?? new Scenes[0];
        go.SetActive(true);
        return menu;
    }

    static T Panel<T>() where T : MonoBehaviour
    {
        // Panels start inactive, and tests open them through the menu or by SetActive(true), which
        // runs their startup.
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static GameOptionsController GamePanel()
    {
        GameOptionsController game = Panel<GameOptionsController>();
        // Ranges: mouse 0.1 to 1, controller 1 to 10, field of view 60 to 110.
        game.mouseSensitivitySlider = Slider(0.1f, 1f, game.OnMouseSensitivityChanged);
        game.controllerSensitivitySlider = Slider(1f, 10f, game.OnControllerSensitivityChanged);
        game.fieldOfViewSlider = Slider(60f, 110f, game.OnFieldOfViewChanged);
        game.mouseInvertedToggle = Toggle(game.OnMouseInvertedChanged);
        game.controllerInvertedToggle = Toggle(game.OnControllerInvertedChanged);
        game.crouchToggle = Toggle(game.OnToggleCrouchChanged);
        game.mouseSensitivityValueText = Label("Mouse");
        game.controllerSensitivityValueText = Label("Controller");
        game.fieldOfViewSensitivityValueText = Label("Fov");
        return game;
    }

    static AudioOptionsController AudioPanel()
    {
        AudioOptionsController audio = Panel<AudioOptionsController>();
        audio.musicSlider = Slider(0f, 1f, audio.OnMusicSliderChanged);
        audio.soundEffectSlider = Slider(0f, 1f, audio.OnSoundEffectSliderChanged);
        audio.voiceChatVolume = Slider(0f, 1f, audio.OnVoiceChatSliderChanged);
        audio.micSelectorDropdown = Dropdown();
        audio.musicValueText = Label("Music");
        audio.soundEffectValueText = Label("Effects");
        audio.voiceChatValueText = Label("Voice");
        return audio;
    }

    static GraphicsOptionsController GraphicsPanel()
    {
        GraphicsOptionsController graphics = Panel<GraphicsOptionsController>();
        graphics.vSyncToggle = Toggle(graphics.ChangeVsyncMode);
        graphics.fullscreenToggle = Toggle(graphics.ChangeFullscreenMode);
        graphics.ssaoToggle = Toggle(graphics.ChangeSSAO);
        graphics.anisotropicFilteringToggle = Toggle(graphics.ChangeAnisotropicFiltering);
        graphics.bloomToggle = Toggle(graphics.ChangeBloom);
        graphics.reduceInputLagToggle = Toggle(graphics.ChangeReduceInputLag);
        graphics.resolutionDropdown = Dropdown();
        graphics.qualityLevelDropdown = Dropdown();
        graphics.textureQualityDropdown = Dropdown();
        graphics.shadowQualityDropdown = Dropdown();
        graphics.antiAliasingDropdown = Dropdown();
        graphics.brightnessSlider = Slider(0f, 1f, graphics.BrighnessSliderChanged);
        return graphics;
    }

    static KeybindingsController KeysPanel()
    {
        KeybindingsController keys = Panel<KeybindingsController>();
        keys.backButton = new GameObject("Back").AddComponent<Button>();
        keys.interactKeyboard = Label("InteractKeyboard");
        keys.interactController = Label("InteractController");
        keys.jumpKeyboard = Label("JumpKeyboard");
        keys.jumpController = Label("JumpController");
        keys.crouchKeyboard = Label("CrouchKeyboard");
        keys.crouchController = Label("CrouchController");
        keys.pushToTalkKeyboard = Label("PushToTalkKeyboard");
        keys.pushToTalkController = Label("PushToTalkController");
        return keys;
    }

    /// <summary>The player camera with its image effects.</summary>
    static GameObject CameraObject()
    {
        GameObject camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<ScreenOverlay>();
        camera.AddComponent<CameraBrigthness>();
        camera.AddComponent<CameraEffectsController>();
        return camera;
    }

    /// <summary>A button with its label as child, as the remap buttons are.</summary>
    static Text Label(string name)
    {
        GameObject button = new GameObject(name + "Button");
        button.AddComponent<Button>();
        GameObject label = new GameObject(name);
        label.transform.SetParent(button.transform);
        return label.AddComponent<Text>();
    }

    static Slider Slider(float min, float max, UnityAction changed)
    {
        Slider slider = new GameObject("Slider").AddComponent<Slider>();
        slider.maxValue = max;
        slider.minValue = min;
        // The slider value is dropped, and the panel handler is called with no argument.
        slider.onValueChanged.AddListener(v => changed());
        return slider;
    }

    static Toggle Toggle(UnityAction changed)
    {
        Toggle toggle = new GameObject("Toggle").AddComponent<Toggle>();
        toggle.onValueChanged.AddListener(v => changed());
        return toggle;
    }

    static Dropdown Dropdown()
    {
        Dropdown dropdown = new GameObject("Dropdown").AddComponent<Dropdown>();
        // A caption Text is assigned so code reading captionText, as the microphone check does,
        // has a Text to read.
        dropdown.captionText = new GameObject("Caption").AddComponent<Text>();
        return dropdown;
    }

    // ---- driving ----

    /// <summary>Clicks a remap button and, once the scan runs, presses the new key.</summary>
    static void Rebind(KeybindingsController keys, Text label, string action, KeyCode key)
    {
        // Selects the remap button (the label's parent), then starts the scan. Navigation stays
        // off while the scan waits.
        EventSystem.current.SetSelectedGameObject(label.transform.parent.gameObject);
        keys.StartNewInputRemap(action);
        Assert.False(EventSystem.current.sendNavigationEvents);
        // After 0.25 s the label reads "Input new Key". The tap follows, and 1 s lets the scan
        // finish and restore navigation.
        EngineLoop.RunFor(0.25f);
        Assert.Equal("Input new Key", label.text);
        Tap(key);
        EngineLoop.RunFor(1f);
    }

    static void Tap(KeyCode key)
    {
        // Press and release fall in separate frames, so both key-down and key-up are seen.
        EngineLoop.PressKey(key);
        EngineLoop.Frame();
        EngineLoop.ReleaseKey(key);
        EngineLoop.Frame();
    }

    static AxisConfiguration Axis(string configuration, string axis)
    {
        // Returns the named axis of a configuration, from which the tests read sensitivity, invert
        // and positive.
        return InputManager.GetAxisConfiguration(configuration, axis);
    }

    static void AssertSavedGraphicsApplied()
    {
        // Engine values expected from the graphics test's dropdown and toggle choices. The
        // in-panel check and both startup appliers share this method.
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        Assert.Equal(8, QualitySettings.antiAliasing);
        Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
        Assert.Equal(1, QualitySettings.maxQueuedFrames);
        Assert.False(Screen.fullScreen);
    }

    static void SetField(object target, string name, object value)
    {
        // Writes a private instance field by name. A wrong name makes GetField return null, and
        // the SetValue call then throws.
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
