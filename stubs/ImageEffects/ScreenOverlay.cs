// Stand-in for the Standard Assets image effect ScreenOverlay: a plain component holding the
// values set on it (nothing is rendered).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenOverlay : MonoBehaviour
    {
        public float intensity;
    }
}
