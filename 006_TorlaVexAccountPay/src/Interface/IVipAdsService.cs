using System.Threading.Tasks;
using System.Windows;

namespace TorlaVex.AccountPay.Interface
{
    /// <summary>
    /// VIP广告服务接口
    /// </summary>
    public interface IVipAdsService
    {
        /// <summary>
        /// 显示VIP广告
        /// </summary>
        /// <param name="ownerWindow">父窗口</param>
        /// <returns>广告显示结果，null表示用户关闭了广告，应该强制显示VIP购买界面</returns>
        bool? ShowVipGiftAds(Window ownerWindow = null);


        /// <summary>
        /// 异步显示VIP广告
        /// </summary>
        /// <param name="ownerWindow">父窗口</param>
        /// <returns>广告显示结果</returns>
        Task<bool?> ShowVipGiftAdsAsync(Window ownerWindow = null);


        /// <summary>
        /// 检查是否可以显示VIP广告
        /// </summary>
        /// <returns>是否可以显示</returns>
        bool CanShowAds();
    }
}
