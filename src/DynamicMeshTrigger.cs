/*
 * When a Player-tagged collider owned by the local client enters, raises TOGGLE_MESH_AREAS with
 * this trigger's area list, so each client reacts only to its own player.
 */
using UnityEngine;

public class DynamicMeshTrigger : MonoBehaviour
{
    [Header("Areas not specified in this list will automatically be disabled if active.")]
    public DynamicMeshArea[] areasToEnable;
    

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Player" && collider.GetComponent<PhotonView>().ownerId == PhotonNetwork.player.ID)
        {
            EventManager.TriggerEvent(DynamicMeshEventTypes.TOGGLE_MESH_AREAS, areasToEnable);
        }
    }
}
