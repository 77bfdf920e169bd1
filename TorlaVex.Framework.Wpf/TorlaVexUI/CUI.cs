/*
 * Shared UI helpers: localized strings from the TorlaVexUI.Lang resources in this assembly,
 * HandyControl message boxes with an OK button and no caption, and a helper that runs an action on
 * the WPF dispatcher thread.
 */
using System;
using System.Resources;
using System.Windows;
using MessageBox = HandyControl.Controls.MessageBox;

namespace TorlaVexUI
{
    /// <summary>
    /// 界面公共方法：多语言文本、消息框和 UI 线程调用
    /// </summary>
    public static class CUI
    {
        private static readonly ResourceManager Lang = new ResourceManager("TorlaVexUI.Lang", typeof(CUI).Assembly);

        /// <summary>
        /// 获取多语言文本，没有该键时返回键本身
        /// </summary>
        public static string GetLang(string key)
        {
            // GetString returns null for a missing key, so the key itself is shown instead of
            // blank text.
            return Lang.GetString(key) ?? key;
        }

        public static void ShowMessageBox(string message) => Show(message, MessageBoxImage.None);

        public static void ShowErrorMessageBox(string message) => Show(message, MessageBoxImage.Error);

        public static void ShowWarningMessageBox(string message) => Show(message, MessageBoxImage.Warning);

        public static void ShowNoticeMessageBox(string message) => Show(message, MessageBoxImage.Information);

        private static void Show(string message, MessageBoxImage icon)
        {
            // Routing through CheckInvokeOnUI lets every message box method be called from worker
            // threads.
            CheckInvokeOnUI(() => MessageBox.Show(message, null, MessageBoxButton.OK, icon));
        }

        /// <summary>
        /// 在 UI 线程上执行：已在 UI 线程（或没有 UI）时直接执行，否则同步调度到 UI 线程
        /// </summary>
        public static void CheckInvokeOnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // Invoke is synchronous: the calling thread blocks until the action, such as a
                // modal message box, has finished.
                dispatcher.Invoke(action);
            }
        }
    }
}
