// Stand-in for SharpGL's SceneControl: a Windows Forms control that renders its scene on a timer
// through the stand-in OpenGL, which draws nothing.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SharpGL.SceneGraph;
using SharpGL.Version;

namespace SharpGL
{
    /// <summary>
    /// Renders the Scene every 20 ms through an OpenGL whose calls draw nothing, raises
    /// OpenGLInitialized once on the first handle creation and then starts the timer; unlike
    /// SharpGL, no rendering context is created.
    /// </summary>
    public class SceneControl : UserControl, ISupportInitialize
    {
        private readonly OpenGL gl = new OpenGL();
        private readonly Timer timer = new Timer { Interval = 20 };
        private bool initialized;

        public SceneControl()
        {
            timer.Tick += (sender, e) => Scene.Render(gl);
        }

        public event EventHandler OpenGLInitialized;

        public Scene Scene { get; } = new Scene();

        public OpenGLVersion OpenGLVersion { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (initialized) return;
            initialized = true;
            OpenGLInitialized?.Invoke(this, EventArgs.Empty);
            timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
