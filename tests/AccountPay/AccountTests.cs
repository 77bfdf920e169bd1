using System.IO;
using System.Threading.Tasks;
using TorlaVex.Config;
using Torlavex.AppBase;
using Torlavex.AppBase.Consts;
using Torlavex.Models.App;
using Xunit;

namespace GamesGraphicsMedia.Tests.AccountPay
{
    public class AccountTests
    {
        [Fact]
        public async Task LoginRefreshLogoutAndAutoLogin_MoveBetweenTheTouristAndANonVipUser()
        {
            var account = AppManager.Current.Account;
            await account.LogoutAsync();
            Assert.False(account.IsLogin);
            Assert.Equal(AccountType.Tourist, account.User.AccountType);
            Assert.False(await account.TryUpdateUserAsync());
            Assert.False(await account.TryAutoLoginAsync());

            int changes = 0;
            account.LoginStateChanged += (sender, e) => changes++;
            Assert.True(await account.LoginAsync());
            Assert.Equal(1, changes);
            Assert.Equal(LoginState.LoggedIn, account.LoginState);
            Assert.Equal(AccountType.Normal, account.User.AccountType);
            Assert.False(account.User.IsVip);
            Assert.True(await account.TryUpdateUserAsync());
            Assert.False(account.User.IsVip);

            // The next start finds the token the login saved; a logout forgets it.
            string tokenPath = Path.Combine(AccountConfig.AppDataPath, AccountConsts.LoginTokenFileName);
            string token = File.ReadAllText(tokenPath);
            await account.LogoutAsync();
            Assert.False(account.IsLogin);
            Assert.False(await account.TryAutoLoginAsync());
            File.WriteAllText(tokenPath, token);
            Assert.True(await account.TryAutoLoginAsync());
            Assert.Equal(LoginState.AutoLoggedIn, account.LoginState);
            Assert.False(account.User.IsVip);
            await account.LogoutAsync();
        }
    }
}
