namespace OleInterFace.Struct
{
    /// <summary>
    /// One lidar point: X, Y, Z and R in mm, Ang in hundredths of a degree.
    /// </summary>
    public struct LpointBase
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float Ang { get; set; }
        public int R { get; set; }
        public uint Intensity { get; set; }
        /// <summary>
        /// No echo came back: the distance is 0.
        /// </summary>
        public bool IsInvalid { get; set; }
    }
}
