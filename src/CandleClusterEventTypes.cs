/// <summary>
/// Event names for the candle cluster blackout, shared by CandleClusterManager and ClusterManager.
/// </summary>
public class CandleClusterEventTypes {
    /// <summary>
    /// The prefix is joined with no separator, so CLUSTER_OFF becomes "CANDLE_CLUSTERCLUSTER_OFF".
    /// </summary>
    private const string PREFIX = "CANDLE_CLUSTER";

    public const string START_TIMER_FOR_CLUSTER = PREFIX + "START_TIMER_FOR_CLUSTER";

    public const string STOP_CLUSTER_LIGHT_OUT = PREFIX + "STOP_CLUSTER_LIGHT_OUT";

    public const string TIME_TRIGGER_BLOW_OUT_CANDLE = PREFIX + "TIME_TRIGGER_BLOW_OUT_CANDLE";

    public const string CLUSTER_OFF = PREFIX + "CLUSTER_OFF";
    public const string SET_AMOUNT_OF_CANDLES = PREFIX + "SET_AMOUNT_OF_CANDLES";

    public const string BLOW_OUT_CANDLE = PREFIX + "BLOW_OUT_CANDLE";


}
