/*
 * Gives the water puzzle a soundtrack controller that subscribes to no events of its own.
 */
namespace Assets.Scripts.Managers.SoundtrackManagement
{
    public class WaterPuzzleSoundtrackController : BaseSoundtrackController
    {
        protected override void RegisterListeners()
        {}

        protected override void RemoveListeners()
        {}
    }
}
