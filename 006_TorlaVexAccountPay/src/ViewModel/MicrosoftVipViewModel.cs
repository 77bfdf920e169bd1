/*
 * App-store membership view. Goods are fetched by the general goods IDs, and known store product
 * IDs are mapped to a VIP type, a localized name and an OrgPrice equal to Price. The list is
 * sorted by Price descending and the recommended entry is preselected. Any load failure falls back
 * to ShowDemoGoods. Payment opens the store purchase window for the selected goods.
 */
using GalaSoft.MvvmLight.Command;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using TorlaVexUI;
using System.Linq;
using System.Threading.Tasks;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 微软会员特权视图VM
    /// </summary>
    public class MicrosoftVipViewModel : GoodsWindowVm
    {
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand MicrosoftPayCommand { get; set; }
        public MicrosoftVipViewModel()
        {
            CloseCommand = new RelayCommand(Close);
            MicrosoftPayCommand = new RelayCommand(MicrosoftPay);
        }

        private void Close()
        {

            Window?.Close();
        }
        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode)
                return;

            IsGoodsLoading = true;

            try
            {
                var array = await LoadGoods();
                UpdateGoods(array);
                array = array.OrderByDescending(p => p.Price).ToArray();

                GoodsCollection.Clear();

                foreach (var item in array)
                {
                    GoodsCollection.Add(item);
                }
                // Only the lifetime product is marked Recommended, so if it is absent
                // SelectedGoods becomes null and MicrosoftPay does nothing.
                SelectedGoods = GoodsCollection.Where(s => s.Recommended).FirstOrDefault();
            }
            catch
            {
                ShowDemoGoods();
            }

            // This line is reached after either the normal path or the demo fallback, since the
            // catch handles every exception from the try block.
            IsGoodsLoading = false;

        }
        /// <summary>
        /// Matches on store product IDs. Each known ID gets OrgPrice equal to Price, so the
        /// original and current prices match; unknown IDs keep the server's values.
        /// </summary>
        protected virtual void UpdateGoods(GoodsInfo[] array)
        {
            foreach (var s in array)
            {
                switch (s.Id)
                {
                    case "9P16K0BZW08M"://微软VIP永久
                        s.VipType = VipType.Forever;
                        s.OrgPrice = s.Price;
                        s.Name = CUI.GetLang("VIP_Fever");
                        s.Recommended = true;
                        break;
                    case "9NZ2HK1D11CW"://微软VIP全年
                        s.VipType = VipType.Annual;
                        s.OrgPrice = s.Price;
                        s.Name = CUI.GetLang("VIP_Year");
                        break;
                    case "9PJXT1675T3K"://微软VIP一个月
                        s.VipType = VipType.Month;
                        s.OrgPrice = s.Price;
                        s.Name = CUI.GetLang("VIP_Month");
                        break;
                    default:
                        break;
                }
            }
        }
        private async Task<GoodsInfo[]> LoadGoods()
        {
            var goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(GoodsIDHelper.GetGoodsID());
            return goods;
        }
        private async void MicrosoftPay()
        {
            // Payment starts only when the user is logged in, window pay mode is active and a
            // goods ID is selected; otherwise the command does nothing. The current Window is
            // passed as the purchase window's owner.
            if (AppManager.Current.Account.IsLogin && IsWindowPayMode && !string.IsNullOrWhiteSpace(SelectedGoods?.Id))
            {
                var orderInfo = new OrderInfo
                {
                    PayType = PayType.MicrosoftPay,
                    GoodsId = SelectedGoods?.Id,
                };

                var ret = await AppManager.Current.Payment.OpenPayWindowAsync(orderInfo, Window);
            }
        }
    }
}
