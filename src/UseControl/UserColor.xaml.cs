/*
 * Dialog that shows every .bmp file in the Color folder under the current working directory as a
 * thumbnail, keeping each file's path in the image's Tag. OK hands the selected path to
 * PColor.UpdateFromFile and closes; Cancel closes without applying anything.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IrLibrary.Common;
using OleInterFace;

namespace DortaVan.UseControl
{
    /// <summary>
    /// UserColor.xaml 的交互逻辑
    /// </summary>
    public partial class UserColor : Window
    {
        public UserColor()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserColor_Loaded);
        }
        void UserColor_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ImgList.Items.Clear();
                // Uses the process working directory rather than the application folder, so the
                // folder searched depends on where the process was started.
                string path = Environment.CurrentDirectory + "\\Color";
                if (Directory.Exists(path))
                {
                    string[] files = Directory.GetFiles(path, "*.bmp");
                    foreach (var file in files)
                    {
                        Image img = new Image();
                        img.Margin = new Thickness(5);
                        img.Source = new BitmapImage(new Uri(file));
                        img.Tag = file;
                        ImgList.Items.Add(img);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are written to the console and then rethrown unchanged from the Loaded
                // handler.
                Console.WriteLine(exception);
                throw;
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            // Without a selection, the dialog closes without calling UpdateFromFile.
            if (ImgList.SelectedItem is Image img)
            {
                PColor.UpdateFromFile(img.Tag.ToString());
            }
            this.Close();
        }
    }
}
