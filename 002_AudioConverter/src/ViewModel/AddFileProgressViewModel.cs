/*
 * Drives the add-files progress dialog. The caller fills FilePaths, MainVM and CloseAction
 * before the view loads. LoadedMethod then passes each path to MainVM.AddFileItem one at a time,
 * awaiting each, and updates the bar and file name first. The close and cancel commands set
 * StopSign, which the loop checks before every item, then set Result and invoke CloseAction.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
namespace AudioConverter.ViewModel
{
    public class AddFileProgressViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private double _progressValue;
        /// <summary>
        /// 进度条值
        /// </summary>
        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                RaisePropertyChanged(() => ProgressValue);
            }
        }

        private string _progressText;
        /// <summary>
        /// 进度描述文本
        /// </summary>
        public string ProgressText
        {
            get => _progressText;
            set
            {
                _progressText = value;
                RaisePropertyChanged(() => ProgressText);
            }
        }

        /// <summary>
        /// 传入要添加的文件或者文件夹
        /// </summary>
        public List<string> FilePaths { get; set; } = new List<string>();

        /// <summary>
        /// 是否停止
        /// </summary>
        private bool StopSign { get; set; } = true;

        public MainViewModel MainVM { get; set; }
        public bool Result { get; set; }
        public System.Action CloseAction { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand LoadedCommand { get; set; }

        public AddFileProgressViewModel()
        {
            StopSign = true;
            CloseCommand = new RelayCommand(() =>
            {
                StopSign = true;
                Result = false;
                CloseAction?.Invoke();
            }, false);
            LoadedCommand = new RelayCommand(LoadedMethod, false);
            CancelCommand = new RelayCommand(CancelMethod, false);
        }

        private void CancelMethod()
        {
            Result = false;
            StopSign = true;
            CloseAction?.Invoke();
        }

        private async void LoadedMethod()
        {
            int total = FilePaths.Count;
            int current = 0;
            // StopSign starts true, so only this reset lets the loop run; a close before load
            // keeps it set.
            StopSign = false;
            foreach (var item in FilePaths)
            {
                // A stop takes effect only between items, after the add that is already awaited
                // has finished.
                if (StopSign)
                {
                    break;
                }
                current++;
                // Counts the item now starting, so with 3 paths the second one shows 2 / 3 * 100 ≈
                // 66.7. An empty list never enters the loop, so no division by zero occurs.
                double percent = (double)current / total * 100;
                ProgressValue = percent;
                // Shows only the last path segment; a null path gives an empty text.
                ProgressText = Path.GetFileName(item) ?? "";
                if (MainVM != null)
                {
                    await MainVM.AddFileItem(item, true);
                }
            }
            // A close or cancel has already set Result and closed the dialog.
            if (StopSign)
            {
                return;
            }
            Result = true;
            CloseAction?.Invoke();
        }
    }
}
