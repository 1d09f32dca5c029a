// Stand-in for Vivox's Unity SDK (VivoxUnity.Client): the client that holds login sessions and the audio
// input devices. Results and events of the voice service come on a later frame and are handed out by
// Client.RunOnce, which the game calls every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VivoxUnity
{
    public class Client
    {
        private readonly Dictionary<AccountId, LoginSession> loginSessions = new Dictionary<AccountId, LoginSession>();
        private readonly AudioInputDevices audioInputDevices = new AudioInputDevices();
        private bool initialized;
        private int epoch;

        public Client()
        {
            VivoxStandIn.clients.Add(this);
        }

        public IAudioDevices AudioInputDevices { get { return audioInputDevices; } }

        internal IEnumerable<LoginSession> LoginSessions { get { return loginSessions.Values; } }

        public void Initialize()
        {
            initialized = true;
        }

        // Drops every login and channel at once, without events; pending results of this client are dropped.
        public void Uninitialize()
        {
            epoch++;
            foreach (var session in loginSessions.Values)
            {
                session.Drop();
            }
            loginSessions.Clear();
            initialized = false;
        }

        // Uninitialises every client.
        public static void Cleanup()
        {
            foreach (var client in VivoxStandIn.clients.ToArray())
            {
                client.Uninitialize();
            }
        }

        // Hands out the results and events that have arrived; one that throws leaves the rest for the next call.
        public static void RunOnce()
        {
            VivoxStandIn.RunReady();
        }

        // The session of this account, made on first use.
        public ILoginSession GetLoginSession(AccountId accountId)
        {
            if (!initialized)
            {
                throw new InvalidOperationException("Client is not initialized.");
            }
            if (accountId == null)
            {
                throw new ArgumentNullException("accountId");
            }
            LoginSession session;
            if (!loginSessions.TryGetValue(accountId, out session))
            {
                session = new LoginSession(this, accountId);
                loginSessions[accountId] = session;
            }
            return session;
        }

        // Runs action on a later frame through RunOnce, unless this client is uninitialised first.
        internal void Post(Action action)
        {
            int posted = epoch;
            VivoxStandIn.Post(() =>
            {
                if (posted == epoch)
                {
                    action();
                }
            });
        }
    }

    // The machine's microphones as the engine's Microphone lists them; the active one is VivoxStandIn.ActiveInputDevice.
    internal sealed class AudioInputDevices : IAudioDevices
    {
        private sealed class Device : IAudioDevice
        {
            public string Name { get; set; }
        }

        public IReadOnlyDictionary<string, IAudioDevice> AvailableDevices
        {
            get
            {
                var devices = new VivoxDictionary<string, IAudioDevice>();
                foreach (var name in Microphone.devices)
                {
                    devices.Add(name, new Device { Name = name });
                }
                return devices;
            }
        }

        // Fails when the device is no longer plugged in by the time the service answers.
        public IAsyncResult BeginSetActiveDevice(IAudioDevice device, AsyncCallback callback)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            var result = new VivoxAsyncResult(callback);
            string name = device.Name;
            VivoxStandIn.Post(() =>
            {
                if (Array.IndexOf(Microphone.devices, name) < 0)
                {
                    result.Complete(new InvalidOperationException("No audio input device named " + name + "."));
                    return;
                }
                VivoxStandIn.ActiveInputDevice = name;
                result.Complete(null);
            });
            return result;
        }

        public void EndSetActiveDevice(IAsyncResult result)
        {
            VivoxAsyncResult.Of(result).End();
        }
    }
}
