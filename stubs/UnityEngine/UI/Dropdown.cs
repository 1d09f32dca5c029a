// Stand-in for the game engine's UI Dropdown: a list of options, the selected index and the caption
// Text that shows the selected option. As in the engine, setting value clamps it to the options, shows
// it in the caption and raises onValueChanged if it changed (nothing happens while there are no options).
// The pop-up list is not rebuilt.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        readonly List<OptionData> optionList = new List<OptionData>();
        int selected;

        /// <summary>The Text showing the selected option (a child in a scene; assigned by the builder).</summary>
        public Text captionText;

        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return optionList; }
        }

        public int value
        {
            get { return selected; }
            set
            {
                if (value == selected || optionList.Count == 0) return;
                selected = Mathf.Clamp(value, 0, optionList.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(selected);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText == null) return;
            OptionData data = optionList.Count > 0 ? optionList[Mathf.Clamp(selected, 0, optionList.Count - 1)] : null;
            captionText.text = data != null && data.text != null ? data.text : "";
        }
    }
}
