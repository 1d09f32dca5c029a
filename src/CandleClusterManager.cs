/*
 * Runs a timed blackout of candle clusters entirely through EventManager events. A start event
 * makes this component total the candles of all clusters and broadcast that total, which it also
 * listens for and keeps in amountOfCandles. Update counts timeToWaitAfterTrigger down, then a
 * repeating invoke fires one blow-out event per step. That event carries currentCluster, and each
 * CLUSTER_OFF moves currentCluster on to the next ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class CandleClusterManager : MonoBehaviour
{
    public GameObject[] clusters;
    private List<int> disabledClusters = new List<int>();
    public float timeToWaitAfterTrigger;
    public float timeBeforeDarkness;
    private bool startTimer;
    private int currentCluster;
    private int candleCount;
    private int amountOfCandles;
    private float timeStep;


    private void Start()
    {
        EventManager.StartListening("HIEROGLYPH_PUZZLE_START_TIMER_FOR_CLUSTER", StartTimer);
        EventManager.StartListening("HIEROGLYPH_PUZZLE_STOP_CLUSTER_LIGHT_OUT", StopDarkness);
        EventManager.StartListening(CandleClusterEventTypes.TIME_TRIGGER_BLOW_OUT_CANDLE, BlowOutCandle);
        EventManager.StartListening(CandleClusterEventTypes.CLUSTER_OFF, UpdateDisabledClusters);
        EventManager.StartListening(CandleClusterEventTypes.SET_AMOUNT_OF_CANDLES, SetAmountOfCandles);

        currentCluster = 0;
    }

    private void OnDestroy()
    {
        EventManager.StopListening("HIEROGLYPH_PUZZLE_START_TIMER_FOR_CLUSTER", StartTimer);
        EventManager.StopListening("HIEROGLYPH_PUZZLE_STOP_CLUSTER_LIGHT_OUT", StopDarkness);
        EventManager.StopListening(CandleClusterEventTypes.TIME_TRIGGER_BLOW_OUT_CANDLE, BlowOutCandle);
        EventManager.StopListening(CandleClusterEventTypes.CLUSTER_OFF, UpdateDisabledClusters);
        EventManager.StopListening(CandleClusterEventTypes.SET_AMOUNT_OF_CANDLES, SetAmountOfCandles);

        // Stops the repeating invoke so that it does not keep firing events after this object is
        // gone.
        CancelInvoke("BlowOutCandleInvoke");
    }

    private void Update()
    {
        if (startTimer)
        {
            timeToWaitAfterTrigger -= Time.deltaTime;
            if (timeToWaitAfterTrigger <= 0f)
            {
                startTimer = false;
                StartDarkness();
            }
        }
    }

    private void StartTimer(object[] arg0)
    {
        startTimer = true;
        SetCandleAmount();
    }

    private void StartDarkness()
    {
        // Spreads the blackout over timeBeforeDarkness. For example, 30 seconds and 15 candles
        // gives one candle every 2 seconds.
        timeStep = timeBeforeDarkness / amountOfCandles;
        InvokeRepeating("BlowOutCandleInvoke", timeStep, timeStep);
    }

    private void StopDarkness(object[] arg0)
    {
        CancelInvoke("BlowOutCandleInvoke");
    }

    private void BlowOutCandleInvoke()
    {
        EventManager.TriggerEvent(CandleClusterEventTypes.TIME_TRIGGER_BLOW_OUT_CANDLE);
    }

    private void SetAmountOfCandles(object[] candles)
    {
        amountOfCandles = (int)candles[0];
    }

    private void SetCandleAmount()
    {
        for (int i = 0; i < clusters.Length; i++)
        {
            // Every entry in clusters needs a ClusterModel, or GetComponent returns null and this
            // line throws.
            candleCount += clusters[i].GetComponent<ClusterModel>().candles.Length;
        }
        EventManager.TriggerEvent(CandleClusterEventTypes.SET_AMOUNT_OF_CANDLES, candleCount);
    }

    private void UpdateDisabledClusters(object[] clusterID)
    {
        disabledClusters.Add((int)clusterID[0]);
        // Later blow-out events then target the next ID, so clusters go dark one after another,
        // counting up from 0.
        currentCluster++;
    }
    private void BlowOutCandle(object[] arg0)
    {
        EventManager.TriggerEvent(CandleClusterEventTypes.BLOW_OUT_CANDLE, currentCluster);
    }
}
