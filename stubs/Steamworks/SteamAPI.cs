// Stand-in for Steamworks.NET: SteamAPI start-up and the callback plumbing (Callback<T>, CallResult<T>).
// Callbacks and call results are posted on a later frame and handed out by SteamAPI.RunCallbacks, which the
// SteamManager sample script calls every frame.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        // Succeeds while the stand-in's Steam client is running (SteamStandIn.SteamClientRunning).
        public static bool Init()
        {
            return SteamStandIn.StartClient();
        }

        public static void Shutdown()
        {
            SteamStandIn.StopClient();
        }

        public static void RunCallbacks()
        {
            SteamStandIn.RunCallbacks();
        }
    }

    // A registered listener for one kind of posted callback; lives until the stand-in is reset.
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        private readonly DispatchDelegate func;

        static Callback()
        {
            EngineLoop.Resetting += () => registered.Clear();
        }

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        // Posts value to every listener of T on a later frame.
        internal static void Post(T value)
        {
            SteamStandIn.Post(() =>
            {
                foreach (var callback in registered.ToArray())
                {
                    callback.func(value);
                }
            });
        }
    }

    // Receives the result of one asynchronous call; setting another call drops the earlier one.
    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate func;
        private ulong call;

        private CallResult(APIDispatchDelegate func)
        {
            this.func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t hAPICall)
        {
            ulong handle = hAPICall.m_SteamAPICall;
            call = handle;
            SteamStandIn.AwaitCall(handle, result =>
            {
                if (call == handle)
                {
                    call = 0;
                    func((T)result, false);
                }
            });
        }
    }
}
