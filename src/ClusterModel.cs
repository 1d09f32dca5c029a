/*
 * Holds a cluster's ID and its candle objects.
 */
using UnityEngine;

public class ClusterModel : MonoBehaviour
{
    public int clusterID;
    public GameObject[] candles;
}
