/*
 * Exit retention view that needs at least three goods from the close-main-window IDs. UpdateGoods
 * first adds Coupon to lifetime OrgPrice values, and the list is then sorted by Price descending.
 * The OrgPrice gaps between neighbouring entries become RetainPrice and RetainPriceTwo, and their
 * sum with Coupon becomes TotalPrices. Only the cheapest of the first three is shown and selected.
 */
using GalaSoft.MvvmLight.Command;
using Torlavex.AppBase;
using Torlavex.Models.App;
using TorlaVex.AccountPay.View;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// app关闭挽留视图VM
    /// </summary>
    public class CloseMainViewModel : VipPrivilegeViewModel
    {
        private decimal _retainPrice;
        private decimal _retainPriceTwo;
        private decimal _TotalPrices;
        /// <summary>
        /// These setters raise change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public decimal RetainPrice { get => _retainPrice; set { _retainPrice = value; OnPropertyChanged(); } }
        public decimal RetainPriceTwo { get => _retainPriceTwo; set { _retainPriceTwo = value; OnPropertyChanged(); } }
        public decimal TotalPrices { get => _TotalPrices; set { _TotalPrices = value; OnPropertyChanged(); } }
        /// <summary>
        /// app关闭挽留
        /// </summary>
        public override string Source { get; set; } = "app关闭挽留";
        public CloseMainViewModel()
        {
            CloseCommand = new RelayCommand<Window>(CloseMethod);
        }
        private void CloseMethod(Window window)
        {
            window?.Close();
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
                // Fewer than three entries make an index throw. The empty catch then leaves any
                // earlier price properties set and GoodsCollection untouched, and only the loading
                // flag resets.
                var array = await AppManager.Current.Payment.GetGoodsByIdsAsync(GoodsIDHelper.GetCloseMainWindowGoodsID());
                UpdateGoods(array);
                array = array.OrderByDescending(p => p.Price).ToArray();
                // With OrgPrices 120, 90 and 60 after sorting and a Coupon of 20, RetainPrice is
                // 30, RetainPriceTwo is 30 and TotalPrices is 80.
                RetainPrice = array[0].OrgPrice - array[1].OrgPrice;
                RetainPriceTwo = array[1].OrgPrice - array[2].OrgPrice;
                TotalPrices = Coupon + RetainPrice + RetainPriceTwo;
                GoodsCollection.Clear();

                GoodsCollection.Add(array[2]);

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
