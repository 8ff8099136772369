using System.Drawing;

namespace OleInterFace
{
    /// <summary>
    /// The palette that colours a point by its intensity, 0 to 255.
    /// </summary>
    public static class PColor
    {
        public static readonly byte[] R = new byte[256];
        public static readonly byte[] G = new byte[256];
        public static readonly byte[] B = new byte[256];

        static PColor()
        {
            // Blue for weak echoes through green to red for strong ones.
            for (int i = 0; i < 256; i++)
            {
                R[i] = (byte)i;
                G[i] = (byte)(255 - System.Math.Abs(2 * i - 255));
                B[i] = (byte)(255 - i);
            }
        }

        /// <summary>
        /// Takes 256 colours evenly across the bitmap's width, along its middle row.
        /// </summary>
        public static void UpdateFromFile(string path)
        {
            using (var bitmap = new Bitmap(path))
            {
                for (int i = 0; i < 256; i++)
                {
                    var color = bitmap.GetPixel(i * (bitmap.Width - 1) / 255, bitmap.Height / 2);
                    R[i] = color.R;
                    G[i] = color.G;
                    B[i] = color.B;
                }
            }
        }
    }
}
