/*
 * Turns a Unity joystick button name into a short gamepad label. Buttons 0–9 map to the same label
 * whether they are named "Joystick1ButtonN" or "JoystickButtonN". For example, "JoystickButton4"
 * gives "LB".
 */
using System.Collections.Generic;
public static class ControllerButtonTranslator
{
	public static string TranslateButton(string joystickButton)
	{
		// The table and dictionary are rebuilt on every call. Each first entry must be unique,
		// because Dictionary.Add throws on a duplicate key.
		string[][] buttonPairs = new string[20][]
		{
			new string[2] { "Joystick1Button0", "A" },
			new string[2] { "Joystick1Button1", "B" },
			new string[2] { "Joystick1Button2", "X" },
			new string[2] { "Joystick1Button3", "Y" },
			new string[2] { "Joystick1Button4", "LB" },
			new string[2] { "Joystick1Button5", "RB" },
			new string[2] { "Joystick1Button6", "Back" },
			new string[2] { "Joystick1Button7", "Start" },
			new string[2] { "Joystick1Button8", "LS Click" },
			new string[2] { "Joystick1Button9", "RS Click" },
			new string[2] { "JoystickButton0", "A" },
			new string[2] { "JoystickButton1", "B" },
			new string[2] { "JoystickButton2", "X" },
			new string[2] { "JoystickButton3", "Y" },
			new string[2] { "JoystickButton4", "LB" },
			new string[2] { "JoystickButton5", "RB" },
			new string[2] { "JoystickButton6", "Back" },
			new string[2] { "JoystickButton7", "Start" },
			new string[2] { "JoystickButton8", "LS Click" },
			new string[2] { "JoystickButton9", "RS Click" }
		};
		string label = null;
		Dictionary<string, string> labels = new Dictionary<string, string>();
		foreach (string[] pair in buttonPairs)
		{
			labels.Add(pair[0], pair[1]);
		}
		// The lookup is exact and case-sensitive. Any name not in the table, such as
		// "Joystick2Button0", returns "Unknown key".
		if (!labels.TryGetValue(joystickButton, out label))
		{
			return "Unknown key";
		}
		return label;
	}
}
