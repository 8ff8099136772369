/*
 * Builds a SharpGL scene with two top-level folders, one for the point cloud and one for an axis
 * marker, each driven by its own arc-ball effect seeded from the same camera. Scene construction
 * waits for the OpenGLInitialized event, which creates the effects and CloudElement, so the mouse
 * handlers, ShowTestLine and MoveTo all depend on that event having fired. Left drag rotates both
 * effects together and right drag pans both. The wheel zooms only the object effect and passes the
 * same scale to the cloud element.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using IrLibrary.Common;
using DortaVan.PointCloudControl.Element;
using SharpGL;
using SharpGL.SceneGraph;
using SharpGL.SceneGraph.Assets;
using SharpGL.SceneGraph.Cameras;
using SharpGL.SceneGraph.Core;
using SharpGL.SceneGraph.Primitives;
using SharpGL.SceneGraph.Quadrics;
using Point = System.Drawing.Point;

namespace DortaVan.PointCloudControl
{
    public class PointCloudControl : SharpGL.SceneControl
    {
        public IrArcBallEffect objectArcBallEffect;
        public IrArcBallEffect axisArcBallEffect;
        /// <summary>
        /// Replaced by the folder created in InitPointCloudElement, which holds the point cloud
        /// element.
        /// </summary>
        Folder folder=new Folder(){Name = "Frame"};
        public PointCloudElement CloudElement;
        public bool CanArcBall = true;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Looks two folder levels down from the scene root, which matches a root folder and the
        /// Grid subfolder built by InitGridElement. The getter returns the first grid's flag, or
        /// false when none exists, and the setter applies the value to every grid at that depth.
        /// </summary>
        public bool ShowGrid
        {
            get
            {
                foreach (Folder folder in Scene.SceneContainer.Children.OfType<Folder>())
                {
                    foreach (var child in folder.Children.OfType < Folder >())
                    {
                        foreach (GridElement obj in child.Children.OfType<GridElement>())
                        {
                            return obj.Show;
                        }
                    }
                }
                return false;
            }
            set
            {
                foreach (Folder folder in Scene.SceneContainer.Children.OfType<Folder>())
                {
                    foreach (var child in folder.Children.OfType<Folder>())
                    {
                        foreach (var grid in child.Children.OfType<GridElement>())
                        {
                            grid.Show = value;
                        }
                    }
                }
            }
        }
        public bool ShowTestLine
        {
            set
            {
                CloudElement.ShowTestLine = value;
            }
        }
        public PointCloudControl()
        {
            InitializeComponent();

            OpenGLInitialized +=new EventHandler(PointCloudControl_OpenGLInitialized);
            this.MouseWheel += new MouseEventHandler(PointCloudControl_MouseWheel);
            this.MouseDown += new MouseEventHandler(PointCloudControl_MouseDown);
            this.MouseMove += new MouseEventHandler(PointCloudControl_MouseMove);
            this.MouseUp += new MouseEventHandler(PointCloudControl_MouseUp);
        }

        private void PointCloudControl_MouseWheel(object sender, MouseEventArgs e)
        {
            // One wheel notch of 120 adds 0.12 to the scale. A result below 0.004 is dropped, so
            // this handler never takes the scale to zero or below; the axis effect's scale is left
            // as it is.
            float scale = objectArcBallEffect.ArcBall.Scale + e.Delta
                          * 0.001f;
            if(scale<0.004)return;
            objectArcBallEffect.ArcBall.Scale = scale;
            CloudElement.Scale = scale;
        }

        private void PointCloudControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Bounds are refreshed on every press so the arc-ball maps mouse coordinates against
            // the control's current size after any resize.
            objectArcBallEffect.ArcBall.SetBounds(Size.Width, Size.Height);
            objectArcBallEffect.ArcBall.MouseDown(e.X, e.Y);
            axisArcBallEffect.ArcBall.SetBounds(Size.Width, Size.Height);
            axisArcBallEffect.ArcBall.MouseDown(e.X, e.Y);

            // Starting point for right-drag panning, which measures each move from here.
            downPoint = e.Location;
        }

        /// <summary>
        /// Replays a drag from one point to another on both effects without a release call,
        /// rotating the view from code the way a left drag would.
        /// </summary>
        public void MoveTo(Point from, Point to)
        {
            objectArcBallEffect.ArcBall.SetBounds(Size.Width, Size.Height);
            objectArcBallEffect.ArcBall.MouseDown(from.X, from.Y);
            axisArcBallEffect.ArcBall.SetBounds(Size.Width, Size.Height);
            axisArcBallEffect.ArcBall.MouseDown(from.X, from.Y);
            objectArcBallEffect.ArcBall.MouseMove(to.X, to.Y);
            axisArcBallEffect.ArcBall.MouseMove(to.X, to.Y);
        }
        Point downPoint;
        private void PointCloudControl_MouseMove(object sender, MouseEventArgs e)
        {
            //鼠标左键旋转
            if (e.Button == MouseButtons.Left && CanArcBall)
            {
                objectArcBallEffect.ArcBall.MouseMove(e.X, e.Y);
                axisArcBallEffect.ArcBall.MouseMove(e.X, e.Y);
            }
            //鼠标右键移动
            if (e.Button == MouseButtons.Right)
            {
                // The offset is measured from the previous move event, since downPoint is reset
                // below; a 40-pixel move to the right gives dx = 40 and GoLeft(-1). Panning is not
                // gated by CanArcBall.
                int dx = e.X - downPoint.X;
                int dy = e.Y - downPoint.Y;
                objectArcBallEffect.ArcBall.GoUp(-dy / 40f);
                objectArcBallEffect.ArcBall.GoLeft(-dx / 40f);
                axisArcBallEffect.ArcBall.GoUp(-dy / 40f);
                axisArcBallEffect.ArcBall.GoLeft(-dx / 40f);
                downPoint = e.Location;
            }
        }

        private void PointCloudControl_MouseUp(object sender, MouseEventArgs e)
        {
            objectArcBallEffect.ArcBall.MouseUp(e.X, e.Y);
            axisArcBallEffect.ArcBall.MouseUp(e.X, e.Y);
        }

        private void PointCloudControl_OpenGLInitialized(object sender, EventArgs e)
        {
            //获得场景控件
            Scene scene = Scene;
            // Clearing first removes whatever the base scene control placed in the container
            // before the two folders are added.
            scene.SceneContainer.Children.Clear();
            scene.RenderBoundingVolumes = false;
            //创建摄像机
            LookAtCamera camera = GetCamera();
            // The camera sits 15 units up Z and slightly back along negative Y, looking at the
            // origin with Z up. InitElements copies these values into both effects, so they must
            // be set before it runs.
            camera.Position = new Vertex(0,-1.5f,15f);
            camera.Target = new Vertex(0, 0, 0);
            camera.UpVector = new Vertex(0, 0, 1);
            //初始化元素
            InitElements(scene);
            // Runs after InitElements, so the 0.5 scale set here replaces the 2 set there.
            axisArcBallEffect.ArcBall.SetTranslate(0,0,0);
            axisArcBallEffect.ArcBall.Scale = 0.5f;
        }
        private void InitElements(Scene scene)
        {
            //创建根文件夹节点
            Folder root = new Folder { Name = "Root" };
            scene.SceneContainer.AddChild(root);
            //根据摄像机的位置来初始化所需的控制效果
            LookAtCamera camera = GetCamera();
            // Both effects take the same camera values, so rotation and panning of the two folders
            // start in step.
            objectArcBallEffect = new IrArcBallEffect(camera.Position.X, camera.Position.Y, camera.Position.Z, camera.Target.X, camera.Target.Y, camera.Target.Z, camera.UpVector.X, camera.UpVector.Y, camera.UpVector.Z);
            root.AddEffect(objectArcBallEffect);

            Folder axisroot = new Folder { Name = "axis root" };
            scene.SceneContainer.AddChild(axisroot);
            axisArcBallEffect = new IrArcBallEffect(camera.Position.X, camera.Position.Y, camera.Position.Z, camera.Target.X, camera.Target.Y, camera.Target.Z, camera.UpVector.X, camera.UpVector.Y, camera.UpVector.Z);
            axisArcBallEffect.ArcBall.Scale = 2f;
            axisroot.AddEffect(axisArcBallEffect);
            //初始化网格
            InitGridElement(80, 80, IrCommon.ReadInt("zoomType", 0, "", "Main")==0?root:axisroot);
            //初始化点云节点
            InitPointCloudElement(root);
            InitFlagElement(axisroot);
        }

        private void InitGridElement(float width,float length, SceneElement parent)
        {
            Folder folder = new Folder(){Name = "Grid"};
            parent.AddChild(folder);
            GridElement gridElement=new GridElement(width,length);
            folder.AddChild(gridElement);
        }
        private void InitFlagElement(SceneElement parent)
        {
            Folder folder = new Folder() { Name = "Flag" };
            parent.AddChild(folder);
            FlagElement flagElement = new FlagElement();
            folder.AddChild(flagElement);
        }
        private void InitPointCloudElement(SceneElement parent)
        {
            // The new Frame folder replaces the field's earlier instance; it is attached to parent
            // only at the end, after the green cylinder.
            folder = new Folder() { Name = "Frame" };
            // Point size comes from the PointSize setting, with 1 when the setting is absent.
            CloudElement = new PointCloudElement(){Name = "MainPointCloud", PointSize = IrCommon.ReadFloat("PointSize", 1, "", "Main")
                                                 };
            folder.AddChild(CloudElement);
            Material material = new Material()
            {
                Emission = System.Drawing.Color.Green,
                Diffuse = System.Drawing.Color.Green
            };
            // Added straight to parent rather than to the Frame folder. Turning it -90 degrees
            // about X stands a quadric, which is built along +Z, along +Y.
            Cylinder cylinderY1 = new Cylinder() { Name = "Y1", BaseRadius = 1, TopRadius = 0.05, Height = 0.5, Slices = 1 };
            cylinderY1.Transformation.RotateX = -90;
            cylinderY1.Material = material;
            parent.AddChild(cylinderY1);

            parent.AddChild(folder);
        }
        /// <summary>
        /// 初始化坐标系
        /// </summary>
        private void InitAxis(SceneElement parent)
        {
            // Builds a red X axis and a green Y axis. Each is a 1.5-long shaft of radius 0.05 with
            // a 0.2-long cone tip that starts at 1.5.
            Folder folder = new Folder() { Name = "Axis" };
            parent.AddChild(folder);

            Material Xmaterial=new Material()
                               {
                                   Emission = System.Drawing.Color.Red,
                                   Diffuse = System.Drawing.Color.Red
        };

            Cylinder cylinderX1 =new Cylinder(){Name = "X1",BaseRadius = 0.05,TopRadius = 0.05,Height = 1.5};
            // A quadric cylinder extends along +Z, so 90 degrees about Y lays it along +X, and -90
            // degrees about X lays the Y parts along +Y.
            cylinderX1.Transformation.RotateY = 90;
            cylinderX1.Material = Xmaterial;
            folder.AddChild(cylinderX1);

            Cylinder cylinderX2 = new Cylinder() { Name = "X2", BaseRadius = 0.1, TopRadius = 0, Height = 0.2 };
            cylinderX2.Transformation.TranslateX = 1.5f;
            cylinderX2.Transformation.RotateY = 90;
            cylinderX2.Material = Xmaterial;
            folder.AddChild(cylinderX2);

            Material Ymaterial = new Material()
            {
                Emission = System.Drawing.Color.Green,
                Diffuse = System.Drawing.Color.Green
            };

            Cylinder cylinderY1 = new Cylinder() { Name = "Y1", BaseRadius = 0.05, TopRadius = 0.05, Height = 1.5 };
            cylinderY1.Transformation.RotateX = -90;
            cylinderY1.Material = Ymaterial;
            folder.AddChild(cylinderY1);

            Cylinder cylinderY2 = new Cylinder() { Name = "Y2", BaseRadius = 0.1, TopRadius = 0, Height = 0.2 };
            cylinderY2.Transformation.TranslateY = 1.5f;
            cylinderY2.Transformation.RotateX = -90;
            cylinderY2.Material = Ymaterial;
            folder.AddChild(cylinderY2);
        }
        private LookAtCamera GetCamera()
        {
            // Returns null when the current camera is not a LookAtCamera, and every caller here
            // reads its properties straight away.
            return Scene.CurrentCamera as LookAtCamera;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Requests an OpenGL 4.4 context with double buffering turned off.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.DoubleBuffered = false;
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "PointCloudControl";
            this.OpenGLVersion = SharpGL.Version.OpenGLVersion.OpenGL4_4;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
