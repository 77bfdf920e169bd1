/*
 * The program's start: shows the main window, which creates the main view model, and puts the
 * tray icon up; the tray's requests bring the window back or end the program. Uninstall_vip (the
 * product's uninstall command) shows the uninstall offer instead, then starts Uninstall.exe from this
 * folder unless the uninstall was given up; --uninstall-act shows the offer over the main window.
 */
using AudioConverter.Until;
using FFmpegCSharp.Commands;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using TorlaVex.AccountPay;

namespace AudioConverter
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private TrayManager _trayManager;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The Bilibili and lyric tools run the ffmpeg command line, found on the PATH.
            FFmpegProcessUtils.FFmpegPath = "ffmpeg";

            if (e.Args.Contains("Uninstall_vip"))
            {
                PayHelper.Instance.ShowUninstallRetention();
                string folder = System.Windows.Forms.Application.StartupPath;
                if (!PayHelper.Instance.GiveupUninstall)
                {
                    Process.Start(System.IO.Path.Combine(folder, "Uninstall.exe"), $"-l \"{folder}\"");
                }
                Shutdown();
                return;
            }

            var window = new MainWindow();
            window.Show();

            _trayManager = new TrayManager { MainWindow = window };
            _trayManager.ShowMainWindowRequested += (s, args) =>
            {
                window.Show();
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
            };
            _trayManager.ExitApplicationRequested += (s, args) => Shutdown();
            _trayManager.Initialize();

            if (e.Args.Contains("--uninstall-act"))
            {
                PayHelper.Instance.ShowUninstallRetention();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _trayManager?.Dispose();
            base.OnExit(e);
        }
    }
}
