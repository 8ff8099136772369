/*
 * Draws a small green arrowhead marker just above the z = 0 plane whenever Show is true. The
 * drawing sits inside a saved and restored block of OpenGL attribute state, so its lighting,
 * blending and smoothing settings do not carry over to elements drawn after it.
 */
using SharpGL;
using SharpGL.SceneGraph;
using SharpGL.SceneGraph.Core;

namespace DortaVan.PointCloudControl
{
    public class FlagElement : SceneElement, IRenderable
    {
        public void Render(OpenGL gl, RenderMode renderMode)
        {
            gl.PushAttrib(OpenGL.GL_CURRENT_BIT | OpenGL.GL_ENABLE_BIT | OpenGL.GL_LINE_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
            gl.Disable(OpenGL.GL_LIGHTING);
            gl.Enable(OpenGL.GL_BLEND);
            gl.BlendFunc(OpenGL.GL_SRC_ALPHA, OpenGL.GL_ONE_MINUS_SRC_ALPHA);
            gl.Enable(OpenGL.GL_POINT_SMOOTH);
            gl.Enable(OpenGL.GL_LINE_SMOOTH);
            gl.Enable(OpenGL.GL_POLYGON_SMOOTH);
            // The four corners below trace an arrowhead pointing along negative Y, and this half
            // turn about Z flips it to point along positive Y. PopAttrib restores only attribute
            // groups, so the turn stays on the current matrix afterwards.
            gl.Rotate(180, 0, 0, 1);
            if (this.Show)
            {
                gl.LineWidth(0.2f);
                gl.Begin(OpenGL.GL_QUADS);
                gl.Color(0f, 1f, 0f);
                gl.Vertex(0d,-0.5,0.01);
                gl.Vertex(-0.3, 0.5,0.01);
                gl.Vertex(0, 0.3, 0.01);
                gl.Vertex(0.3, 0.5, 0.01);
                gl.End();
            }
            gl.PopAttrib();
        }

        public bool Show { get; set; } = true;
        public int IsGridType = 1;
        public int Size { get; set; } = 5;
    }

}
