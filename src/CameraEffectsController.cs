/*
 * Routes game events to the camera's image effects and field of view. Start caches the required
 * effect components and subscribes to options, puppet, frost, water and game-start events, and
 * OnDestroy unsubscribes the same handlers. Frost and water handlers act only when the event's
 * first argument equals the local Photon player ID, so effects aimed at another player are
 * ignored. Bloom and SSAO toggles are dropped until the game-start event has set inGame.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// RequireComponent makes Unity add these effects along with this controller, so the GetComponent
/// calls in Start find them. Camera is not listed, so its lookup depends on a Camera already being
/// on the object.
/// </summary>
[RequireComponent(typeof(ScreenSpaceAmbientOcclusion))]
[RequireComponent(typeof(Bloom))]
[RequireComponent(typeof(FrostEffect))]
[RequireComponent(typeof(WaterEffect))]
[RequireComponent(typeof(PuppetEffect))]
public class CameraEffectsController : MonoBehaviour
{
    void Start()
    {
        ssao = GetComponent<ScreenSpaceAmbientOcclusion>();
        bloom = GetComponent<Bloom>();
        frostEffect = GetComponent<FrostEffect>();
        waterEffect = GetComponent<WaterEffect>();
        puppetEffect = GetComponent<PuppetEffect>();
        camera = GetComponent<Camera>();

        EventManager.StartListening("optionsBloomValueChanged", UpdateBloomEffect);
        EventManager.StartListening("optionsSSAOOptionsChanged", UpdateSSAOEffect);
        EventManager.StartListening(PlayerEventTypes.START_CAMERA_FROST_EFFECT, OnFrostEffectStart);
        EventManager.StartListening(PlayerEventTypes.REMOVE_CAMERA_FROST_EFFECT, OnFrostEffectRemove);
        EventManager.StartListening(PlayerEventTypes.START_CAMERA_WATER_EFFECT, OnWaterEffectStart);
        EventManager.StartListening(PlayerEventTypes.REMOVE_CAMERA_WATER_EFFECT, OnWaterEffectRemove);
        EventManager.StartListening("THEATER_PUZZLE_TOGGLE_PUPPET_DARKNESS", OnPuppetEffectToggled);
        EventManager.StartListening("optionsFieldOfViewChanged", UpdateFoV);
        // SetState only sets inGame, so bloom and SSAO option events raised before this one leave
        // both effects as they are.
        EventManager.StartListening("gameGameStarted", SetState);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("optionsBloomValueChanged", UpdateBloomEffect);
        EventManager.StopListening("optionsSSAOOptionsChanged", UpdateSSAOEffect);
        EventManager.StopListening(PlayerEventTypes.START_CAMERA_FROST_EFFECT, OnFrostEffectStart);
        EventManager.StopListening(PlayerEventTypes.REMOVE_CAMERA_FROST_EFFECT, OnFrostEffectRemove);
        EventManager.StopListening(PlayerEventTypes.START_CAMERA_WATER_EFFECT, OnWaterEffectStart);
        EventManager.StopListening(PlayerEventTypes.REMOVE_CAMERA_WATER_EFFECT, OnWaterEffectRemove);
        EventManager.StopListening("THEATER_PUZZLE_TOGGLE_PUPPET_DARKNESS", OnPuppetEffectToggled);
        EventManager.StopListening("optionsFieldOfViewChanged", UpdateFoV);
        EventManager.StopListening("gameGameStarted", SetState);
    }

    #region Events
    private void SetState(object[] arg0)
    {
        inGame = true;
    }

    private void UpdateFoV(object[] fov)
    {
        camera.fieldOfView = (float)fov[0];
    }

    private void OnPuppetEffectToggled(object[] arg0)
    {
        // Arguments are unboxed by position as bool enable, Vector3 puppet position and float
        // range. A different order or type throws InvalidCastException.
        bool enable = (bool)arg0[0];
        Vector3 puppetPos = (Vector3)arg0[1];
        float puppetEffectRange = (float)arg0[2];

        puppetEffect.ToggleEffect(enable, puppetPos, puppetEffectRange);
    }

    private void OnFrostEffectStart(object[] arg0)
    {
        // arg0[0] is the target player ID as a boxed int, and arg0[1] is the float passed to
        // EnableEffect.
        if ((int)arg0[0] == PhotonNetwork.player.ID)
            frostEffect.EnableEffect((float)arg0[1]);
    }

    private void OnFrostEffectRemove(object[] arg0)
    {
        if ((int)arg0[0] == PhotonNetwork.player.ID)
            frostEffect.RemoveEffect();
    }

    private void OnWaterEffectStart(object[] arg0)
    {
        if ((int)arg0[0] == PhotonNetwork.player.ID)
            waterEffect.EnableEffect((float)arg0[1]);
    }

    private void OnWaterEffectRemove(object[] arg0)
    {
        if ((int)arg0[0] == PhotonNetwork.player.ID)
            waterEffect.RemoveEffect();
    }

    private void UpdateBloomEffect(object[] value)
    {
        // A value sent before game start is neither applied nor stored, so it has no effect unless
        // the event is raised again.
        if (!inGame)
            return;
        bloom.enabled = (bool)value[0];
    }

    private void UpdateSSAOEffect(object[] value)
    {
        if (!inGame)
            return;
        ssao.enabled = (bool)value[0];
    }
    #endregion

    #region Runtime variables
    private ScreenSpaceAmbientOcclusion ssao;
    private Bloom bloom;
    private FrostEffect frostEffect;
    private WaterEffect waterEffect;
    private PuppetEffect puppetEffect;
    private Camera camera;
    /// <summary>
    /// Starts false and is only ever set to true, by SetState.
    /// </summary>
    private bool inGame;
    #endregion
}
