/*
 * Backs a goods purchase window. It holds the goods list, the selected goods, the pay types for
 * the current platform and the QR code state, and subclasses fill these in by overriding
 * LoadGoodsAsync and LoadQrcodeAsync. OpenAsync starts when the window loads: it subscribes to
 * login changes, loads the goods and then the first QR code. After that first goods load, a change
 * of selected goods, pay type or login state reloads the QR code. Closing the window unsubscribes
 * from the account and calls OnWindowClosed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Torlavex.AppBase.Common;
using Torlavex.Models.App;
using TorlaVexUI;

namespace Torlavex.AppBase.Pay
{
    /// <summary>
    /// 商品购买窗口的视图模型基类：商品列表和选中的商品、支付方式和支付模式、支付二维码的状态。
    /// 窗口打开时先加载商品（LoadGoodsAsync）再加载二维码（LoadQrcodeAsync）；之后换了商品、支付方式或登录状态时重新加载二维码
    /// </summary>
    public class GoodsWindowVm : UIVm
    {
        private GoodsInfo _selectedGoods;
        private PayTypeInfo _selectedPayType;
        private bool _isGoodsLoading;
        private bool _isQrcodeLoading;
        private bool _qrcodeError;
        private ImageSource _qrcodeImage;
        private bool _isOpened;

        public GoodsWindowVm()
        {
            // The Microsoft Store build pays in the store's purchase window; the others by scanning a QR code.
            PayTypes = AppManager.Current.AppInfo.Platform == DevicePlatform.MicrosoftStore
                ? new ObservableCollection<PayTypeInfo> { new PayTypeInfo(PayType.MicrosoftPay, PayMode.Window) }
                : new ObservableCollection<PayTypeInfo> { new PayTypeInfo(PayType.Wechat, PayMode.Qrcode), new PayTypeInfo(PayType.Alipay, PayMode.Qrcode) };
            // The field is set directly so that no change callback or reload runs while the object
            // is still being built; the first pay type is the default on both platforms.
            _selectedPayType = PayTypes.First();
        }

        /// <summary>
        /// 显示这个视图模型的窗口
        /// </summary>
        public Window Window { get; set; }

        /// <summary>
        /// 打开窗口的场景，随订单上报
        /// </summary>
        public virtual string Source { get; set; }

        public ObservableCollection<GoodsInfo> GoodsCollection { get; } = new ObservableCollection<GoodsInfo>();

        public GoodsInfo SelectedGoods
        {
            get => _selectedGoods;
            // ReloadQrcode does nothing until OpenAsync has finished loading goods, so selections
            // made by LoadGoodsAsync or ShowDemoGoods do not start an early QR code load.
            set => SetValue(ref _selectedGoods, value, (newValue, oldValue) => ReloadQrcode());
        }

        public void SelectGoods(GoodsInfo goods)
        {
            SelectedGoods = goods;
        }

        public bool IsGoodsLoading
        {
            get => _isGoodsLoading;
            set => SetValue(ref _isGoodsLoading, value);
        }

        public ObservableCollection<PayTypeInfo> PayTypes { get; }

        public PayTypeInfo SelectedPayType
        {
            get => _selectedPayType;
            set => SetValue(ref _selectedPayType, value, (newValue, oldValue) =>
            {
                // These two properties are computed from SelectedPayType, so the view only learns
                // their new values through this explicit notification.
                OnPropertiesChanged(nameof(IsQrcodePayMode), nameof(IsWindowPayMode));
                ReloadQrcode();
            });
        }

        public PayTypeInfo GetPayTypeInfo()
        {
            return SelectedPayType;
        }

        public bool IsQrcodePayMode => SelectedPayType?.PayMode == PayMode.Qrcode;

        public bool IsWindowPayMode => SelectedPayType?.PayMode == PayMode.Window;

        public bool IsQrcodeLoading
        {
            get => _isQrcodeLoading;
            set => SetValue(ref _isQrcodeLoading, value);
        }

        public bool QrcodeError
        {
            get => _qrcodeError;
            set => SetValue(ref _qrcodeError, value);
        }

        public ImageSource QrcodeImage
        {
            get => _qrcodeImage;
            set => SetValue(ref _qrcodeImage, value);
        }

        /// <summary>
        /// 下单要先登录
        /// </summary>
        public bool IsLogin => AppManager.Current.Account.IsLogin;

        /// <summary>
        /// EnsureCommand caches the command under this property's name, so every read returns the
        /// same command.
        /// </summary>
        public ICommand LoginCommand => EnsureCommand(async () => await AppManager.Current.Account.LoginAsync());

        /// <summary>
        /// 商品加载失败时展示的会员套餐；它们没有商品 Id，不能下单
        /// </summary>
        protected void ShowDemoGoods()
        {
            GoodsCollection.Clear();
            GoodsCollection.Add(new GoodsInfo { Name = CUI.GetLang("VIP_Fever"), VipType = VipType.Forever, Recommended = true });
            GoodsCollection.Add(new GoodsInfo { Name = CUI.GetLang("VIP_Year"), VipType = VipType.Year });
            GoodsCollection.Add(new GoodsInfo { Name = CUI.GetLang("VIP_Month"), VipType = VipType.Month });
            // Selecting the first item goes through the setter, so once the window is open this
            // also reloads the QR code.
            SelectedGoods = GoodsCollection.First();
        }

        protected virtual Task LoadGoodsAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task LoadQrcodeAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// 窗口打开时调用
        /// </summary>
        internal async Task OpenAsync()
        {
            var account = AppManager.Current.Account;
            // When Window is set, the Closed handler below removes this subscription, so login
            // changes stop reaching this view model after the window closes.
            account.LoginStateChanged += Account_LoginStateChanged;
            if (Window != null)
            {
                Window.Closed += (sender, e) =>
                {
                    account.LoginStateChanged -= Account_LoginStateChanged;
                    OnWindowClosed();
                };
            }
            // Goods load first and _isOpened is set only afterwards, so selection changes made
            // during the goods load start no extra QR code loads; the explicit call below then
            // loads the first QR code.
            await LoadGoodsAsync();
            _isOpened = true;
            await LoadQrcodeAsync();
        }

        /// <summary>
        /// 窗口关闭后调用
        /// </summary>
        protected virtual void OnWindowClosed()
        {
        }

        private void Account_LoginStateChanged(object sender, EventArgs e)
        {
            // IsLogin is read from the account and is not backed by a field, so it needs its own
            // notification; the QR code is reloaded as well.
            OnPropertyChanged(nameof(IsLogin));
            ReloadQrcode();
        }

        /// <summary>
        /// Async void lets property setters and event handlers start a reload without awaiting it.
        /// </summary>
        private async void ReloadQrcode()
        {
            if (_isOpened)
            {
                await LoadQrcodeAsync();
            }
        }
    }
}
