// Stand-in for SharpGL: the OpenGL calls DortaVan makes, drawing nothing.
using SharpGL.Enumerations;

namespace SharpGL
{
    /// <summary>
    /// Every method here has an empty body, so no call changes any drawing state or draws anything,
    /// unlike SharpGL, whose methods pass each call on to the native OpenGL library.
    /// </summary>
    public class OpenGL
    {
        public const uint GL_CURRENT_BIT = 0x00000001;
        public const uint GL_LINE_BIT = 0x00000004;
        public const uint GL_ENABLE_BIT = 0x00002000;
        public const uint GL_DEPTH_BUFFER_BIT = 0x00000100;
        public const uint GL_COLOR_BUFFER_BIT = 0x00004000;
        public const uint GL_LINES = 0x0001;
        public const uint GL_QUADS = 0x0007;
        public const uint GL_LIGHTING = 0x0B50;
        public const uint GL_POINT_SMOOTH = 0x0B10;
        public const uint GL_LINE_SMOOTH = 0x0B20;
        public const uint GL_POLYGON_SMOOTH = 0x0B41;
        public const uint GL_BLEND = 0x0BE2;
        public const uint GL_SRC_ALPHA = 0x0302;
        public const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;

        public void PushAttrib(uint mask) { }
        public void PopAttrib() { }
        public void PushMatrix() { }
        public void PopMatrix() { }
        public void Enable(uint cap) { }
        public void Disable(uint cap) { }
        public void BlendFunc(uint sfactor, uint dfactor) { }
        public void LineWidth(float width) { }
        public void PointSize(float size) { }
        public void Begin(uint mode) { }
        public void Begin(BeginMode mode) { }
        public void End() { }
        public void Color(float red, float green, float blue) { }
        public void Color(byte red, byte green, byte blue) { }
        public void Vertex(double x, double y, double z) { }
        public void Rotate(double angle, double x, double y, double z) { }
        public void Translate(float x, float y, float z) { }
        public void Scale(float x, float y, float z) { }
        public void MultMatrix(float[] m) { }
        public void LookAt(double eyex, double eyey, double eyez, double centerx, double centery, double centerz,
            double upx, double upy, double upz) { }
        public void DrawText(int x, int y, float r, float g, float b, string faceName, float fontSize, string text) { }
    }
}

namespace SharpGL.Enumerations
{
    public enum BeginMode : uint
    {
        Points = 0x0000,
        Lines = 0x0001
    }
}

namespace SharpGL.Version
{
    public enum OpenGLVersion
    {
        OpenGL4_4
    }
}
