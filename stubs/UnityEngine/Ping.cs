// Stand-in for the game engine's Ping: it really sends an ICMP echo to its address (System.Net's Ping,
// in the background) and is done when the answer comes, or when the send fails or times out after
// TimeoutMs; time is then the round trip in milliseconds, or -1 for a failure. Point it at this
// machine (127.0.0.1) in tests and the example.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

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
            Task.Run(() => Send(address));
        }

        async Task Send(string address)
        {
            try
            {
                using (var sender = new System.Net.NetworkInformation.Ping())
                {
                    var reply = await sender.SendPingAsync(address, TimeoutMs);
                    if (reply.Status == IPStatus.Success) roundTrip = (int)reply.RoundtripTime;
                }
            }
            catch (System.Exception)
            {
                roundTrip = -1;
            }
            finally
            {
                done = true;
            }
        }

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>The round trip in milliseconds once done; -1 before that or on failure.</summary>
        public int time
        {
            get { return done ? roundTrip : -1; }
        }
    }
}
