// Stand-in for the game engine's RectTransform: the Transform of a UI object. Adding one (directly, by a
// UI component's RequireComponent, or with new GameObject(name, typeof(RectTransform))) puts it in the
// place of the plain Transform, as the engine does. The layout is the engine's default one: anchors
// together at the parent's centre and the pivot at the centre, so anchoredPosition is the local x/y
// position and rect is sizeDelta around the pivot. Canvas layout is not rebuilt.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
