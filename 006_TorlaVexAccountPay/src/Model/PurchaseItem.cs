/*
 * An empty model that inherits MVVM Light change notification and adds nothing.
 */
using GalaSoft.MvvmLight;

namespace TorlaVex.AccountPay.Model
{
    public class PurchaseItem : ViewModelBase
    {

    }
}
