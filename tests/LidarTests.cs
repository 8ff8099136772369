/*
 * Tests OleLidarFactory against a fake sensor on a loopback UDP port. Send repeats one fixed
 * three-point turn every 20 ms, and the factory's RefreshEvent feeds each frame into a queue that
 * Next reads. Each test connects through a small XML config and checks the frames with
 * AssertIsTurn. Each test calls DisConn before its sender is disposed, and it drains the queue
 * whenever older frames must not be counted.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using LidarHelper;
using LidarHelper.Calculation;
using OleInterFace.Public;
using OleInterFace.Struct;
using Xunit;

namespace DortaVan.Tests
{
    public class LidarTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own port, factory and
        /// frame queue.
        /// </summary>
        private readonly int port = FreePort();
        private readonly OleLidarFactory factory = new OleLidarFactory();
        /// <summary>
        /// The queue lets the test thread block with a timeout until the factory raises a frame.
        /// </summary>
        private readonly BlockingCollection<CloudFrame> frames = new BlockingCollection<CloudFrame>();

        public LidarTests()
        {
            factory.RefreshEvent += (sender, frame) => frames.Add(frame);
        }

        [Fact]
        public void ConnAddress_GivesTheSensorsFrames()
        {
            using (Send(Turn(), port))
            {
                Assert.Equal(ErrCode.正常, factory.ConnAddress(Config("127.0.0.1", port)));
                // ConnTag holds the address as "ip:port".
                Assert.Equal($"127.0.0.1:{port}", Ladar.Current.ConnTag);
                AssertIsTurn(Next());
                factory.DisConn();
            }
        }

        [Fact]
        public void ConnAddress_Fails_OnTimeoutBusyPortAndBadAddress()
        {
            // Nothing sends to this port, so the connection ends with 连接超时, and that code's text
            // contains "No data".
            var code = factory.ConnAddress(Config("127.0.0.1", port));
            Assert.Equal(ErrCode.连接超时, code);
            Assert.Contains("No data", LidarCalc.ReadErrCode(code));
            // Binding the port first makes it busy for the factory, which gives 端口占用.
            using (new UdpClient(port))
                Assert.Equal(ErrCode.端口占用, factory.ConnAddress(Config("127.0.0.1", port)));
            // An address with only three parts gives 参数错误, and after all three failures LidarObj
            // is still null.
            Assert.Equal(ErrCode.参数错误, factory.ConnAddress(Config("127.0.0", port)));
            Assert.Null(factory.LidarObj);
        }

        [Fact]
        public void RecordedStream_PlaysBackTheSameFrame()
        {
            string file = Path.Combine(Path.GetTempPath(), $"dortavan-{Guid.NewGuid():N}.pcap");
            using (Send(Turn(), port))
            {
                Assert.Equal(ErrCode.正常, factory.ConnAddress(Config("127.0.0.1", port)));
                // The target's parent folder lies under the recording's file name, which is not
                // yet a folder, so RecordStart returns false.
                Assert.False(factory.LidarObj.RecordStart(Path.Combine(file, "no-such-folder", "x.pcap")));
                Assert.True(factory.LidarObj.RecordStart(file));
                // Emptying the queue makes both Next calls wait for frames that arrive after
                // recording has started.
                while (frames.TryTake(out _)) { }
                Next();
                Next();
                factory.LidarObj.RecordStop();
                factory.DisConn();
            }
            // Frames left from the live connection are dropped, so the next frame can only come
            // from playback.
            while (frames.TryTake(out _)) { }

            factory.OpenPcap("Local2D", file);
            factory.LidarObj.PcapSpeed = 1;
            AssertIsTurn(Next());
            factory.DisConn();
            File.Delete(file);
        }

        [Fact]
        public void DisConn_StopsTheFrames()
        {
            using (Send(Turn(), port))
            {
                Assert.Equal(ErrCode.正常, factory.ConnAddress(Config("127.0.0.1", port, "<Direction>False</Direction>")));
                // The extra Direction element in the config turns off the frame's Direction flag,
                // which AssertIsTurn otherwise expects to be true.
                Assert.False(Next().Direction);
                factory.DisConn();
                Assert.Null(factory.LidarObj);
                // After DisConn the sender keeps running, so if no frame arrives within 500 ms,
                // the stream has stopped.
                while (frames.TryTake(out _)) { }
                Assert.False(frames.TryTake(out _, 500));
            }
        }

        /// <summary>
        /// Traces Turn: angle 0 with 2000 mm gives X 2000, Y 0; angle 9000 (90.00°) with 1000 mm
        /// gives X 0, Y 1000; angle 18000 with distance 0 is invalid. IntensityMax is 300, the
        /// larger of 10 and 300. Coordinates are compared to 2 decimal places.
        /// </summary>
        private static void AssertIsTurn(CloudFrame frame)
        {
            var points = frame.PointClouds[0].ToArray();
            Assert.Equal(3, frame.PointCount);
            Assert.Equal(300u, frame.IntensityMax);
            Assert.True(frame.Direction);
            Assert.Equal(2000, points[0].X, 2);
            Assert.Equal(0, points[0].Y, 2);
            Assert.Equal(0, points[1].X, 2);
            Assert.Equal(1000, points[1].Y, 2);
            Assert.Equal(9000, points[1].Ang);
            Assert.Equal(1000, points[1].R);
            Assert.Equal(300u, points[1].Intensity);
            Assert.False(points[1].IsInvalid);
            Assert.True(points[2].IsInvalid);
        }

        private CloudFrame Next()
        {
            // Waits at most 3 s, so a missing stream fails the test instead of hanging it.
            Assert.True(frames.TryTake(out var frame, 3000), "no frame came");
            return frame;
        }

        // One turn: 2 m at 0°, 1 m at 90°, no echo at 180°.
        private static byte[] Turn() =>
            new ushort[] { 0, 2000, 10, 9000, 1000, 300, 18000, 0, 0 }.SelectMany(BitConverter.GetBytes).ToArray();

        /// <summary>
        /// The value of more is raw XML placed inside Config after Port, which is how a test passes
        /// extra settings.
        /// </summary>
        private static XmlNode Config(string ip, int port, string more = "")
        {
            var document = new XmlDocument();
            document.LoadXml($"<Config><Ip>{ip}</Ip><Port>{port}</Port>{more}</Config>");
            return document.DocumentElement;
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free UDP port, which is read back and released
        /// when the probe is disposed.
        /// </summary>
        private static int FreePort()
        {
            using (var probe = new UdpClient(0)) return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        /// <summary>
        /// Sends data to 127.0.0.1:port every 20 ms until disposed.
        /// </summary>
        private static IDisposable Send(byte[] data, int port)
        {
            var client = new UdpClient();
            // The timer sends at once and then every 20 ms on the thread pool, with no need for a
            // thread of its own.
            var timer = new Timer(_ => client.Send(data, data.Length, "127.0.0.1", port), null, 0, 20);
            return new Stop(() => { timer.Dispose(); client.Dispose(); });
        }

        private sealed class Stop : IDisposable
        {
            private readonly Action action;
            public Stop(Action action) => this.action = action;
            public void Dispose() => action();
        }
    }
}
