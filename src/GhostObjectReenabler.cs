/*
 * The first time the local player enters, it shows the mesh renderer of every listed object again
 * and then disables itself.
 */
using UnityEngine;

public class GhostObjectReenabler : MonoBehaviour
{ // opposite of GhostObjectCleaner

    public GameObject[] ghostObjects;
    private bool triggered;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag != "Player" || triggered)
        {
            return;
        }

        // Non-local player objects pass the tag check but are ignored here, so the triggered flag
        // stays free for the local player.
        if (other.gameObject.GetComponent<PhotonView>().isMine)
        {
            triggered = true;
            EnableObjects();
        }
    }

    private void EnableObjects()
    {
        foreach (var obj in ghostObjects)
        {
            obj.GetComponent<MeshRenderer>().enabled = true;
        }
        // The triggered flag, not this disable, stops further runs, because trigger events still
        // reach disabled scripts.
        enabled = false;
    }
}
