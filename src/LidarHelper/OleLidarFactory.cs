/*
 * Opens one lidar at a time, either played from a pcap file with the sensor type's XML config or
 * live over UDP, and keeps the open one in both LidarObj and Ladar.Current.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using IrLibrary.Common;
using IrLibrary.PublicClass;
using OleInterFace.LadarObj;
using OleInterFace.Public;

namespace LidarHelper
{
    public class OleLidarFactory : LidarFactoryBase
    {
        /// <summary>
        /// How long ConnAddress waits for the lidar's first data, in ms.
        /// </summary>
        private const int ConnTimeout = 3000;

        public override void OpenPcap(string type, string file)
        {
            DisConn();
            var config = IrXmlReader.ReadXml(Path.Combine(IrCommon.StrAppPath, "LadarType", type + ".xml")).GetNode("Config");
            Open(new LidarObject(config, Path.GetFileName(file), OnRefresh)).Play(file);
        }

        public override ErrCode ConnAddress(XmlNode node)
        {
            // Closing the previous lidar first frees its UDP port, which the new UdpClient may
            // need to bind.
            DisConn();
            string address = node.GetString("Ip", "");
            if (!IrCommon.IsIp(address) || !ushort.TryParse(node.GetString("Port", ""), out ushort port))
                return ErrCode.参数错误;
            var ip = IPAddress.Parse(address);
            UdpClient client;
            try
            {
                client = new UdpClient(port);
            }
            catch (SocketException)
            {
                return ErrCode.端口占用;
            }
            var lidar = new LidarObject(node, $"{ip}:{port}", OnRefresh);
            if (!lidar.Listen(client, ip, ConnTimeout))
            {
                // The client is closed here because the lidar isn't kept; on success it belongs to
                // the lidar, which closes it in Close.
                client.Close();
                return ErrCode.连接超时;
            }
            Open(lidar);
            return ErrCode.正常;
        }

        public override void DisConn()
        {
            LidarObj?.Close();
            LidarObj = Ladar.Current = null;
        }

        /// <summary>
        /// Sets both references together so they name the same lidar; DisConn clears both.
        /// </summary>
        private LidarObject Open(LidarObject lidar) => LidarObj = Ladar.Current = lidar;
    }
}
