/*
 * Connects the graphics options panel to GraphicsModel, with brightness kept in OptionsModel.
 * LoadFromModel builds each dropdown from Unity data or a fixed list, selects the stored index and
 * attaches a listener. It then sets each toggle from the model. Toggle handlers and dropdown
 * listeners apply the choice to QualitySettings or Screen at once and store it. SSAO, bloom and
 * brightness are broadcast through EventManager instead. An optionsGraphicsOptionsChanged event
 * saves and rebuilds every control.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class GraphicsOptionsController : MonoBehaviour
{
	public Toggle vSyncToggle;
	public Toggle fullscreenToggle;
	public Toggle ssaoToggle;
	public Toggle anisotropicFilteringToggle;
	public Toggle bloomToggle;
	public Toggle reduceInputLagToggle;
	public Dropdown resolutionDropdown;
	public Dropdown qualityLevelDropdown;
	public Dropdown textureQualityDropdown;
	public Dropdown shadowQualityDropdown;
	public Dropdown antiAliasingDropdown;
	public Slider brightnessSlider;
    private EventSystem eventSystem;
    private GraphicsModel graphicsOptions;
	private OptionsModel gameOptions;
	/// <summary>
	/// Filled by SetResolutionDropdown. The resolution listener indexes this array with the
	/// dropdown value, so the array and the option list must stay in the same order.
	/// </summary>
	private Resolution[] screenResolutions;
	private string[] qualityLevels;
	private string[] textureQualityLevels;
	private string[] shadowQualityLevels;
	/// <summary>
	/// Maps a dropdown index to an MSAA sample count. The model stores the index, not the count.
	/// </summary>
	private int[] antiAliasingLevels;
	private void Awake()
    {
        eventSystem = FindObjectOfType<EventSystem>();
        // Both models come from ModelManager by ID. Awake needs them before LoadFromModel runs.
        graphicsOptions = ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel;
		gameOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
		LoadFromModel();
	}

    private void OnEnable()
    {
        EventManager.StartListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnDisable()
    {
        EventManager.StopListening("MENU_INPUT_TYPE_ON_GAMEPAD_ENABLED", OnGamepadEnabled);
    }

    private void OnGamepadEnabled(object[] arg0)
    {
        eventSystem.SetSelectedGameObject(resolutionDropdown.gameObject);
    }

    private void Start()
	{
		// This listener is added in Start and removed in OnDestroy, so it keeps working while the
		// panel is disabled. The gamepad listener, by contrast, follows OnEnable and OnDisable.
		EventManager.StartListening("optionsGraphicsOptionsChanged", UpdateGraphicsOptions);
	}
	private void OnDestroy()
	{
		EventManager.StopListening("optionsGraphicsOptionsChanged", UpdateGraphicsOptions);
	}
	/// <summary>
	/// Saves the model first, then rebuilds every control from it.
	/// </summary>
	private void UpdateGraphicsOptions(object[] arg0)
	{
		ModelManager.instance.SaveData();
		LoadFromModel();
	}
	private void SetFullscreenToggle()
	{
		fullscreenToggle.isOn = graphicsOptions.GetFullscreenMode();
	}
	public void ChangeFullscreenMode()
	{
		graphicsOptions.SetFullscreenMode(fullscreenToggle.isOn);
		// Applies the setting to the window at once, as well as storing it.
		Screen.fullScreen = fullscreenToggle.isOn;
	}
	private void SetVsyncToggle()
	{
		vSyncToggle.isOn = graphicsOptions.GetVSync();
	}
	public void ChangeVsyncMode()
	{
		// vSyncCount 1 waits for every vertical blank. A value of 0 turns sync off.
		if (vSyncToggle.isOn)
		{
			QualitySettings.vSyncCount = 1;
		}
		else
		{
			QualitySettings.vSyncCount = 0;
		}
		graphicsOptions.SetVSync(vSyncToggle.isOn);
	}
	private void SetSSAOToggle()
	{
		ssaoToggle.isOn = graphicsOptions.GetSSAO();
	}
	public void ChangeSSAO()
	{
		graphicsOptions.SetSSAO(ssaoToggle.isOn);
		EventManager.TriggerEvent("optionsSSAOOptionsChanged", ssaoToggle.isOn);
	}
	private void SetAnisotropicToggle()
	{
		anisotropicFilteringToggle.isOn = graphicsOptions.GetAnisotropicFiltering();
	}
	public void ChangeAnisotropicFiltering()
	{
		if (anisotropicFilteringToggle.isOn)
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
		}
		else
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		}
		graphicsOptions.SetAnisotropicFiltering(anisotropicFilteringToggle.isOn);
	}
	private void SetBloomToggle()
	{
		bloomToggle.isOn = graphicsOptions.GetBloom();
	}
	public void ChangeBloom()
	{
		graphicsOptions.SetBloom(bloomToggle.isOn);
		EventManager.TriggerEvent("optionsBloomValueChanged", bloomToggle.isOn);
	}
	private void SetReduceInputLagToggle()
	{
		// The model keeps this setting as a boolean. Only the handler below turns it into a frame
		// count.
		reduceInputLagToggle.isOn = graphicsOptions.GetMaxQueuedFrames();
	}
	public void ChangeReduceInputLag()
	{
		// Queues 1 frame when the toggle is on and 2 frames when it is off.
		if (reduceInputLagToggle.isOn)
		{
			QualitySettings.maxQueuedFrames = 1;
		}
		else
		{
			QualitySettings.maxQueuedFrames = 2;
		}
		graphicsOptions.SetMaxQueuedFrames(reduceInputLagToggle.isOn);
	}
	private void SetResolutionDropdown()
	{
		// Re-reads the list the display reports on every rebuild.
		screenResolutions = Screen.resolutions;
		resolutionDropdown.options.Clear();
		for (int i = 0; i < screenResolutions.Length; i++)
		{
			resolutionDropdown.options.Add(new Dropdown.OptionData
			{
				text = ResToString(screenResolutions[i])
			});
			// Entries are matched by their "W x H" text, so refresh rate is ignored. If several
			// entries share a size, the last one becomes the selected index.
			if (ResToString(screenResolutions[i]) == ResToString(Screen.currentResolution))
			{
				resolutionDropdown.value = i;
			}
		}
		resolutionDropdown.onValueChanged.AddListener(delegate
		{
			// Applies the chosen size in windowed mode, then restores the fullscreen state stored
			// in the model.
			Screen.SetResolution(screenResolutions[resolutionDropdown.value].width, screenResolutions[resolutionDropdown.value].height, false);
			Screen.fullScreen = graphicsOptions.GetFullscreenMode();
		});
		resolutionDropdown.RefreshShownValue();
	}
	private void SetQualityLevelDropdown()
	{
		qualityLevels = QualitySettings.names;
		qualityLevelDropdown.options.Clear();
		for (int i = 0; i < qualityLevels.Length; i++)
		{
			qualityLevelDropdown.options.Add(new Dropdown.OptionData
			{
				text = qualityLevels[i]
			});
		}
		// The model stores an index into QualitySettings.names.
		qualityLevelDropdown.value = graphicsOptions.GetQualityLevel();
		qualityLevelDropdown.onValueChanged.AddListener(delegate
		{
			// Passing false for applyExpensiveChanges defers costly changes such as anti-aliasing.
			QualitySettings.SetQualityLevel(qualityLevelDropdown.value, false);
			graphicsOptions.SetQualityLevel(qualityLevelDropdown.value);
		});
		qualityLevelDropdown.RefreshShownValue();
	}
	private void SetTextureQualityDropdown()
	{
		// The index equals masterTextureLimit. 0 is full-size textures, 1 is half and 2 is
		// quarter, so "Low" (index 2) gives quarter size.
		textureQualityLevels = new string[3] { "High", "Medium", "Low" };
		textureQualityDropdown.options.Clear();
		for (int i = 0; i < textureQualityLevels.Length; i++)
		{
			textureQualityDropdown.options.Add(new Dropdown.OptionData
			{
				text = textureQualityLevels[i]
			});
		}
		textureQualityDropdown.value = graphicsOptions.GetTextureResolution();
		textureQualityDropdown.onValueChanged.AddListener(delegate
		{
			QualitySettings.masterTextureLimit = textureQualityDropdown.value;
			graphicsOptions.SetTextureResolution(textureQualityDropdown.value);
		});
		textureQualityDropdown.RefreshShownValue();
	}
	private void SetShadowDropdown()
	{
		shadowQualityLevels = new string[3] { "High", "Low", "Off" };
		shadowQualityDropdown.options.Clear();
		for (int i = 0; i < shadowQualityLevels.Length; i++)
		{
			shadowQualityDropdown.options.Add(new Dropdown.OptionData
			{
				text = shadowQualityLevels[i]
			});
		}
		shadowQualityDropdown.value = graphicsOptions.GetShadowMode();
		shadowQualityDropdown.onValueChanged.AddListener(delegate
		{
			// Index 0 is All, 1 is HardOnly and 2 is Disable. Any other index is logged, but it is
			// still stored below.
			if (shadowQualityDropdown.value == 2)
			{
				QualitySettings.shadows = ShadowQuality.Disable;
			}
			else if (shadowQualityDropdown.value == 1)
			{
				QualitySettings.shadows = ShadowQuality.HardOnly;
			}
			else if (shadowQualityDropdown.value == 0)
			{
				QualitySettings.shadows = ShadowQuality.All;
			}
			else
			{
				Debug.Log("[SHADOWS] Something went wrong!");
			}
			graphicsOptions.SetShadowMode(shadowQualityDropdown.value);
		});
		shadowQualityDropdown.RefreshShownValue();
	}
	private void SetAntiAliasingDropdown()
	{
		antiAliasingLevels = new int[4] { 0, 2, 4, 8 };
		antiAliasingDropdown.options.Clear();
		for (int i = 0; i < antiAliasingLevels.Length; i++)
		{
			antiAliasingDropdown.options.Add(new Dropdown.OptionData
			{
				text = antiAliasingLevels[i].ToString()
			});
		}
		antiAliasingDropdown.value = graphicsOptions.GetAntiAliasing();
		antiAliasingDropdown.onValueChanged.AddListener(delegate
		{
			// For example, index 2 sets 4 samples while the model stores 2.
			QualitySettings.antiAliasing = antiAliasingLevels[antiAliasingDropdown.value];
			graphicsOptions.SetAntiAliasing(antiAliasingDropdown.value);
		});
		antiAliasingDropdown.RefreshShownValue();
	}
	public void BrighnessSliderChanged()
	{
		// Brightness belongs to OptionsModel. The event carries the raw slider value.
		gameOptions.SetBrightness(brightnessSlider.value);
		EventManager.TriggerEvent("optionsBrightnessValueChanged", brightnessSlider.value);
	}
	private string ResToString(Resolution res)
	{
		// For example, 1920 by 1080 gives "1920 x 1080". SetResolutionDropdown relies on this
		// exact text to find the current resolution.
		return res.width + " x " + res.height;
	}
	private void LoadFromModel()
	{
		// Rebuilds every dropdown from scratch, then sets the toggles and the brightness slider
		// from the models.
		SetResolutionDropdown();
		SetQualityLevelDropdown();
		SetTextureQualityDropdown();
		SetShadowDropdown();
		SetAntiAliasingDropdown();
		SetFullscreenToggle();
		SetVsyncToggle();
		SetSSAOToggle();
		SetAnisotropicToggle();
		SetBloomToggle();
		SetReduceInputLagToggle();
		brightnessSlider.value = gameOptions.GetBrightness();
	}
	public void ResetToDefault()
	{
		// The model resets its own graphics defaults. Brightness returns to 0, then everything is
		// saved and the controls are reloaded before the click sound plays.
		graphicsOptions.ResetGraphicsSettings();
		gameOptions.SetBrightness(0f);
		ModelManager.instance.SaveData();
		LoadFromModel();
		MenuSoundManager.PlayMenuSoundFX("menuButtonClicked");
	}
}
