/*
 * Dialog for picking a lidar type, whose list is filled from the files Ladar.GetLocalType returns.
 * Picking an entry loads that type's Config node from LadarType\<type>.xml into CurrentNode and
 * shows its IP and port. Key presses in those boxes write valid values back into the node. OK or a
 * double-click records the choice in IsSelected, Type and the LastType setting before closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using IrLibrary.Common;
using IrLibrary.PublicClass;
using OleInterFace.Public;

namespace DortaVan.UseControl
{
    /// <summary>
    /// NewSensor.xaml 的交互逻辑
    /// </summary>
    public partial class NewSensor
    {
        public bool IsOnline { get; set; } = true;
        public LidarFactoryBase Factory;
        public string Type { get; set; }
        public bool IsSelected { get; set; }
        public System.Xml.XmlNode CurrentNode;
        public NewSensor(bool isOnline)
        {
            IsSelected = false;
            IsOnline = isOnline;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(NewSensor_Loaded);
        }

        void NewSensor_Loaded(object sender, RoutedEventArgs e)
        {
            List<FileInfo> files = Ladar.GetLocalType();
            if (files != null)
                foreach (var fileInfo in files)
                {
                    // Drops the last four characters, so "Model.xml" becomes "Model"; a name under
                    // four characters makes Substring throw.
                    string typeName = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
                    LidarList.Items.Add(typeName);
                }
            // Preselects the type that BtnOk_OnClick saved as LastType.
            LidarList.SelectedItem = IrCommon.ReadString("LastType", "", "", "Main");
        }

        private void UpdateType()
        {
            // Assumes a selected item, which holds when this is called from the selection event;
            // the file path joins the application path, the LadarType folder and the type name.
            Type = LidarList.SelectedItem.ToString();
            string path = IrCommon.StrAppPath + "LadarType\\" + Type + ".xml";
            CurrentNode = IrXmlReader.ReadXml(path).GetNode("Config");
            LidarIp.Text = CurrentNode.GetString("Ip", "192.168.1.100");
            HostPort.Text = CurrentNode.GetString("Port", "2368");
        }
        //确定选择
        private void BtnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the dialog stays open and nothing is recorded.
            if (LidarList.SelectedItem != null)
            {
                IsSelected = true;
                Type = LidarList.SelectedItem.ToString();
                if(!Type.IsNullOrEmpty())
                    IrCommon.WriteString("LastType", Type, "", "Main");
                this.Close();
            }
        }
        //取消选择
        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            IsSelected = false;
            Type = "";
            this.Close();
        }

        private void LidarList_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.BtnOk_OnClick(null, null);
        }

        private void LidarList_OnSelected(object sender, RoutedEventArgs e)
        {
            UpdateType();
        }

        private void Network_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Values that fail the IP or unsigned 16-bit check are not stored, so the node keeps
            // its last valid value while the box shows the typed text. Nothing is written before a
            // type has been selected.
            if (CurrentNode != null)
            {
                string ip = LidarIp.Text.Trim();
                if (IrCommon.IsIp(ip))
                    CurrentNode.SetString("Ip", ip);
                string port = HostPort.Text.Trim();
                if (IrCommon.IsUshort(port))
                    CurrentNode.SetString("Port", port);
            }
        }
    }
}
