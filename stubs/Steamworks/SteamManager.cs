// Stand-in for the SteamManager sample script that ships with Steamworks.NET (global namespace): it starts
// the Steam API in Awake, so other scripts' Start finds it ready, pumps callbacks every frame and shuts the
// API down when destroyed. One instance lives at a time and survives scene loads.
using Steamworks;
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;
    private bool initialized;

    // True once SteamAPI.Init has succeeded, until the manager is destroyed.
    public static bool Initialized
    {
        get { return instance != null && instance.initialized; }
    }

    private void Awake()
    {
        if (instance != null)
        {
            // A second manager (e.g. from a reloaded scene) gives way to the first.
            Destroy(this);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        initialized = SteamAPI.Init();
        if (!initialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed: the Steam client is not running.");
        }
    }

    private void Update()
    {
        if (initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        if (instance != this)
        {
            return;
        }
        instance = null;
        if (initialized)
        {
            initialized = false;
            SteamAPI.Shutdown();
        }
    }

    // Called by the stand-in's reset: the next manager starts afresh.
    internal static void ResetStandIn()
    {
        instance = null;
    }
}
