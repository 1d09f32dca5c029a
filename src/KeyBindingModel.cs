/*
 * Keeps, for each of four actions, a dictionary from input configuration name to KeyCode name. The
 * constructor and ResetAllKeybindings fill the defaults; setters write one entry and getters read
 * one. SetKeybindingsFromModel parses each name into a KeyCode and assigns it to that
 * configuration's axis in TeamUtility's InputManager. UpgradeModel merges an older save's entries
 * over the defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved keys of the rebindable actions, as KeyCode names per input configuration
/// ("KeyboardAndMouse", "Windows_Gamepad").
/// </summary>
[Serializable]
public class KeyBindingModel : SaveModel
{
   public const string ID = "KeyBindingModel";

   private const string KEYBOARD = "KeyboardAndMouse";
   private const string GAMEPAD = "Windows_Gamepad";

   private Dictionary<string, string> interactKeys;
   private Dictionary<string, string> jumpKeys;
   private Dictionary<string, string> crouchKeys;
   private Dictionary<string, string> pushToTalkKeys;

   public KeyBindingModel()
   {
      // A save whose version differs from this one goes through UpgradeModel in ModelManager.
      version = 1;

      ResetAllKeybindings();
   }

   public void ResetAllKeybindings()
   {
      // The same keys as the input settings (InputSettings.json).
      interactKeys = Keys("E", "JoystickButton2");
      // Keys builds new dictionaries, so a reset replaces every configuration, including any added
      // through a setter.
      jumpKeys = Keys("Space", "JoystickButton0");
      crouchKeys = Keys("LeftControl", "JoystickButton8");
      pushToTalkKeys = Keys("V", "JoystickButton5");
   }

   public void SetInteractKey(string config, string key)
   {
      // The indexer adds an unknown configuration or overwrites a known one; ApplyKeys later looks
      // up an axis configuration under that same name.
      interactKeys[config] = key;
   }

   public void SetJumpKey(string config, string key)
   {
      jumpKeys[config] = key;
   }

   public void SetCrouchKey(string config, string key)
   {
      crouchKeys[config] = key;
   }

   public void SetPushToTalkKey(string config, string key)
   {
      pushToTalkKeys[config] = key;
   }

   /// <summary>
   /// Returns null for a configuration the dictionary doesn't hold.
   /// </summary>
   public string GetSpecificInteractKey(string config)
   {
      return GetKey(interactKeys, config);
   }

   public string GetSpecificPushToTalkKey(string config)
   {
      return GetKey(pushToTalkKeys, config);
   }

   /// <summary>
   /// Sets the saved keys as the positive keys of the input manager's axes.
   /// </summary>
   public void SetKeybindingsFromModel()
   {
      // These axis names must match the input manager's axes exactly, "Push-To-Talk" included.
      ApplyKeys(interactKeys, "Interact");
      ApplyKeys(jumpKeys, "Jump");
      ApplyKeys(crouchKeys, "Crouch");
      ApplyKeys(pushToTalkKeys, "Push-To-Talk");
   }

   public override void UpgradeModel(SaveModel oldVersion)
   {
      KeyBindingModel old = (KeyBindingModel)oldVersion;
      CopyKeys(old.interactKeys, interactKeys);
      CopyKeys(old.jumpKeys, jumpKeys);
      CopyKeys(old.crouchKeys, crouchKeys);
      CopyKeys(old.pushToTalkKeys, pushToTalkKeys);
   }

   private static Dictionary<string, string> Keys(string keyboardKey, string gamepadKey)
   {
      Dictionary<string, string> keys = new Dictionary<string, string>();
      keys[KEYBOARD] = keyboardKey;
      keys[GAMEPAD] = gamepadKey;
      return keys;
   }

   private static string GetKey(Dictionary<string, string> keys, string config)
   {
      string key;
      keys.TryGetValue(config, out key);
      return key;
   }

   private static void ApplyKeys(Dictionary<string, string> keys, string axisName)
   {
      foreach (KeyValuePair<string, string> entry in keys)
      {
         KeyCode key;
         // With this overload Enum.TryParse matches case, so "JoystickButton2" parses but
         // "joystickbutton2" doesn't; an unparsable entry is logged and skipped, and the other
         // entries are still applied.
         if (!Enum.TryParse(entry.Value, out key))
         {
            Debug.LogError("[KeyBindingModel] Unknown key " + entry.Value + " for " + axisName + " in " + entry.Key);
            continue;
         }
         TeamUtility.IO.InputManager.GetAxisConfiguration(entry.Key, axisName).positive = key;
      }
   }

   /// <summary>
   /// An older save may lack a dictionary or a configuration; those keep their defaults.
   /// </summary>
   private static void CopyKeys(Dictionary<string, string> from, Dictionary<string, string> to)
   {
      if (from == null)
      {
         return;
      }
      foreach (KeyValuePair<string, string> entry in from)
      {
         // Entries from the save overwrite or add, and configurations missing from it keep their
         // defaults. For example, a save holding only KeyboardAndMouse "F" for interact yields F
         // on the keyboard and JoystickButton2 on the gamepad.
         to[entry.Key] = entry.Value;
      }
   }
}
