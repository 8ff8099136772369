/*
 * Checks a MAC address typed into the window and sends a network reset request for it. The focus
 * and key handlers validate the text, tint the box and set HasErr for callers to read. The button
 * strips the address to bare hex and sends one background UserCmd.ResetNet call per local IPv4
 * address, showing each non-empty reply on the UI thread.
 */
#region using

using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DortaVan.Plugin.ResetConfig.Public;

#endregion

// ReSharper disable once CheckNamespace
namespace DortaVan.Plugin.ResetConfig
{
    public partial class FrmManual : Window
    {
        public FrmManual()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the result of the latest validation: Error sets it and NoError clears it.
        /// </summary>
        public bool HasErr { get; set; }
        /// <summary>
        /// A value like "StrN" caps the trimmed text at N characters; the empty default skips that
        /// check.
        /// </summary>
        public string ValueType { get; set; } = "";
        public bool IsChanged { get; set; } = false;

        private void MyItem_OnGotFocus(object sender, RoutedEventArgs e)
        {
            TxtMac.Background = Brushes.Aqua;
        }

        private void MyItem_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing first lets each later check only mark failure, so any failing check
                // leaves the box red.
                NoError();
                if (ValueType.StartsWith("Str"))
                {
                    // "Str17" gives 17; a non-numeric suffix throws and the catch marks an error.
                    int len = int.Parse(ValueType.Substring(3));
                    if (TxtMac.Text.Trim().Length > len) Error();
                }

                if (string.IsNullOrEmpty(TxtMac.Text.Trim())) Error();
                if (!IsMac(TxtMac.Text.Trim())) Error();
            }
            catch (Exception)
            {
                Error();
            }
        }

        private void Error()
        {
            TxtMac.Background = Brushes.PaleVioletRed;
            HasErr = true;
        }

        private void NoError()
        {
            TxtMac.Background = Brushes.Transparent;
            HasErr = false;
        }

        private void MyItem_OnKeyUp(object sender, KeyEventArgs e)
        {
            IsChanged = true;
            // Runs validation on every keystroke; the handler never reads its arguments, so nulls
            // are fine.
            MyItem_OnLostFocus(null, null);
        }

        public static bool IsMac(string sInput)
        {
            sInput = sInput.ToUpper();
            // Uppercasing lets lower-case hex match: "0a-1b-2c-3d-4e-5f" passes, "0A1B2C3D4E5F"
            // does not.
            return Regex.IsMatch(sInput, "^[A-F0-9]{2}(-[A-F0-9]{2}){5}$");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With hyphens and spaces removed, "0A-1B-2C-3D-4E-5F" becomes 12 characters; only the
            // length is checked here, not the hex pattern.
            string mac = TxtMac.Text.Trim().Replace("-", "").Replace(" ", "").ToUpper();
            if (mac.Length == 12)
            {
                // Each local IPv4 address gets its own request, so one click can show several
                // message boxes.
                IPAddress[] ar = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (IPAddress ipAddress in ar)
                {
                    if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ThreadPool.QueueUserWorkItem(c =>
                        {
                            string back = UserCmd.ResetNet(mac, ipAddress.ToString());
                            if (!string.IsNullOrEmpty(back))
                            {
                                // The reply arrives on a pool thread, so the message box is
                                // marshalled to the window's thread; an empty reply shows nothing.
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    if (back.Contains("Success"))
                                    {
                                        MessageBoxEx.Show(this, back, "Successed",
                                            MessageBoxButton.OK, MessageBoxImage.Information);
                                    }
                                    else
                                    {
                                        MessageBoxEx.Show(this, "Not Found MAC address.", "Warning",
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }));
                            }
                        });
                    }
                }
            }
            else
            {
                MessageBoxEx.Show(this, "Bad MAC address", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
