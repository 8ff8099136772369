/*
 * A window that checks the lidar IP and the firmware file the user gave. It then posts the file's
 * bytes over HTTP to the lidar's Upgrade path on a pool thread, and shows the answer or the error
 * in a message box.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using DortaVan.Plugin.ResetConfig.Public;
using IrLibrary.Common;
using Microsoft.Win32;

namespace DortaVan.Plugin.Upgrade2D
{
    /// <summary>
    /// Posts a firmware file to the lidar's built-in web service.
    /// </summary>
    public partial class FrmUpgrade : Window
    {
        public FrmUpgrade()
        {
            InitializeComponent();
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog { Multiselect = false };
            // ShowDialog returns a bool?, so == true leaves the text box unchanged on cancel.
            if (openFileDialog.ShowDialog(this) == true) TxtFile.Text = openFileDialog.FileName;
        }

        private void Upgrade_Click(object sender, RoutedEventArgs e)
        {
            string ip = TxtIp.Text.Trim();
            string file = TxtFile.Text;
            if (!IrCommon.IsIp(ip))
            {
                MessageBoxEx.Show(this, "Bad IP address", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!File.Exists(file))
            {
                MessageBoxEx.Show(this, "Choose a firmware file", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The button stays disabled until the answer is shown, so a second upload can't start
            // meanwhile.
            BtnUpgrade.IsEnabled = false;
            // Posting the file may take a while, so it runs off the UI thread and only the answer is
            // shown back on it.
            ThreadPool.QueueUserWorkItem(c =>
            {
                string text, caption = "Upgrade";
                var image = MessageBoxImage.Information;
                try
                {
                    using (var client = new WebClient())
                    {
                        // The file is read here, on the pool thread, and sent as the raw request
                        // body; the reply body is shown as UTF-8 text.
                        text = Encoding.UTF8.GetString(client.UploadData("http://" + ip + "/Upgrade", "POST", File.ReadAllBytes(file)));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as an unreachable host, an HTTP error status or an
                    // unreadable file, is shown to the user instead of thrown, so the button is
                    // re-enabled.
                    text = ex.Message;
                    caption = "Error";
                    image = MessageBoxImage.Error;
                }
                // WPF controls may only be touched on their UI thread, hence the Dispatcher.
                Dispatcher.Invoke(new Action(() =>
                {
                    BtnUpgrade.IsEnabled = true;
                    MessageBoxEx.Show(this, text, caption, MessageBoxButton.OK, image);
                }));
            });
        }
    }
}
