/*
 * Checks UserCmd.ResetNet, which sends "ResetNet <mac>" to UserCmd.CmdPort and returns the text of
 * the reply. A socket bound to that port plays the lidar: it answers "Success" only for its own
 * MAC and "Fail" otherwise. Once that socket is closed, ResetNet gets no answer and returns an
 * empty string.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DortaVan.Plugin.ResetConfig.Public;
using Xunit;

namespace DortaVan.Tests
{
    public class ResetTests
    {
        // Loopback only: from 127.0.0.1 the broadcast goes to 127.0.0.255 and stays on this machine.
        [Fact]
        public async Task ResetNet_AnswersByMac_EmptyWhenNobodyListens()
        {
            using (var lidar = new UdpClient(UserCmd.CmdPort))
            {
                var answers = Task.Run(() =>
                {
                    // Exactly two commands are sent below, so the loop ends and the await returns.
                    for (int i = 0; i < 2; i++)
                    {
                        var remote = new IPEndPoint(IPAddress.Any, 0);
                        string command = Encoding.ASCII.GetString(lidar.Receive(ref remote));
                        byte[] answer = Encoding.UTF8.GetBytes(command == "ResetNet 001A2B3C4D5E" ? "Success: reset" : "Fail");
                        lidar.Send(answer, answer.Length, remote);
                    }
                });
                Assert.Contains("Success", UserCmd.ResetNet("001A2B3C4D5E", "127.0.0.1"));
                string other = UserCmd.ResetNet("00AABBCCDDEE", "127.0.0.1");
                Assert.NotEmpty(other);
                Assert.DoesNotContain("Success", other);
                await answers;
            }
            // The fake lidar's socket is disposed by now, so no one answers and the result is
            // empty.
            Assert.Equal("", UserCmd.ResetNet("001A2B3C4D5E", "127.0.0.1"));
        }
    }
}
