using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Main menu buttons. The connection panel opens at start when not connected to the master server.
/// </summary>
public class MainMenuController : MonoBehaviour
{
     public EventSystem eventSystem;

     [Space(5)]
     public GameObject startGameButton;
     public GameObject closeConnectionPanelButton;

     [Space(5)]
     public GameObject internetConnectionIndicator;
     public GameObject establishingConnectionPanel;

     private bool photonConnected;

     void Start()
     {
          // The panel shows only if there is no master connection when the scene starts.
          photonConnected = PhotonConnectionTracker.instance.ConnectedToMaster();
          establishingConnectionPanel.SetActive(!photonConnected);
          EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
     }

     void OnDestroy()
     {
          EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
     }

     void OnGamepadEnabled(object[] arg0)
     {
          // Gamepad focus goes to whichever panel is currently visible.
          if (this.establishingConnectionPanel.activeInHierarchy)
          {
               eventSystem.SetSelectedGameObject(closeConnectionPanelButton);
          }
          else
          {
               eventSystem.SetSelectedGameObject(startGameButton);
          }
     }

     void FixedUpdate()
     {
          // Checked every physics step; the indicator is shown while there is no internet.
          photonConnected = PhotonConnectionTracker.instance.ConnectedToInternet();
          internetConnectionIndicator.SetActive(!photonConnected);
     }

     public void StartGame()
     {
          MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
          CheckForConnection();
     }

     public void Options()
     {
          MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
          LoadingController.LoadScene(LoadingController.Scenes.OPTIONS_SCENE);
     }

     public void Quit()
     {
          MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
          Application.Quit();
     }

     private void CheckForConnection()
     {
          // The lobby scene needs a lobby connection. Otherwise the connection panel is reopened
          // and takes focus.
          if (PhotonConnectionTracker.instance.ConnectedToLobby())
          {
               LoadingController.LoadScene(LoadingController.Scenes.LOBBY_SCENE);
          }
          else
          {
               photonConnected = false;
               establishingConnectionPanel.SetActive(true);
               this.UpdateButtonFocus();
          }
     }

     private void UpdateButtonFocus()
     {
          // activeInHierarchy is also false when a parent is inactive.
          if (this.establishingConnectionPanel.activeInHierarchy)
          {
               this.eventSystem.SetSelectedGameObject(this.closeConnectionPanelButton);
          }
          else
          {
               this.eventSystem.SetSelectedGameObject(this.startGameButton);
          }
     }

     public void OpenStorePage()
     {
          Application.OpenURL("http://store.steampowered.com/app/677160/We_Were_Here_Too/");
     }

     public void OpenSoundtrackPage()
     {
          Application.OpenURL("http://store.steampowered.com/app/721410/We_Were_Here_Original_Soundtrack/");
     }
}
