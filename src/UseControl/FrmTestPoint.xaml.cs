/*
 * Measures the average distance and intensity of lidar points near a chosen angle. The main window
 * feeds frames through AddDataQueue into a locked, size-capped queue. A background thread, started
 * on the first Loaded, wakes about once a second, copies the queue and keeps the points of each
 * frame's first cloud within 12 of Ladar.T_Ang. It then posts the averages to the labels. The
 * slider writes T_Ang, and closing only hides the window, so the same instance keeps serving.
 */
using IrLibrary.PublicClass;
using OleInterFace.LadarObj;
using OleInterFace.Public;
using OleInterFace.Struct;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using IrLibrary.Common;

namespace DortaVan.UseControl
{
    /// <summary>
    /// FrmTestPoint.xaml 的交互逻辑
    /// </summary>
    public partial class FrmTestPoint : Window
    {
        /// <summary>
        /// Set by the main window before showing. It is used only to switch the test line off when
        /// the window hides.
        /// </summary>
        public PointCloudControl.PointCloudElement pointElement;
        /// <summary>
        /// Frame cap for the queue, read through IrCommon.ReadInt with key MaxFrame and 20 as the
        /// second argument.
        /// </summary>
        private readonly int maxFrame = IrCommon.ReadInt("MaxFrame",20);
        private Queue<CloudFrame> DataQueue = new Queue<CloudFrame>();

        public FrmTestPoint()
        {
            InitializeComponent();
            this.Loaded += FrmTestPoint_Loaded;
            this.Closing += FrmTestPoint_Closing;
        }

        private void FrmTestPoint_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(pointElement!=null)pointElement.ShowTestLine = false;
            this.Visibility = Visibility.Collapsed;
            // Cancelling the close keeps the window object and its update thread alive, so the
            // main window can make it visible again.
            e.Cancel = true;
        }

        private void FrmTestPoint_Loaded(object sender, RoutedEventArgs e)
        {
            // A background thread does not keep the process running once the foreground threads
            // end.
            Thread thread = new Thread(UpdateData)
            {
                IsBackground = true
            };
            thread.Start();
        }

        private void UpdateData()
        {
            while (true)
            {
                try
                {
                    if (DataQueue == null)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    if (this.IsVisible == false)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    // At least 10 frames must be queued before averaging, so no figures appear
                    // until ten frames have arrived.
                    if (DataQueue.Count < 10)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    var distances = new List<int>();
                    var intensities = new List<int>();
                    // The lidar callback adds frames meanwhile, so a copy is taken under the lock.
                    CloudFrame[] frames;
                    lock (DataQueue) frames = DataQueue.ToArray();
                    foreach (CloudFrame cloudframe in frames)
                    {
                        // Only the first point cloud of each frame is measured.
                        var points = cloudframe.PointClouds[0].ToArray();
                        foreach (LpointBase point in points)
                        {
                            // A point counts when its Ang is within 12 of T_Ang. For example, a
                            // T_Ang of 9000 keeps angles above 8988 and below 9012.
                            if (Math.Abs(point.Ang - OleInterFace.Public.Ladar.T_Ang) < 12)
                            {
                                distances.Add(point.R);
                                intensities.Add((int)point.Intensity);
                            }
                        }
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // T_Ang is shown divided by 100 with two decimals, so 9000 displays as
                        // 90.00.
                        labAng.Content = $"{OleInterFace.Public.Ladar.T_Ang / 100f:f2}";
                        // If no point fell in the window, the labels show "-" and no old value.
                        labDist.Content = distances.Count > 0 ? $"{distances.Average():f0}" : "-";
                        labIntensity.Content = intensities.Count > 0 ? $"{intensities.Average():f0}" : "-";
                    }));
                }
                catch (Exception ex)
                {
                    ex.Message.ToDebug("LoadData3d:");
                }

                // Each pass ends with a one-second pause, so the labels refresh at most about once
                // a second.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 向队列尾部添加指定的元素
        /// </summary>
        public void AddDataQueue(CloudFrame cloudframe)
        {
            try
            {
                // This runs on the lidar callback thread while UpdateData copies the same queue, so
                // both take the lock.
                lock (DataQueue)
                {
                    // When more than maxFrame frames are queued, the oldest is dropped before
                    // adding. The queue therefore settles at maxFrame + 1, for example 21 with a
                    // cap of 20.
                    if (DataQueue.Count > maxFrame) DataQueue.Dequeue();
                    DataQueue.Enqueue(cloudframe);
                }
            }
            catch (Exception e)
            {
                e.ToDebug("AddQueue:");
            }
        }
        /// <summary>
        /// 清空队列
        /// </summary>
        public void ClearQueue()
        {
            // Takes the same lock as the producer and as the copy in UpdateData.
            lock (DataQueue) this.DataQueue.Clear();
        }

        private void SlidAng_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Rounds to two decimals, so 9000.456 becomes 9000.46. UpdateData uses the new value
            // on its next pass.
            OleInterFace.Public.Ladar.T_Ang = (float)Math.Round(e.NewValue, 2);
        }
    }
}
