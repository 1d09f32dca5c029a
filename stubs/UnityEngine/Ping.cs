// Stand-in for the game engine's Ping: it really sends an ICMP echo to its address (System.Net's Ping,
// on a thread of its own, so a busy thread pool cannot hold it up) and is done when the answer comes;
// as in the engine, a ping that gets no answer (the send fails or times out after TimeoutMs) never
// becomes done. time is the round trip in milliseconds once done. Point it at this machine (127.0.0.1)
// in tests and the example.
using System.Net.NetworkInformation;
using System.Threading;

namespace UnityEngine
{
    public sealed class Ping
    {
        /// <summary>Stand-in: how long an echo is waited for before the ping fails.</summary>
        public const int TimeoutMs = 4000;

        volatile bool done;
        volatile int roundTrip = -1;

        public Ping(string address)
        {
            new Thread(() => Send(address)) { IsBackground = true }.Start();
        }

        void Send(string address)
        {
            try
            {
                using (var sender = new System.Net.NetworkInformation.Ping())
                {
                    var reply = sender.Send(address, TimeoutMs);
                    if (reply.Status == IPStatus.Success)
                    {
                        roundTrip = (int)reply.RoundtripTime;
                        done = true;
                    }
                }
            }
            catch (System.Exception)
            {
                roundTrip = -1;
            }
        }

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>The round trip in milliseconds once done; -1 before that.</summary>
        public int time
        {
            get { return done ? roundTrip : -1; }
        }
    }
}
