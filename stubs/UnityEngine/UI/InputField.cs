// Stand-in for the game engine's UI InputField: holds its text; setting a different text raises
// onValueChanged, as in the engine. Typing and the caret are not rebuilt: a test sets text.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string content = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return content; }
            set
            {
                string v = value ?? "";
                if (v == content) return;
                content = v;
                onValueChanged.Invoke(content);
            }
        }
    }
}
