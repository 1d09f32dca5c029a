// Stand-in for the game engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin) used by the
// debug overlays' OnGUI: the drawing calls draw nothing and buttons are never pressed. The default skin
// has a box style and no custom styles.
namespace UnityEngine
{
    public class GUIStyle
    {
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    public static class GUI
    {
        static GUISkin current;

        static GUI()
        {
            EngineLoop.Resetting += () => current = null;
        }

        public static GUISkin skin
        {
            get
            {
                if (current == null) current = new GUISkin { name = "Default" };
                return current;
            }
            set { current = value; }
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text)
        {
        }

        public static void Label(string text, GUIStyle style)
        {
        }

        public static bool Button(string text)
        {
            return false;
        }
    }
}
