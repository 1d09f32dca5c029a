// Stand-in for the Standard Assets image effect Bloom: a plain component, switched on and off
// through enabled (nothing is rendered).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour
    {
    }
}
