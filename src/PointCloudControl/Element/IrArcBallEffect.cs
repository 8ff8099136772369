/*
 * Wraps the rendering of the element it is attached to in an IrArcBall transform: Push saves the
 * current matrix and applies the arcball's transform, and Pop restores that matrix, so each Push
 * must be matched by a Pop.
 */
using System.ComponentModel;
using SharpGL;
using SharpGL.SceneGraph.Effects;

namespace DortaVan.PointCloudControl.Element
{
    public class IrArcBallEffect: ArcBallEffect
    {
        public IrArcBallEffect(float eyex, float eyey, float eyez, float centerx, float centery, float centerz, float upx, float upy, float upz)
        {
            // Assigns the hiding property declared below, so Push and Pop use this IrArcBall.
            ArcBall = new IrArcBall(eyex, eyey, eyez, centerx, centery, centerz, upx, upy, upz);
        }

        public override void Push(OpenGL gl, SharpGL.SceneGraph.Core.SceneElement parentElement)
        {
            gl.PushMatrix();
            ArcBall.TransformMatrix(gl);
        }

        public override void Pop(OpenGL gl, SharpGL.SceneGraph.Core.SceneElement parentElement)
        {
            gl.PopMatrix();
        }

        /// <summary>
        /// Because of new, code that reaches this object through an ArcBallEffect reference gets
        /// the base ArcBall, not this IrArcBall.
        /// </summary>
        [Description("The IrArcBall.")]
        [Category("Effect")]
        public new IrArcBall ArcBall { get; set; }
    }
}
