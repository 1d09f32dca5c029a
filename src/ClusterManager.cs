/*
 * Dims one candle cluster. It blows out a candle and lowers the light by a fixed step for each
 * BLOW_OUT_CANDLE event whose ID matches this cluster. It announces CLUSTER_OFF once all its
 * candles are out.
 */
using UnityEngine;

public class ClusterManager : MonoBehaviour
{
    public Light clusterLight;
    private ClusterModel clusterModel;
    private int candlesBlownOut;
    private bool clusterActive;
    private float intensityStep;



    private void Start()
    {
        EventManager.StartListening(CandleClusterEventTypes.BLOW_OUT_CANDLE, UpdateCandlesAndLight);
        clusterModel = this.GetComponent<ClusterModel>();
        clusterActive = true;
        candlesBlownOut = 0;
        // Light 3 with 6 candles gives a step of 0.5, so the sixth blow-out brings intensity to 0.
        intensityStep = clusterLight.intensity / clusterModel.candles.Length;
    }

    private void OnDestroy()
    {
        EventManager.StopListening(CandleClusterEventTypes.BLOW_OUT_CANDLE, UpdateCandlesAndLight);
    }

    private void FixedUpdate()
    {
        if (clusterActive)
        {
            // The check is polled rather than run in the handler. clusterActive ensures
            // CLUSTER_OFF is sent only once.
            if (clusterModel.candles.Length == candlesBlownOut)
            {
                clusterActive = false;
                EventManager.TriggerEvent(CandleClusterEventTypes.CLUSTER_OFF, clusterModel.clusterID);
            }
        }
    }

    private void BlowOutCandle()
    {
        // Candles go out in array order, and each needs a ParticleSystem in its children.
        clusterModel.candles[candlesBlownOut].GetComponentInChildren<ParticleSystem>().Stop();
        candlesBlownOut++;
    }

    private void ChangeIntensity()
    {
        clusterLight.intensity -= intensityStep;
    }

    private void UpdateCandlesAndLight(object[] clusterID)
    {
        // Every cluster hears every blow-out event, so the ID filter confines each event to a
        // single cluster.
        if (clusterModel.clusterID == (int)clusterID[0])
        {
            BlowOutCandle();
            ChangeIntensity();
        }
    }

}
