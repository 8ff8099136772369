using System.Collections.Generic;
using System.IO;
using System.Linq;
using IrLibrary.Common;
using OleInterFace.LadarObj;

namespace OleInterFace.Public
{
    public static class Ladar
    {
        /// <summary>
        /// The channels that are drawn.
        /// </summary>
        public static List<int> ShowChList { get; } = new List<int> { 0 };

        /// <summary>
        /// The channels that are drawn highlighted.
        /// </summary>
        public static List<int> SelectChList { get; } = new List<int>();

        /// <summary>
        /// The angle of Test Point, in hundredths of a degree.
        /// </summary>
        public static float T_Ang { get; set; }

        /// <summary>
        /// The open lidar, or null.
        /// </summary>
        public static LidarObject Current { get; set; }

        /// <summary>
        /// The sensor types: the LadarType/*.xml files in the exe's folder.
        /// </summary>
        public static List<FileInfo> GetLocalType()
        {
            var folder = new DirectoryInfo(Path.Combine(IrCommon.StrAppPath, "LadarType"));
            return folder.Exists ? folder.GetFiles("*.xml").ToList() : new List<FileInfo>();
        }
    }
}
