/*
 * Turns dirLight on while the local player's object is inside the trigger and off when it leaves,
 * ignoring other players through PhotonView.isMine.
 */
using UnityEngine;

public class DirectionalLightController : MonoBehaviour {

    public GameObject dirLight;

    /// <summary>
    /// Mirrors the light's active state only as set by this component.
    /// </summary>
    private bool isOn;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player" && !isOn)
        {
            if(other.gameObject.GetComponent<PhotonView>().isMine)
            {
                // Because of the !isOn guard, this toggle always turns the light on.
                isOn = !isOn;
                dirLight.SetActive(isOn);
            }            
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player" && isOn)
        {
            if (other.gameObject.GetComponent<PhotonView>().isMine)
            {

                isOn = !isOn;
                dirLight.SetActive(isOn);
            }
        }
    }

    /// <summary>
    /// Repeats the enter logic, so the light also comes on whenever the local player is inside
    /// while isOn is false.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player" && !isOn)
        {
            if (other.gameObject.GetComponent<PhotonView>().isMine)
            {

                isOn = !isOn;
                dirLight.SetActive(isOn);
            }
        }

    }
}
