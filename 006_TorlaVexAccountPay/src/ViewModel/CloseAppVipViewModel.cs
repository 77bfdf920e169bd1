/*
 * Exit-time offer that shows one discounted lifetime plan against the most expensive plan. Goods
 * are fetched by the close-app IDs, and lifetime entries get Coupon added to OrgPrice. The list is
 * then sorted by Price descending. The first two entries feed OriginalPrice and VIPPrice, while
 * only the second is shown and selected. Closing stops the inherited countdown timer before the
 * window closes.
 */
using GalaSoft.MvvmLight.Command;
using Torlavex.AppBase;
using Torlavex.Models.App;
using TorlaVex.AccountPay.View;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 软件关闭浮窗VM
    /// </summary>
    public class CloseAppVipViewModel : VipPrivilegeViewModel
    {
        public ICommand LoadedCommand { get; set; }
        private string _originalPrice;
        /// <summary>
        /// 原价
        /// </summary>
        public string OriginalPrice
        {
            get { return _originalPrice; }
            set
            {
                if (_originalPrice != value)
                {
                    SetValue(ref _originalPrice, value);
                }
            }
        }
        private string _VIPPrice;
        /// <summary>
        /// 会员价
        /// </summary>
        public string VIPPrice
        {
            get { return _VIPPrice; }
            set
            {
                if (_VIPPrice != value)
                {
                    SetValue(ref _VIPPrice, value);
                }
            }
        }
        /// <summary>
        /// 软件退出
        /// </summary>
        public override string Source { get; set; } = "软件退出";
        public CloseAppVipViewModel()
        {
            CloseCommand = new RelayCommand<Window>(CloseMethod);
            LoadedCommand = new RelayCommand<Window>(LoadedMethod);
        }
        /// <summary>
        /// Stopping the timer first keeps its ticks from updating this view model after the window
        /// is gone; a null window still stops it.
        /// </summary>
        private void CloseMethod(Window window)
        {
            if (_dispatcherTimer != null) { _dispatcherTimer.Stop(); }
            window?.Close();
        }
        private void LoadedMethod(Window window)
        {

        }
        /// <summary>
        /// 加载商品列表
        /// </summary>
        /// <returns></returns>
        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode)
                return;

            IsGoodsLoading = true;

            try
            {
                var array = await AppManager.Current.Payment.GetGoodsByIdsAsync(GoodsIDHelper.GetCloseAppGoodsID());
                // UpdateGoods must run before the price math because it raises lifetime OrgPrice
                // by Coupon; running it twice on the same array would add the coupon twice.
                UpdateGoods(array);
                array = array.OrderByDescending(p => p.Price).ToArray();
                OriginalPrice = array[0].OrgPrice.ToString("f0");
                // For example, OrgPrice 120 on the top entry and Price 30 on the second give
                // VIPPrice "90". Fewer than two entries throw here; the catch swallows the
                // exception and the collection keeps its previous items.
                VIPPrice = (array[0].OrgPrice - array[1].Price).ToString("f0");
                GoodsCollection.Clear();

                GoodsCollection.Add(array[1]);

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
            foreach (var s in array)
            {
                switch ((VipType)s.VipType)
                {
                    case VipType.Forever:
                        s.Name = "终身VIP";
                        // Desc1 is formatted before the coupon is added, so it shows the price
                        // without Coupon.
                        s.Desc1 = s.Unit + s.OrgPrice.ToString("f2");
                        s.Desc2 = "折合0.01元/天";
                        s.OrgPrice = s.OrgPrice + Coupon;   //总金额

                        break;
                    default:
                        break;
                }
            }
        }
    }
}
