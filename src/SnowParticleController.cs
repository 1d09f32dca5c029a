/*
 * Lets the chess puzzle switch snow emission and wind strength for one player at a time. Both
 * events carry the value first and a Photon player ID second, and only the client whose local
 * player ID matches applies the value.
 */
using UnityEngine;

public class SnowParticleController : MonoBehaviour
{
    public WindZone windZone;
    ParticleSystem.EmissionModule emissionModule;

    private void Start()
    {
        emissionModule = GetComponent<ParticleSystem>().emission;
        EventManager.StartListening(ChessPuzzleEventTypes.TOGGLE_SNOW_PARTICLES, OnParticlesToggeled);
        EventManager.StartListening(ChessPuzzleEventTypes.SET_SNOW_PARTICLE_INTENSITY, OnSnowIntensitySet);
    }

    void OnDestroy()
    {
        EventManager.StopListening(ChessPuzzleEventTypes.TOGGLE_SNOW_PARTICLES, OnParticlesToggeled);
        EventManager.StopListening(ChessPuzzleEventTypes.SET_SNOW_PARTICLE_INTENSITY, OnSnowIntensitySet);
    }

    private void OnParticlesToggeled(object[] arg0)
    {
        if (PhotonNetwork.player.ID == (int)arg0[1]) emissionModule.enabled = (bool)arg0[0];
    }

    private void OnSnowIntensitySet(object[] arg0)
    {
        // The intensity value sets the wind zone's main strength, not the emission rate.
        if (PhotonNetwork.player.ID == (int)arg0[1]) windZone.windMain = (float)arg0[0];
    }
}
