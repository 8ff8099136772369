/*
 * Main viewer window. It wires a lidar factory's frame event to the 3D point-cloud view and to a
 * measuring window, and it handles the menu and toolbar commands for opening a live sensor or a
 * pcap file, recording, disconnecting, screenshots and plugin dialogs. Frames arrive through
 * RefreshEvent, which is subscribed once the window has loaded. They are queued into SharpGlView's
 * cloud element and, while it is visible, into the shared FrmTestPoint instance. Titles are
 * rebuilt from _title, which holds the base name plus version after loading, so connecting again
 * does not stack suffixes. Closing the window ends the whole process.
 */
using IrLibrary.Common;
using IrLibrary.PublicClass;
using DortaVan.UseControl;
using LidarHelper;
using LidarHelper.Calculation;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UserControl = System.Windows.Controls.UserControl;

namespace DortaVan
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// One factory serves the window's whole lifetime, and every connect, pcap open, recording
        /// and disconnect goes through it. Its LidarObj is checked for null by the record and
        /// network handlers before use.
        /// </summary>
        private readonly OleInterFace.Public.LidarFactoryBase ladarFactory = new OleLidarFactory();
        /// <summary>
        /// Base title. MainWindow_Loaded appends the version once, and every later title is built
        /// from that result.
        /// </summary>
        private string _title = "BRIRIVO Viewer";
        /// <summary>
        /// One measuring window is created up front and reused, because its Closing handler only
        /// hides it. The frame callback can therefore keep testing IsVisible on this same instance.
        /// </summary>
        private readonly FrmTestPoint testPoint = new FrmTestPoint();
        public MainWindow()
        {
            InitializeComponent();
            SharpGlView.MouseWheel += SharpGlView_OnMouseWheel;
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
        }

        private void SharpGlView_OnMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var scale = SharpGlView.objectArcBallEffect.ArcBall.Scale;
            // The grid length shown is 0.5 divided by the arc-ball scale. For example, a scale of
            // 2.0 gives "Grid Len:0.25 m".
            tip.Text = $@"ViewScale:{scale:f1}	 Grid Len:{0.5f / scale :f2} m";
        }

        #region 窗口关闭事件

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Close runs FrmTestPoint's own Closing handler, which hides that window and cancels.
            // Environment.Exit then ends the process, including its background threads.
            testPoint.Close();
            Environment.Exit(0);
        }

        #endregion 窗口关闭事件

        #region 窗口加载事件

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var ver =  Assembly.GetExecutingAssembly().GetName().Version;
            // Assigning both Title and _title makes the versioned name the base that
            // DisConn_OnClick restores and OpenSensor extends.
            Title = _title = $@"{_title}    Ver:{ver.Major}.{ver.Minor}.{ver.Build}";
            SharpGlView.CloudElement.PointSize = 2;
            SharpGlView.CloudElement.ShowTestLine = false;
            SharpGlView.CanArcBall = IrCommon.ReadBoolean("CanArcBall");
            // The handler runs on whichever thread the factory raises it from. An exception is
            // written to the console, so a bad frame does not propagate back into the factory.
            ladarFactory.RefreshEvent += (obj,plist)=>
            {
                try
                {
                    // Frames are added to the measuring queue only while that window is shown.
                    if (testPoint?.IsVisible ?? false) testPoint.AddDataQueue(plist);
                    SharpGlView.CloudElement.AddQueue(plist);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            };
        }

        #endregion 窗口加载事件

        #region 顶部菜单事件/工具栏
        //保存截图
        private async void SaveScreenshot_OnClick(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog
            {
                Filter = @"BMP|*.BMP",
                FilterIndex = 0,
                RestoreDirectory = true,
                CheckPathExists = true,
                FileName = DateTime.Now.ToString("yyyyMMdd")
            };
            if (saveDialog.ShowDialog() != true) return;
            if (saveDialog.FileName.IsNullOrEmpty()) return;

            // The pause leaves the UI thread free, so the view redraws after the dialog closes and
            // the dialog is not captured in the image.
            await Task.Delay(500);
            Dispatcher.Invoke((Action)delegate
            {
                IrCommon.SaveToImage(SharpGlView, saveDialog.FileName);
            });
        }
        //断开连接
        private void DisConn_OnClick(object sender, RoutedEventArgs e)
        {
            // Resets the title, record button, tooltip and icon to the idle state that
            // Record_OnClick tests for, stops any recording and disconnects. LidarObj may be null
            // when nothing was opened.
            Title = _title;
            BtnRecord.Content = "Record";
            BtnRec.ToolTip = @"Action Record";
            RecImg.Source = new BitmapImage(new Uri("pack://application:,,,/DortaVan;component/Resources/recStart.png",
                UriKind.RelativeOrAbsolute));
            ladarFactory.LidarObj?.RecordStop();
            ladarFactory.DisConn();
        }
        //测距测角
        private void TestPoint_OnClick(object sender, RoutedEventArgs e)
        {
            // The test line is drawn on the cloud view while measuring. FrmTestPoint switches it
            // off again through pointElement when it is hidden.
            SharpGlView.CloudElement.ShowTestLine = true;
            testPoint.pointElement = SharpGlView.CloudElement;
            // Making the window visible shows it. The first showing raises its Loaded event, which
            // starts its update thread.
            testPoint.Visibility = Visibility.Visible;
            testPoint.Owner = this;
        }

        private void Config_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem item)
            {
                // The menu item's Tag selects the plugin dialog, and any tag other than the two
                // below does nothing.
                var value = item.Tag.ToString();
                switch (value)
                {
                    case "ResetConfig":
                        DortaVan.Plugin.ResetConfig.FrmManual frmResetConfig = new Plugin.ResetConfig.FrmManual { Owner = this };
                        frmResetConfig.ShowDialog();
                        break;
                    case "LidarUpgrade2D":
                        DortaVan.Plugin.Upgrade2D.FrmUpgrade frm2D = new Plugin.Upgrade2D.FrmUpgrade { Owner = this };
                        frm2D.ShowDialog();
                        break;
                }

            }
        }

        private void OpenSensor(bool isOnline)
        {
            DortaVan.UseControl.NewSensor sensor = new DortaVan.UseControl.NewSensor(isOnline);
            sensor.ShowDialog();
            // NewSensor supplies the sensor type, the online flag and the node to connect to. An
            // empty Type or IsSelected false ends here with nothing opened.
            if (sensor.Type.IsNullOrEmpty()) return;
            if (!sensor.IsSelected) return;

            if (!sensor.IsOnline)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Multiselect = false,
                    Filter = @"pcap|*.pcap"
                 };
                // The dialog result is not checked. A cancelled dialog leaves FileName empty, and
                // the empty check below returns.
                openFileDialog.ShowDialog();
                var fileName = openFileDialog.FileName;
                if (fileName.Trim() == "") return;
                ladarFactory.OpenPcap(sensor.Type, fileName);
                ladarFactory.LidarObj.PcapSpeed = 1;
            }
            else
            {
                // The connect call runs on a thread-pool thread so the window stays responsive.
                // Every UI change inside it goes through the Dispatcher.
                ThreadPool.QueueUserWorkItem(
                    delegate (object c)
                    {
                        if (ladarFactory != null)
                        {
                            var errCode = ladarFactory.ConnAddress(sensor.CurrentNode);
                            // Only ErrCode.正常 counts as success: the title gets the sensor type
                            // and the connection tag, and the type is stored as LastType. Any
                            // other code is shown using LidarCalc.ReadErrCode's text, with the
                            // code name as the caption.
                            if (errCode == OleInterFace.Public.ErrCode.正常)
                            {
                                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() =>
                                {
                                    Title = _title + "  [" + sensor.Type + "]" +
                                            $"[{OleInterFace.Public.Ladar.Current.ConnTag}]";
                                }));
                                IrCommon.WriteString("LastType", sensor.Type);
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() =>
                                {
                                    MessageBox.Show(LidarCalc.ReadErrCode(errCode), errCode.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                                }));
                            }
                        }
                    });
            }
        }

        //打开点云文件
        private void OpenPcap_OnClick(object sender, RoutedEventArgs e)
        {
            OpenSensor(false);
        }
        //连接激光雷达
        private void OpenSensor_OnClick(object sender, RoutedEventArgs e)
        {
            OpenSensor(true);
        }
        //染色
        private void ColorCoding_OnClick(object sender, RoutedEventArgs e)
        {
            UserColor userColor = new UserColor { Owner = this };
            userColor.ShowDialog();
        }
        //录制点云
        private void Record_OnClick(object sender, RoutedEventArgs e)
        {
            if (ladarFactory.LidarObj == null) return;
            // The button's Content string holds the recording state. "Record" means idle, so a
            // start is attempted; any other value means recording, so it stops.
            if (BtnRecord.Content.Equals("Record"))
            {
                var saveDialog = new SaveFileDialog()
                {
                    Filter = @"pcap|*.pcap",
                    FilterIndex = 0,
                    RestoreDirectory = true,
                    CheckPathExists = true,
                    FileName = DateTime.Now.ToString("yyyyMMdd"),
                };
                if (saveDialog.ShowDialog() != true) return;
                if (saveDialog.FileName.IsNullOrEmpty()) return;
                // The button switches to Stop only when RecordStart returns true. Otherwise it
                // stays in its idle state.
                if (ladarFactory?.LidarObj?.RecordStart(saveDialog.FileName) == true)
                {
                    BtnRecord.Content = "Stop";
                    BtnRec.ToolTip = @"Stop Record";
                    RecImg.Source = new BitmapImage(new Uri("pack://application:,,,/DortaVan;component/Resources/recStop.png",UriKind.RelativeOrAbsolute));
                }
            }
            else
            {
                BtnRecord.Content = "Record";
                BtnRec.ToolTip = @"Action Record";
                RecImg.Source = new BitmapImage(new Uri("pack://application:,,,/DortaVan;component/Resources/recStart.png", UriKind.RelativeOrAbsolute));
                ladarFactory.LidarObj.RecordStop();
            }
        }

        #endregion

        private void Network_OnClick(object sender, RoutedEventArgs e)
        {
            if (ladarFactory.LidarObj == null) return;
            // The network form is given the opened sensor's XmlConfig and reads the sensor address
            // from it.
            var frmNetwork = new DortaVan.UseControl.FrmNetwork(ladarFactory.LidarObj.XmlConfig) { Owner = this };
            frmNetwork.ShowDialog();
        }
    }
}
