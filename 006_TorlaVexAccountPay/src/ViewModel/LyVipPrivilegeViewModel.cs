/*
 * Internal view model that adds nothing to GoodsWindowVm; all behavior is inherited.
 */
using Torlavex.AppBase.Pay;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 联想商店会员特权视图VM
    /// </summary>
    class LyVipPrivilegeViewModel : GoodsWindowVm
    {
        public LyVipPrivilegeViewModel()
        {
        }
    }
}
