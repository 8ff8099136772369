using System.Windows;

namespace DortaVan.Plugin.ResetConfig.Public
{
    public static class MessageBoxEx
    {
        /// <summary>
        /// The message box, owned by owner.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage image) =>
            MessageBox.Show(owner, text, caption, button, image);
    }
}
