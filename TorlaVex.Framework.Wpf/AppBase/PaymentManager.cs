/*
 * Wraps the billing service for purchases. It fetches goods and creates orders on worker threads.
 * For QR code orders it polls the order every three seconds while the ordering window stays open,
 * then refreshes the user and closes the window once the order is paid. OpenCustomGoodsWindow
 * builds a goods window and its view model, shows the window modally, and afterwards reports
 * whether a logged-in VIP user is present. The constructor is internal, so instances come only
 * from inside this assembly.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.AppBase.Helper;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using TorlaVex.Services;

namespace Torlavex.AppBase
{
    /// <summary>
    /// 支付：商品、下单和购买窗口
    /// </summary>
    public class PaymentManager
    {
        /// <summary>
        /// This is the delay between paid-status queries; the first query runs without any delay.
        /// </summary>
        private static readonly TimeSpan PaidCheckInterval = TimeSpan.FromSeconds(3);

        internal PaymentManager()
        {
        }

        /// <summary>
        /// 按 Id 获取商品，未知的 Id 略过
        /// </summary>
        public Task<GoodsInfo[]> GetGoodsByIdsAsync(string[] ids)
        {
            // The blocking service call runs on the thread pool so the calling UI thread is not
            // held while it waits.
            return Task.Run(() => BillingService.GetGoods(ids));
        }

        /// <summary>
        /// 为当前用户下扫码支付订单，返回订单和支付二维码
        /// </summary>
        /// <param name="owner">下单的窗口：打开期间查询订单，支付后更新用户并关闭它</param>
        public async Task<QrcodeOrder> CreateQrcodeOrderAsync(OrderInfo order, Window owner)
        {
            var user = AppManager.Current.Account.User;
            // The order is created for the user signed in at this moment; the returned order, not
            // the one passed in, supplies the Id and PayUrl used below.
            var created = await Task.Run(() => BillingService.CreateOrder(order, user));
            if (owner != null)
            {
                // Polling starts in the background, and this method returns the QR code without
                // waiting for payment.
                CloseWhenPaid(created.Id, owner);
            }
            return new QrcodeOrder(created, QrcodeHelper.CreateQrcode(created.PayUrl));
        }

        /// <summary>
        /// 窗口打开期间每隔几秒查询订单，支付后更新当前用户并关闭窗口
        /// </summary>
        private async void CloseWhenPaid(string orderId, Window owner)
        {
            bool open = true;
            owner.Closed += (sender, e) => open = false;
            // open is checked twice: the loop stops once the window closes, and after payment the
            // window is closed only if the user has not already closed it.
            if (await WaitForPaymentAsync(orderId, () => open) && open)
            {
                owner.Close();
            }
        }

        /// <summary>
        /// isOpen 为真期间每隔几秒查询订单是否已支付；支付后更新当前用户并返回 true，isOpen 为假时返回 false
        /// </summary>
        public async Task<bool> WaitForPaymentAsync(string orderId, Func<bool> isOpen)
        {
            // Example: if the order reads as paid on the third query, the loop has waited two
            // intervals, about six seconds, before returning true.
            while (isOpen())
            {
                if (await Task.Run(() => BillingService.IsPaid(orderId)))
                {
                    await AppManager.Current.Account.TryUpdateUserAsync();
                    return true;
                }
                await Task.Delay(PaidCheckInterval);
            }
            return false;
        }

        /// <summary>
        /// 在支付方（微软商店）的购买窗口中支付订单，返回是否已支付；支付后更新当前用户
        /// </summary>
        /// <param name="owner">购买窗口的父窗口</param>
        public async Task<bool> OpenPayWindowAsync(OrderInfo order, Window owner)
        {
            var account = AppManager.Current.Account;
            var user = account.User;
            // Creating the order and querying its paid state both run in one worker-thread call;
            // the paid state is queried once, right after creation.
            bool paid = await Task.Run(() => BillingService.IsPaid(BillingService.CreateOrder(order, user).Id));
            if (paid)
            {
                await account.TryUpdateUserAsync();
            }
            return paid;
        }

        /// <summary>
        /// 创建 windowType 窗口并交给它 viewModelFactory 创建的视图模型，窗口打开时加载商品和支付二维码，
        /// 模态显示到窗口关闭。返回关闭时用户是否为会员
        /// </summary>
        /// <param name="owner">父窗口，未显示时不设置</param>
        /// <param name="initialize">显示前对窗口的设置</param>
        public bool OpenCustomGoodsWindow(Type windowType, Func<GoodsWindowVm> viewModelFactory, Window owner, Action<Window> initialize = null)
        {
            // windowType must be a Window type with a public parameterless constructor, otherwise
            // either the creation or the cast throws.
            var window = (Window)Activator.CreateInstance(windowType);
            var viewModel = viewModelFactory();
            viewModel.Window = window;
            window.DataContext = viewModel;
            // An owner that is null, not yet visible, or the window itself is not set.
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
            }
            initialize?.Invoke(window);
            // Loading starts only when the window has loaded, so the view model's Window is
            // already set when OpenAsync subscribes to its Closed event.
            window.Loaded += async (sender, e) => await viewModel.OpenAsync();
            window.ShowDialog();

            var account = AppManager.Current.Account;
            // ShowDialog returns only after the window closes, so this result reflects the account
            // after any payment made in the window.
            return account.IsLogin && account.User.IsVip;
        }
    }
}
