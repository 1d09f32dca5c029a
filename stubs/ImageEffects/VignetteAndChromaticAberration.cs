// Stand-in for the Standard Assets image effect VignetteAndChromaticAberration: a plain component
// holding the values set on it (nothing is rendered).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
        public float blur;
    }
}
