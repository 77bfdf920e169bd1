/*
 * Backs the personal-center dialog: it copies identity fields from the current account into plain
 * properties and rebuilds them whenever the account raises UserChanged. Membership text, the
 * avatar and the VIP icon visibility are not stored; they are computed from AccountHelper on each
 * read, so they only refresh when a change notification for them is raised. Commands refresh VIP
 * status, log in, log out, or close the dialog and open the VIP purchase view. Closing goes
 * through CloseAction, which the host must supply.
 */
using Torlavex.AppBase;
using TorlaVex.AccountPay;
using TorlaVexUI;
using GalaSoft.MvvmLight.Command;
using Torlavex.Models.App;
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using System.Windows.Media;
using MessageBox = HandyControl.Controls.MessageBox;
using HandyControl.Tools;

namespace TorlaVex.AccountPay.ViewModel
{
    public class UserInfoVieModel : GalaSoft.MvvmLight.ViewModelBase, HandyControl.Tools.Extension.IDialogResultable<bool>
    {
        public UserInfoVieModel()
        {
            // Subscribing keeps the identity fields in step with later account switches, and the
            // immediate call fills them before the first binding.
            AppManager.Current.Account.UserChanged += Account_UserChanged;
            UpdateUserInfo();
            OpenVipCommand = new RelayCommand(OpenVip);
            CloseCommand = new RelayCommand(Close);
            LoginOutCommand = new RelayCommand(LoginOut);
            LoginUserCommand = new RelayCommand(LoginUser);
            RefreshCommand = new RelayCommand(Refresh);
        }

        private void Account_UserChanged(object sender, EventArgs e)
        {
            UpdateUserInfo();
        }
        private void UpdateUserInfo()
        {
            // For tourist and offline-tourist accounts, the user's Id is shown as the device id
            // and the user fields get placeholders. Other accounts show DeviceUserId, Id and Name.
            bool tourist = AppManager.Current.Account.User.AccountType == AccountType.Tourist
                || AppManager.Current.Account.User.AccountType == AccountType.Offlinetourist;
            if (tourist)
            {
                this.DeviceId = AppManager.Current.Account.User.Id;
                this.UserId = "--";
                this.UserName = "未知";
            }
            else
            {
                this.DeviceId = AppManager.Current.Account.User.DeviceUserId;
                this.UserId = AppManager.Current.Account.User.Id;
                this.UserName = AppManager.Current.Account.User.Name;
            }
            // Login state follows the placeholder rather than the account type, so a non-tourist
            // account counts as logged in even when its Id is null.
            if (UserId != "--")
                IsAccoutLogin = true;
            else
                IsAccoutLogin = false;
            // The membership texts, avatar and VIP icons are computed on read: have bindings re-read them.
            RaisePropertyChanged(nameof(VipExpired));
            RaisePropertyChanged(nameof(VipTip));
            RaisePropertyChanged(nameof(HeadImg));
            RaisePropertyChanged(nameof(RenewVip));
            RaisePropertyChanged(nameof(UserVipImg));
            RaisePropertyChanged(nameof(HeadImgVipIcon));
        }
        private async void Refresh()
        {
            // When RefreshAllVip returns false, a try-later notice is shown. A true result shows
            // nothing here.
            if (!await AccountHelper.Instance.RefreshAllVip())
            {
                CUI.ShowNoticeMessageBox("点击频繁，稍后再试");
            }
        }

        private async void LoginUser()
        {
            await AccountHelper.Instance.Login();
        }
        private void LoginOut()
        {
            AccountHelper.Instance.LoginOut();
            Close();
        }
        private void Close()
        {
            AppManager.Current.Account.UserChanged -= Account_UserChanged;
            CloseAction?.Invoke();
        }
        private void OpenVip()
        {
            // The dialog closes before the VIP view opens, and the view is passed its source and
            // page labels.
            Close();
            PayHelper.Instance.ShowVipView("个人中心", "Main");
        }

        public RelayCommand OpenVipCommand { get; set; }
        public RelayCommand MemberMigrationCommand { get; set; }

        private string _vipExpired;
        public string VipExpired
        {
            get
            {
                // Computed from AccountHelper on every read: an expiry already in the past gives
                // the localized no-package text, and otherwise the date is shown as yyyy-MM-dd.
                if (AccountHelper.Instance.VipExpired < DateTime.Now)
                {
                    return TorlaVexUI.CUI.GetLang("Nopackageavailable");
                }
                else
                {
                    return AccountHelper.Instance.VipExpired.ToString("yyyy-MM-dd");
                }
            }
            // The getter never reads the stored value, so setting any value only raises the change
            // notification that makes bindings re-read the computed text. VipTip, HeadImg,
            // RenewVip and the two visibility properties work the same way.
            set
            {
                _vipExpired = value;
                this.RaisePropertyChanged("VipExpired");
            }
        }


        /// <summary>
        /// 对话框返回的结果，不可忽略。需要处理返回的结果
        /// </summary>
        public bool Result { get; set; }

        public RelayCommand CloseCommand { get; set; }

        public RelayCommand LoginOutCommand { get; set; }
        public RelayCommand LoginUserCommand { get; set; }
        public RelayCommand RefreshCommand { get; set; }


        /// <summary>
        /// 强制关闭窗口
        /// </summary>
        public Action CloseAction { get; set; }

        private string _vipTip;
        public string VipTip
        {
            get
            {
                // Forever membership is checked before IsVip, so a forever member never sees a day
                // count.
                if (AccountHelper.Instance.IsForeverVip)
                {
                    return TorlaVexUI.CUI.GetLang("NoExpiration");
                }
                else if (AccountHelper.Instance.IsVip)
                {
                    // Days are truncated, not rounded: an expiry 2.9 days away shows 2, and one
                    // less than a day away shows 0.
                    var s = AccountHelper.Instance.VipExpired - DateTime.Now;
                    var value = (int)s.TotalDays;
                    return TorlaVexUI.CUI.GetLang("Membersand") + value.ToString() + TorlaVexUI.CUI.GetLang("dayswillitexpire");
                }
                else
                {
                    return TorlaVexUI.CUI.GetLang("ClicktoactivateVIP");
                }
            }
            set
            {
                _vipTip = value;
                this.RaisePropertyChanged("VipTip");
            }
        }

        /// <summary>
        /// 账号头像
        /// </summary>
        private ImageSource _headImg;
        public ImageSource HeadImg
        {
            get
            {
                return AccountHelper.Instance.HeadImg;
            }
            set
            {
                _headImg = value;
                this.RaisePropertyChanged("HeadImg");
            }
        }

        private string _renewVip;
        /// <summary>
        /// 续费按钮的提示语
        /// </summary>
        public string RenewVip
        {
            get
            {
                // Uses the same precedence as VipTip: forever first, then VIP, then the activate
                // text for everyone else.
                if (AccountHelper.Instance.IsForeverVip)
                {
                    return TorlaVexUI.CUI.GetLang("PermanentMember");
                }
                else if (AccountHelper.Instance.IsVip)
                {
                    return TorlaVexUI.CUI.GetLang("RenewalOfMembership");
                }
                else
                {
                    return TorlaVexUI.CUI.GetLang("ActivateMembership");
                }
            }
            set
            {
                _renewVip = value;
                this.RaisePropertyChanged("RenewVip");
            }
        }

        private System.Windows.Visibility _userVipImg;
        public System.Windows.Visibility UserVipImg
        {
            get
            {
                // This and HeadImgVipIcon depend only on IsVip, so they are always visible or
                // collapsed together.
                if (AccountHelper.Instance.IsVip)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
            set
            {
                _userVipImg = value;
                this.RaisePropertyChanged("UserVipImg");
            }
        }
        private System.Windows.Visibility _headImgVipIcon;
        public System.Windows.Visibility HeadImgVipIcon
        {
            get
            {
                if (AccountHelper.Instance.IsVip)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
            set
            {
                _headImgVipIcon = value;
                this.RaisePropertyChanged("HeadImgVipIcon");
            }
        }

        private string deviceId;

        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; RaisePropertyChanged("DeviceId"); }
        }

        private string userId;

        public string UserId
        {
            get { return userId; }
            set { userId = value; RaisePropertyChanged("UserId"); }
        }

        private string userName;

        public string UserName
        {
            get { return userName; }
            set { userName = value; RaisePropertyChanged("UserName"); }
        }
        private bool isAccoutLogin;

        public bool IsAccoutLogin
        {
            get { return isAccoutLogin; }
            set
            {
                // Set raises the notification only when the value changes, unlike the other
                // identity setters, which raise it on every assignment.
                Set(ref isAccoutLogin, value);
            }
        }
    }
}
