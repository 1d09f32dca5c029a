// Stand-in for the TeamUtility.IO input manager asset: the small types its callers name.
using UnityEngine;

namespace TeamUtility.IO
{
    // Players that own an input configuration; the game only has player one.
    public enum PlayerID
    {
        One
    }

    // The kind of device a configuration is read from; switching follows the device last used.
    public enum InputDevice
    {
        KeyboardAndMouse,
        Joystick
    }

    // Called by a key scan with the key caught (KeyCode.None on timeout or cancel);
    // returning true ends the scan.
    public delegate bool KeyScanHandler(KeyCode key, object[] userData);

    // How an axis is read: a held key, a pair of keys, or a raw analog axis of the engine.
    internal enum AxisKind
    {
        Button,
        DigitalAxis,
        AnalogAxis
    }
}
