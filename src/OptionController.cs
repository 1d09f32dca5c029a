using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static LoadingController;

/// <summary>
/// The OptionController is used as a mediator to maintain a control flow between different <see cref="GameObject"/> panels linked
/// to the <see cref="OptionController"/>. It also contains some testing features, like measuring the frame per second and other
/// interaction with some UI elements.
/// </summary>
public class OptionController : MonoBehaviour
{
    /// <summary>
    /// This enum is used to determine if the <see cref="OptionController"/> game object is active in-game or in the main menu.
    /// This may be important because the Escape key can lead to the Main Menu when pressed in the actual main menu, but it also
    /// leads to a closing of the <see cref="OptionController"/> when the <see cref="OptionController"/> is opened during Gameplay. 
    /// </summary>
    public enum GAME_STATE
    {
        IN_GAME,
        IN_MENU
    }

    #region Ref
    [Header("Menu Panels")]
    // A reference to every Panel the OptionsController needs to interact with.
    public GameObject gameOptionsPanel;
    public GameObject audioOptionsPanel;
    public GameObject graphicsOptionsPanel;
    public GameObject keybindingsPanel;
    public GameObject leaveGamePanel;

    [Header("Back Buttons")]
    // A reference to every Back Button on every Panel.
    public GameObject gameOptionsBackButton;
    public GameObject audioOptionsBackButton;
    public GameObject graphicsOptionsBackButton;
    public GameObject keybindingsBackButton;
    public GameObject leaveGameBackButton;
    public GameObject exitMenuButton;

    [Header("Ingame Features")]
    public GameObject leaveGameButton;
    public Text fpsCounter;
    public GameObject optimiseSettings;
    /// <summary>
    /// Scene build indices where the menu behaves as the in-game pause menu.
    /// </summary>
    public Scenes[] changeEscInScenes;

    /// <summary>
    /// Null means no sub-panel is open; Escape and Cancel use this to choose between closing a
    /// panel and leaving the menu.
    /// </summary>
    private GameObject currentPanel;
    private EventSystem eventSystem;

    // FPS Counting variables.
    private float deltaTime;
    #endregion

    #region States
    // This a state value that is checked before loading the menu so that
    // the right settings are set in the menu.
    // (If we are ingame, we are allowed to leave the game and optimise our settings)
    // (if not, then it disabled these features)
    private GAME_STATE gameState;
    #endregion

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so it stays active while the menu object
        // is disabled in game.
        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnGamepadEnabled(object[] arg0)
    {
        // With no panel open, focus goes back to the exit button.
        if (currentPanel == null)
        {
            eventSystem.SetSelectedGameObject(exitMenuButton);
            return;
        }

        if(currentPanel == leaveGamePanel)
        {
            eventSystem.SetSelectedGameObject(leaveGameBackButton);
        }
    }

    /// <summary>
    /// Awake runs before OnEnable, so eventSystem is set before OnEnable uses it.
    /// </summary>
    private void Awake()
    {
        // leaveGamePanel is not hidden here.
        gameOptionsPanel.SetActive(false);
        audioOptionsPanel.SetActive(false);
        graphicsOptionsPanel.SetActive(false);
        keybindingsPanel.SetActive(false);

        // Must run before the first frame so the in-game features and button text match the scene.
        SetupMenu();

        eventSystem = FindObjectOfType<EventSystem>();
        eventSystem.SetSelectedGameObject(exitMenuButton);
    }

    private void OnEnable()
    {
        eventSystem.SetSelectedGameObject(exitMenuButton);
    }

    private void Update()
    {
        // Update FPS
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;

        // Switch input for the OptionController 
        if (TeamUtility.IO.InputManager.GetInputConfiguration(TeamUtility.IO.PlayerID.One).name == "KeyboardAndMouse" &&
            TeamUtility.IO.InputManager.GetButtonDown("Escape", TeamUtility.IO.PlayerID.One))
        {
            if(currentPanel == null)
            {
                ReturnToMainMenu();
            }
            else
            {
                ClosePanel();
            }
        }

        if (TeamUtility.IO.InputManager.GetInputConfiguration(TeamUtility.IO.PlayerID.One).name == "Windows_Gamepad"
            && TeamUtility.IO.InputManager.GetButtonDown("Cancel", TeamUtility.IO.PlayerID.One))
        {
            if(currentPanel == null)
            {
                ReturnToMainMenu();
                // Returns at once because ReturnToMainMenu may disable this object or load a
                // scene.
                return;
            }
            ClosePanel();
        }
    }

    private void FixedUpdate()
    {
        // Example: a deltaTime of 0.016 s shows as "16.0 ms (63 fps)". Runs on the fixed timestep,
        // so the text updates at that rate and not every frame.
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        fpsCounter.text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    }

    /// <summary>
    /// This method sets up the menu to include or exclude rooms / activate or disable options based on the currently active
    /// <see cref="SceneManagerHelper.ActiveSceneBuildIndex"/> compared to the <see cref="Scenes"/>.
    /// </summary>
    private void SetupMenu()
    {
        // The scene counts as in game if its build index matches any listed scene; an empty list
        // always gives IN_MENU.
        bool isInGame = false;
        foreach (Scenes scene in changeEscInScenes)
            if (SceneManagerHelper.ActiveSceneBuildIndex == (int)scene)
            {
                isInGame = true;
            }

        if (isInGame)
        {
            // SET IN GAME
            gameState = GAME_STATE.IN_GAME;
            exitMenuButton.GetComponentInChildren<Text>().text = "Return to Game";
            leaveGameButton.SetActive(true);
            optimiseSettings.SetActive(true);
            fpsCounter.enabled = true;
        }
        else
        {
            // SET IN MENU
            gameState = GAME_STATE.IN_MENU;
            exitMenuButton.GetComponentInChildren<Text>().text = "Return to Menu";
            leaveGameButton.SetActive(false);
            optimiseSettings.SetActive(false);
            fpsCounter.enabled = false;
        }
    }

    #region Menu Navigation
    /// <summary>
    /// This will open the Game Options Panel.
    /// </summary>
    public void GameOptions()
    {
        gameOptionsPanel.SetActive(true);
        currentPanel = gameOptionsPanel;
        eventSystem.SetSelectedGameObject(gameOptionsBackButton);
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
    }

    /// <summary>
    /// This will open the Audio Options Panel.
    /// </summary>
    public void AudioOptions()
    {
        audioOptionsPanel.SetActive(true);
        currentPanel = audioOptionsPanel;
        eventSystem.SetSelectedGameObject(audioOptionsBackButton);
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
    }

    /// <summary>
    /// This will open the Graphics Options Panel.
    /// </summary>
    public void GraphicsOptions()
    {
        graphicsOptionsPanel.SetActive(true);
        currentPanel = graphicsOptionsPanel;
        eventSystem.SetSelectedGameObject(graphicsOptionsBackButton);
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
    }

    /// <summary>
    /// This will open the Keybindings Options Panel.
    /// </summary>
    public void KeybindingsOptions()
    {
        keybindingsPanel.SetActive(true);
        currentPanel = keybindingsPanel;
        eventSystem.SetSelectedGameObject(keybindingsBackButton);
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
    }
    #endregion

    #region Confirmation Panel
    /// <summary>
    /// This will open the Confirmation Panel that confirms a request to leave the current game, if the user
    /// is trying to leave.
    /// </summary>
    public void LeaveGame()
    {
        leaveGamePanel.SetActive(true);
        currentPanel = leaveGamePanel;
        eventSystem.SetSelectedGameObject(leaveGameBackButton);
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
    }
    #endregion

    #region Menu Functionality / Panel Close
    /// <summary>
    /// This method will close the current panel and select the exit menu button in the eventSystem again.
    /// It also saves the current data in the <see cref="ModelManager"/> after a panel is closed.
    ///
    /// Furthermore it sends an event to update all the <see cref="GameObject"/>s in the open scene that are affected by changing
    /// of the input options.
    /// 
    /// <seealso cref="OptionEventTypes.UPDATE_INPUT_PROPERTIES"/>.
    /// </summary>
    public void ClosePanel()
    {
        // Throws if no panel is open; Update only calls it when currentPanel is set.
        currentPanel.SetActive(false);
        eventSystem.SetSelectedGameObject(exitMenuButton);
        currentPanel = null;
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        // Settings are saved on every panel close, not only when the menu closes.
        ModelManager.instance.SaveData();
        EventManager.TriggerEvent(OptionEventTypes.UPDATE_INPUT_PROPERTIES, ModelManager.instance.GetModel("OptionsModel") as OptionsModel);
    }

    /// <summary>
    /// This closes the <see cref="OptionController"/> and returns to the game or the Main Menu, while also 
    /// playing a sound and saving the settings in the <see cref="ModelManager"/>.
    /// </summary>
    public void ReturnToMainMenu()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        ModelManager.instance.SaveData();

        // Uses the state chosen in Awake; it is not checked again if the scene changes.
        switch (gameState)
        {
            case GAME_STATE.IN_GAME:
                // The guard stops INGAME_MENU_CLOSED from firing a second time when the menu is
                // already hidden.
                if (gameObject.activeInHierarchy)
                {
                    EventManager.TriggerEvent(OptionEventTypes.INGAME_MENU_CLOSED);
                    gameObject.SetActive(false);
                }
                break;

            case GAME_STATE.IN_MENU:
                LoadingController.LoadScene(Scenes.MAIN_MENU);
                break;
        }
    }

    /// <summary>
    /// This sends an event that says the game is exited to the <see cref="EventManager"/>.
    /// </summary>
    public void ExitGame()
    {
        MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
        EventManager.TriggerEvent("gameExitGame");
    }
    #endregion
}
