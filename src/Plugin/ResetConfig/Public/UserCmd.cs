using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DortaVan.Plugin.ResetConfig.Public
{
    public static class UserCmd
    {
        /// <summary>
        /// The UDP port on which the lidar takes commands addressed by its MAC.
        /// </summary>
        public const int CmdPort = 5500;

        /// <summary>
        /// Broadcasts "ResetNet " + mac from hostIp to its /24 broadcast address and returns the first
        /// answer, or "" when none comes within 2 s.
        /// </summary>
        public static string ResetNet(string mac, string hostIp)
        {
            var host = IPAddress.Parse(hostIp);
            byte[] broadcast = host.GetAddressBytes();
            broadcast[3] = 255;
            using (var client = new UdpClient(new IPEndPoint(host, 0)) { EnableBroadcast = true })
            {
                client.Client.ReceiveTimeout = 2000;
                byte[] command = Encoding.ASCII.GetBytes("ResetNet " + mac);
                client.Send(command, command.Length, new IPEndPoint(new IPAddress(broadcast), CmdPort));
                try
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    return Encoding.UTF8.GetString(client.Receive(ref remote));
                }
                catch (SocketException)
                {
                    return "";
                }
            }
        }
    }
}
