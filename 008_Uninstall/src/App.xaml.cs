/*
 * Starts the WPF uninstaller in one of two modes, chosen from the raw arguments. With
 * --set-uninstallpath, it rewrites the product's Windows uninstall registry entry so that its
 * uninstall and modify commands launch the app's executable with Uninstall_vip, then shuts down.
 * Otherwise, it registers three wizard pages and two uninstall actions on the shared
 * UninstallProgressVm. AppInfo must be initialized before the registry lookup, because the lookup
 * reads AppInfo's product code and hive. OnExit calls ExeHelper.TryDeleteCurrentExeDirectory.
 */
using System.Linq;
using System.Windows;
using Uninstall.Configs;
using Uninstall.Models;
using Uninstall.Pages;
using Uninstall.UninstallActions;
using Uninstall.Utils;
using Uninstall.ViewModels;

namespace Uninstall
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Parsing runs first so CommandArgs.Value is ready for later pages such as the
            // discount page; a failed parse is ignored here.
            CommandArgs.TryParseFrom(e.Args);
            AppInfo.Instance.InitializeData();
            var product = RegistryHelper.GetProductInfo(AppInfo.Instance.ProductCode, AppInfo.Instance.RegistryHive);
            // The flag is matched against the raw arguments, because CommandArgs declares no such
            // option.
            if (e.Args.Contains("--set-uninstallpath"))
            {
                try
                {
                    if (product != null)
                    {
                        var path = product?.InstallLocation;
                        var dict = new System.Collections.Generic.Dictionary<string, object>
                        {
                            //卸载的文件路径
                            { "UninstallPath", $"\"{System.IO.Path.Combine(path, "AudioConverter.exe")}\" Uninstall_vip" },
                            //卸载字符串
                            { "UninstallString", $"\"{System.IO.Path.Combine(path, "AudioConverter.exe")}\" Uninstall_vip" },
                            //静默卸载字符串
                            { "QuietUninstallString", $"\"{System.IO.Path.Combine(path, "AudioConverter.exe")}\" Uninstall_vip" },
                        };
                        if (!string.IsNullOrEmpty(AppInfo.Instance.ProductCode))
                        {
                            //更改编辑路径字符串为VIP的卸载工具
                            dict.Add("ModifyPath", $"\"{System.IO.Path.Combine(path, "AudioConverter.exe")}\" Uninstall_vip");
                        }
                        // The key name is ProductName, a space, then ProductVersion, so name A
                        // with version 2.0 writes under Uninstall\A 2.0. A null InstallLocation
                        // makes Path.Combine throw first, and the empty catch then leaves the
                        // entry untouched.
                        RegistryHelper.TrySetValue($@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AppInfo.Instance.ProductName} {AppInfo.Instance.ProductVersion}", dict, registryHive: AppInfo.Instance.RegistryHive, registryView: AppInfo.Instance.RegistryView);
                    }
                }
                catch { }
                // Shutdown runs on every path of this mode, including when no product is found or
                // building the values throws.
                this.Shutdown();
            }
            else
            {

                // Only the middle page is flagged as the uninstall progress page, and the pages
                // are registered in wizard order.
                UninstallProgressVm.Instance.RegisterPage(
                            UninstallPageItem.Create<UninstallConfirmationPage>(),//卸载确认
                            UninstallPageItem.Create<UninstallPage>(true),//卸载中
                            UninstallPageItem.Create<UninstallCompletedPage>()//卸载完成
                            );
                UninstallProgressVm.Instance.RegisterUninstallActions(
                    new UninstallAction(ProcessKiller.Kill),
                    new UninstallAction(Uninstaller.Uninstall)
                    );
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            ExeHelper.TryDeleteCurrentExeDirectory();
        }
    }
}
