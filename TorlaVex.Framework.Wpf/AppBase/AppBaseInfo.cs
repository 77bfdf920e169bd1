using Torlavex.Models.App;
using TorlaVex.Config;

namespace Torlavex.AppBase
{
    /// <summary>
    /// 应用的运行信息
    /// </summary>
    public class AppBaseInfo
    {
        /// <summary>
        /// 运行平台：微软应用商店渠道的安装包为 MicrosoftStore，其它渠道为 Windows
        /// </summary>
        public DevicePlatform Platform =>
            AccountConfig.PackageChanne == PublishPlatform.Microsoft || AccountConfig.PackageChanne == PublishPlatform.微软应用商店
                ? DevicePlatform.MicrosoftStore
                : DevicePlatform.Windows;
    }
}
