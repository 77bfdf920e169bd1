/*
 * Extension methods that restore or refresh a session through AccountManager's internal members:
 * TryAutoLoginAsync signs in with the saved token and marks the state AutoLoggedIn, while
 * TryUpdateUserAsync re-fetches the user with the current token and keeps the current state.
 */
using System.Threading.Tasks;
using Torlavex.Models.App;
using TorlaVex.Services;

namespace Torlavex.AppBase
{
    public static class AccountManagerEx
    {
        /// <summary>
        /// 用上次登录保存的凭证自动登录；已登录时直接成功，没有凭证或凭证无效时失败
        /// </summary>
        public static async Task<bool> TryAutoLoginAsync(this AccountManager account)
        {
            if (account.IsLogin)
            {
                return true;
            }
            // ReadToken gives null when no token file exists; any null user returned here means
            // failure.
            var user = await Task.Run(() => SignInService.GetUser(account.ReadToken()));
            if (user == null)
            {
                return false;
            }
            account.SetUser(user, LoginState.AutoLoggedIn);
            return true;
        }

        /// <summary>
        /// 从账号服务重新获取当前用户（会员状态）；未登录或凭证失效时失败
        /// </summary>
        public static async Task<bool> TryUpdateUserAsync(this AccountManager account)
        {
            if (!account.IsLogin)
            {
                return false;
            }
            string token = account.User.Token;
            var user = await Task.Run(() => SignInService.GetUser(token));
            if (user == null)
            {
                return false;
            }
            account.SetUser(user, account.LoginState);
            return true;
        }
    }
}
