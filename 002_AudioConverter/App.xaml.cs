/*
 * The program's start: shows the main window, which creates the main view model, and puts the
 * tray icon up; the tray's requests bring the window back or end the program.
 */
using AudioConverter.Until;
using FFmpegCSharp.Commands;
using System.Windows;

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
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _trayManager?.Dispose();
            base.OnExit(e);
        }
    }
}
