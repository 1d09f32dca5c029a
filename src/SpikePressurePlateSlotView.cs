/*
 * A pressure plate slot that reports a player stepping on it by sending its own and the player's
 * PhotonView IDs, and that raises its spikes with an animation trigger and a sound when told to.
 */
using UnityEngine;

public class SpikePressurePlateSlotView : Photon.PunBehaviour {

    public int slotID;
    public GameObject spikes;

    private Animator spikeAnimator;

    void Start() {
        spikeAnimator = spikes.GetComponent<Animator>();		
    }
	
	public void RaiseSpikes() {
		spikeAnimator.SetTrigger("Raise");
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.RAISE_SPIKES, transform.position);
	}
	
	void OnTriggerEnter(Collider collider) {
		if(collider.gameObject.tag == "Player") {
			// Expects the entering player object to carry a PhotonView.
			EventManager.TriggerEvent("SPIKE_PUZZLE_PLAYER_STEPPED_ON_SPIKE_PRESSURE_PLATE", photonView.viewID, collider.gameObject.GetComponent<PhotonView>().viewID);
		}
	}
}
