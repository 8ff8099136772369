using System;
using System.Xml;
using OleInterFace.LadarObj;
using OleInterFace.Struct;

namespace OleInterFace.Public
{
    public abstract class LidarFactoryBase
    {
        /// <summary>
        /// Raised from a background thread for each whole frame of the open lidar.
        /// </summary>
        public event EventHandler<CloudFrame> RefreshEvent;

        /// <summary>
        /// The open lidar, or null.
        /// </summary>
        public LidarObject LidarObj { get; protected set; }

        /// <summary>
        /// Plays a pcap file recorded from a lidar of the given type.
        /// </summary>
        public abstract void OpenPcap(string type, string file);

        /// <summary>
        /// Listens for the lidar that the Config node names; returns 正常 once its first data arrives.
        /// </summary>
        public abstract ErrCode ConnAddress(XmlNode node);

        public abstract void DisConn();

        protected void OnRefresh(object sender, CloudFrame frame) => RefreshEvent?.Invoke(sender, frame);
    }
}
