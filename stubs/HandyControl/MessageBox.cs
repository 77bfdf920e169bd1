/*
 * Stand-in for HandyControl's MessageBox (the library is not served here): shows the text in the
 * system message box.
 */
using System.Windows;

namespace HandyControl.Controls
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption = null, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            return System.Windows.MessageBox.Show(messageBoxText, caption ?? string.Empty, button, icon);
        }
    }
}
