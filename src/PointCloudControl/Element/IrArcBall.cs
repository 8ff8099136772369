using System;
using System.Numerics;
using SharpGL;

namespace DortaVan.PointCloudControl.Element
{
    /// <summary>
    /// Rotates the scene as a ball under the mouse, pans it along the screen and scales it, seen from
    /// a fixed camera pose.
    /// </summary>
    public class IrArcBall
    {
        private readonly Vector3 eye;
        private readonly Vector3 center;
        private readonly Vector3 up;
        // The camera's right, up and backward directions in the scene.
        private readonly Vector3 right;
        private readonly Vector3 screenUp;
        private readonly Vector3 back;
        private Vector3 translate;
        private float width = 1;
        private float height = 1;
        private Vector3 start;
        private Matrix4x4 lastRotation = Matrix4x4.Identity;
        private Matrix4x4 rotation = Matrix4x4.Identity;

        public IrArcBall(float eyex, float eyey, float eyez, float centerx, float centery, float centerz, float upx, float upy, float upz)
        {
            eye = new Vector3(eyex, eyey, eyez);
            center = new Vector3(centerx, centery, centerz);
            up = new Vector3(upx, upy, upz);
            back = Vector3.Normalize(eye - center);
            right = Vector3.Normalize(Vector3.Cross(up, back));
            screenUp = Vector3.Cross(back, right);
        }

        public float Scale { get; set; } = 1;

        public void SetBounds(float width, float height)
        {
            this.width = Math.Max(width, 2);
            this.height = Math.Max(height, 2);
        }

        public void MouseDown(int x, int y)
        {
            lastRotation = rotation;
            start = MapToSphere(x, y);
        }

        public void MouseMove(int x, int y)
        {
            Vector3 end = MapToSphere(x, y);
            Vector3 axis = Vector3.Cross(start, end);
            if (axis.Length() < 1e-6f) return;
            // The axis is taken from the screen into the scene, so the ball turns the way the mouse goes.
            axis = axis.X * right + axis.Y * screenUp + axis.Z * back;
            var turn = Matrix4x4.CreateFromQuaternion(new Quaternion(axis, Vector3.Dot(start, end)));
            rotation = lastRotation * turn;
        }

        public void MouseUp(int x, int y)
        {
        }

        /// <summary>
        /// Moves the scene up the screen by d units.
        /// </summary>
        public void GoUp(float d) => translate += screenUp * d;

        /// <summary>
        /// Moves the scene left on the screen by d units.
        /// </summary>
        public void GoLeft(float d) => translate -= right * d;

        public void SetTranslate(float x, float y, float z) => translate = new Vector3(x, y, z);

        public void TransformMatrix(OpenGL gl)
        {
            gl.LookAt(eye.X, eye.Y, eye.Z, center.X, center.Y, center.Z, up.X, up.Y, up.Z);
            gl.Translate(translate.X, translate.Y, translate.Z);
            gl.Scale(Scale, Scale, Scale);
            // A row-vector matrix laid out by rows is the column-major array OpenGL takes.
            var m = rotation;
            gl.MultMatrix(new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 });
        }

        /// <summary>
        /// The point of the unit sphere under (x, y); outside the ball, the nearest point of its rim.
        /// </summary>
        private Vector3 MapToSphere(int x, int y)
        {
            var p = new Vector2(x * 2 / (width - 1) - 1, 1 - y * 2 / (height - 1));
            float length = p.LengthSquared();
            if (length > 1) return new Vector3(Vector2.Normalize(p), 0);
            return new Vector3(p, (float)Math.Sqrt(1 - length));
        }
    }
}
