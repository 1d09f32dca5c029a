/*
 * Toggles a red light for every client: a use sends an RPC to all clients. On each client the RPC
 * flips its own lightIsOn, updates the light and the switch animation, and announces the new
 * state. Start applies the initial state, which is off.
 */
using UnityEngine;
using Assets.Scripts.Managers.EventManager;

public class TheaterRedLightSwitch : Photon.PunBehaviour, IInteractable
{
    public GameObject redLight;
    public float interactionDistance;
    public string useIndicator;
    public Animator switchAnimator;

    /// <summary>
    /// Each client keeps its own copy, so the clients agree only by applying the same toggles from
    /// the same starting value.
    /// </summary>
    private bool lightIsOn;

    private void Start()
    {
        redLight.SetActive(lightIsOn);

        if (lightIsOn)
        {
            switchAnimator.SetTrigger("On");
            return;
        }

        switchAnimator.SetTrigger("Off");
    }

    public float GetInteractDistance()
    {
        return interactionDistance;
    }

    public string GetUseIndicator()
    {
        return useIndicator;
    }

    public bool IsInteractable()
    {
        return true;
    }

    public void OnInteraction(int playerPhotonId)
    {
        photonView.RPC("OnRedLightSwitchInteractionRPC", PhotonTargets.All);
        // Only the client that used the switch plays this sound, while the spotlight-on sound in
        // the RPC plays on every client.
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.THEATER_SPOTLIGHT_SWITCH, this.transform.position);
    }

    [PunRPC]
    private void OnRedLightSwitchInteractionRPC()
    {
        lightIsOn = !lightIsOn;
        redLight.SetActive(lightIsOn);

        if (lightIsOn)
        {
            switchAnimator.SetTrigger("On");
            OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.THEATER_SPOTLIGHT_ON, this.redLight.transform.position);
        }
        else
        {
            switchAnimator.SetTrigger("Off");
        }

        // The new state is sent as a local event on each client that runs the RPC.
        EventManager.TriggerEvent("THEATER_PUZZLE_RED_LIGHT_SWITCH_TOGGLED", lightIsOn);
    }

    public void OnPointedAt()
    { }

    public void OnPointedAtLeave()
    { }
}
