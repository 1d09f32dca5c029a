// Stand-in for the game engine's UI ScrollRect: holds the content RectTransform it scrolls (scrolling
// itself is done by the scripts that move the content).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }
}
