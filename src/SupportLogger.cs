/*
 * Creates one persistent "PunSupportLogger" object with SupportLogging and copies LogTrafficStats
 * to it. The name lookup stops a second copy from being made.
 */
using UnityEngine;


public class SupportLogger : MonoBehaviour
{

    public bool LogTrafficStats = true;

    public void Start()
    {
        if (GameObject.Find("PunSupportLogger") == null)
        {
            var logger = new GameObject("PunSupportLogger");
            DontDestroyOnLoad(logger);
            logger.AddComponent<SupportLogging>().LogTrafficStats = this.LogTrafficStats;
        }
    }
}
