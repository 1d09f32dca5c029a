using UnityEngine;
using UnityEngine.UI;

//Used for creating the room we wish to join
public class RoomCreationSystem : MonoBehaviour
{
    //Variables related to the room setup
    private byte maxPlayersPerRoom = 2;
    private int maxAmountOfRooms = 500;

    //Custom Properties
    private  const string languageCustomProperty = "language";
    private  const string passwordCustomProperty = "password";

    [Header("Elements on the Panel")]
    public InputField roomNameInputField;
    public InputField passwordInputField;
    public Toggle passwordToggle;

    public Dropdown languageDropdown;

    [Header("Panels inside the larger panel")]
    public GameObject createRoomInteractables;
    public GameObject creatingRoomMessage;

    private void OnEnable()
    {
        createRoomInteractables.SetActive(true);
        creatingRoomMessage.SetActive(false);

        //Reset the password input field
        passwordInputField.interactable = false;

        //If there is no mouse and keyboard can the player create a room. Give it a random name instead
        if (TeamUtility.IO.InputManager.GetInputConfiguration(TeamUtility.IO.PlayerID.One).name != "KeyboardAndMouse")
        {
            // Integer Random.Range excludes the upper bound, giving Room0 to Room9999; CreateRoom
            // still checks the name against existing rooms.
            roomNameInputField.text = "Room" + Random.Range(0, 10000);
            roomNameInputField.interactable = false;
        }

        PopulateLanguageDropdown();
    }

    private void PopulateLanguageDropdown()
    {
        Languages languages = new Languages();

        //populate dropdown with all languages from Languages class
        languageDropdown.options.Clear();
        // Index 0 is the first value of Languages, which the panel starts on.
        foreach (string language in languages.Values)
        {
            Dropdown.OptionData option = new Dropdown.OptionData();
            option.text = language;
            languageDropdown.options.Add(option);
        }
        //set first index in dropdown to the static field "Select" in Languages class
        languageDropdown.value = 0;
        // Needed because setting options and value in code does not redraw the dropdown's caption.
        languageDropdown.RefreshShownValue();
    }

    //When the create room button is pressed
    public void CreateRoom()
    {
        //Get a list of the current available rooms
        RoomInfo[] roomInfo = PhotonNetwork.GetRoomList();

        //If there is alot of rooms, start a message instead
        if (roomInfo.Length > maxAmountOfRooms)
        {
            // Strictly greater, so 500 listed rooms still allow creation.
            MessageModel.instance.SetButtonState(true);
            MessageModel.instance.SetCurrentMessage("There are too many rooms active");
            EventManager.TriggerEvent("matchmakingMessageStatus", true);
        }
        //If the name is empty or only contains space
        else if (roomNameInputField.text.Trim() == "")
        {
            MessageModel.instance.SetButtonState(true);
            // Only this emptiness check trims; the raw text, spaces included, is what gets
            // compared and used as the room name.
            MessageModel.instance.SetCurrentMessage("Please enter a valid name");
            EventManager.TriggerEvent("matchmakingMessageStatus", true);
        }
        //If the name is a doublet of an existing one
        else if (DoesNameExist(roomInfo))
        {
            MessageModel.instance.SetButtonState(true);
            MessageModel.instance.SetCurrentMessage("Name is already used");      
            EventManager.TriggerEvent("matchmakingMessageStatus", true);
        }
        else
        {
            //Save data from dropdown boxes and interactable fields to strings so we can send them through stringQueryOptions to CreateRoom
            var selectedLanguage = languageDropdown.options[languageDropdown.value].text;
            // Both values also go into CustomRoomPropertiesForLobby below; only properties listed
            // there are visible to players browsing the lobby, which filtering relies on.
            var selectedPassword = passwordInputField.text;
            var roomName = roomNameInputField.text;
            //Set up custom properties. Players filter on language and password
            ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable() { {languageCustomProperty, selectedLanguage}, {passwordCustomProperty, selectedPassword} };
            //Listing rooms in lobby memory is nessecary to filter, so set this up too
            RoomOptions roomOptions = new RoomOptions() { MaxPlayers = maxPlayersPerRoom, CustomRoomProperties = customRoomProperties, CustomRoomPropertiesForLobby = new string[] { languageCustomProperty, passwordCustomProperty } };
            //Set CreateRoom
            PhotonNetwork.CreateRoom(roomName, roomOptions, null);

            //To disable the options elements on the panel and enable the creating room message
            createRoomInteractables.SetActive(false);
            creatingRoomMessage.SetActive(true);
        }
    }

    //Check if the name exists before using it
    private bool DoesNameExist(RoomInfo[] hostData)
    {
        bool nameExist = false;

        // An empty room list skips the loop and reports no clash.
        if (hostData.Length != 0)
        {
            //Traverse all room names (We can have the same key but not have it)
            for (int i = 0; i < hostData.Length; i++)
            {
                //If the room name is the same as the proposed one return true
                if (hostData[i].name == roomNameInputField.text)
                {
                    // The comparison is exact and case-sensitive, so names differing only in case
                    // or surrounding spaces pass.
                    nameExist = true;
                }
            }
        }

        return nameExist;
    }

    //Set buttons interactable or clear text
    public void UsePasswordToggle()
    {
        if (passwordToggle.isOn)
        {
            passwordInputField.interactable = true;
            // Both branches clear the text, so toggling off discards a typed password and toggling
            // on starts empty.
            passwordInputField.text = "";
        }
        else
        {
            passwordInputField.interactable = false;
            passwordInputField.text = "";
        }
    }
}
