/*
 * Sets up the game-over screen from the shared GameOverState model. A won game shows the one- or
 * two-player escape panel and selects Quit, and a lost game shows the retry-from-checkpoint panel
 * and selects its button. The same selection is applied again whenever a gamepad becomes the menu
 * input. ExitToMenu resets the model, leaves the Photon room and loads the main menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameOverSceneController : MonoBehaviour
{
    public enum OUTRO_TYPE
    {
        ONE_PLAYER_ESCAPE = 0,
        TWO_PLAYER_ESCAPE = 1000
    };
    
    public GameObject restartFromCheckpointPanel;
    public GameObject onePlayerEscapedPanel;
    public GameObject twoPlayerEscapedPanel;

    public GameObject quitButton;
    public GameObject restartFromCheckpointButton;
    
    private GameOverModel gameModel;
    private EventSystem eventSystem;
    
    void Start()
    {
        eventSystem = FindObjectOfType<EventSystem>();
        
        gameModel = ModelManager.instance.GetModel("GameOverState") as GameOverModel;
        
        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
        // Push-to-talk is switched off on entering this screen; RetryFromCheckpointView switches
        // it back on before reloading the game.
        EventManager.TriggerEvent("VIVOX_DISABLE_PUSH_TO_TALK");
        
        CheckWinState();
    }

    private void OnDestroy()
    {
         EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnGamepadEnabled(object[] arg0)
    {
        if (gameModel.PlayerWonGame())
        {
            eventSystem.SetSelectedGameObject(quitButton);
        }
        else
        {
            eventSystem.SetSelectedGameObject(restartFromCheckpointButton);
        }
    }
    
    private void CheckWinState()
    {
        if (gameModel.PlayerWonGame())
        {
            eventSystem.SetSelectedGameObject(quitButton);

            // Any count above one picks the two-player panel, so 2 escaped players shows it and 1
            // shows the one-player panel.
            if (gameModel.GetAmountOfPlayersEscaped() > 1)
            {
                twoPlayerEscapedPanel.SetActive(true);
            }
            else
            {
                onePlayerEscapedPanel.SetActive(true);
            }
        }
        else
        {
            restartFromCheckpointPanel.SetActive(true);
            eventSystem.SetSelectedGameObject(restartFromCheckpointButton);
        }
    }

    public void ExitToMenu()
    {
        gameModel.Reset();
        PhotonNetwork.LeaveRoom(true);
        LoadingController.LoadScene(LoadingController.Scenes.MAIN_MENU);
    }
}
