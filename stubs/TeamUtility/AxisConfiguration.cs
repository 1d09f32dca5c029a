// Stand-in for the TeamUtility.IO input manager asset: one named axis or button of a configuration.
using UnityEngine;

namespace TeamUtility.IO
{
    public class AxisConfiguration
    {
        // Set by the rebinding code and the options; read each frame.
        public KeyCode positive = KeyCode.None;
        public KeyCode negative = KeyCode.None;
        public float sensitivity = 1.0f;
        public bool invert;

        // Set from the settings file.
        internal string name;
        internal AxisKind kind;
        internal string rawAxis;

        internal bool GetButton()
        {
            return positive != KeyCode.None && UnityEngine.Input.GetKey(positive);
        }

        internal bool GetButtonDown()
        {
            return positive != KeyCode.None && UnityEngine.Input.GetKeyDown(positive);
        }

        internal bool GetButtonUp()
        {
            return positive != KeyCode.None && UnityEngine.Input.GetKeyUp(positive);
        }

        internal float GetAxis()
        {
            float value;
            if (kind == AxisKind.AnalogAxis)
            {
                // Raw engine axis scaled by the sensitivity.
                value = string.IsNullOrEmpty(rawAxis) ? 0.0f : UnityEngine.Input.GetAxisRaw(rawAxis) * sensitivity;
            }
            else
            {
                // Keys give -1, 0 or 1.
                value = 0.0f;
                if (GetButton())
                {
                    value += 1.0f;
                }
                if (kind == AxisKind.DigitalAxis && negative != KeyCode.None && UnityEngine.Input.GetKey(negative))
                {
                    value -= 1.0f;
                }
            }
            return invert ? -value : value;
        }
    }
}
