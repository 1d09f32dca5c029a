/*
 * The first time the local player enters, it hides the mesh renderer of every ghost object and
 * then disables this component.
 */
using UnityEngine;

public class GhostObjectCleaner : MonoBehaviour
{

    public GameObject[] ghostObjects;
    bool triggered;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag != "Player" || triggered)
        {
            return;
        }

        // Only the local player's own object triggers the hiding, so other players' objects leave
        // the scene unchanged.
        if (other.gameObject.GetComponent<PhotonView>().isMine)
        {
            triggered = true;
            DisableObjects();
        }
    }    

    void DisableObjects()
    {
        foreach (GameObject obj in ghostObjects)
        {
            // Each entry must have a MeshRenderer; the object stays active and only stops drawing.
            obj.GetComponent<MeshRenderer>().enabled = false;
        }
        // Unity still sends trigger events to disabled scripts, so the triggered flag is what
        // stops a repeat.
        enabled = false;
    }
}
