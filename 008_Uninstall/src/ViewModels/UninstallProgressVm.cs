/*
 * Drives the uninstaller's wizard pages and its removal run. Pages are registered in route order
 * and one is current at a time, mirrored into CurrentPage and TopPage for binding, while removal
 * steps are registered separately. Uninstall bumps a per-channel counter in the registry, switches
 * to the progress page, starts a timer that creeps the bar toward 99, runs every step on a worker
 * thread, then calls ProgressDone to speed the bar to 100. Only when the bar reaches 100 does
 * State become Uninstalled, and the wizard then moves to the next page, or the app shuts down if
 * none follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Torlavex.Models.App;
using TorlaVex.Config;
using TorlaVexUI;
using Uninstall.Utils;
using Microsoft.Win32;
using CommandLine;

namespace Uninstall.ViewModels
{
    public class UninstallProgressVm : UIVm
    {
        /// <summary>
        /// MainWindow reads State through this accessor to decide whether the window may close.
        /// </summary>
        public static UninstallProgressVm Instance => SingleInstanceBuilder<UninstallProgressVm>.Get();

        private readonly List<UninstallPageItem> _pages = new List<UninstallPageItem>();

        private UninstallPageItem _currentPageItem;
        public UninstallPageItem CurrentPageItem
        {
            get
            {
                return _currentPageItem;
            }
            set
            {
                SetValue(ref _currentPageItem, value, OnCurrentPageItemChanged);
            }
        }
        /// <summary>
        /// Passed to SetValue as the change callback. A null item clears CurrentPage and resets
        /// TopPage to false.
        /// </summary>
        private void OnCurrentPageItemChanged(UninstallPageItem newValue, UninstallPageItem oldValue)
        {
            if (newValue == null)
            {
                this.CurrentPage = null;
                this.TopPage = false;
            }
            else
            {
                this.CurrentPage = newValue.Page;
                this.TopPage = newValue.Top;
            }
        }

        private Control _currentPage;
        public Control CurrentPage
        {
            get
            {
                return _currentPage;
            }
            private set
            {
                SetValue(ref _currentPage, value);
            }
        }

        private bool _topPage;
        public bool TopPage
        {
            get
            {
                return _topPage;
            }
            private set
            {
                SetValue(ref _topPage, value);
            }
        }

        ///<summary>注册页面</summary>
        ///<param name="items">写入顺序需与路由顺序一致</param>
        ///<returns></returns>
        public void RegisterPage(params UninstallPageItem[] items)
        {
            // Registering again replaces the whole list, and null entries are dropped, so indices
            // count only non-null pages.
            this._pages.Clear();
            if (items?.Count() > 0)
            {
                foreach (var item in items)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    this._pages.Add(item);
                }
            }
            // The first page becomes current at once; an empty list makes it null, which also
            // clears CurrentPage.
            this.CurrentPageItem = this._pages.FirstOrDefault();
        }

        ///<summary>到下一页，不触发任何操作</summary>
        ///<returns></returns>
        private bool NextPageCore()
        {
            // With no current page it jumps to the last page and returns true. Otherwise it
            // advances one step, returning false when the current item is last or not in the list.
            // With three pages, index 1 goes to 2 and returns true, and index 2 returns false,
            // which OnInstalled turns into an exit.
            if (this.CurrentPageItem == null)
            {
                this.CurrentPageItem = this._pages.LastOrDefault();
                return true;
            }
            else
            {
                // FindIndex compares by reference here, so an item that is not the same instance
                // gives -1 and nothing moves.
                int index = this._pages.FindIndex(p => p == this.CurrentPageItem);
                if (index >= 0 && index < this._pages.Count - 1)
                {
                    this.CurrentPageItem = this._pages[index + 1];
                    return true;
                }
            }
            return false;
        }

        public void NextPage()
        {
            // Same stepping as NextPageCore, but with no result, so on the last page the call does
            // nothing.
            if (this.CurrentPageItem == null)
            {
                this.CurrentPageItem = this._pages.LastOrDefault();
            }
            else
            {
                int index = this._pages.FindIndex(p => p == this.CurrentPageItem);
                if (index >= 0 && index < this._pages.Count - 1)
                {
                    this.CurrentPageItem = this._pages[index + 1];
                }
            }
        }

        public void PreviousPage()
        {
            if (this.CurrentPageItem == null)
            {
                this.CurrentPageItem = this._pages.FirstOrDefault();
            }
            else
            {
                int index = this._pages.FindIndex(p => p == this.CurrentPageItem);
                // Moves back only from a middle page: with three pages, index 1 goes to 0, while
                // index 0 and index 2 stay put.
                if (index > 0 && index < this._pages.Count - 1)
                {
                    this.CurrentPageItem = this._pages[index - 1];
                }
            }
        }

        private bool _isRoleB = false;
        public bool IsRoleB
        {
            get { return _isRoleB; }
            set { _isRoleB = value; }
        }

        private UninstallState _state;
        public UninstallState State
        {
            get
            {
                return _state;
            }
            // Set only inside this class: Uninstalling when Uninstall starts, Uninstalled when the
            // bar reaches 100.
            private set
            {
                SetValue(ref _state, value);
            }
        }

        private float _installProgressValue = 0f;
        public float InstallProgressValue
        {
            get
            {
                return _installProgressValue;
            }
            set
            {
                SetValue(ref _installProgressValue, value);
            }
        }

        /// <summary>
        /// Non-null only while an animation runs; StopProgressTimer sets it back to null, so the
        /// next start builds a fresh timer.
        /// </summary>
        private DispatcherTimer _progressTimer;

        private void StartProgressTimer(int seconds = 60)
        {
            if (_progressTimer == null)
            {
                lock (this)
                {
                    if (_progressTimer == null)
                    {
                        if (seconds < 1)
                        {
                            seconds = 1;
                        }
                        _progressTimer = new DispatcherTimer();
                        // The bar takes 100 one-point ticks, so the interval is seconds*10 ms in
                        // integer maths: 60 gives 600 ms, and the clamped minimum of 1 gives 10
                        // ms.
                        _progressTimer.Interval = TimeSpan.FromMilliseconds((seconds * 1000) / 100);
                        _progressTimer.Tick += this.ProgressTimer_Tick;
                        // Ticks run on the dispatcher of the thread that creates the timer.
                        _progressTimer.IsEnabled = true;
                    }
                }
            }
        }

        private void StopProgressTimer()
        {
            if (_progressTimer != null)
            {
                lock (this)
                {
                    if (_progressTimer != null)
                    {
                        _progressTimer.IsEnabled = false;
                        _progressTimer = null;
                    }
                }
            }
        }

        private bool _isProgressDone = false;

        /// <summary>
        /// Before ProgressDone the bar rises one point per tick and is held at 99, so it never
        /// shows complete while steps still run. Afterwards it climbs to 100. From 98, the ticks
        /// give 99, 100, and then 101, which is clamped to 100, stops the timer and calls
        /// OnInstalled.
        /// </summary>
        private void ProgressTimer_Tick(object sender, EventArgs e)
        {
            float progress = this.InstallProgressValue;
            if (_isProgressDone)
            {
                progress += 1;
                if (progress > 100f)
                {
                    this.InstallProgressValue = 100f;
                    this.StopProgressTimer();
                    OnInstalled();
                }
                else
                {
                    this.InstallProgressValue = progress;
                }
            }
            else
            {
                if (progress > 99f)
                {
                    this.InstallProgressValue = 99f;
                }
                else
                {
                    progress += 1;
                    if (progress > 99f)
                    {
                        this.InstallProgressValue = 99f;
                    }
                    else
                    {
                        this.InstallProgressValue = progress;
                    }
                }
            }
            
        }

        ///<summary>进度条动画</summary>
        ///<returns></returns>
        public void ProgressDo(int seconds = 60)
        {
            // The bar restarts from 0 on each run.
            this.InstallProgressValue = 0f;
            CUI.CheckInvokeOnUI(() => this.StartProgressTimer(seconds));
        }

        public void ProgressDone(bool isCompleted = true)
        {
            if (isCompleted)
            {
                // The remaining distance, clamped to 1..100, sets a finish of about half a second.
                // At 40 the difference is 60, so ticks come every 500/60 ≈ 8.3 ms, and 61 ticks
                // reach the end. At 99.5 it is clamped to 1, giving 500 ms ticks.
                float difference = 100f - this.InstallProgressValue;
                if (difference < 1f)
                {
                    difference = 1f;
                }
                if (difference > 100f)
                {
                    difference = 100f;
                }

                float intervalMs = 500 / difference;

                // The timer is paused while the interval and flag change and then restarted; this
                // uses the timer ProgressDo created.
                _progressTimer.IsEnabled = false;
                _progressTimer.Interval = TimeSpan.FromMilliseconds(intervalMs);
                _isProgressDone = true;
                _progressTimer.IsEnabled = true;
            }
            else
            {
                // Without completion the bar just stops where it is: State is not changed and
                // OnInstalled is not called.
                CUI.CheckInvokeOnUI(() => this.StopProgressTimer());
            }
        }

        private void OnInstalled()
        {
            // State leaves Uninstalling only here, after the bar hits 100, so closing stays
            // blocked through the final animation.
            this.State = UninstallState.Uninstalled;
            // If no page follows the current one, the application shuts down instead of showing a
            // result page.
            bool hasNext = this.NextPageCore();
            if (!hasNext)
            {
                this.Exit();
            }
        }

        private readonly List<UninstallAction> _uninstallActions = new List<UninstallAction>();
        public void RegisterUninstallActions(params UninstallAction[] actions)
        {
            // Same rules as RegisterPage: replace the list, skip nulls and keep order, which is
            // the order the steps run in.
            this._uninstallActions.Clear();
            if (actions?.Count() > 0)
            {
                foreach (var item in actions)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    this._uninstallActions.Add(item);
                }
            }
        }

        public async void Uninstall()
        {
            RegistryHelper.CountUninstallTimes();
            
            // Set first, so MainWindow refuses to close from here on; the progress page is the
            // first item flagged IsUninstallProgressPage.
            this.State = UninstallState.Uninstalling;
            this.CurrentPageItem = this._pages.FirstOrDefault(p => p.IsUninstallProgressPage);
            this.ProgressDo();
            // The product info lookup and all steps run on a thread-pool thread in registration
            // order, all sharing one UninstallContext instance.
            await System.Threading.Tasks.Task.Run(() =>
            {
                Models.ProductInfo productInfo = RegistryHelper.GetProductInfo(Configs.AppInfo.Instance.ProductCode, Configs.AppInfo.Instance.RegistryHive);

                UninstallContext context = new UninstallContext
                {
                    ProductInfo = productInfo
                };
                foreach (var item in this._uninstallActions)
                {
                    item.Invoke(context);
                }
            });
            // Reached only after every step has returned; it switches the bar from holding at 99
            // to finishing.
            this.ProgressDone();
        }

        public void Exit()
        {
            // Shuts down the whole WPF application.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
