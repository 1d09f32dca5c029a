/*
 * Stores player settings as a serializable save model: look and controller sensitivity and
 * inversion, crouch mode, field of view, volumes, brightness and microphone choices. The
 * constructor fills in defaults, and the getters and setters pass values through unchanged, except
 * that voice chat volume is clamped when it is read. UpgradeModel copies every setting from an
 * older saved instance, replacing the defaults.
 */
using UnityEngine;
using System;

[System.Serializable]
public class OptionsModel : SaveModel
{
   public const string ID = "OptionsModel";

   private float mouseSensitivity;
   private bool mouseYInverted;
   private float controllerSensitivity;
   private bool controllerYInverted;
   private bool holdToCrouch;
   private float fieldOfView;
   private float musicVolume;
   private float soundFXVolume;
   private float voiceChatVolume;
   private float brightness;
   private bool showMicrophoneDetectionMessage;
   private string microphoneDevice;

   public OptionsModel()
   {
      version = 1;

      // These defaults stay in place only for a fresh model; UpgradeModel overwrites all twelve
      // settings.
      mouseSensitivity = 0.55f;
      mouseYInverted = false;
      controllerSensitivity = 5.0f;
      controllerYInverted = false;
      holdToCrouch = false;
      fieldOfView = 75.0f;
      musicVolume = 0.25f;
      soundFXVolume = 0.25f;
      voiceChatVolume = 0.7f;
      brightness = 0.0f;
      showMicrophoneDetectionMessage = false;
      microphoneDevice = "";
    }

   public float GetMouseSensitivity()
   {
      return mouseSensitivity;
   }

   public bool GetMouseYInverted()
   {
      return mouseYInverted;
   }

   public float GetControllerSensitivity()
   {
      return controllerSensitivity;
   }

   public bool GetControllerYInverted()
   {
      return controllerYInverted;
   }

   public bool GetHoldToCrouch()
   {
      return holdToCrouch;
   }

   public float GetFieldOfView()
   {
      return fieldOfView;
   }

   public float GetMusicVolume()
   {
      return musicVolume;
   }

   public float GetVoiceChatVolume()
   {
      // Clamping happens on read, not on write, so the stored value can fall outside the range.
      // For example, after SetVoiceChatVolume(1.0f) the field holds 1.0, but this returns 0.7; a
      // value of -0.2 reads back as 0. The default of 0.7 sits exactly at the upper bound.
      return Mathf.Clamp(voiceChatVolume, 0.0f, 0.7f);
   }

   public float GetSoundFXVolume()
   {
      return soundFXVolume;
   }

    public float GetBrightness()
   {
      return brightness;
   }

    public bool GetMicMessageShow()
    {
        return showMicrophoneDetectionMessage;
    }

    public string GetMicDevice()
    {
        return microphoneDevice;
    }

   public void SetMouseSensitivity(float value)
   {
      mouseSensitivity = value;
   }

   public void SetMouseYInverted(bool value)
   {
      mouseYInverted = value;
   }

   public void SetControllerSensitivity(float value)
   {
      controllerSensitivity = value;
   }

   public void SetControllerYInverted(bool value)
   {
      controllerYInverted = value;
   }

   public void SetHoldToCrouch(bool value)
   {
      holdToCrouch = value;
   }

   public void SetFieldOfView(float value)
   {
      fieldOfView = value;
   }

   public void SetMusicVolume(float value)
   {
      musicVolume = value;
   }

   public void SetVoiceChatVolume(float value)
   {
      voiceChatVolume = value;
   }

   public void SetSoundFXVolume(float value)
   {
      soundFXVolume = value;
   }

   public void SetBrightness(float value)
   {
      brightness = value;
   }

    public void SetMicMessageShow(bool value)
    {
        showMicrophoneDetectionMessage = value;
    }

    public void SetMicDevice(string value)
    {
        microphoneDevice = value;
    }

   /// <summary>
   /// Throws InvalidCastException if oldVersion is not an OptionsModel. The version field is not
   /// assigned here, so it keeps the value the constructor set.
   /// </summary>
   public override void UpgradeModel(SaveModel oldVersion)
   {
      mouseSensitivity = ((OptionsModel)(oldVersion)).GetMouseSensitivity();
      mouseYInverted = ((OptionsModel)(oldVersion)).GetMouseYInverted();
      controllerSensitivity = ((OptionsModel)(oldVersion)).GetControllerSensitivity();
      controllerYInverted = ((OptionsModel)(oldVersion)).GetControllerYInverted();
      fieldOfView = ((OptionsModel)(oldVersion)).GetFieldOfView();
      musicVolume = ((OptionsModel)(oldVersion)).GetMusicVolume();
      // Because this reads through the clamping getter, an old stored value of 0.9 becomes 0.7 in
      // the upgraded model.
      voiceChatVolume = ((OptionsModel)(oldVersion)).GetVoiceChatVolume();
      soundFXVolume = ((OptionsModel)(oldVersion)).GetSoundFXVolume();
      holdToCrouch = ((OptionsModel)(oldVersion)).GetHoldToCrouch();
      brightness = ((OptionsModel)(oldVersion)).GetBrightness();
      showMicrophoneDetectionMessage = ((OptionsModel)(oldVersion)).GetMicMessageShow();
      microphoneDevice = ((OptionsModel)(oldVersion)).GetMicDevice();
   }
}
