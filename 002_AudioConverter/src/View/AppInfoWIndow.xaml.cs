/*
 * Fills the about window's text at construction: the running assembly's version, and a channel
 * suffix that PublishPlatformEx builds from the configured package channel. The autostart checkbox
 * binds to the view model declared in XAML.
 */
using AudioConverter.ViewModel;
using Torlavex.Models.App;
using TorlaVex.Config;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AudioConverter.View
{
    public partial class AppInfoWIndow : Window
    {
        public AppInfoWIndow()
        {
            InitializeComponent();
            this.VersionTxt.Text = Application.ResourceAssembly.GetName().Version.ToString();
            this.PackageChannel.Text = PublishPlatformEx.GetPaymentSuffix(AccountConfig.PackageChanne);
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
    }
}
