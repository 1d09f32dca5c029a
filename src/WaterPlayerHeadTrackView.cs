/*
 * Reports player feet and heads entering this trigger, with the player's owner id and whether this
 * collider counts as underwater.
 */
using Assets.Scripts.Managers.EventManager;
using UnityEngine;

public class WaterPlayerHeadTrackView : MonoBehaviour
{
    public bool underWaterCollider;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerFeet")
        {
            EventManager.TriggerEvent(WaterEventTypes.PLAYER_IN_WATER, other.transform.parent.GetComponent<PhotonView>().ownerId, underWaterCollider);
        }
        if (other.gameObject.tag == "PlayerHead")
        {
            // The argument order is the reverse of the feet event: the flag comes first and the id
            // second, which is how OnPlayerHeadInWater reads them.
            EventManager.TriggerEvent(WaterEventTypes.PLAYER_HEAD_IN_WATER, underWaterCollider, other.transform.parent.GetComponent<PhotonView>().ownerId);
        }
    }
}
