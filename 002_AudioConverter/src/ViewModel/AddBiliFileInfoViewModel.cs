/*
 * Lets the user pick videos from the locally cached list that BiliVideoFileInfoHelper returns.
 * Each item's checkbox binds to its IsSelected, and a select-all box covers them all. The counts
 * and visibility flags are computed from BilibiliVideos on every read. So every change to the list
 * or to a selection must be followed by RefreshData, or the bound text goes stale. The confirm
 * button closes the dialog with Result true only when something is selected.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using TorlaVex.Tool.BiliUtils;
using TorlaVex.Tool.Model;
using TorlaVexUI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AudioConverter.ViewModel
{
    public class AddBiliFileInfoViewModel : ViewModelBase, IDialogResultable<bool>
    {
        /// <summary>
        /// 加载状态
        /// </summary>
        private bool isLoading = false;
        public bool IsLoading
        {
            get { return isLoading; }
            set { isLoading = value; RaisePropertyChanged(() => IsLoading); }
        }

        /// <summary>
        /// 文件数量
        /// </summary>
        public string VideosNumber
        {
            // Joins three language strings around the current count; the empty setter only keeps
            // the property writable for bindings.
            get { return $"{CUI.GetLang("Key278")} {BilibiliVideos.Count} {CUI.GetLang("Key279")}{CUI.GetLang("Key280")}"; }
            set { }
        }

        /// <summary>
        /// 选中的数量
        /// </summary>
        public int SelectedVideosNumber
        {
            // Recounts selected items on every read, so it is correct only after a notification
            // from RefreshData.
            get { return BilibiliVideos.Count(x => x.IsSelected); }
            set { }
        }

        /// <summary>
        /// 是否有视频
        /// </summary>
        public bool IsNumberZero
        {
            // Despite the name, this is true when there is at least one video; it shows the list
            // through the visibility converter.
            get { return BilibiliVideos.Count > 0; }
            set { }
        }

        /// <summary>
        /// 是否全选还是多选
        /// </summary>
        private bool isCheckAll = false;
        public bool IsCheckAll
        {
            get { return isCheckAll; }
            set { isCheckAll = value; RaisePropertyChanged(() => IsCheckAll); }
        }


        public ObservableCollection<BilibiliVideoInfo> BilibiliVideos { get; set; } = new ObservableCollection<BilibiliVideoInfo>();

        public bool Result { get; set; }
        public System.Action CloseAction { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand RefreshCommand { get; set; }

        public ICommand CheckAllCommand { get; set; }
        public ICommand MultipleChoiceCommand { get; set; }
        public ICommand LoadedCommand { get; set; }

        public AddBiliFileInfoViewModel()
        {
            CloseCommand = new RelayCommand(() =>
            {
                Result = false;
                CloseAction?.Invoke();
            }, false);
            CancelCommand = new RelayCommand(ConfirmMethod, false);
            LoadedCommand = new RelayCommand(LoadedMethod, false);
            RefreshCommand = new RelayCommand(RefreshMethod, false);
            CheckAllCommand = new RelayCommand(CheckAllMethod, false);
            MultipleChoiceCommand = new RelayCommand<BilibiliVideoInfo>(MultipleChoiceMethod, false);

            // At this point the list is still empty, so the bound text starts from a count of 0.
            RaisePropertyChanged(() => VideosNumber);
            RaisePropertyChanged(() => SelectedVideosNumber);
        }

        /// <summary>
        /// Bound to the confirm button. Result is true only when at least one video is selected: 0
        /// selected gives false, 2 selected gives true.
        /// </summary>
        private void ConfirmMethod()
        {
            Result = true;
            if (SelectedVideosNumber == 0)
            {
                Result = false;
            }
            CloseAction?.Invoke();
        }

        private async void LoadedMethod()
        {
            try
            {
                IsLoading = true;
                var videos = await BiliVideoFileInfoHelper.Instance.GetBiliVideoFileInfos();
                // The list is cleared only after the fetch returns, so a failed fetch leaves the
                // old items in place.
                BilibiliVideos.Clear();
                foreach (var video in videos)
                {
                    BilibiliVideos.Add(video);
                }
                RefreshData();
                IsLoading = false;
            }
            catch (System.Exception)
            {
                // Any failure only hides the loading indicator; no error is shown.
                IsLoading = false;
            }
        }


        /// <summary>
        /// 多选按钮
        /// </summary>
        /// <param name="video"></param>
        private void MultipleChoiceMethod(BilibiliVideoInfo video)
        {
            // Runs after the item checkbox has updated IsSelected. Select-all turns on only for a
            // non-empty list that is fully selected: 3 of 3 gives true, 2 of 3 gives false.
            IsCheckAll = BilibiliVideos.Count > 0 && BilibiliVideos.All(x => x.IsSelected);
            RefreshData();
        }

        /// <summary>
        /// 全部勾选按钮被点击
        /// </summary>
        private void CheckAllMethod()
        {
            // By the time this runs, the two-way binding has already written the new checkbox
            // state to IsCheckAll, so every item copies that state.
            foreach (var item in BilibiliVideos)
            {
                item.IsSelected = IsCheckAll;
            }
            RefreshData();
        }

        /// <summary>
        /// Reloads the list like LoadedMethod; a failed fetch only hides the loading indicator.
        /// </summary>
        private async void RefreshMethod()
        {
            try
            {
                IsLoading = true;
                var videos = await BiliVideoFileInfoHelper.Instance.GetBiliVideoFileInfos();
                BilibiliVideos.Clear();
                foreach (var video in videos)
                {
                    BilibiliVideos.Add(video);
                }
                // The fresh items are all unselected.
                IsCheckAll = false;
                RefreshData();
                // Keeps the loading text up for another 500 ms after the list has been refilled.
                await Task.Delay(500);
                IsLoading = false;
            }
            catch (System.Exception)
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Raises change notifications for the collection and every derived property, because
        /// ObservableCollection changes and item selection do not notify them on their own.
        /// </summary>
        private void RefreshData()
        {
            RaisePropertyChanged(() => BilibiliVideos);
            RaisePropertyChanged(() => VideosNumber);
            RaisePropertyChanged(() => IsNumberZero);
            RaisePropertyChanged(() => SelectedVideosNumber);
            RaisePropertyChanged(() => SelectedVideosNumber);
        }
    }
}
