/*
 * Code-behind for the main window. On load it fills the icon from an embedded pack resource and
 * picks the title text from the distribution channel. While the shared progress view model reports
 * that removal is running, it cancels every attempt to close the window.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using Microsoft.Win32;
using Uninstall.ViewModels;

namespace Uninstall
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private ImageSource AppImageSource { get; set; }
        private string AppUninstallName { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            // Icon and name are set in Loaded, after InitializeComponent has created the AppIcon
            // and AppName elements.
            Loaded += this.MainWindow_Loaded;
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AppImageSource = GetAppIcon();
            AppUninstallName = GetAppName();
            AppIcon.Source = AppImageSource;
            AppName.Text = AppUninstallName;
        }

        ///<summary>获取app logo</summary>
        ///<returns></returns>
        private ImageSource GetAppIcon()
        {
            string path = "pack://application:,,,/Uninstall;component/Resources/icon.ico";
            return this.GetBitImageSource(path);
        }

        ///<summary>获取app名字</summary>
        ///<returns></returns>
        private string GetAppName()
        {
            // The channel chooses the display name, and any channel without its own arm gets the
            // generic name.
            return TorlaVex.Config.AccountConfig.PackageChanne switch
            {
                Torlavex.Models.App.PublishPlatform.EvritraIntermodal => "音频格式转换器(合作版)",
                Torlavex.Models.App.PublishPlatform.FenvitorIntermodal => "幂果音频格式转换器",
                _ => "音频格式转换器",
            };
        }

        /// <summary>
        /// 获取图片资源
        /// </summary>
        /// <param name="path">图片路径</param>
        /// <returns></returns>
        public BitmapImage GetBitImageSource(string path)
        {
            // Any exception while building or initialising the image is swallowed and null is
            // returned, so the icon stays empty instead of the Loaded handler throwing.
            try
            {
                //创建图片对象
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(path);
                bi.EndInit();
                return bi;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused only in the Uninstalling state; the window closes normally before
            // removal starts and after it ends.
            if (UninstallProgressVm.Instance.State == UninstallState.Uninstalling)
            {
                e.Cancel = true;
            }
        }
    }
}
