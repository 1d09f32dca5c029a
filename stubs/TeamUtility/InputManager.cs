// Stand-in for the TeamUtility.IO input manager asset: named configurations of axes and buttons
// read from the engine's input, key scans for rebinding, and switching player one's configuration
// to the device last used.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TeamUtility.IO
{
    public static class InputManager
    {
        // A joystick axis counts as used past this.
        private const float JoystickDeadZone = 0.2f;

        private class KeyScan
        {
            public KeyScanHandler handler;
            public KeyCode[] keys;
            public KeyCode[] cancelKeys;
            public object[] userData;
            public float startTime;
            public float? timeout;
        }

        private static bool loaded;
        private static Dictionary<string, InputConfiguration> configurations;
        private static InputConfiguration playerOne;
        private static KeyScan scan;

        // Device detection state: key lists by device and the analog axes seen last frame.
        private static KeyCode[] keyboardKeys;
        private static KeyCode[] joystickKeys;
        private static Dictionary<string, InputDevice> analogAxes;
        private static Dictionary<string, float> lastAxisValues;
        private static Vector3 lastMousePosition;

        public static InputConfiguration PlayerOneConfiguration
        {
            get
            {
                EnsureLoaded();
                return playerOne;
            }
        }

        public static bool IsScanning
        {
            get
            {
                EnsureLoaded();
                return scan != null;
            }
        }

        /// <summary>
        /// The playerID argument is ignored and player one's configuration always comes back,
        /// unlike the asset, where each player has a configuration of its own.
        /// </summary>
        public static InputConfiguration GetInputConfiguration(PlayerID playerID)
        {
            EnsureLoaded();
            return playerOne;
        }

        public static AxisConfiguration GetAxisConfiguration(string inputConfigName, string axisName)
        {
            EnsureLoaded();
            InputConfiguration configuration;
            if (!configurations.TryGetValue(inputConfigName, out configuration))
            {
                Debug.LogError("InputManager: no input configuration named '" + inputConfigName + "'");
                return null;
            }
            AxisConfiguration axis = configuration.GetAxis(axisName);
            if (axis == null)
            {
                Debug.LogError("InputManager: no axis '" + axisName + "' in '" + inputConfigName + "'");
            }
            return axis;
        }

        public static float GetAxis(string name, PlayerID playerID = PlayerID.One)
        {
            AxisConfiguration axis = FindAxis(name, playerID);
            return axis == null ? 0.0f : axis.GetAxis();
        }

        public static bool GetButton(string name, PlayerID playerID = PlayerID.One)
        {
            AxisConfiguration axis = FindAxis(name, playerID);
            return axis != null && axis.GetButton();
        }

        public static bool GetButtonDown(string name, PlayerID playerID = PlayerID.One)
        {
            AxisConfiguration axis = FindAxis(name, playerID);
            return axis != null && axis.GetButtonDown();
        }

        public static bool GetButtonUp(string name, PlayerID playerID = PlayerID.One)
        {
            AxisConfiguration axis = FindAxis(name, playerID);
            return axis != null && axis.GetButtonUp();
        }

        public static bool GetMouseButtonDown(int button)
        {
            return UnityEngine.Input.GetKeyDown(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return UnityEngine.Input.GetKeyUp(MouseKey(button));
        }

        // Scans keyboard keys and mouse buttons; the first one pressed goes to the handler.
        public static void StartKeyboardButtonScan(KeyScanHandler scanHandler, float? timeout, KeyCode[] cancelScanKeys, object[] userData = null)
        {
            EnsureLoaded();
            StartScan(scanHandler, keyboardKeys, timeout, cancelScanKeys, userData);
        }

        // Scans joystick buttons, of one joystick (numbered as in the KeyCode names) or of any.
        public static void StartJoystickButtonScan(KeyScanHandler scanHandler, int? joystick, float? timeout, KeyCode[] cancelScanKeys, object[] userData = null)
        {
            EnsureLoaded();
            KeyCode[] keys = joystickKeys;
            if (joystick.HasValue)
            {
                string prefix = "Joystick" + joystick.Value + "Button";
                keys = Array.FindAll(joystickKeys, key => key.ToString().StartsWith(prefix, StringComparison.Ordinal));
            }
            StartScan(scanHandler, keys, timeout, cancelScanKeys, userData);
        }

        private static void StartScan(KeyScanHandler scanHandler, KeyCode[] keys, float? timeout, KeyCode[] cancelScanKeys, object[] userData)
        {
            if (scan != null)
            {
                Debug.LogWarning("InputManager: a key scan is already running");
                return;
            }
            scan = new KeyScan();
            scan.handler = scanHandler;
            scan.keys = keys;
            scan.cancelKeys = cancelScanKeys ?? new KeyCode[0];
            scan.userData = userData;
            scan.startTime = Time.unscaledTime;
            scan.timeout = timeout;
        }

        private static AxisConfiguration FindAxis(string name, PlayerID playerID)
        {
            InputConfiguration configuration = GetInputConfiguration(playerID);
            AxisConfiguration axis = configuration.GetAxis(name);
            if (axis == null)
            {
                Debug.LogError("InputManager: no axis '" + name + "' in '" + configuration.name + "'");
            }
            return axis;
        }

        private static KeyCode MouseKey(int button)
        {
            return KeyCode.Mouse0 + button;
        }

        // Loads the settings on first use and hooks into the frame loop.
        private static void EnsureLoaded()
        {
            if (loaded)
            {
                return;
            }

            string playerOneName;
            List<InputConfiguration> list = InputSettingsFile.Load(out playerOneName);
            configurations = new Dictionary<string, InputConfiguration>();
            analogAxes = new Dictionary<string, InputDevice>();
            foreach (InputConfiguration configuration in list)
            {
                configurations.Add(configuration.name, configuration);
                foreach (AxisConfiguration axis in configuration.axes.Values)
                {
                    if (axis.kind == AxisKind.AnalogAxis && !string.IsNullOrEmpty(axis.rawAxis))
                    {
                        analogAxes[axis.rawAxis] = configuration.device;
                    }
                }
            }
            playerOne = configurations[playerOneName];

            List<KeyCode> keyboard = new List<KeyCode>();
            List<KeyCode> joystick = new List<KeyCode>();
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (key == KeyCode.None)
                {
                    continue;
                }
                if (key.ToString().StartsWith("Joystick", StringComparison.Ordinal))
                {
                    joystick.Add(key);
                }
                else
                {
                    keyboard.Add(key);
                }
            }
            keyboardKeys = keyboard.ToArray();
            joystickKeys = joystick.ToArray();

            lastAxisValues = new Dictionary<string, float>();
            lastMousePosition = UnityEngine.Input.mousePosition;
            scan = null;
            loaded = true;

            EngineLoop.BeforeUpdate -= OnBeforeUpdate;
            EngineLoop.BeforeUpdate += OnBeforeUpdate;
            EngineLoop.Resetting -= OnResetting;
            EngineLoop.Resetting += OnResetting;

            // Loaded mid-frame: this frame's input still picks the device.
            DetectDevice();
        }

        private static void OnResetting()
        {
            EngineLoop.BeforeUpdate -= OnBeforeUpdate;
            loaded = false;
            configurations = null;
            playerOne = null;
            scan = null;
            lastAxisValues = null;
        }

        private static void OnBeforeUpdate()
        {
            bool wasScanning = scan != null;
            if (wasScanning)
            {
                UpdateScan();
            }
            // A scan owns the input: no device switch while it runs.
            if (!wasScanning)
            {
                DetectDevice();
            }
        }

        private static void UpdateScan()
        {
            foreach (KeyCode key in scan.cancelKeys)
            {
                if (UnityEngine.Input.GetKeyDown(key))
                {
                    EndScan(KeyCode.None);
                    return;
                }
            }
            foreach (KeyCode key in scan.keys)
            {
                if (UnityEngine.Input.GetKeyDown(key))
                {
                    KeyScan current = scan;
                    scan = null;
                    // The handler returns false to keep scanning.
                    if (!current.handler(key, current.userData) && scan == null)
                    {
                        scan = current;
                    }
                    return;
                }
            }
            if (scan.timeout.HasValue && Time.unscaledTime - scan.startTime >= scan.timeout.Value)
            {
                EndScan(KeyCode.None);
            }
        }

        private static void EndScan(KeyCode key)
        {
            KeyScan current = scan;
            scan = null;
            current.handler(key, current.userData);
        }

        // Switches player one to the configuration of the device used this frame.
        private static void DetectDevice()
        {
            bool keyboardUsed = false;
            bool joystickUsed = false;

            foreach (KeyCode key in joystickKeys)
            {
                if (UnityEngine.Input.GetKeyDown(key))
                {
                    joystickUsed = true;
                    break;
                }
            }
            foreach (KeyCode key in keyboardKeys)
            {
                if (UnityEngine.Input.GetKeyDown(key))
                {
                    keyboardUsed = true;
                    break;
                }
            }

            // An analog axis counts when it moves past the dead zone (any movement for the mouse).
            foreach (KeyValuePair<string, InputDevice> axis in analogAxes)
            {
                float value = UnityEngine.Input.GetAxisRaw(axis.Key);
                float last;
                lastAxisValues.TryGetValue(axis.Key, out last);
                lastAxisValues[axis.Key] = value;
                float deadZone = axis.Value == InputDevice.Joystick ? JoystickDeadZone : 0.0f;
                if (value != last && Mathf.Abs(value) > deadZone)
                {
                    if (axis.Value == InputDevice.Joystick)
                    {
                        joystickUsed = true;
                    }
                    else
                    {
                        keyboardUsed = true;
                    }
                }
            }

            Vector3 mousePosition = UnityEngine.Input.mousePosition;
            if (mousePosition.x != lastMousePosition.x || mousePosition.y != lastMousePosition.y)
            {
                keyboardUsed = true;
            }
            lastMousePosition = mousePosition;

            if (joystickUsed)
            {
                SwitchTo(InputDevice.Joystick);
            }
            else if (keyboardUsed)
            {
                SwitchTo(InputDevice.KeyboardAndMouse);
            }
        }

        private static void SwitchTo(InputDevice device)
        {
            if (playerOne.device == device)
            {
                return;
            }
            foreach (InputConfiguration configuration in configurations.Values)
            {
                if (configuration.device == device)
                {
                    playerOne = configuration;
                    return;
                }
            }
        }
    }
}
