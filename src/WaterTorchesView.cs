/*
 * Puts the torch lights and particles out, once and for good, when an underwater collider reaches
 * them.
 */
using Assets.Scripts.Managers.EventManager;
using UnityEngine;

public class WaterTorchesView : MonoBehaviour
{
    public GameObject[] lightAndParticles;

    private bool isOn = true;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "underWater")
        {
            if (isOn)
            {
                // A tagged object without WaterPlayerHeadTrackView would throw here.
                if (other.gameObject.GetComponent<WaterPlayerHeadTrackView>().underWaterCollider)
                {
                    isOn = false;
                    foreach (GameObject go in lightAndParticles)
                    {
                        go.SetActive(false);
                    }
                }
            }
        }
    }
}
