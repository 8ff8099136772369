namespace DortaVan.Public
{
    /// <summary>
    /// Network settings for one sensor; addresses are held as text, and only the host port is
    /// numeric.
    /// </summary>
    public class LidarNet
    {
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 主机IP
        /// </summary>
        public string HostIP { get; set; }
        /// <summary>
        /// 主机端口
        /// </summary>
        public int HostPort { get; set; }

        /// <summary>
        /// DHCP
        /// </summary>
        public bool DHCP { get; set; }

        /// <summary>
        /// 雷达IP
        /// </summary>
        public string LiDARIP { get; set; }

        /// <summary>
        /// 子网掩码 
        /// </summary>
        public string NetMask { get; set; }

        /// <summary>
        /// 网关
        /// </summary>
        public string Gateway { get; set; }
    }
}
