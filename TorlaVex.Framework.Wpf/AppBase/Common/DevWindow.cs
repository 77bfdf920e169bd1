/*
 * Builds a fixed-size, centered diagnostics window whose only content is a read-only, wrapping
 * text box listing the channel, platform, device id, login state, current user, app data folder
 * and analytics log path. The text is a snapshot taken in the constructor, so later account
 * changes do not appear until a new window is opened.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TorlaVex.Config;
using TorlaVex.Services;

namespace Torlavex.AppBase.Common
{
    /// <summary>
    /// 开发者窗口：渠道、平台、设备、当前账号和数据目录
    /// </summary>
    public class DevWindow : Window
    {
        public DevWindow()
        {
            var account = AppManager.Current.Account;
            Title = "Dev";
            Width = 480;
            Height = 280;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBox
            {
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                Text = string.Join(Environment.NewLine,
                    $"Channel: {AccountConfig.PackageChanne}",
                    $"Platform: {AppManager.Current.AppInfo.Platform}",
                    $"DeviceId: {account.DeviceId}",
                    $"LoginState: {account.LoginState}",
                    $"User: {account.User.Id} ({account.User.AccountType}), VIP: {account.User.IsVip}",
                    $"AppData: {AccountConfig.AppDataPath}",
                    $"Reports: {AnalyticsService.LogPath}"),
            };
        }
    }
}
