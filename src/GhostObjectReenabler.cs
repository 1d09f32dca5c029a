/// <summary>
/// Shows the listed meshes again on this client the first time the local player enters, then
/// switches itself off.
/// </summary>
public class GhostObjectReenabler : UnityEngine.MonoBehaviour
{ // opposite of GhostObjectCleaner

    public UnityEngine.GameObject[] ghostObjects;
    private bool triggered;

    private void OnTriggerEnter(UnityEngine.Collider other)
    {
        if (other.gameObject.tag != "Player" || this.triggered)
        {
            return;
        }

        // Remote players are ignored, so each client handles this for itself.
        if (other.gameObject.GetComponent<PhotonView>().isMine)
        {
            this.triggered = true;
            this.EnableObjects();
        }
    }

    private void EnableObjects()
    {
        foreach (var obj in this.ghostObjects)
        {
            obj.GetComponent<UnityEngine.MeshRenderer>().enabled = true;
        }
        this.enabled = false;
    }
}
