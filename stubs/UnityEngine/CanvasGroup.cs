// Stand-in for the game engine's CanvasGroup: holds the group's alpha (kept within 0..1 as in the
// engine); drawing is not rebuilt.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        float groupAlpha = 1f;

        public float alpha
        {
            get { return groupAlpha; }
            set { groupAlpha = Mathf.Clamp01(value); }
        }
    }
}
