using UnityEngine;

public class HieroglyphSlabPickup : BasePickup
{
    public float resetTimeOnDrop = 2;
    private Material material;
    public void Start()
    {
        useIndicator = "Pickup";
        interactionDistance = 2;

        material = GetComponent<MeshRenderer>().material;
    }

    public override void OnInteraction(int playerPhotonId)
    {
        base.OnInteraction(playerPhotonId);
    }

    protected override void OnPickedUp()
    {
        CancelInvoke("ResetSlab");
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.PICKUP_ITEM, transform.position);
    }

    /// <summary>
    /// The slab falls under physics, then after resetTimeOnDrop seconds it is frozen and returned
    /// to its start position and slot state, unless it is picked up again before then.
    /// </summary>
    public override void OnItemDropped()
    {
        GetComponent<Rigidbody>().isKinematic = false;
        Invoke("ResetSlab", resetTimeOnDrop);
    }

    private void ResetSlab()
    {
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<HieroglyphSlabModel>().ResetSingleSlab();
        GetComponent<HieroglyphSlabView>().ResetSingleSlab();
    }

    public override void OnPointedAt()
    {
        // A faint emission shows the slab is targeted, and OnPointedAtLeave clears it.
        material.SetColor("_EmissionColor", new Color(0.075f, 0.075f, 0.075f));
    }

    public override void OnPointedAtLeave()
    {
        material.SetColor("_EmissionColor", new Color(0, 0, 0));
    }
}
