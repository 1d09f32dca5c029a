/*
 * Sets this nameplate's material to the one sent with the SET_DOOR_MATERIAL event when a solution
 * is chosen.
 */
using Assets.Scripts.Managers.EventManager;
using UnityEngine;

public class WaterDoorNameplateView : MonoBehaviour
{
    public MeshRenderer namePlateMaterial;

    private void Start()
    {
        EventManager.StartListening(WaterEventTypes.SET_DOOR_MATERIAL, SetUpDoor);
    }

    private void OnDestroy()
    {
        EventManager.StopListening(WaterEventTypes.SET_DOOR_MATERIAL, SetUpDoor);
    }

    private void SetUpDoor(object[] material)
    {
        // The first argument must be a Material, or the cast throws.
        namePlateMaterial.material = (Material)material[0];
    }
}
