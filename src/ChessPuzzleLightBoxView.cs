/*
 * Hides the light box while a Player-tagged collider is inside the trigger, and shows it on exit.
 */
using UnityEngine;

public class ChessPuzzleLightBoxView : MonoBehaviour
{
	public GameObject lightBox;
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player") {
			lightBox.SetActive(false);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if(other.gameObject.tag == "Player") {
			lightBox.SetActive(true);
		}
	}
}
