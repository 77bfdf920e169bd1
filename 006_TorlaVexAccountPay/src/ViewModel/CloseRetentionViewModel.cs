/*
 * Single-offer retention view with a countdown to the end of the day. The first goods entry for
 * the retention IDs gets an OrgPrice padded by Coupon and CouponStacking and a discount price
 * padded by CouponStacking, and is then selected. QR orders are created for the selected goods on
 * request. A static timer, shared by every instance and started by each constructor, refreshes
 * four countdown strings about 24 times a second until the window closes.
 */
using GalaSoft.MvvmLight.Command;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 关闭挽留ViewModel
    /// </summary>
    public class CloseRetentionViewModel : GoodsWindowVm
    {
        /// <summary>
        /// Because the timer is static, all instances share it; each new instance adds another Tick
        /// handler, which is removed, and the timer stopped, when its window closes.
        /// </summary>
        private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41),
        };

        public RelayCommand CloseCommand { get; set; }
        private double _discountPorice;
        public CloseRetentionViewModel()
        {
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Start();
            CloseCommand = new RelayCommand(Close);
        }
        public void Close()
        {
            Window?.Close();
        }
        protected override void OnWindowClosed()
        {
            _dispatcherTimer.Tick -= DispatcherTimer_Tick;
            _dispatcherTimer.Stop();
        }
        public double DiscountPorice
        {
            get { return _discountPorice; }
            set { SetValue(ref _discountPorice, value); }
        }
        private Brush _payBorderBrush = (Brush)new BrushConverter().ConvertFromString("#DFDFDF");

        public Brush PayBorderBrush
        {
            get { return _payBorderBrush; }
            set { _payBorderBrush = value; SetValue(ref _payBorderBrush, value); }
        }
        /// <summary>
        /// Default amounts used in the price padding below; both are bindable and can be changed
        /// before goods load.
        /// </summary>
        private int _coupon = 20;
        private decimal _couponStacking = 10;
        public int Coupon { get => _coupon; set => SetValue(ref _coupon, value); }

        public decimal CouponStacking { get => _couponStacking; set => SetValue(ref _couponStacking, value); }

        protected override async Task LoadGoodsAsync()
        {
            if (IsInDesignMode)
                return;

            IsGoodsLoading = true;

            try
            {
                var goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(GoodsIDHelper.GetRetentionGoodsID());
                var tmpGoods = goods?.FirstOrDefault();
                // With Price 49, Coupon 20 and CouponStacking 10, OrgPrice becomes 79 and
                // DiscountPorice 59. An empty or null result makes tmpGoods null, this line
                // throws, and the empty catch means SelectGoods is never called.
                tmpGoods.OrgPrice = tmpGoods.Price + Coupon + CouponStacking;
                DiscountPorice = (double)(tmpGoods.Price + CouponStacking)
                ;
                SelectGoods(tmpGoods);
            }
            catch
            {
            }
            finally
            {
                IsGoodsLoading = false;
            }
        }
        protected override async Task LoadQrcodeAsync()
        {
            try
            {
                // An order is requested only when the user is logged in, QR mode is active and a
                // goods ID exists; otherwise only the loading flag is cleared.
                if (AppManager.Current.Account.IsLogin && IsQrcodePayMode && !string.IsNullOrWhiteSpace(SelectedGoods?.Id))
                {
                    IsQrcodeLoading = true;
                    QrcodeError = false;

                    var orderInfo = new OrderInfo
                    {
                        GoodsId = SelectedGoods?.Id,
                        PayType = GetPayTypeInfo().PayType,
                        Source = Source,
                        Price = SelectedGoods?.Price,
                    };
                    var ret = await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo, null);

                    QrcodeImage = ret.QrcodeImage;
                }
            }
            catch (Exception)
            {
                // Any failure, including one while building the order, clears the image and sets
                // QrcodeError.
                QrcodeImage = null;
                QrcodeError = true;
            }
            finally
            {
                IsQrcodeLoading = false;
            }

        }
        /// <summary>
        /// Countdown parts shown as text; they stay "0" until the first tick, 41 ms after the timer
        /// starts.
        /// </summary>
        private string _firstNum = "0";
        private string _secondNum = "0";
        private string _thirdNum = "0";
        private string _fourthNum = "0";


        public string FirstNum
        {
            get
            {
                return _firstNum;
            }
            set
            {
                SetValue(ref _firstNum, value);
            }
        }
        public string SecondNum
        {
            get
            {
                return _secondNum;
            }
            set
            {
                SetValue(ref _secondNum, value);
            }
        }
        public string ThirdNum
        {
            get
            {
                return _thirdNum;
            }
            set
            {
                SetValue(ref _thirdNum, value);
            }
        }
        public string FourthNum
        {
            get
            {
                return _fourthNum;
            }
            set
            {
                SetValue(ref _fourthNum, value);
            }
        }
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            CalculateTime();
        }
        private void CalculateTime()
        {
            // The target is 23:59:59 of the current day, so the countdown ends one second before
            // midnight and shows zeros in that last second; the first tick after midnight restarts
            // it from just under 24 hours.
            var endTime = DateTime.Today.Add(new TimeSpan(23, 59, 59));
            var nowTime = DateTime.Now;
            var time = endTime > nowTime ? endTime - nowTime : TimeSpan.Zero;
            int days = time.Days;
            int hour = time.Hours;
            int min = time.Minutes;
            int sec = time.Seconds;
            int ms = time.Milliseconds;
            // The span never exceeds one day here, so this branch is taken and days fold into
            // hours. At 18:30:15.250 the parts are "05", "29", "43" and "750".
            if (days < 2)
            {
                hour = hour + (days * 24);
                FirstNum = string.Format("{0:D2}", hour);
                SecondNum = string.Format("{0:D2}", min);
                ThirdNum = string.Format("{0:D2}", sec);
                FourthNum = string.Format("{0:D3}", ms);
            }
            else
            {
                FirstNum = string.Format("{0:D2}", days);
                SecondNum = string.Format("{0:D2}", hour);
                ThirdNum = string.Format("{0:D2}", min);
                FourthNum = string.Format("{0:D2}", sec);
            }
        }
    }
}
