/*
 * Holds a single shared object that answers channel and A/B-test questions and opens the purchase
 * and retention windows through AppManager.Current.Payment. Every opener first sends an analytics
 * report tagged with a source label, then creates the window with a view-model factory that
 * receives the same label. GoodsIDHelper reads the VIPPrice_251021 flag from here to choose
 * product lists.
 */
using HandyControl.Tools;
using Torlavex.AppBase;
using Torlavex.AppBase.Common;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using TorlaVex.AnalysisReport;
using TorlaVex.AnalysisReport.Global;
using TorlaVex.AccountPay.View;
using TorlaVex.AccountPay.ViewModel;
using TorlaVex.Config;
using TorlaVexUI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TorlaVex.AccountPay
{
    public class PayHelper : UIVm
    {
        private static PayHelper instance;
        private static readonly object lockObject = new object();

        private static string AppVersion { get; set; }

        public bool IsEvritraIntermodalPack => IsChannel(PublishPlatform.Evritra);

         /// <summary>
        /// 是否是指定渠道
        /// </summary>
        /// <param name="platforms"></param>
        /// <returns></returns>
        public bool IsChannel(params PublishPlatform[] platforms)
        {
            // With no arguments, Array.Exists returns false.
            return Array.Exists(platforms, p => AccountConfig.PackageChanne == p);
        }

        public bool VIPDetainment_251014
        {
            // Each of these flags asks ABTest again on every read and is true only for the "B"
            // role.
            get => AppManager.Current.ABTest.IsRole("VIPDetainment_251014", "B");
        }

        public bool VIPPrice_251021
        {
            get => AppManager.Current.ABTest.IsRole("VIPPrice_251021", "B");
        }

        public bool FileFormat_251021
        {
            get => AppManager.Current.ABTest.IsRole("FileFormat_251021", "B");
        }

        public bool GiveupUninstall { get; set; } = false;

        public static PayHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new PayHelper();
                        }
                    }
                }
                return instance;
            }
        }

        public static void InitVersion(string appVersion)
        {
            AppVersion = appVersion;
        }

        public void ShowVipView(string source, string OwnerWindow = "Main")
        {
            AnalysisReport.AnalysisReportHelper.Report_OpenVipPage(source);
            // Marshals onto the UI thread so the window can be opened from any thread. If there is
            // no Dispatcher, only the report is sent.
            Application.Current.Dispatcher?.Invoke(() =>
            {
                // Platform 0 opens the Microsoft purchase window, and any other value opens the
                // standard VIP window.
                if (AppManager.Current.AppInfo.Platform != 0)
                {
                    AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(VipPrivilegeBuyControl), () => new VipPrivilegeViewModel() { Source = source }, Application.Current.MainWindow,null);
                }
                else
                {
                    AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(MicrosoftVipControl), () => new MicrosoftVipViewModel() { Source = source }, Application.Current.MainWindow, null);
                }
            });
        }

        public bool ShowUninstallRetention()
        {
            AnalysisReportHelper.Report_OpenVipWhenClose("卸载挽留");
            // Returns whatever OpenCustomGoodsWindow returns. Unlike ShowVipView, this method and
            // the two below do not use the dispatcher, so they must be called on the UI thread
            // because they read Application.Current.MainWindow.
            return AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(UninstallRetentionView), () => new UninstallRetentionViewModel() { Source = "卸载挽留" }, Application.Current.MainWindow, null);
        }

        public bool ShowAppCloseRetention()
        {
            AnalysisReportHelper.Report_OpenVipWhenClose("软件退出");
            return AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(CloseAppVipView), () => new CloseAppVipViewModel() { Source = "软件退出" }, Application.Current.MainWindow, null);
        }

        public bool ShowAppCloseMainRetention()
        {
            AnalysisReportHelper.Report_OpenVipWhenClose("软件关闭");
            return AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(CloseMainView), () => new CloseMainViewModel() { Source = "软件关闭" }, Application.Current.MainWindow, null);
        }
    }
}
