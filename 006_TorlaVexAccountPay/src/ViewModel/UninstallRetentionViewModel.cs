/*
 * A retention dialog built on the VIP purchase view model: it loads its own plan list, relabels
 * only monthly plans, and closes the window through one of three commands. Each command sets the
 * shared PayHelper flag GiveupUninstall before closing. Confirm leaves the flag false, while
 * cancel and close set it true.
 */
using GalaSoft.MvvmLight.Command;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;
using TorlaVexUI;
using TorlaVex.AnalysisReport;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TorlaVex.AccountPay.ViewModel
{
    public class UninstallRetentionViewModel : VipPrivilegeViewModel
    {
        public ICommand ConfirmCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand LoadedCommand { get; set; }
        /// <summary>
        /// 应用场景
        /// </summary>
        public override string Source { get; set; } = "卸载挽留";
        public UninstallRetentionViewModel()
        {
            ConfirmCommand = new RelayCommand<System.Windows.Window>(ConfirmMethod);
            CancelCommand = new RelayCommand<System.Windows.Window>(CancelMethod);
            // The base constructor has already assigned CloseCommand, and this replaces it.
            // Closing this dialog therefore runs CloseMethod with the window instead of the base
            // Close, so no close-retention offer opens and the shared countdown timer is not
            // stopped.
            CloseCommand = new RelayCommand<System.Windows.Window>(CloseMethod);
        }
        private void CloseMethod(System.Windows.Window window)
        {
            PayHelper.Instance.GiveupUninstall = true;
            CloseAPPView(window);
        }
        private void CloseAPPView(Window window)
        {
            window?.Close();
        }
        private void ConfirmMethod(Window window)
        {
            PayHelper.Instance.GiveupUninstall = false;
            CloseAPPView(window);
        }
        private void CancelMethod(Window window)
        {
            PayHelper.Instance.GiveupUninstall = true;
            CloseAPPView(window);
        }
        /// <summary>
        /// Unlike the base version, a failed fetch is swallowed without falling back to demo goods,
        /// so the list keeps what it held before.
        /// </summary>
        protected override async Task LoadGoodsAsync()
        {
            if (UIVm.IsInDesignMode) return;

            IsGoodsLoading = true;
            try
            {
                var goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(GoodsIDHelper.GetUninstallGoodsID());
                UpdateGoods(goods);

                // Labels are set before sorting. The sort puts the highest price first, and that
                // item becomes the default selection.
                goods = goods.OrderByDescending(p => p.Price).ToArray();

                GoodsCollection.Clear();
                foreach (var item in goods)
                {
                    GoodsCollection.Add(item);
                }
                SelectedGoods = GoodsCollection.FirstOrDefault();
            }
            catch
            {
            }
            finally
            {
                IsGoodsLoading = false;
            }
        }
        protected override void UpdateGoods(GoodsInfo[] array)
        {
            foreach (var item in array)
            {
                switch (item.VipType)
                {
                    case VipType.Month:
                        item.Name = "月度VIP";
                        item.Desc1 = item.Unit + item.OrgPrice.ToString("f2");
                        // The per-day text comes from OrgPrice, not Price: an OrgPrice of 36 gives
                        // 1.20. Plan types other than monthly keep the values the server returned.
                        item.Desc2 = "仅需" + (item.OrgPrice / 30).ToString("f2") + "元/天";
                        item.Desc3 = "0";
                        break;
                }
            }
        }
    }
}
