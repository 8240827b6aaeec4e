// Stand-in for UnityEngine.Ping: an ICMP echo sent in the background through
// System.Net.NetworkInformation.Ping. isDone turns true when a reply arrives; a ping without a
// reply (or one that cannot be sent) never finishes, as in the engine.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private volatile bool done;

        public Ping(string address)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (var ping = new System.Net.NetworkInformation.Ping())
                    {
                        done = (await ping.SendPingAsync(address)).Status == IPStatus.Success;
                    }
                }
                catch (System.Exception)
                {
                }
            });
        }

        public bool isDone => done;
    }
}
