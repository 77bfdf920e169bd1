/*
 * Exercises the one account object held by AppManager.Current, through a login cycle and through
 * waiting for a payment. Both tests share that account, so each starts from a known state and ends
 * logged out. The first test covers the tourist state after a logout, and a login and refresh as a
 * normal non-VIP user. It also covers auto-login from the token file that the login writes under
 * the account data folder. The second test creates an order through BillingService and ends the
 * payment wait by setting the order's paid flag in the service's private static order table,
 * reached by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using TorlaVex.Config;
using TorlaVex.Services;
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
            // While logged out, neither a user refresh nor an auto-login succeeds.
            Assert.False(await account.TryUpdateUserAsync());
            Assert.False(await account.TryAutoLoginAsync());

            int changes = 0;
            // Changes are counted only from here, so the logout above isn't included; the login
            // must raise exactly one change.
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
            // Writing the saved token text back is enough for auto-login to succeed, and it leaves
            // the state AutoLoggedIn rather than LoggedIn.
            File.WriteAllText(tokenPath, token);
            Assert.True(await account.TryAutoLoginAsync());
            Assert.Equal(LoginState.AutoLoggedIn, account.LoginState);
            Assert.False(account.User.IsVip);
            await account.LogoutAsync();
            // A token file whose content isn't a saved token makes auto-login return false rather
            // than throw.
            File.WriteAllText(tokenPath, "signin:ab");
            Assert.False(await account.TryAutoLoginAsync());
        }

        [Fact]
        public async Task WaitForPayment_ChecksTheOrderUntilItIsPaidAndStopsWhenTheWindowCloses()
        {
            var account = AppManager.Current.Account;
            Assert.True(await account.LoginAsync());
            try
            {
                var order = BillingService.CreateOrder(new OrderInfo { GoodsId = "0780", PayType = PayType.Wechat }, account.User);
                // A callback that returns false ends the wait, which returns false while the order
                // is still unpaid.
                Assert.False(await AppManager.Current.Payment.WaitForPaymentAsync(order.Id, () => false));

                int updates = 0;
                account.UserChanged += (sender, e) => updates++;
                // With a callback that keeps returning true, the wait keeps checking the order.
                // Half a second later it must still be running, because the order is unpaid.
                var waiting = AppManager.Current.Payment.WaitForPaymentAsync(order.Id, () => true);
                await Task.Delay(500);
                Assert.False(waiting.IsCompleted);
                // The billing stand-in answers unpaid; only a test marks its recorded order paid.
                var orders = (Dictionary<string, OrderInfo>)typeof(BillingService).GetField("Orders", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // The wait may be reading this dictionary on another thread, so the flag is set
                // under a lock on it.
                lock (orders)
                {
                    orders[order.Id].IsPaid = true;
                }
                Assert.True(await waiting);
                // Payment ends the wait with true and raises UserChanged exactly once.
                Assert.Equal(1, updates);
            }
            finally
            {
                await account.LogoutAsync();
            }
        }
    }
}
