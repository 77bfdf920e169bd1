/*
 * Process-wide entry point, obtained through SingleInstanceBuilder, that creates one
 * AccountManager, PaymentManager, AppABTest and AppBaseInfo along with itself, exposes them as
 * read-only properties, and can open a DevWindow.
 */
using Torlavex.AppBase.Common;
using TorlaVexUI;

namespace Torlavex.AppBase
{
    /// <summary>
    /// 应用的账号、支付、A/B 实验和平台信息的入口
    /// </summary>
    public class AppManager
    {
        public static AppManager Current => SingleInstanceBuilder<AppManager>.Get();

        private AppManager()
        {
        }

        public AccountManager Account { get; } = new AccountManager();

        public PaymentManager Payment { get; } = new PaymentManager();

        public AppABTest ABTest { get; } = new AppABTest();

        public AppBaseInfo AppInfo { get; } = new AppBaseInfo();

        /// <summary>
        /// 打开开发者窗口（渠道、平台、设备和账号信息）
        /// </summary>
        public void OpenDevWindow()
        {
            new DevWindow().Show();
        }
    }
}
