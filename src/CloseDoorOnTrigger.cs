/*
 * On the first player entry, it raises a close event and then a lock event for each listed door,
 * keyed by the door's Photon view id; later entries do nothing.
 */
using UnityEngine;

public class CloseDoorOnTrigger : MonoBehaviour {

	public DoorView[] doorsToClose;
	private bool doorsClosed;

	private void OnTriggerEnter(Collider other)
	{
		if (!doorsClosed)
		{
			if (other.gameObject.tag == "Player")
			{
				doorsClosed = true;

				foreach(DoorView doorView in doorsToClose) {
					// Null entries in the array are skipped, and the remaining doors are still
					// handled.
					if (doorView != null)
					{
						EventManager.TriggerEvent("INTERACTION_DOOR_CLOSE", doorView.photonView.viewID);
						EventManager.TriggerEvent("INTERACTION_DOOR_LOCK", doorView.photonView.viewID);
					}
				}
			}
		}
	}
}
