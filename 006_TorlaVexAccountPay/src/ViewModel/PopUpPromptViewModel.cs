/*
 * Dialog view model for HandyControl that reports a bool result. Close sets Result to false and
 * then runs CloseAction, which the code showing the dialog supplies. Open hands OpenVipSource and
 * OwnerWindow to PayHelper.ShowVipView without closing the dialog or setting Result.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using System;
using System.Windows;


namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// 普通账号会员升级浮窗VM
    /// </summary>
    public class PopUpPromptViewModel : ViewModelBase, IDialogResultable<bool>
    {
        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        public RelayCommand CloseCommand { get; set; }
        public RelayCommand OpenCommand { get; set; }
        public string VipReason
        {
            get => _vipReason;
            set { _vipReason = value; RaisePropertyChanged(); }
        }

        public string OpenVipSource { get; set; }
        public string OwnerWindow { get; set; }

        private string _vipReason;
        public PopUpPromptViewModel()
        {
            CloseCommand = new RelayCommand(CloseCommandMethod);
            OpenCommand = new RelayCommand(OpenCommandMethod);

        }

        private void CloseCommandMethod()
        {
            // Invoke runs synchronously on the UI thread, so Result is already false when
            // CloseAction runs, even if the command fires off that thread.
            Application.Current.Dispatcher.Invoke(() => { Result = false; CloseAction?.Invoke(); });
        }
        private async void OpenCommandMethod()
        {
            PayHelper.Instance.ShowVipView(OpenVipSource, OwnerWindow);
        }
    }
}
