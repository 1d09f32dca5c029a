/*
 * A pickup item with a light that blinks until collected, after which the player holds it in the
 * left hand. An interaction runs the base behaviour, shows a push-to-talk prompt built from the
 * current key bindings and hides the world model. The networked RPC hands the item to the
 * interacting player only if it is not already picked up.
 */
using UnityEngine;

public class WalkieTalkie : BasePickup
{
    public Light walkietalkieLight;
    public GameObject WalkieTalkieObject;

    private void Start()
    {
        useIndicator = "Pickup";
        interactionDistance = 2f;
        // After a one-second delay, switches the light every second between off and intensity 8.
        InvokeRepeating("BlinkingLight", 1.0f, 1.0f);
    }

    private void BlinkingLight()
    {
        if(walkietalkieLight.intensity > 0)
        {
            walkietalkieLight.intensity = 0;
        } 
        else
        {
            walkietalkieLight.intensity = 8;
        }
    }

    private string GetPushToTalkKey()
    {
        var ioConfig = TeamUtility.IO.InputManager.PlayerOneConfiguration;
        var keyBindingModel = ModelManager.instance.GetModel("KeyBindingModel") as KeyBindingModel;
        string buttonKey = "";
        if (ioConfig.name == "KeyboardAndMouse")
        {
            buttonKey = keyBindingModel.GetSpecificPushToTalkKey(TeamUtility.IO.InputDevice.KeyboardAndMouse.ToString());
        }
        else if(ioConfig.name == "Windows_Gamepad")
        {
            buttonKey = keyBindingModel.GetSpecificInteractKey("Windows_Gamepad");
        }
        // Empty when the active input configuration is neither keyboard and mouse nor the Windows
        // gamepad; the gamepad prompt shows the interact key.
        return buttonKey;
    }

    public override void OnInteraction(int photonOwnerId)
    {
        base.OnInteraction(photonOwnerId);
        EventManager.TriggerEvent("NOTIFICATION_DISPLAY_TEXT", new object[] { "Push " + GetPushToTalkKey() + " to talk" });
        WalkieTalkieObject.SetActive(false);
    }

    protected override void OnPickedUp()
    {
    }

    /// <summary>
    /// Overridden to do nothing, so a drop has no effect on this item.
    /// </summary>
    public override void OnItemDropped()
    {
        return;
    }

    bool isMine(object[] arg0)
    {
        return (int)arg0[0] == photonView.viewID;
    }

    [PunRPC]
    protected override void OnInteractionRPC(int playerViewId)
    {
        // The first interaction to arrive takes the item, and later RPCs return here.
        if (pickedUp) { return; }
        PhotonView.Find(playerViewId).gameObject.GetComponent<PlayerController>().PickupLeftHandItem(this);
        interactionDistance = 0f;
    }

    public override void OnPointedAt()
    {
    }

    public override void OnPointedAtLeave()
    {
    }
}
