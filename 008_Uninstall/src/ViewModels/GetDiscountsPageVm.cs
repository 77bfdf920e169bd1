/*
 * Backs a discount offer page that shows a fixed price and a claim counter. The counter only
 * grows, by random amounts at random intervals, and is stored in TempConfig so each visit starts
 * above the last. Claiming the offer finds the installed app's directory, from the command line or
 * else the registry, then launches the app's executable with --uninstall-act and ends the
 * uninstall flow. The counter timer is a DispatcherTimer that re-arms itself on every tick.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using TorlaVexUI;
using Uninstall.Configs;
using Uninstall.Utils;

namespace Uninstall.ViewModels
{
    public class GetDiscountsPageVm : UninstallPageVm
    {
        private double _price = 9;
        public double Price
        {
            get => _price;
            set => this.SetValue(ref _price, value);
        }

        private int _claimedCount;
        public int ClaimedCount
        {
            get => _claimedCount;
            set => this.SetValue(ref _claimedCount, value);
        }

        public ICommand GetDiscountsCommand => this.EnsureCommand(GetDiscounts);

        private DispatcherTimer? _claimedCountTimer;

        public GetDiscountsPageVm()
        {
            // Random.Next excludes its upper bound, so this adds 10 to 199; a stored 500 becomes
            // 510 to 699, and the new total is saved at once.
            ClaimedCount = TempConfig.Instance.ClaimedCount + new Random().Next(10, 200);
            TempConfig.Instance.ClaimedCount = ClaimedCount;
            StartClaimedCountTimer();
            // SetUninstallDynamic always returns 9, the same as the field's initial value.
            Price = SetUninstallDynamic();
        }


        public double SetUninstallDynamic()
        {
            return 9;
        }

        public virtual void GetDiscounts()
        {
            // An explicit --app-location wins, and the registry install location is only a
            // fallback.
            string? dir = CommandArgs.Value?.AppLocation;
            if (string.IsNullOrWhiteSpace(dir))
            {
                var productInfo = RegistryHelper.GetProductInfo(AppInfo.Instance.ProductCode, AppInfo.Instance.RegistryHive);
                dir = productInfo?.InstallLocation;
                if (string.IsNullOrWhiteSpace(dir))
                {
                    CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_NotFoundInstalledApp"));
                    return;
                }
            }
            string program;
            // Path.Combine throws on invalid path characters, and that case is reported the same
            // way as a missing install.
            try
            {
                program = System.IO.Path.Combine(dir, AppInfo.Instance.AppExeName);
            }
            catch
            {
                CUI.ShowWarningMessageBox(CUI.GetLang("L_Msg_NotFoundInstalledApp"));
                return;
            }
            ProcessHelper.TryRun(program, "--uninstall-act", false);
            // The flow exits whatever TryRun returns.
            UninstallProgressVm.Instance.Exit();
        }

        private void StartClaimedCountTimer()
        {
            lock (this)
            {
                if (_claimedCountTimer == null)
                {
                    _claimedCountTimer = new DispatcherTimer();
                    _claimedCountTimer.Interval = GetClaimedCountTimerInterval();
                    _claimedCountTimer.Tick += ClaimedCountTimer_Tick;
                    _claimedCountTimer.Start();
                }
            }
        }

        private void ResetClaimedCountTimer()
        {
            lock (this)
            {
                if (_claimedCountTimer != null)
                {
                    _claimedCountTimer.Stop();
                    _claimedCountTimer.Interval = GetClaimedCountTimerInterval();
                    _claimedCountTimer.Start();
                }
            }
        }

        private void StopClaimedCountTimer()
        {
            lock (this)
            {
                if (_claimedCountTimer != null)
                {
                    _claimedCountTimer.Stop();
                    _claimedCountTimer.Tick -= ClaimedCountTimer_Tick;
                    // Nulling the timer lets a later StartClaimedCountTimer create a new one.
                    _claimedCountTimer = null;
                }
            }
        }

        private TimeSpan GetClaimedCountTimerInterval()
        {
            // Gives a whole number of seconds from 1 to 9.
            return TimeSpan.FromSeconds(new Random().Next(1, 10));
        }

        private void ClaimedCountTimer_Tick(object sender, EventArgs e)
        {
            // Restarting with a fresh interval makes each gap between increments a new random 1 to
            // 9 seconds.
            ResetClaimedCountTimer();
            // Adds 1 or 2 per tick, and the total is saved right after.
            ClaimedCount += new Random().Next(1, 3);
            TempConfig.Instance.ClaimedCount = ClaimedCount;
        }
    }
}
