/*
 * Checks that IrCommon.GetStringFromUrl fetches the GetInfo?type=NET answer and that Json.Read
 * fills every LidarNet field from it. A local HttpListener on a free loopback port serves exactly
 * one request.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DortaVan.Plugin.ResetConfig.Public;
using DortaVan.Public;
using IrLibrary.Common;
using Xunit;

namespace DortaVan.Tests
{
    public class NetworkTests
    {
        [Fact]
        public async Task GetInfo_IsReadIntoLidarNet()
        {
            // A listener on port 0 gets a free port from the system, and stopping it leaves that
            // port for the HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var served = Task.Run(() =>
            {
                var context = listener.GetContext();
                // Any other path gets "{}", so a wrong request URL makes the field asserts fail.
                string body = context.Request.Url.PathAndQuery == "/GetInfo?type=NET"
                    ? "{\"Type\":\"NET\",\"HostIP\":\"192.168.1.10\",\"HostPort\":2368,\"DHCP\":true," +
                      "\"LiDARIP\":\"192.168.1.100\",\"NetMask\":\"255.255.255.0\",\"Gateway\":\"192.168.1.1\"}"
                    : "{}";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                context.Response.Close();
            });

            string text = IrCommon.GetStringFromUrl($"http://127.0.0.1:{port}/GetInfo?type=NET", 3);
            var net = Json.Read<LidarNet>(Encoding.UTF8.GetBytes(text));

            // Awaiting the server brings up any error raised while serving, and the listener stays
            // open until the answer has been sent.
            await served;
            Assert.Equal("NET", net.Type);
            Assert.Equal("192.168.1.10", net.HostIP);
            Assert.Equal(2368, net.HostPort);
            Assert.True(net.DHCP);
            Assert.Equal("192.168.1.100", net.LiDARIP);
            Assert.Equal("255.255.255.0", net.NetMask);
            Assert.Equal("192.168.1.1", net.Gateway);
        }
    }
}
