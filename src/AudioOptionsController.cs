/*
 * Connects the audio options panel to the shared OptionsModel. Awake fetches the model and fills
 * the three sliders, their value labels and the microphone dropdown from it. Each slider handler
 * writes the model, refreshes its label and broadcasts the new value through EventManager.
 * FixedUpdate rebuilds the dropdown when the number of microphones changes. ResetToDefault writes
 * fixed defaults, saves, and then reloads every control from the model.
 */
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class AudioOptionsController : MonoBehaviour
{
	public Slider musicSlider;
	public Slider soundEffectSlider;
	public Slider voiceChatVolume;
	public Dropdown micSelectorDropdown;
	public Text musicValueText;
	public Text soundEffectValueText;
	public Text voiceChatValueText;
	/// <summary>
	/// Fetched once in Awake. Every handler and LoadFromModel dereference it without a null check.
	/// </summary>
	private OptionsModel audioOptions;
	/// <summary>
	/// Snapshot compared only by Length in FixedUpdate. A device swap that keeps the same count
	/// does not trigger a rebuild.
	/// </summary>
	private string[] microphoneList;
	private EventSystem eventSystem;
	private void Awake()
	{
		eventSystem = FindObjectOfType<EventSystem>();
		audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
		microphoneList = Microphone.devices;
		LoadFromModel();
	}
    /// <summary>
    /// The status event is raised with true here and with false in OnDisable. The gamepad listener
    /// lives only while the panel is enabled.
    /// </summary>
    private void OnEnable()
    {
        EventManager.TriggerEvent("optionsAudioOptionsStatus", true);
        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }
    private void OnDisable()
    {
        EventManager.TriggerEvent("optionsAudioOptionsStatus", false);
        EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }
    private void OnGamepadEnabled(object[] arg0)
    {
        eventSystem.SetSelectedGameObject(musicSlider.gameObject);
    }
    private void FixedUpdate()
	{
		if (microphoneList.Length != Microphone.devices.Length)
		{
			microphoneList = Microphone.devices;
			SetUpMicSelector();
		}
	}
	public void OnMusicSliderChanged()
	{
		audioOptions.SetMusicVolume(musicSlider.value);
		// The label shows the slider value scaled by 200 with no decimals. For example, 0.25 shows
		// "50" and 0.5 shows "100".
		musicValueText.text = (musicSlider.value * 200f).ToString("F0");
		EventManager.TriggerEvent("optionsMusicVolumeChanged", musicSlider.value);
	}
	public void OnSoundEffectSliderChanged()
	{
		audioOptions.SetSoundFXVolume(soundEffectSlider.value);
		soundEffectValueText.text = (soundEffectSlider.value * 200f).ToString("F0");
		EventManager.TriggerEvent("optionsSFXVolumeChanged", soundEffectSlider.value);
	}
	public void OnVoiceChatSliderChanged()
	{
		// Voice volume is capped at 0.7 before it is stored, shown or broadcast. The label scales
		// by 143, so the cap 0.7 gives 100.1 and shows "100". A slider value of 0.9 is stored as
		// 0.7.
		audioOptions.SetVoiceChatVolume(Mathf.Clamp(voiceChatVolume.value, 0f, 0.7f));
		voiceChatValueText.text = (Mathf.Clamp(voiceChatVolume.value, 0f, 0.7f) * 143f).ToString("F0");
		EventManager.TriggerEvent("optionsPushToTalkVolumeChanged", Mathf.Clamp(voiceChatVolume.value, 0f, 0.7f));
	}
	private void SetUpMicSelector()
	{
		// Clearing first lets this run again from FixedUpdate or LoadFromModel without duplicating
		// entries.
		micSelectorDropdown.options.Clear();
		int index = 0;
		foreach (string device in Microphone.devices)
		{
			micSelectorDropdown.options.Add(new Dropdown.OptionData
			{
				text = device
			});
			// Selects the entry that matches the saved device name. If nothing matches, the
			// dropdown value is left as it was.
			if (audioOptions.GetMicDevice() == device)
			{
				micSelectorDropdown.value = index;
			}
			index++;
		}
		// Removing old listeners before adding keeps exactly one listener on the dropdown, however
		// many times this rebuild runs.
		micSelectorDropdown.onValueChanged.RemoveAllListeners();
		micSelectorDropdown.onValueChanged.AddListener(delegate
		{
			// Stores the caption text, meaning the device name now shown, rather than the index.
			audioOptions.SetMicDevice(micSelectorDropdown.captionText.text);
            EventManager.TriggerEvent("optionsMicrophoneOptionsUpdated");
        });
		micSelectorDropdown.RefreshShownValue();
	}
	private void LoadFromModel()
	{
		musicSlider.value = audioOptions.GetMusicVolume();
		soundEffectSlider.value = audioOptions.GetSoundFXVolume();
		voiceChatVolume.value = audioOptions.GetVoiceChatVolume();
		SetUpMicSelector();
		// The labels use the same scales as the slider handlers: ×200 for music and effects, ×143
		// for voice.
		musicValueText.text = (audioOptions.GetMusicVolume() * 200f).ToString("F0");
		soundEffectValueText.text = (audioOptions.GetSoundFXVolume() * 200f).ToString("F0");
		voiceChatValueText.text = (audioOptions.GetVoiceChatVolume() * 143f).ToString("F0");
	}
	public void ResetToDefault()
	{
		MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
		audioOptions.SetMusicVolume(0.25f);
		audioOptions.SetSoundFXVolume(0.25f);
		// The default is the 0.7 cap, as in the model's own defaults.
		audioOptions.SetVoiceChatVolume(0.7f);
		// Saves the defaults before LoadFromModel copies them back into the controls.
		ModelManager.instance.SaveData();
		LoadFromModel();
	}
}
