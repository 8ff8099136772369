using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using IrLibrary.PublicClass;
using OleInterFace.Struct;

namespace OleInterFace.LadarObj
{
    /// <summary>
    /// One open lidar, live over UDP or played from a pcap file. Each datagram is a run of 6-byte
    /// points, little-endian: angle in hundredths of a degree, distance in mm, intensity. A frame
    /// ends where a point's angle is below the one before it.
    /// </summary>
    public class LidarObject
    {
        private readonly Action<object, CloudFrame> refresh;
        private readonly object recordLock = new object();
        private readonly bool direction;
        private readonly int port;
        private BinaryWriter recorder;
        private UdpClient client;
        private CloudFrame frame;
        private float lastAng;
        private volatile bool closed;

        public LidarObject(XmlNode config, string connTag, Action<object, CloudFrame> refresh)
        {
            XmlConfig = config;
            ConnTag = connTag;
            this.refresh = refresh;
            direction = !bool.TryParse(config.GetString("Direction", ""), out bool value) || value;
            int.TryParse(config.GetString("Port", "2368"), out port);
        }

        /// <summary>
        /// The sensor type's Config node.
        /// </summary>
        public XmlNode XmlConfig { get; }

        /// <summary>
        /// ip:port of a live lidar, the file name of a played one.
        /// </summary>
        public string ConnTag { get; }

        /// <summary>
        /// How many times faster than recorded a pcap file plays.
        /// </summary>
        public double PcapSpeed { get; set; } = 1;

        /// <summary>
        /// Waits up to timeout ms for the first datagram from ip on client; on it, goes on receiving
        /// on a background thread and returns true.
        /// </summary>
        public bool Listen(UdpClient udpClient, IPAddress ip, int timeout)
        {
            client = udpClient;
            client.Client.ReceiveTimeout = timeout;
            try
            {
                var remote = new IPEndPoint(IPAddress.Any, 0);
                var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                byte[] first;
                do
                {
                    if (DateTime.UtcNow > deadline) return false;
                    first = client.Receive(ref remote);
                }
                while (!remote.Address.Equals(ip));
                client.Client.ReceiveTimeout = 0;
                Take(first, remote);
            }
            catch (SocketException)
            {
                return false;
            }
            new Thread(() => Receive(ip)) { IsBackground = true }.Start();
            return true;
        }

        private void Receive(IPAddress ip)
        {
            try
            {
                while (!closed)
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = client.Receive(ref remote);
                    if (remote.Address.Equals(ip)) Take(data, remote);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // The socket was closed.
            }
        }

        /// <summary>
        /// Plays the file's datagrams on a background thread, waiting between them as their times say.
        /// </summary>
        public void Play(string file)
        {
            new Thread(() =>
            {
                try
                {
                    double? last = null;
                    PcapFile.Read(file, (time, data, source) =>
                    {
                        if (last.HasValue && time > last.Value)
                            Thread.Sleep(TimeSpan.FromSeconds((time - last.Value) / PcapSpeed));
                        last = time;
                        if (closed) throw new OperationCanceledException();
                        Take(data, source);
                    });
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    e.ToDebug("pcap:");
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Records every datagram from now on into a pcap file; false when it can't be created.
        /// </summary>
        public bool RecordStart(string file)
        {
            lock (recordLock)
            {
                RecordStop();
                try
                {
                    recorder = new BinaryWriter(File.Create(file));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return false;
                }
                PcapFile.WriteHeader(recorder);
                return true;
            }
        }

        public void RecordStop()
        {
            lock (recordLock)
            {
                recorder?.Dispose();
                recorder = null;
            }
        }

        public void Close()
        {
            closed = true;
            client?.Close();
            RecordStop();
        }

        private void Take(byte[] data, IPEndPoint source)
        {
            lock (recordLock)
            {
                if (recorder != null) PcapFile.WriteRecord(recorder, data, source, port);
            }
            for (int i = 0; i + 6 <= data.Length; i += 6)
            {
                float ang = BitConverter.ToUInt16(data, i);
                int r = BitConverter.ToUInt16(data, i + 2);
                uint intensity = BitConverter.ToUInt16(data, i + 4);
                if (frame != null && ang < lastAng)
                {
                    if (!closed) refresh(this, frame);
                    frame = null;
                }
                lastAng = ang;
                if (frame == null)
                {
                    frame = new CloudFrame { Direction = direction };
                    frame.PointClouds[0] = new Queue<LpointBase>();
                }
                double rad = ang / 100 * Math.PI / 180;
                frame.PointClouds[0].Enqueue(new LpointBase
                {
                    X = (float)(r * Math.Cos(rad)),
                    Y = (float)(r * Math.Sin(rad)),
                    Ang = ang,
                    R = r,
                    Intensity = intensity,
                    IsInvalid = r == 0
                });
                frame.PointCount++;
                frame.IntensityMax = Math.Max(frame.IntensityMax, intensity);
            }
        }
    }
}
