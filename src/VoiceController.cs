using Photon;
using UnityEngine;

/// <summary>
/// Relays walkie-talkie open and close to Vivox locally and to the other clients through RPCs.
/// </summary>
public class VoiceController : PunBehaviour
{
    private OptionsModel optionsModel;
    private bool walkieTalkiePickedUp = false;

    void Start()
    {
        EventManager.StartListening("playerWALKIE_TALKIE_OPEN", OnWalkieTalkieOpen);
        EventManager.StartListening("playerWALKIE_TALKIE_CLOSE", OnWalkieTalkieClose);
        EventManager.StartListening("playerWalkieTalkiePickup", OnWalkieTalkiePickup);
        optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
    }

    void OnDestroy()
    {
        EventManager.StopListening("playerWALKIE_TALKIE_OPEN", OnWalkieTalkieOpen);
        EventManager.StopListening("playerWALKIE_TALKIE_CLOSE", OnWalkieTalkieClose);
        EventManager.StopListening("playerWalkieTalkiePickup", OnWalkieTalkiePickup);
    }

    private void OnWalkieTalkiePickup(object[] arg0)
    {
        // Every player object hears every pickup; only this hand's own counts.
        if(isMine(arg0)) { walkieTalkiePickedUp = true; }
    }

    private void OnWalkieTalkieOpen(object[] arg0)
    {
        // Talking is only allowed after this hand's pickup event, and the flag is never reset, so
        // dropping the walkie-talkie does not disable it; other players' objects ignore the event.
        if(!walkieTalkiePickedUp || !isMine(arg0)) { return; }
        EventManager.TriggerEvent("VIVOX_LOCAL_WALKIE_TALKIE_OPEN");
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.WALKIE_TALKIE_TURN_ON, transform.position);
        // Others only, because the local side already raised the local Vivox event above.
        photonView.RPC("OnWalkieTalkieOpenRPC", PhotonTargets.Others);
    }

    [PunRPC]
    public void OnWalkieTalkieOpenRPC()
    {
        EventManager.TriggerEvent("VIVOX_REMOTE_WALKIE_TALKIE_OPEN");
    }

    [PunRPC]
    public void OnSecondWalkieOpenRPC()
    {
    
    }

    private void OnWalkieTalkieClose(object[] arg0)
    {
        // Unlike open, closing is not gated on pickup, so a close before any pickup still notifies
        // Vivox and the other clients; other players' objects ignore the event.
        if(!isMine(arg0)) { return; }
        EventManager.TriggerEvent("VIVOX_LOCAL_WALKIE_TALKIE_CLOSED");
        OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.WALKIE_TALKIE_TURN_OFF, transform.position);
        photonView.RPC("OnWalkieTalkieCloseRPC", PhotonTargets.Others);
    }
    
    [PunRPC]
    public void OnWalkieTalkieCloseRPC()
    {
        EventManager.TriggerEvent("VIVOX_REMOTE_WALKIE_TALKIE_CLOSED");
    }

    [PunRPC]
    public void OnSecondWalkieCloseRPC()
    {

    }

    private bool isMine(object[] arg0)
    {
        return (int)arg0[0] == photonView.viewID;
    }
}
