using UnityEngine;
using Xunit;

/// <summary>Area D: the player in the game scene (fade and teleport, interaction, pickups, movement).</summary>
public class AreaDPlayerTests : GameTest
{
    /// <summary>The game scene UI's black screen with the fader on it.</summary>
    static ScreenFadeController Fader()
    {
        ScreenFadeController fader = new GameObject("FadeScreen").AddComponent<ScreenFadeController>();
        fader.fadeCanvasGroup = fader.gameObject.AddComponent<CanvasGroup>();
        fader.fadeSpeed = 4f;
        return fader;
    }

    [Fact]
    public void TeleportFadesOutMovesThePlayerWhileBlackAndFadesBackIn()
    {
        Hub();
        ScreenFadeController fader = Fader();
        GameObject player = new GameObject("Player");
        PhotonView view = player.AddComponent<PhotonView>();
        player.AddComponent<PlayerController>().playerModel = new GameObject("Body");
        Transform target = new GameObject("SpikeStart").transform;
        target.position = new Vector3(10f, 0f, 5f);
        EngineLoop.Frame();

        EventManager.TriggerEvent(PlayerEventTypes.TELEPORT_PLAYER, view.viewID, target);
        Assert.Equal(Vector3.zero, player.transform.position);
        EngineLoop.RunFor(0.1f);
        Assert.InRange(fader.fadeCanvasGroup.alpha, 0.2f, 0.6f);
        Assert.Equal(Vector3.zero, player.transform.position);

        EngineLoop.RunFor(0.2f);
        Assert.Equal(target.position, player.transform.position);
        Assert.True(fader.fadeCanvasGroup.alpha > 0.5f);
        EngineLoop.RunFor(0.3f);
        Assert.Equal(0f, fader.fadeCanvasGroup.alpha);
    }
}
