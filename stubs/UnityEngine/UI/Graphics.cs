// Stand-in for the game engine's UI graphics: Graphic (colour, RectTransform), Text, Image and RawImage.
// They hold what is set on them (text, colour, sprite, texture); drawing is not rebuilt.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Text : Graphic
    {
        string shown = "";

        public string text
        {
            get { return shown; }
            set { shown = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}
