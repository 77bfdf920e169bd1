/*
 * Backs the about window's autostart checkbox. On construction it turns autostart on once for a
 * first install, then reads the real status into the backing field. User toggles go through the
 * property setter to SetAutoStartupCommand. If the change fails or throws, the field is put back
 * and the UI is told, so the checkbox matches the system again.
 */
using AudioConverter.Until;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Input;

namespace AudioConverter.ViewModel
{
    public class AppInfoWindowViewModel : ViewModelBase
    {
        private bool _isAutoStartupEnabled;
        public bool IsAutoStartupEnabled
        {
            get => _isAutoStartupEnabled;
            set
            {
                // Set returns true only when the value changes, so assigning the same value again
                // does not re-run the startup change.
                if (Set(ref _isAutoStartupEnabled, value))
                {
                    SetAutoStartupCommand?.Execute(value);
                }
            }
        }

        private string _statusMessage;
        public string StatusMessage
        {
            get => _statusMessage;
            set => Set(ref _statusMessage, value);
        }

        public ICommand SetAutoStartupCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        public AppInfoWindowViewModel()
        {
            SetAutoStartupCommand = new RelayCommand<bool>(SetAutoStartup);
            CloseCommand = new RelayCommand<Window>(CloseWindow);

            InitializeStartupStatus();
        }

        private void InitializeStartupStatus()
        {
            try
            {
                // On a first install, autostart is turned on and the install is marked completed
                // whether or not that succeeded, so this runs once.
                bool isFirstInstall = StartupManager.IsFirstInstall();
                if (isFirstInstall)
                {
                    bool setResult = StartupInitializer.SetAutoStartup(true);
                    if (setResult)
                    {
                        StartupManager.MarkFirstInstallCompleted();
                    }
                    else
                    {
                        StartupManager.MarkFirstInstallCompleted();
                    }
                }

                bool status = StartupInitializer.GetAutoStartupStatus();
                // Writes the field instead of the property so that showing the current status does
                // not run SetAutoStartupCommand again.
                _isAutoStartupEnabled = status;
                RaisePropertyChanged(() => IsAutoStartupEnabled);
                StatusMessage = status ? "开机自启已启用" : "开机自启未启用";
            }
            catch (Exception)
            {
                _isAutoStartupEnabled = false;
                RaisePropertyChanged(() => IsAutoStartupEnabled);
                StatusMessage = "获取状态失败";
            }
        }

        /// <summary>
        /// 设置开机自启
        /// </summary>
        private void SetAutoStartup(bool enabled)
        {
            try
            {
                bool result = StartupInitializer.SetAutoStartup(enabled);
                if (result)
                {
                    StatusMessage = enabled ? "开机自启已启用" : "开机自启已禁用";
                }
                else
                {
                    // Puts back the state from before the toggle through the field, so the revert
                    // does not call SetAutoStartup a second time.
                    _isAutoStartupEnabled = !enabled;
                    RaisePropertyChanged(() => IsAutoStartupEnabled);
                    StatusMessage = "设置" + (enabled ? "启用" : "禁用") + "失败";
                    MessageBox.Show("设置开机自启" + (enabled ? "启用" : "禁用") + "失败，请检查系统权限。", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                _isAutoStartupEnabled = !enabled;
                RaisePropertyChanged(() => IsAutoStartupEnabled);
                StatusMessage = "设置出错: " + ex.Message;
                MessageBox.Show("设置开机自启时出错: " + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow(Window window)
        {
            // A null window is ignored.
            window?.Close();
        }

        /// <summary>
        /// 获取详细的开机自启状态信息
        /// </summary>
        public StartupStatusInfo GetDetailedStatus()
        {
            try
            {
                // Any exception is turned into a StartupStatusInfo with IsEnabled false and the
                // message, so callers always get an object.
                return StartupIntegrationHelper.GetStartupStatusInfo();
            }
            catch (Exception ex)
            {
                return new StartupStatusInfo { IsEnabled = false, ErrorMessage = ex.Message };
            }
        }
    }
}
