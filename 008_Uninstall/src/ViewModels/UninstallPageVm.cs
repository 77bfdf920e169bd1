/*
 * Base view model for the wizard pages, with commands whose actions all hand off to the shared
 * UninstallProgressVm singleton, which pages, uninstalls and exits. The actions are virtual so
 * page view models such as GetDiscountsPageVm can inherit or override them.
 * ShowConfigMsgToastAsync adds a survey dialog step that starts the uninstall only when the dialog
 * returns true.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using HandyControl.Tools.Extension;
using TorlaVexUI;
using Uninstall.Pages;

namespace Uninstall.ViewModels
{
    public class UninstallPageVm : UIVm
    {
        public ICommand UninstallCommand => this.EnsureCommand(Uninstall);

        public ICommand NextCommand => this.EnsureCommand(Next);

        public ICommand PreviousCommand => this.EnsureCommand(Previous);

        public ICommand DonotUninstallCommand => this.EnsureCommand(DonotUninstall);

        public ICommand CompleteCommand => this.EnsureCommand(Complete);

        public ICommand LoadedCommand => this.EnsureCommand(LoadedMethod);

        private bool _isClosePush = true;
        /// <summary>
        /// 是否关闭弹窗
        /// </summary>
        public bool IsClosePush
        {
            get => _isClosePush;
            set => this.SetValue(ref _isClosePush, value);
        }

        /// <summary>
        /// 卸载
        /// </summary>
        public virtual void Uninstall()
        {
            try
            {
                if (IsClosePush)
                {
                }
            }
            catch (Exception)
            {
            }

            // Starts the uninstall on the shared UninstallProgressVm whatever IsClosePush holds.
            UninstallProgressVm.Instance.Uninstall();
        }




        private async Task<bool> ShowConfigMsgToastAsync()
        {

            // Shows UninstallInform in the dialog container under the token MainWindow and awaits
            // the Result of its UninstallInfomatVM; a false Result ends here without uninstalling.
            var confirmed = await HandyControl.Controls.Dialog.Show<UninstallInform>("MainWindow")
                .Initialize<UninstallInfomatVM>(v =>
                {
                }).GetResultAsync<bool>();
            if (confirmed)
            {
                UninstallProgressVm.Instance.Uninstall();
            }
            return confirmed;
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public virtual void Next()
        {
            UninstallProgressVm.Instance.NextPage();
        }

        /// <summary>
        /// 上一页
        /// </summary>
        public virtual void Previous()
        {
            UninstallProgressVm.Instance.PreviousPage();
        }

        /// <summary>
        /// 取消卸载
        /// </summary>
        public virtual void DonotUninstall()
        {
            // DonotUninstall and Complete both end the flow through the same Exit call.
            UninstallProgressVm.Instance.Exit();
        }
        /// <summary>
        /// 完成卸载
        /// </summary>
        public virtual void Complete()
        {

            UninstallProgressVm.Instance.Exit();
        }


        public void LoadedMethod()
        {
            try
            {

            }
            catch (Exception) { }
        }




    }
}
