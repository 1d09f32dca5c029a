// Stand-in for the game engine's UI controls: Selectable (interactable), Button (onClick), Toggle (isOn)
// and Slider (value between minValue and maxValue). They hold their state and, as in the engine, raise
// onValueChanged when a setter changes the value. Pointer and gamepad input is not read: a test clicks a
// button with onClick.Invoke() and moves a control through its setter.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    [RequireComponent(typeof(RectTransform))]
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool on;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float current;
        float min;
        float max = 1f;

        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return current; }
            set { Set(value); }
        }

        /// <summary>Moving a bound past the value clamps the value (and raises onValueChanged).</summary>
        public float minValue
        {
            get { return min; }
            set
            {
                min = value;
                Set(current);
            }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                Set(current);
            }
        }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, min, max);
            if (clamped == current) return;
            current = clamped;
            onValueChanged.Invoke(current);
        }
    }
}
