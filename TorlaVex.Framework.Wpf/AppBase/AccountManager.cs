/*
 * Holds the app's current user and login state, starting with a tourist user built from a
 * per-machine device id and switching through SignInService on login and logout. A successful
 * login writes the user's token to a file in the app data folder; logout deletes that file and
 * returns to the tourist. Every change goes through SetUser, which raises UserChanged before
 * LoginStateChanged; AccountManagerEx uses the internal ReadToken and SetUser for auto-login and
 * refresh.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Torlavex.AppBase.Consts;
using Torlavex.Models.App;
using TorlaVex.Config;
using TorlaVex.Services;

namespace Torlavex.AppBase
{
    /// <summary>
    /// 账号管理：当前用户（未登录时是本设备的游客）、登录状态，登录和退出。
    /// 登录凭证保存在应用数据目录，供下次自动登录
    /// </summary>
    public class AccountManager
    {
        /// <summary>
        /// 登录、自动登录、退出或更新用户后触发
        /// </summary>
        public event EventHandler LoginStateChanged;

        /// <summary>
        /// 当前用户换了或更新了之后触发
        /// </summary>
        public event EventHandler UserChanged;

        internal AccountManager()
        {
            DeviceId = CreateDeviceId();
            User = SignInService.Tourist(DeviceId);
        }

        internal string DeviceId { get; }

        private string TokenPath => Path.Combine(AccountConfig.AppDataPath, AccountConsts.LoginTokenFileName);

        public User User { get; private set; }

        public LoginState LoginState { get; private set; } = LoginState.LoggedOut;

        public bool IsLogin => LoginState != LoginState.LoggedOut;

        public async Task<bool> LoginAsync()
        {
            // The sign-in call runs on the thread pool; a null user counts as failure and leaves
            // the token file and login state untouched.
            var user = await Task.Run(() => SignInService.Login(DeviceId));
            if (user == null)
            {
                return false;
            }
            SaveToken(user.Token);
            SetUser(user, LoginState.LoggedIn);
            return true;
        }

        public async Task LogoutAsync()
        {
            await Task.Run(() =>
            {
                if (File.Exists(TokenPath))
                {
                    File.Delete(TokenPath);
                }
            });
            SetUser(SignInService.Tourist(DeviceId), LoginState.LoggedOut);
        }

        internal void SetUser(User user, LoginState state)
        {
            User = user;
            LoginState = state;
            UserChanged?.Invoke(this, EventArgs.Empty);
            LoginStateChanged?.Invoke(this, EventArgs.Empty);
        }

        internal string ReadToken()
        {
            return File.Exists(TokenPath) ? File.ReadAllText(TokenPath) : null;
        }

        private void SaveToken(string token)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(TokenPath));
            File.WriteAllText(TokenPath, token);
        }

        /// <summary>
        /// 本机本用户的设备 Id
        /// </summary>
        private static string CreateDeviceId()
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
                // Only the first 8 of the 16 MD5 bytes are kept, giving 16 lowercase hex
                // characters, so the same machine and user name always produce the same id.
                return BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
