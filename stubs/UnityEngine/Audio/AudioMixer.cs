// Stand-in for the game engine's UnityEngine.Audio namespace (audio mixers): only the mixer group type,
// which gives the namespace the scripts import a member; mixing is not rebuilt.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
