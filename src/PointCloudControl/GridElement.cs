/*
 * Draws a gray rectangular grid as line segments: the outline of a width-by-length rectangle at
 * height z, plus interior lines every 2 units along each side. Either constructor only fixes the
 * corner and size, and Render reads them each frame. When Show is false, Render draws nothing and
 * only sets and restores state.
 */
using System.Drawing;
using SharpGL;
using SharpGL.SceneGraph;
using SharpGL.SceneGraph.Core;

namespace DortaVan.PointCloudControl
{
   internal class GridElement : SceneElement, IRenderable
    {
       public bool Show { get; set; } = true;
       public int IsGridType = 1;
        public int Size { get; set; } = 5;
       private float x;
       private float y;
       private float z;
       private float width;
       private float length;
       public GridElement(float x,float y,float z, float width, float length)
       {
           this.x = x;
           this.y = y;
           this.z = z;
           this.width = width;
           this.length = length;
       }
       /// <summary>
       /// Centres the grid on the origin at z = 0; for 80 by 80 the corner is (-40, -40) and the
       /// rectangle reaches (40, 40).
       /// </summary>
       public GridElement(float width, float length)
       {
           this.x = -width/2;
           this.y = -length / 2;
           this.z = 0;
           this.width = width;
           this.length = length;
       }

       public void Render(OpenGL gl, RenderMode renderMode)
       {
           gl.PushAttrib(OpenGL.GL_CURRENT_BIT | OpenGL.GL_ENABLE_BIT | OpenGL.GL_LINE_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
           gl.Disable(OpenGL.GL_LIGHTING);
           gl.Enable(OpenGL.GL_BLEND);
           gl.BlendFunc(OpenGL.GL_SRC_ALPHA, OpenGL.GL_ONE_MINUS_SRC_ALPHA);
           gl.Enable(OpenGL.GL_POINT_SMOOTH);
           gl.Enable(OpenGL.GL_LINE_SMOOTH);
           gl.Enable(OpenGL.GL_POLYGON_SMOOTH);

            if (Show)
           {
               gl.LineWidth(0.2f);
               gl.Begin(OpenGL.GL_LINES);
               gl.Color(0.3f, 0.3f, 0.3f);
               gl.Vertex(x, y, z);
               gl.Vertex(x + width, y, z);
               gl.Vertex(x + width, y, z);
               gl.Vertex(x + width, y + length, z);
               gl.Vertex(x + width, y + length, z);
               gl.Vertex(x, y + length, z);
               gl.Vertex(x, y + length, z);
               gl.Vertex(x, y, z);
               // i steps 0, 2, 4 while it is below width, so width 80 adds 40 lines ending at
               // offset 78. The first of these overlaps the outline edge, and the far edge is left
               // to the outline; a width of zero or less adds none.
               for (int i = 0; i < width; i += 2)
               {
                   gl.Vertex(x + i, y, z);
                   gl.Vertex(x + i, y + length, z);
               }
               for (int i = 0; i < length; i += 2)
               {
                   gl.Vertex(x, y + i, z);
                   gl.Vertex(x + width, y + i, z);
               }
               gl.End();
           }
           gl.PopAttrib();
       }
   }
}
