/*
 * Backs the password prompt. It sends the typed text on CHECK_PASSWORD for LobbySystem to compare.
 * On PASSWORD_INCORRECT it shows the error message and clears the field.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PasswordInputSystem : MonoBehaviour {

    public InputField passwordInputField;

    // Connects to pasword input field
    private void OnEnable()
    {
        // Listens only while the prompt is active, and each opening starts with an empty field.
        EventManager.StartListening(MatchmakingEventTypes.PASSWORD_INCORRECT, PasswordIncorrect);

        passwordInputField.text = "";
    }
    private void OnDisable()
    {
        EventManager.StopListening(MatchmakingEventTypes.PASSWORD_INCORRECT, PasswordIncorrect);
    }

    public void ConfirmPassword()
    {
        EventManager.TriggerEvent(MatchmakingEventTypes.CHECK_PASSWORD, new object[] { passwordInputField.text} );
    }

    // Shows message if password is incorrect
    void PasswordIncorrect(object[] arg0)
    {
        MessageModel.instance.SetButtonState(true);
        MessageModel.instance.SetCurrentMessage(MessageModel.PASSWORD_IS_INCORRECT);
        EventManager.TriggerEvent(MatchmakingEventTypes.MESSAGE_STATUS, new object[] { true });

        // Cleared so a retry starts empty.
        passwordInputField.text = "";
    }
}
