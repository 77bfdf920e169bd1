/*
 * Drives the VIP purchase window. It fetches the plan list, fills in names, original prices and
 * per-day prices, sorts plans so the highest price comes first and preselects it, then requests a
 * QR payment order for the selected plan. A static DispatcherTimer shared by all instances
 * refreshes four countdown digit strings toward the end of the current day. Closing the window
 * stops that timer and removes this instance's handler; the close command then, for non-VIP users,
 * reports the close and opens a close-retention offer.
 * Derived view models can replace the loading and the labelling.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Common;
using Torlavex.AppBase.Pay;
using TorlaVex.AccountPay;
using GalaSoft.MvvmLight.Command;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;
using TorlaVexUI;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TorlaVex.AccountPay.Model;
using Newtonsoft.Json;
using TorlaVex.AccountPay.Interface;
using TorlaVex.AccountPay.View;
using TorlaVex.AnalysisReport;

namespace TorlaVex.AccountPay.ViewModel
{
    public class VipPrivilegeViewModel : GoodsWindowVm
    {
        public bool IsShowCustomService
        {
            get { return _isShowCustomService; }
            set
            {
                SetValue(ref _isShowCustomService, value);
            }
        }
        /// <summary>
        /// The timer is static, so every instance shares one. It ticks at Render priority every 41
        /// ms, often enough for the millisecond digits to appear to run.
        /// </summary>
        public static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render) { Interval = TimeSpan.FromMilliseconds(41) };

        bool _isShowCustomService = false;
        /// <summary>
        /// 支付方式选中状态颜色值
        /// </summary>
        Brush _payBorderBrush = (Brush)new BrushConverter().ConvertFromString("#DFDFDF");
        public Brush PayBorderBrush
        {
            get { return _payBorderBrush; }
            set
            {
                _payBorderBrush = value;
                SetValue(ref _payBorderBrush, value);
            }
        }
        /// <summary>
        /// 终身会员立减金额
        /// </summary>
        int _coupon = 20;
        /// <summary>
        /// Coupon is read only when UpdateGoods runs, so changing it afterwards does not relabel
        /// plans that are already loaded.
        /// </summary>
        public int Coupon
        {
            get { return _coupon; }
            set
            {
                SetValue(ref _coupon, value);
            }
        }
        public ICommand CloseCommand { get; set; }

        public ICommand CustomerServiceCommand { get; set; }
        public ICommand RefreshInfoCommand { get; set; }

        public VipPrivilegeViewModel()
        {
            // Each new instance adds its own Tick handler to the shared timer and starts it; when
            // its window closes the handler is removed and the timer stopped.
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Start();
            CloseCommand = new RelayCommand(Close);
            CustomerServiceCommand = new RelayCommand(CustomerService);
            RefreshInfoCommand = new RelayCommand(RefreshInfo);
        }

        /// <summary>
        /// The window closes first. The offer opens only when the platform is not the enum's
        /// default value and the account is not VIP, and it is owned by the application's main
        /// window. Any exception is only written to the console, and the steps after it are skipped;
        /// the timer has stopped when the window closed.
        /// </summary>
        private void Close()
        {
            try
            {
                Window?.Close();
                //弹出礼包
                if (AppManager.Current.AppInfo.Platform != default(DevicePlatform))
                {
                    if (!AppManager.Current.Account.User.IsVip)
                    {
                        AnalysisReportHelper.Report_OpenVipWhenClose("VIP关闭挽留");
                        AppManager.Current.Payment.OpenCustomGoodsWindow(typeof(CloseRetentionControl), () => new CloseRetentionViewModel() { Source = "Vip挽留" }, Application.Current.MainWindow);
                    }
                }
                _dispatcherTimer?.Stop();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }
        protected override void OnWindowClosed()
        {
            _dispatcherTimer.Tick -= DispatcherTimer_Tick;
            _dispatcherTimer.Stop();
        }
        private void CustomerService()
        {
            IsShowCustomService = true;
        }
        private async void RefreshInfo()
        {
            if (!await AccountHelper.Instance.RefreshAllVip())
            {
                CUI.ShowNoticeMessageBox("请先登录再重试！");
            }
        }

        /// <summary>
        /// A failed fetch or relabelling falls back to the base demo goods, and the loading flag is
        /// cleared on both paths.
        /// </summary>
        protected override async Task LoadGoodsAsync()
        {
            if (UIVm.IsInDesignMode)
            {
                return;
            }

            IsGoodsLoading = true;
            try
            {
                GoodsInfo[] array = await LoadGoods();
                UpdateGoods(array);

                array = array.OrderByDescending(p => p.Price).ToArray();

                GoodsCollection.Clear();
                foreach (GoodsInfo item in array)
                {
                    GoodsCollection.Add(item);
                }
                SelectedGoods = GoodsCollection.FirstOrDefault();
            }
            catch
            {
                ShowDemoGoods();
            }
            IsGoodsLoading = false;
        }

        /// <summary>
        /// Mutates each plan in place, and plan types not listed keep the server's values. Forever
        /// gets OrgPrice = Price + Coupon, so a Price of 198 with the default Coupon of 20 gives an
        /// original price of 218 and a reduction label of 20. The other types get OrgPrice equal to
        /// Price.
        /// </summary>
        protected virtual void UpdateGoods(GoodsInfo[] array)
        {
            foreach (GoodsInfo item in array)
            {
                switch (item.VipType)
                {
                    case VipType.Forever:
                        item.OrgPrice = item.Price + Coupon;
                        item.Name = "终身VIP";
                        item.Desc1 = "永久尊享";
                        item.Desc2 = $"立减{Coupon}";
                        item.Recommended = true;
                        break;
                    case VipType.Year:
                        item.OrgPrice = item.Price;
                        item.Name = "年度VIP";
                        // The per-day price is Price divided by the plan's days (365, 30 or 90),
                        // rounded to two places: a yearly Price of 365 gives 1. Math.Round's
                        // default mode rounds an exact midpoint to the even digit.
                        item.Desc1 = $"低至￥{Math.Round(item.Price / 365, 2)}/天";
                        break;
                    case VipType.Month:
                        item.OrgPrice = item.Price;
                        item.Name = "月度VIP";
                        item.Desc1 = $"低至￥{Math.Round(item.Price / 30, 2)}/天";
                        break;
                    case VipType.Season:
                        item.OrgPrice = item.Price;

                        item.Name = "季度VIP";
                        item.Desc1 = $"低至￥{Math.Round(item.Price / 90, 2)}/天";
                        break;
                }
            }
        }


        /// <summary>
        /// Does nothing unless the user is logged in, QR pay mode is on and the selected plan has a
        /// non-blank Id, though the finally block still clears the loading flag. Any failure in
        /// creating the order, including a null result, clears the image and sets QrcodeError.
        /// </summary>
        protected override async Task LoadQrcodeAsync()
        {
            try
            {
                if (AppManager.Current.Account.IsLogin &&
                        IsQrcodePayMode
                    && !string.IsNullOrWhiteSpace(SelectedGoods?.Id))
                {
                    IsQrcodeLoading = true;
                    QrcodeError = false;
                    var orderInfo = await AppManager.Current.Payment.CreateQrcodeOrderAsync(new OrderInfo
                    {
                        GoodsId = SelectedGoods?.Id,
                        PayType = GetPayTypeInfo().PayType,
                        Source = Source,
                        Price = SelectedGoods?.Price
                    }, Window);

                    QrcodeImage = orderInfo.QrcodeImage;
                }
            }
            catch (Exception)
            {
                QrcodeImage = null;
                QrcodeError = true;
            }
            finally
            {
                IsQrcodeLoading = false;
            }
        }

        private async Task<GoodsInfo[]> LoadGoods()
        {
            GoodsInfo[] goodsInfos = await AppManager.Current.Payment.GetGoodsByIdsAsync(GoodsIDHelper.GetGoodsID());

            return goodsInfos;
        }
        private string _firstNum = "0";
        private string _secondNum = "0";
        private string _thirdNum = "0";
        private string _fourthNum = "0";
        #region 倒计时
        public string FirstNum { get => _firstNum; set { SetValue(ref _firstNum, value); } }
        public string SecondNum { get => _secondNum; set { SetValue(ref _secondNum, value); } }
        public string ThirdNum { get => _thirdNum; set { SetValue(ref _thirdNum, value); } }
        public string FourthNum { get => _fourthNum; set { SetValue(ref _fourthNum, value); } }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            CalculateTime();
        }

        private void CalculateTime()
        {
            // The target is today at 23:59:59, so the span is under one day and Days is 0; in the
            // last second before midnight it stays zero. At 20:30:15.250 the span is 3:29:43.750,
            // which gives 03, 29, 43 and 750.
            DateTime endTime = DateTime.Today.Add(new TimeSpan(23, 59, 59));
            DateTime systemTime = DateTime.Now;
            TimeSpan timeSpan = endTime > systemTime ? endTime - systemTime : TimeSpan.Zero;
            var DD = timeSpan.Days;
            var HH = timeSpan.Hours;
            var mm = timeSpan.Minutes;
            var ss = timeSpan.Seconds;
            var ms = timeSpan.Milliseconds;
            // Below two days, the days are folded into the hours and the fourth string holds
            // three-digit milliseconds. At two days or more, the strings hold days, hours, minutes
            // and seconds instead.
            if (DD < 2)
            {
                HH += DD * 24;

                FirstNum = string.Format("{0:D2}", HH);
                SecondNum = string.Format("{0:D2}", mm);
                ThirdNum = string.Format("{0:D2}", ss);
                FourthNum = string.Format("{0:D3}", ms);
            }
            else
            {
                FirstNum = string.Format("{0:D2}", DD);
                SecondNum = string.Format("{0:D2}", HH);
                ThirdNum = string.Format("{0:D2}", mm);
                FourthNum = string.Format("{0:D2}", ss);
            }
        }
        #endregion
    }

    /// <summary>
    /// Derived dialog view models must supply Result and CloseAction, as HandyControl's
    /// IDialogResultable requires.
    /// </summary>
    public abstract class VipViewModelBase : GalaSoft.MvvmLight.ViewModelBase, HandyControl.Tools.Extension.IDialogResultable<bool>
    {
        public abstract bool Result { get; set; }
        public abstract Action CloseAction { get; set; }
    }
}
