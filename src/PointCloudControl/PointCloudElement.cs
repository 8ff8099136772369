/*
 * Draws lidar point clouds in an OpenGL scene. A producer hands in frames through AddQueue, which
 * keeps a short bounded queue. Each Render call takes at most one frame and keeps its per-channel
 * points, point count, intensity maximum and direction, then redraws those buffers until a newer
 * frame arrives. Points from channels in Ladar.ShowChList are colored by selection, an intensity
 * palette or plain green. An optional test line runs from the origin to a point whose angle is
 * near Ladar.T_Ang. Clear drops both the queue and the buffers, so nothing is drawn until the next
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Media3D;
using IrLibrary.PublicClass;
using OleInterFace;
using OleInterFace.Public;
using OleInterFace.Struct;
using SharpGL;
using SharpGL.Enumerations;
using SharpGL.SceneGraph.Core;

namespace DortaVan.PointCloudControl
{
    public class PointCloudElement : SceneElement, IRenderable
    {
        #region" 全局变量"

              
        /// <summary>
        /// Degrees of rotation about Axis that Render applies before drawing; at 0 the rotation is
        /// skipped.
        /// </summary>
        public int AngleOffset { get; set; } = -90;
        public Point3D Axis { get; set; } = new Point3D(0,0,1); 
        /// <summary>
        /// Divisor for raw point coordinates, e.g. X = 1000 with Zoom 500 is drawn at 1.0.
        /// </summary>
        public float Zoom { get; set; } = 500;
        public bool UseGreen { get; set; } = false;

        #endregion


        /// <summary>
        /// 雷达数据全局变量
        /// </summary>
        private readonly Queue<CloudFrame> _plistQueue =new Queue<CloudFrame>();
        private int _pointCount = 0;

        /// <summary>
        /// Maps channel number to that channel's points; it is null before the first frame and
        /// after Clear.
        /// </summary>
        private Dictionary<int, Queue<LpointBase>> _plistbuff = null;
        /// <summary>
        /// When false, Render flips the cloud 180 degrees about the X axis.
        /// </summary>
        private bool direction = false;
        /// <summary>
        /// A value above 255 makes Render scale intensities into the 0 to 255 palette range.
        /// </summary>
        private uint intensityMax = 255;

        public void AddQueue(CloudFrame data)
        {
            // Keeps at most three frames: once three are waiting, the oldest is dropped before the
            // new one is added. This runs on the lidar callback thread while Render dequeues on the
            // view's thread, so both take the lock.
            lock (_plistQueue)
            {
                if (this._plistQueue.Count>2)
                {
                    this._plistQueue.Dequeue();
                }
                this._plistQueue.Enqueue(data);
            }
        }

        public void Clear()
        {
            lock (_plistQueue) this._plistQueue.Clear();
            // With the buffers null, Render returns early until a new frame is queued.
            this._plistbuff = null;
        }

        public bool ShowTestLine { get; set; } = false;

        public float PointSize { get; set; } = 1;

        public float Scale { get; set; } = 1;

        /// <summary>
        /// 雷达数据
        /// </summary>
        public virtual void Render(OpenGL gl, RenderMode renderMode)
        {

            try
            {
                Point3D testLineEnd;
                lock (_plistQueue)
                {
                    if (_plistQueue.Count > 0)
                    {
                        // Only one frame is taken per call; when the queue is empty, the previous
                        // frame's buffers are drawn again.
                        var frame = _plistQueue.Dequeue();
                        this._plistbuff = frame.PointClouds;
                        this._pointCount = frame.PointCount;
                        this.intensityMax = frame.IntensityMax;
                        this.direction = frame.Direction;
                    }
                }
                if (this._plistbuff == null) return;
                if (this._plistbuff.Count == 0) return;
                
                // Saves the color, line, depth, enable and color-buffer state changed below; the
                // PopAttrib at the end restores it. The early returns above come before this push,
                // so no PopAttrib is needed there.
                gl.PushAttrib(OpenGL.GL_CURRENT_BIT | OpenGL.GL_LINE_BIT | OpenGL.GL_DEPTH_BUFFER_BIT | OpenGL.GL_ENABLE_BIT | OpenGL.GL_COLOR_BUFFER_BIT);
                gl.Disable(OpenGL.GL_LIGHTING);
                gl.PointSize(this.PointSize);

                if (this.AngleOffset != 0)
                {
                    gl.Rotate(AngleOffset, Axis.X, Axis.Y, Axis.Z);
                }

                if (!direction)
                {
                    gl.Rotate(180, 1.0f, 0.0f, 0.0f);
                }

                //点数
                gl.DrawText(5,10,0,1,0, "Arial",12 ,$"Points:{this._pointCount}");

                // Stays at the origin if no point matches, which the check after the loop reads as
                // no test line.
                testLineEnd = new Point3D();

                foreach (var channelPoints in this._plistbuff)
                {
                    var ch = channelPoints.Key;//通道号
                    if(!(Ladar.ShowChList.Contains(ch)))continue;

                    // ToArray gives the loop a fixed array of the channel's points.
                    foreach (var oneData in channelPoints.Value.ToArray())
                    {
                        #region "加载整体点云"

                        // Every point gets its own Begin/End pair, even when it has no vertex.
                        gl.Begin(BeginMode.Points);

                        //转换坐标
                        float _x = oneData.X / Zoom;
                        float _y = oneData.Y / Zoom;
                        float _z = oneData.Z / Zoom;

                        //选择标记
                        var sel = Ladar.SelectChList.Contains(ch);
                        if (sel)
                        {
                            gl.Color(Color.Fuchsia.R, Color.Fuchsia.G, Color.Fuchsia.B);
                        }
                        else
                        {
                            if (!this.UseGreen)
                            {
                                int colorIndex = 255; 
                                if (this.intensityMax > 255)
                                {
                                    // Scales intensities up to 12000 linearly: 6000 / 12000 * 255
                                    // = 127.5 becomes byte 127; anything above 12000 uses 255.
                                    colorIndex = oneData.Intensity <= 12000 ? (byte) ((float) oneData.Intensity / 12000 * 255) : 255;
                                }
                                else
                                {
                                    // When the frame's maximum is 255 or less, the raw intensity
                                    // is used directly as the palette index.
                                    colorIndex = (int)oneData.Intensity;
                                }

                                gl.Color(PColor.R[colorIndex], PColor.G[colorIndex], PColor.B[colorIndex]);
                            }
                            else
                            {
                                gl.Color(0.0f, 1.0f, 0.0f);
                            }
                        }

                        // Invalid points still go through coloring and Begin/End but emit no
                        // vertex.
                        if (!(oneData.IsInvalid))
                        {
                            gl.Vertex(_x, _y, _z);
                        }

                        gl.End();

                        if (ShowTestLine)
                        {
                            // A later point within 12 degrees overrides an earlier one, so the
                            // line ends at the last match in channel order.
                            float angleDiff = Math.Abs(oneData.Ang - Ladar.T_Ang);
                            if (angleDiff < 12)
                            {
                                testLineEnd = new Point3D(_x, _y, _z);
                            }
                        }

                        #endregion

                    }
                }

                // A default Point3D is (0,0,0), so a match lying exactly at the origin also
                // suppresses the line.
                if (!testLineEnd.Equals(new Point3D()) && ShowTestLine)
                {
                    gl.LineWidth(2);
                    gl.Begin(BeginMode.Lines);
                    gl.Color(1.0f, 1.0f, 0.0f);
                    gl.Vertex(0,0,0);
                    gl.Vertex(testLineEnd.X, testLineEnd.Y, testLineEnd.Z);
                    gl.End();
                }
            }
            catch (Exception exception)
            {
                // Errors are logged instead of leaving Render; End closes a Begin that the error
                // may have left open.
                exception.ToDebug("pointcloud.Render:");
                gl.End();
            }

            // Also runs after the catch, balancing the PushAttrib above.
            gl.PopAttrib();
        }

    }
}
