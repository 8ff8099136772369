/*
 * Shows a sensor's network settings. On load it reads the sensor address from the XmlConfig node
 * given by the main window and fetches the settings over HTTP on a thread-pool thread. It then
 * fills the text boxes and DHCP radio buttons on the UI thread.
 */
namespace DortaVan.UseControl
{
    using IrLibrary.PublicClass;
    using DortaVan.Plugin.ResetConfig.Public;
    using DortaVan.Public;
    using OleInterFace.LadarObj;
    using System;
    using System.Data;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Xml;

    /// <summary>
    /// FrmNetwork.xaml 的交互逻辑
    /// </summary>
    public partial class FrmNetwork : Window
    {
        /// <summary>
        /// The node is kept from construction until Loaded, when the address is read from it.
        /// </summary>
        private XmlNode config;
        public FrmNetwork(XmlNode xml)
        {
            config = xml;
            InitializeComponent();
            Loaded += FrmNetwork_Loaded;
        }

        private void FrmNetwork_Loaded(object sender, RoutedEventArgs e)
        {
            string lidarIp = IrPublicExpand.GetString(config, "Ip", "192.168.1.100");
            // The request runs off the UI thread, so a slow or unreachable sensor does not freeze
            // the form.
            ThreadPool.QueueUserWorkItem((c) =>
            {
                // The sensor's built-in web service returns its network settings as JSON. An
                // unreachable sensor or an answer that isn't that JSON is shown in an error box.
                LidarNet net;
                try
                {
                    string str = IrLibrary.Common.IrCommon.GetStringFromUrl("http://" + lidarIp + "/GetInfo?type=NET", 3);
                    net = Json.Read<LidarNet>(Encoding.UTF8.GetBytes(str));
                }
                catch (Exception ex)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                        MessageBoxEx.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error)));
                    return;
                }

                // The controls belong to the UI thread, so they are filled through the Dispatcher,
                // and only after parsing has succeeded.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.hostip.Text = net.HostIP;
                    this.hostport.Text = net.HostPort.ToString();
                    // Both radio buttons are set explicitly, so exactly one is checked whatever
                    // state the form started in.
                    if (net.DHCP)
                    {
                        this.dhcpon.IsChecked = true;
                        this.dhcpoff.IsChecked = false;
                    }
                    else
                    {
                        this.dhcpoff.IsChecked = true;
                        this.dhcpon.IsChecked = false;
                    }

                    this.lidarip.Text = net.LiDARIP;
                    this.netmask.Text = net.NetMask;
                    this.gateway.Text = net.Gateway;
                }));
            });
        }
    }
}
