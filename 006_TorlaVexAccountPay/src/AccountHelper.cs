/*
 * Keeps one shared account object for the UI that reads login, VIP and expiry state live from
 * AppManager.Current.Account rather than from its own fields, and exposes channel flags taken from
 * AccountConfig.PackageChanne. The constructor subscribes to LoginStateChanged, and
 * LoginStatusChanged raises change notifications for every derived property, which is how bound
 * views learn that the account changed. Login, auto-login, logout and refresh each send an
 * analytics event and then hand off to the account manager. After a successful login by a VIP
 * user, Login also opens the user-info dialog.
 */
using Torlavex.AppBase;
using Torlavex.Models.App;
using TorlaVex.AnalysisReport;
using TorlaVex.AccountPay.View;
using TorlaVex.Config;
using TorlaVex.Tool.Utils;
using TorlaVexUI;
using System;
using System.Threading.Tasks;
using System.Windows.Media;

namespace TorlaVex.AccountPay
{
    public class AccountHelper : UIVm
    {
        /// <summary>
        /// Lazily created through Instance, so the constructor and its event subscription run at
        /// most once per process.
        /// </summary>
        private static AccountHelper instance;
        private static readonly object lockObject = new object();

        private static string AppVersion;

        public User _userInfo;
        public bool _isLogin = false;
        public bool _isVip;
        public bool _isForeverVip;
        private DateTime _vipExpired;
        public ImageSource _headImg = null;

        /// <summary>
        /// The subscription is never removed, so this object stays alive for as long as the account
        /// manager does.
        /// </summary>
        private AccountHelper()
        {
            Torlavex.AppBase.AppManager.Current.Account.LoginStateChanged += LoginStatusChanged;
        }

        public static void InitVersion(string appVersion)
        {
            AppVersion = appVersion;
        }

        public static AccountHelper Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
                // building an instance.
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new AccountHelper();
                        }
                    }
                }
                return instance;
            }
        }

        public User UserInfo
        {
            get
            {
                return AppManager.Current.Account.User;
            }
            set => _userInfo = value;
        }

        /// <summary>
        /// 用户是否登录
        /// </summary>
        public bool IsLogin
        {
            get => AppManager.Current.Account.IsLogin;
            set => _isLogin = value;
        }

        /// <summary>
        /// 是否VIP
        /// </summary>
        public bool IsVip
        {
            // Short-circuits on IsLogin, so Account.User is only read while logged in.
            get => AppManager.Current.Account.IsLogin && AppManager.Current.Account.User.IsVip;
            set => _isVip = value;
        }

        /// <summary>
        /// 是否永久VIP
        /// </summary>
        public bool IsForeverVip
        {
            get => AppManager.Current.Account.User.IsVip && AppManager.Current.Account.User.IsPermanentVip;
            set => _isForeverVip = value;
        }


        /// <summary>
        /// 是否联想
        /// </summary>
        public bool IsEvritraIntermodalPack => AccountConfig.PackageChanne == PublishPlatform.Evritra;

        /// <summary>
        /// 联想捆绑
        /// </summary>
        public bool IsEvritraIntermodalPackAndNotVip => (AccountConfig.PackageChanne == PublishPlatform.Evritra && !AppManager.Current.Account.User.IsVip);

        /// <summary>
        /// 360捆绑
        /// </summary>
        public bool Is360IntermodalPack => AccountConfig.PackageChanne == PublishPlatform.Q360;

        /// <summary>
        /// 是否上架小程序
        /// </summary>
        public bool IsPutPlatform => AccountConfig.PackageChanne == PublishPlatform.Vivo || AccountConfig.PackageChanne == PublishPlatform.HuaWei;

        /// <summary>
        /// Groups the Sogou, XiaoMi, Official, Q360Dsp and Thunderbird builds; any other channel
        /// gives false.
        /// </summary>
        public bool IsAppStore => AccountConfig.PackageChanne == PublishPlatform.Sogou || AccountConfig.PackageChanne == PublishPlatform.XiaoMi ||
                                AccountConfig.PackageChanne == PublishPlatform.Official || AccountConfig.PackageChanne == PublishPlatform.Q360Dsp
                                || AccountConfig.PackageChanne == PublishPlatform.Thunderbird;

        public bool IsMicrosoft => AccountConfig.PackageChanne == PublishPlatform.Microsoft;

        public DateTime VipExpired
        {
            // A null expiry time comes back as DateTime.MinValue, so bindings always receive a
            // real DateTime.
            get => AppManager.Current.Account.User.VipExpiredTime != null
             ? AppManager.Current.Account.User.VipExpiredTime.Value : DateTime.MinValue;

            set
            {
                _vipExpired = value;
                OnPropertiesChanged(nameof(VipExpired));
            }
        }

        public ImageSource HeadImg
        {
            get
            {
                // Decodes the avatar only when the user is logged in and it is non-blank Base64
                // text; every other case falls through to the packaged default header image.
                if (IsLogin)
                {
                    if (!string.IsNullOrWhiteSpace(UserInfo.Avatar))
                    {
                        return ImageSourceHelper.Base64ToImageSource(AppManager.Current.Account.User.Avatar);
                    }
                }
                return ImageSourceHelper.GetBitImageSource("pack://application:,,,/TorlaVex.AccountPay;component/Resource/Image/UserInfo/header.png");

            }
            set
            {
                _headImg = value;
                OnPropertiesChanged(nameof(HeadImg));
            }
        }

        /// <summary>
        /// 联想id
        /// </summary>
        public string EvritraId { get; set; }

        private void LoginStatusChanged(object sender, EventArgs e)
        {
            // The login-state report is sent only on a change to logged in, but the notifications
            // below fire on every change, logout included.
            if (AppManager.Current.Account.IsLogin == true)
            {
                AnalysisReportHelper.Report_LoginState(AppManager.Current.Account.LoginState);
            }
            // All six getters read AppManager live, so without these notifications bound views
            // would keep showing the old values.
            OnPropertiesChanged(nameof(IsLogin));
            OnPropertiesChanged(nameof(UserInfo));
            OnPropertiesChanged(nameof(VipExpired));
            OnPropertiesChanged(nameof(IsVip));
            OnPropertiesChanged(nameof(HeadImg));
            OnPropertiesChanged(nameof(IsForeverVip));
        }


        /// <summary>
        /// Sends the click and popup reports before awaiting LoginAsync. Any exception is
        /// swallowed, so the caller gets false if LoginAsync throws.
        /// </summary>
        public async Task<bool> Login()
        {
            AnalysisReportHelper.Report_ClickLogin();
            AnalysisReportHelper.Report_LoginPagePopup();

            var result = false;
            try
            {
                result = await Torlavex.AppBase.AppManager.Current.Account.LoginAsync();
                if (result) AnalysisReportHelper.Report_LoginSuccess();
                // Only VIP users see the user-info dialog after logging in; a successful login
                // without VIP just returns true.
                if (result && instance.IsVip)
                {
                    ShowUserInfoView();
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        public void LoginByAuto()
        {
            // The returned task is not awaited, so this call returns before auto-login finishes.
            AccountManagerEx.TryAutoLoginAsync(AppManager.Current.Account);
        }

        public void LoginOut()
        {
            AnalysisReportHelper.Report_ClickLoginOut();
            // Not awaited: the click report is sent and the method returns while logout is still
            // running.
            AppManager.Current.Account.LogoutAsync();
        }

        public async Task<bool> RefreshAllVip()
        {
            AnalysisReportHelper.Report_RefreshCurrentAccount();
            // Whatever TryUpdateUserAsync reports is passed straight back to the caller.
            var relt = await AccountManagerEx.TryUpdateUserAsync(AppManager.Current.Account);
            return relt;
        }

        public async void ShowUserInfoView()
        {
            AnalysisReportHelper.Report_UserInfoPopup();
            // Shows the UserInfoControl dialog in the HandyControl container with the "Main"
            // token. The method is async void, so callers cannot wait for it, and the bool result
            // is thrown away.
            await HandyControl.Controls.Dialog.Show<UserInfoControl>("Main").GetResultAsync<bool>();
        }
    }
}
