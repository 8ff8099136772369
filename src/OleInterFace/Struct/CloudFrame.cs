using System.Collections.Generic;

namespace OleInterFace.Struct
{
    /// <summary>
    /// One turn of the lidar.
    /// </summary>
    public class CloudFrame
    {
        /// <summary>
        /// Channel number to its points; a 2D lidar has channel 0 only.
        /// </summary>
        public Dictionary<int, Queue<LpointBase>> PointClouds { get; } = new Dictionary<int, Queue<LpointBase>>();
        public int PointCount { get; set; }
        public uint IntensityMax { get; set; }
        /// <summary>
        /// False when the lidar turns the other way, so the cloud is drawn mirrored.
        /// </summary>
        public bool Direction { get; set; } = true;
    }
}
