/*
 * Main-window view model for a desktop audio toolbox. It builds the tool list and the
 * export-format presets, then gathers input files from file dialogs, folder scans and
 * drag-and-drop into AudioProcessTaskCollection. Each added file becomes an AudioProcessTaskModel
 * built from a FileArgs snapshot of the current tool, save-path mode and custom folder. Every
 * start request must first pass VerifyAvailability. It then runs one task through Convert, queues
 * every task on TaskQueue, or hands the whole list to the merge tool in one call. GetSettings
 * turns the selected export item into the SaveSettings each run reads, and ConvertBtnIsEnabled is
 * driven both by the task count and by the queue's running count.
 */
using AudioConverter.Drop;
using AudioConverter.Interface;
using AudioConverter.Model;
using AudioConverter.Until;
using AudioConverter.View;
using AudioConverter.View.Bilibili;
using FFmpegCSharp.Codec;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using TorlaVex.AccountPay;
using TorlaVex.AnalysisReport;
using TorlaVex.AudioClips.Core;
using TorlaVex.Config;
using TorlaVex.Tool.BiliUtils;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Model;
using TorlaVex.Tool.Utils;
using TorlaVexUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Application = System.Windows.Forms.Application;

namespace AudioConverter.ViewModel
{
    /// <summary>
    /// Backs the main window's bindings. The constructor wires the commands, presets, drop handler
    /// and queue in a fixed order, so later members can assume SelectedExportTypeItem,
    /// SelectCurrentTooType and TaskQueue are already set.
    /// </summary>
    public class MainViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region  成员
        public RelayCommand LoginCommand { get; set; }

        public RelayCommand OpenVipCommand { get; set; }

        public RelayCommand OpenCustomCommand { get; set; }

        public RelayCommand OpenAppInfoCommand { get; set; }

        public RelayCommand ComplainCommand { get; set; }

        public RelayCommand AddTaskCommand { get; set; }

        public RelayCommand AddFoldersCommand { get; set; }

        public RelayCommand AddBilibiliFoldersCommand { get; set; }

         

        public RelayCommand DeleteAllTaskCommand { get; set; }

        public RelayCommand<AudioProcessTaskModel> StartSingleTaskCommand { get; set; }

        public RelayCommand StartAllTaskCommand { get; set; }

        public RelayCommand UpdateCustomSavePathCommand { get; set; }

        public RelayCommand<AudioProcessTaskModel> DeleteTaskCommand { get; set; }

        public RelayCommand<AudioProcessTaskModel> OpenSourceFolderCommand { get; set; }

        public RelayCommand OpenKeyCommand { get; set; }
        /// <summary>
        /// Backing field for the selected tool. The setter does more than store it: it can empty
        /// the task list and prepare ID3 tag storage.
        /// </summary>
        private ToolTypeModel _selectcurrentTooType = null;

        /// <summary>
        /// 当前选中的功能工具
        /// </summary>
        public ToolTypeModel SelectCurrentTooType
        {
            get
            {
                return _selectcurrentTooType;
            }

            set
            {
                _selectcurrentTooType = value;

                // Choosing the Bilibili, ID3 or lyric tool empties the task list. Switching
                // between the other tools keeps the queued files. Clearing raises
                // CollectionChanged, which turns the convert button off.
                if (value?.ToolType == ToolTypeEnum.Bilibili || value?.ToolType == ToolTypeEnum.AudioID3 || value?.ToolType == ToolTypeEnum.Lyric)
                {
                    AudioProcessTaskCollection.Clear();
                }

                // The ID3 tool edits tags through SelectedExportTypeItem.AudioInfoID3Item, so an
                // empty AudioInfoItem is created the first time that tool is chosen. Later
                // switches keep the tags the user typed. SelectedExportTypeItem must already be
                // set, which is why the constructor runs SetExportFormat before it assigns the
                // tool.
                if (value.ToolType == ToolTypeEnum.AudioID3)
                {
                    if (SelectedExportTypeItem.AudioInfoID3Item == null)
                    {
                        SelectedExportTypeItem.AudioInfoID3Item = new AudioInfoItem();
                    }

                }
                RaisePropertyChanged("SelectCurrentTooType");
            }
        }
        /// <summary>
        /// Save-path mode for all tasks. Setting it rewrites each queued task's OutPutPath at once
        /// through UpdateSavePath.
        /// </summary>
        private SavePathType _selectSavePathType;

        public SavePathType SelectSavePathType
        {
            get
            {
                return _selectSavePathType;
            }

            set
            {
                _selectSavePathType = value;

                UpdateSavePath(value);

                RaisePropertyChanged("SelectSavePathType");
            }
        }
        /// <summary>
        /// Filled once by InitTool. The position of each entry is its position in the UI, and index
        /// 0 becomes the default tool.
        /// </summary>
        private ObservableCollection<ToolTypeModel> _toolTypeCollection = new ObservableCollection<ToolTypeModel>();

        public ObservableCollection<ToolTypeModel> ToolTypeCollection
        {
            get
            {
                return _toolTypeCollection;
            }

            set
            {
                _toolTypeCollection = value;
            }
        }


        /// <summary>
        /// Export presets built by SetExportFormat. The first preset (MP3) is selected at start.
        /// </summary>
        public ObservableCollection<ExportTypeItem> ExportTypeItemCollection { get; } = new ObservableCollection<ExportTypeItem>();

        public ObservableCollection<LyricItem> LyricItems { get; } = new ObservableCollection<LyricItem>();



        /// <summary>
        /// Target lyric format. SetExportFormat adds a single "Lrc" entry and selects it.
        /// </summary>
        private LyricItem _selectedLyricTransition;

        public LyricItem SelectedLyricTransition
        {
            get
            {
                return _selectedLyricTransition;
            }

            set
            {
                _selectedLyricTransition = value;
                RaisePropertyChanged("SelectedLyricTransition");

            }
        }

        /// <summary>
        /// Source of every value that GetSettings copies: bitrate, channels, sample rate,
        /// extension, encoder name and ID3 tags.
        /// </summary>
        private ExportTypeItem _selectedExportTypeItem;

        public ExportTypeItem SelectedExportTypeItem
        {
            get
            {
                return _selectedExportTypeItem;
            }

            set
            {
                _selectedExportTypeItem = value;
                RaisePropertyChanged("SelectedExportTypeItem");

            }
        }
        /// <summary>
        /// The default custom folder sits under the user's local application data folder, in a
        /// subfolder named after AccountConfig.AppName.
        /// </summary>
        private string _customSavePath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AccountConfig.AppName);

        public string CustomSavePath
        {
            get
            {
                // Every read creates the folder if it is missing, so reading the property has a
                // side effect. AddFileItem, AddBiliFiles and UpdateSavePath all read it, and a
                // chosen folder that was later deleted is recreated by the next read.
                if (!System.IO.Directory.Exists(_customSavePath))
                {
                    System.IO.Directory.CreateDirectory(_customSavePath);   
                }

                return _customSavePath;
            }

            set
            {
                _customSavePath = value;
                RaisePropertyChanged("CustomSavePath");
            }
        }
        /// <summary>
        /// The task list shown in the UI. The constructor hooks CollectionChanged so the convert
        /// button follows whether the list is empty.
        /// </summary>
        private ObservableCollection<AudioProcessTaskModel> _audioProcessTaskCollection = new ObservableCollection<AudioProcessTaskModel>();

        public ObservableCollection<AudioProcessTaskModel> AudioProcessTaskCollection
        {
            get
            {
                return _audioProcessTaskCollection;
            }

            set
            {
                _audioProcessTaskCollection = value;
            }
        }

        /// <summary>
        /// Created in the constructor with between 1 and 5 workers. StartAllTask fills it and the
        /// Monitor event reports on it.
        /// </summary>
        public TaskQueue TaskQueue { get; set; }

        /// <summary>
        /// OpenKeyMethod opens the developer window only once this value is above 5. This class
        /// only reads it and never changes it from 0.
        /// </summary>
        public int ClickNum { get; set; } = 0;

        #region 分割视图属性

        /// <summary>
        /// Holds the begin and end times for the segmentation tool. GetSettings copies them, and
        /// both start commands reject an end earlier than the begin.
        /// </summary>
        public SegmentationViewModel SegmentationViewModel { get; set; } = new SegmentationViewModel();
        #endregion

        #region 压缩视图属性
        /// <summary>
        /// Holds the level that GetSettings copies when the compression tool is active.
        /// </summary>
        public CompressionViewModel CompressionViewModel { get; set; } = new CompressionViewModel();

        #endregion

        /// <summary>
        /// Written by two handlers: the task-list handler turns it on when the list is non-empty,
        /// and the queue monitor turns it off while tasks run. Whichever handler fires last wins.
        /// </summary>
        private bool _convertBtnIsEnabled = false;
        public bool ConvertBtnIsEnabled
        {
            get
            {
                return _convertBtnIsEnabled;
            }

            set
            {
                _convertBtnIsEnabled = value;
                RaisePropertyChanged("ConvertBtnIsEnabled");
            }
        }
        #endregion

        #region 函数
        /// <summary>
        /// Used here only for its extension lists. SetFileFilterStr fills SupportedExtensionsAll,
        /// which AllowedExtensions and IsExtensionSupported read for every tool except ID3 and
        /// lyric.
        /// </summary>
        TorlaVex.AudioClips.Core.FFmpegAudioHelper fFmpeg = new TorlaVex.AudioClips.Core.FFmpegAudioHelper();
        /// <summary>
        /// The order matters. InitTool must fill the tool list before index 0 is selected.
        /// SetExportFormat must set SelectedExportTypeItem before the tool setter may touch it. The
        /// save mode is set while the task list is still empty, so UpdateSavePath has nothing to
        /// change. The drop registration needs Application.Current.MainWindow to exist already.
        /// </summary>
        public MainViewModel()
        {
            // The second argument is MvvmLight's keepTargetAlive flag, and every command here
            // passes false.
            OpenVipCommand = new RelayCommand(OpenVip, false);
            LoginCommand = new RelayCommand(LoginIn, false);
            OpenCustomCommand = new RelayCommand(ShowCustomService, false);
            OpenAppInfoCommand = new RelayCommand(ShowAppInfo, false);
            ComplainCommand = new RelayCommand(OpenComplain, false);
            AddTaskCommand = new RelayCommand(AddTask, false);

            AddFoldersCommand = new RelayCommand(AddFolders, false);
            DeleteAllTaskCommand = new RelayCommand(DeleteAllTask, false);
            UpdateCustomSavePathCommand = new RelayCommand(UpdateCustomSavePath, false);
            DeleteTaskCommand = new RelayCommand<AudioProcessTaskModel>(DeleteTask, false);
            OpenSourceFolderCommand = new RelayCommand<AudioProcessTaskModel>(OpenSourceFolder, false);
            StartSingleTaskCommand = new RelayCommand<AudioProcessTaskModel>(StartSingleTask, false);
            StartAllTaskCommand = new RelayCommand(StartAllTask, false);
            InitTool();
            SetExportFormat();
            SelectCurrentTooType = ToolTypeCollection[0];
            SelectSavePathType = SavePathType.SourceAudioFolder;

            // Hooks drag-and-drop on the main window. Dropped files arrive in UACDroper_Drop.
            r_uacDroper.Register(System.Windows.Application.Current.MainWindow);
            r_uacDroper.Drop += UACDroper_Drop;
            TaskQueue = new TaskQueue();
            // At most five queued conversions run at the same time, and StartAllTask's action
            // blocks one worker per file.
            TaskQueue.MaxThreadCount = 5;
            TaskQueue.MinThreadCount = 1;
            // Removing the handler before adding it leaves exactly one subscription even if this
            // code runs twice on the same instance. On a new instance the removal does nothing.
            TaskQueue.Monitor -= taskQueue_Monitor;
            TaskQueue.Monitor += taskQueue_Monitor;

            AudioProcessTaskCollection.CollectionChanged -= AudioProcessTaskCollection_CollectionChanged;
            AudioProcessTaskCollection.CollectionChanged += AudioProcessTaskCollection_CollectionChanged;
            OpenKeyCommand = new RelayCommand(OpenKeyMethod, false);
            AddBilibiliFoldersCommand = new RelayCommand(AddBiliFolders, false);
            SetFileFilterStr();
        }

        private void ToolTypeCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the Bilibili file picker in the "Main" dialog host and waits for its bool result.
        /// On true, it takes the videos marked IsSelected from the shared BiliVideoFileInfoHelper
        /// list and adds them through AddBiliFiles. A cancelled dialog or an empty selection adds
        /// nothing.
        /// </summary>
        private async void AddBiliFolders()
        {
            bool isSucceed = await Dialog.Show<AddBiliFileInfoView>("Main").GetResultAsync<bool>();
            if (isSucceed)
            {
                List<BilibiliVideoInfo> selectedVideos = BiliVideoFileInfoHelper.Instance.VideoInfos.Where(v=>v.IsSelected==true).ToList();

                if (selectedVideos.Count > 0)
                {
                    AddBiliFiles(selectedVideos);
                }
            }
        }

        

         

        /// <summary>
        /// Opens the developer window only when ClickNum is 6 or more. Otherwise the command does
        /// nothing.
        /// </summary>
        private void OpenKeyMethod()
        {
            if (ClickNum > 5)
            {
                Torlavex.AppBase.AppManager.Current.OpenDevWindow();
            }

        }

       

        /// <summary>
        /// Runs after every add, remove or clear. For example, Clear sets the flag to false, and
        /// the next single Add sets it back to true.
        /// </summary>
        private void AudioProcessTaskCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var list = sender as ObservableCollection<AudioProcessTaskModel>;

            if (list.Count > 0)
            {
                ConvertBtnIsEnabled = true;
            }
            else
            {
                ConvertBtnIsEnabled = false;
            }
        }

        /// <summary>
        /// In SourceAudioFolder mode each task writes next to its own source (OutPutPath =
        /// SourceFolder). In Custome mode every task gets CustomSavePath, and reading it may create
        /// that folder. Any other enum value leaves the paths as they are. It is called from the
        /// SelectSavePathType setter, from UpdateCustomSavePath and again by Convert before each
        /// run.
        /// </summary>
        public void UpdateSavePath(SavePathType savePathType)
        {
            switch (savePathType)
            {
                case SavePathType.SourceAudioFolder:
                    foreach (AudioProcessTaskModel item in AudioProcessTaskCollection)
                    {
                        item.OutPutPath = item.SourceFolder;
                    }
                    break;
                case SavePathType.Custome:
                    foreach (AudioProcessTaskModel item in AudioProcessTaskCollection)
                    {
                        item.OutPutPath = CustomSavePath;
                    }
                    break;
            }


        }

        /// <summary>
        /// Uses a WinForms folder picker and acts only on OK. It pushes the new folder to every
        /// task through UpdateSavePath(Custome). Convert reapplies SelectSavePathType before each
        /// run, so the selected mode decides the output folder at run time.
        /// </summary>
        private void UpdateCustomSavePath()
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    CustomSavePath = folderBrowserDialog.SelectedPath;

                    UpdateSavePath(SavePathType.Custome);
                }
            }
        }

        /// <summary>
        /// Clearing raises CollectionChanged, which turns the convert button off.
        /// </summary>
        private void DeleteAllTask()
        {
            AudioProcessTaskCollection.Clear();
        }

        private void DeleteTask(AudioProcessTaskModel model)
        {
            AudioProcessTaskCollection.Remove(model);
        }

        /// <summary>
        /// Starts Explorer with "/select," so the folder opens with the file highlighted. The path
        /// is quoted so names with spaces stay one argument. Under the Bilibili tool it highlights
        /// the video's AudioFilePath instead of the task's source path.
        /// </summary>
        private void OpenSourceFolder(AudioProcessTaskModel model)
        {
            string args = " /select, \"" + model.SourceFilePath + "\"";

            if (SelectCurrentTooType.ToolType == ToolTypeEnum.Bilibili)
            {
                args = " /select, \""+model.BilibiliVideo.AudioFilePath+"\"";
            }

            ProcessStartInfo processStartInfo = new ProcessStartInfo()
            {
                Arguments = args,
                FileName = "explorer.exe"

            };

            Process.Start(processStartInfo);
        }


        /// <summary>
        /// Builds the extension list and the three dialog filter strings. It runs once, at the end
        /// of the constructor, so the filters are null until then.
        /// </summary>
        private void SetFileFilterStr()
        {

            // When this PayHelper flag is true, r_unlockExts is added to the base extensions. The
            // flag is read only here, so a later change does not rebuild the filters.
            if (PayHelper.Instance.FileFormat_251021)
            {
                var exts = fFmpeg.SupportedExtensions.ToList();
                exts.AddRange(fFmpeg.r_unlockExts);
                fFmpeg.SupportedExtensionsAll = exts.ToArray();
            }
            else
            {
                fFmpeg.SupportedExtensionsAll = fFmpeg.SupportedExtensions;
            }

            // 单一所有支持的格式
            string allSupportedFilter = "All Support|" + string.Join(";", fFmpeg.SupportedExtensionsAll.Select(p => $"*{p}"));

            // 单一格式
            string singleFormatFilters = string.Join("|", fFmpeg.SupportedExtensionsAll.Select(p => $"{p.TrimStart('.').ToUpper()}|*{p}")) + "|ALL File|*.*";

            // The dialog filter format is alternating "label|pattern" pairs. For example, the
            // extensions .mp3 and .wav give "All Support|*.mp3;*.wav|MP3|*.mp3|WAV|*.wav|ALL
            // File|*.*", so the first entry, the default one, shows every supported type.
            FileFilterStr = allSupportedFilter + "|" + singleFormatFilters;

            // Filter used by AddTask for the ID3 tool. It lists only audio extensions and adds a
            // match-all entry.
            AudioFileFilterStr = "Audio Files|" + string.Join(";", fFmpeg.AudioExtensions.Select(p => $"*{p}")) + "|ALL File|*.*";

            // Filter used by AddTask for the lyric tool. Unlike the other two, it has no match-all
            // entry.
            LyricFileFilterStr = "Audio Files|" + string.Join(";", fFmpeg.LyricExtensions.Select(p => $"*{p}"));
        }
        public string FileFilterStr { get; private set; }
        public string AudioFileFilterStr { get; private set; }

        public string LyricFileFilterStr { get; private set; }

        /// <summary>
        /// Picks the extension list that the folder scan filters on. It chooses the list for the
        /// same tool as the dialog filter in AddTask and the check in IsExtensionSupported.
        /// </summary>
        private string[] AllowedExtensions()
        {
            switch (SelectCurrentTooType.ToolType)
            {
                case ToolTypeEnum.AudioID3:

                    return fFmpeg.AudioExtensions;
                case ToolTypeEnum.Lyric:
                    return fFmpeg.LyricExtensions;
                default:
                    return fFmpeg.SupportedExtensionsAll;
            }
        }





        /// <summary>
        /// Under the Bilibili tool the normal file dialog is skipped and the Bilibili picker opens
        /// instead.
        /// </summary>
        private async void AddTask()
        {
            if (SelectCurrentTooType.ToolType == ToolTypeEnum.Bilibili)
            {
                AddBiliFolders();
                return;
            }

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Multiselect = true;
    
            // The filter matches the current tool: audio files for ID3, lyric files for lyrics,
            // and the full list for everything else.
            switch (SelectCurrentTooType.ToolType)
            {
                case ToolTypeEnum.AudioID3:
                    ofd.Filter = AudioFileFilterStr;
                    break;
                case ToolTypeEnum.Lyric:
                    ofd.Filter = LyricFileFilterStr;
                    break;
                default:
                    ofd.Filter = FileFilterStr;
                    break;
            }


            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Two or more files go through the progress dialog, which calls back into this
                // view model. A single file goes straight to AddFileItem, which shows its own
                // message if it fails.
                if (ofd.FileNames.Length > 1)
                {
                    await ShowAddFileProgressView(ofd.FileNames.ToList());
                }
                else
                {
                    await AddFileItem(ofd.FileName);
                }
            }
        }

        /// <summary>
        /// Adds the supported files found directly in one folder. Subfolders are not searched, and
        /// extensions match without regard to case.
        /// </summary>
        private async void AddFolders()
        {
            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.Description = CUI.GetLang("Key293");
                folderBrowserDialog.ShowNewFolderButton = false;

                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var selectedFolderPath = folderBrowserDialog.SelectedPath;

                    // The allowed list is read on the UI thread before the background scan,
                    // because it depends on SelectCurrentTooType.
                    var allowedExtensions = AllowedExtensions();

                    // The scan runs on the thread pool so that a large folder does not freeze the
                    // window. The await returns to the UI thread before the dialogs are shown.
                    var files = await Task.Run(() =>
                    {
                        var result = Directory.EnumerateFiles(selectedFolderPath, "*", SearchOption.TopDirectoryOnly)
                      .Where(f => allowedExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase))
                      .ToArray();

                        return result;
                    });


                    // A folder with 100 or more matching files is refused as a whole with a
                    // message. For example, 120 matching mp3 files add nothing, while 99 go
                    // through the progress dialog.
                    if (files.Length >= 100)
                    {
                        CUI.ShowMessageBox(CUI.GetLang("Key299") ?? "");
                        return;
                    }

                    // No matching files only shows a message, and the task list is left unchanged.
                    if (files.Length == 0)
                    {
                        CUI.ShowMessageBox(CUI.GetLang("Key300") ?? "");

                    }
                    else
                    {
                        await ShowAddFileProgressView(files.ToList());
                    }

                }
            }
        }

        /// <summary>
        /// Returns at once for a null or empty list. Otherwise it passes the paths and this view
        /// model (as MainVM) to the progress dialog in the "Main" host and waits until it closes.
        /// Its bool result is ignored, and any exception is shown as an error box.
        /// </summary>
        private async Task ShowAddFileProgressView(List<string> files)
        {
            try
            {
                if (files == null || files.Count == 0)
                {
                    return;
                }
               
                AddFileProgressView addFileProgressView = new AddFileProgressView(new AddFileProgressViewModel() { FilePaths = files,MainVM = this });
                await Dialog.Show(addFileProgressView, "Main").GetResultAsync<bool>();
            }
            catch (Exception ex)
            {
                CUI.ShowErrorMessageBox(ex.Message);
            }
          

        }

        /// <summary>
        /// The extension is expected with its dot, as Path.GetExtension returns it. Case is
        /// ignored, so ".MP3" matches ".mp3".
        /// </summary>
        private bool IsExtensionSupported(ToolTypeEnum toolType, string extension)
        {
            switch (toolType)
            {
                case ToolTypeEnum.AudioID3:
                    return fFmpeg.AudioExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase);
                case ToolTypeEnum.Lyric:
                    return fFmpeg.LyricExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase);
                default:
                    return fFmpeg.SupportedExtensionsAll.Contains(extension, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="file">文件</param>
        /// <param name="isTip">是否提示</param>
        /// <returns></returns>
        public async Task<bool> AddFileItem(string file, bool isTip = true)
        {

            // Returns true only when the model reports success and has been added. An unsupported
            // extension always shows a message and returns false, whatever isTip is.
            var extension = Path.GetExtension(file);

            if (!IsExtensionSupported(SelectCurrentTooType.ToolType, extension))
            {
                CUI.ShowMessageBox(CUI.GetLang("NotSupported") + extension + CUI.GetLang("format"));
                return false;
            }

            try
            {
                // Takes a snapshot of the tool, the save mode and the custom folder at the moment
                // of adding. Reading CustomSavePath here may create that folder.
                FileArgs fileArgs = new FileArgs()
                {
                    AudioToolType = SelectCurrentTooType.ToolType,
                    SourcePath = file,
                    SavePathType = SelectSavePathType,
                    CustomPath = CustomSavePath
                };

                // The model tells whether the file was usable through the out flag, rather than by
                // throwing.
                AudioProcessTaskModel model = new AudioProcessTaskModel(fileArgs, out var isSucceed);
                if (isSucceed)
                {
                    AnalysisReportHelper.Report_AddFile(extension, "成功", "", "");
                    // The add runs on the UI thread at Render priority, because the bound list and
                    // the button handler respond to CollectionChanged. Invoke blocks the caller
                    // until the add has finished.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        AudioProcessTaskCollection.Add(model);
                    }, DispatcherPriority.Render);

                    // Waits 100 ms after each successful add. Callers that add files one by one
                    // therefore take at least n × 100 ms, for example 5 seconds for 50 files.
                    await Task.Delay(100);

                    return isSucceed;
                }
                else if (isTip)
                {
                    // Runs only when isTip is true. An invalid file with isTip false falls through
                    // to return false without a report or a message.
                    AnalysisReportHelper.Report_AddFile(extension, "失败", "无效音频", "");
                    CUI.ShowErrorMessageBox(Path.GetFileName(file) + CUI.GetLang("Key294") + "！");
                    return isSucceed;
                }
            }
            catch (Exception ex)
            {
                // An exception is reported and shown even when isTip is false, and the method then
                // returns false.
                AnalysisReportHelper.Report_AddFile(extension, "异常", "", ex.Message);
                CUI.ShowMessageBox(Path.GetFileName(file) + CUI.GetLang("Key294") + "！");
            }

            return false;
        }



        /// <summary>
        /// 添加哔哩哔哩视频文件
        /// </summary>
        /// <param name="files">音频文件</param> 
        /// <param name="isTip">是否提示</param>
        public void AddBiliFiles(List<BilibiliVideoInfo> files, bool isTip = true)
        {

            // Adds each selected Bilibili video by its AudioFilePath_Copy. A rejected or failing
            // file is skipped and the loop goes on to the next one.
            foreach (BilibiliVideoInfo info in files)
            {
                var extension = Path.GetExtension(info.AudioFilePath_Copy);

                // The extension is searched for as a substring of the whole filter string. For
                // example, ".mp3" passes because the text contains "*.mp3".
                if (!FileFilterStr.Contains(extension))
                {
                    CUI.ShowMessageBox(CUI.GetLang("NotSupported") + extension + CUI.GetLang("format"));
                    continue;
                }

                try
                {
                    FileArgs fileArgs = new FileArgs()
                    {
                        AudioToolType = SelectCurrentTooType.ToolType,
                        SourcePath = info.AudioFilePath_Copy,
                        SavePathType = SelectSavePathType,
                        CustomPath = CustomSavePath
                    };

                    AudioProcessTaskModel model = new AudioProcessTaskModel(fileArgs, out var isSucceed);
                    if (isSucceed)
                    {
                        // Under the Bilibili tool the model also keeps the tool type and the video
                        // info. OpenSourceFolder uses that info to find the file to highlight.
                        if (fileArgs.AudioToolType == ToolTypeEnum.Bilibili)
                        {
                            model.AudioToolType = fileArgs.AudioToolType;
                            model.BilibiliVideo = info;
                        }

                        AnalysisReportHelper.Report_AddFile(extension, "成功", "", "");
                        // Adds to the collection directly, without going through the Dispatcher.
                        // Its caller, AddBiliFolders, resumes on the UI thread after its awaited
                        // dialog.
                        AudioProcessTaskCollection.Add(model);
                    }
                    else if (isTip)
                    {
                        AnalysisReportHelper.Report_AddFile(extension, "失败", "无效音频", "");
                        CUI.ShowErrorMessageBox(Path.GetFileName(info.AudioFilePath_Copy) + CUI.GetLang("Key294") + "！");
                    }
                }
                catch (Exception ex)
                {
                    AnalysisReportHelper.Report_AddFile(extension, "异常", "", ex.Message);
                    CUI.ShowMessageBox(Path.GetFileName(info.AudioFilePath_Copy) + CUI.GetLang("Key294") + "！");
                }
            }
        }

        /// <summary>
        /// Turns the convert button off while the queue reports any running task, and back on when
        /// the count reaches zero.
        /// </summary>
        private void taskQueue_Monitor(object sender, EventArgs e)
        {
            TaskQueue taskQueue = sender as TaskQueue;

            if (taskQueue.CurrentTaskCount != 0)
            {
                ConvertBtnIsEnabled = false;
            }
            else
            {
                ConvertBtnIsEnabled = true;
            }
        }

       

        /// <summary>
        /// Builds a fresh SaveSettings from the selected export item for each run. A value of 0 for
        /// channels or sample rate becomes null. With the MP3 defaults this gives BitRate 320000,
        /// null channels, null sample rate, extension ".mp3" and encoder "libmp3lame".
        /// </summary>
        public SaveSettings GetSettings()
        {
            SaveSettings settings = new SaveSettings
            {
                BitRate = SelectedExportTypeItem.SelectedQualityItem.Value,
            };

            // 0 is the "same as source" entry that SetExportFormat puts first in each channel
            // list, so null here means the source channel count is kept.
            if (SelectedExportTypeItem.SelectedChannelItem.Value == 0)
            {
                settings.Channels = null;
            }
            else
            {
                settings.Channels = SelectedExportTypeItem.SelectedChannelItem.Value;
            }

            if (SelectedExportTypeItem.SelectedSampleRateItem.Value == 0)
            {
                settings.SampleRate = null;
            }
            else
            {
                settings.SampleRate = SelectedExportTypeItem.SelectedSampleRateItem.Value;
            }

            // The extension is passed in lower case, and the encoder name is copied unchanged.
            settings.OutPutExtension = SelectedExportTypeItem.Extension.ToLower();
            settings.BiliM4sToFormat = SelectedExportTypeItem.BiliM4sToFormat;

            // Only the segmentation tool copies the begin and end times, and only the compression
            // tool copies the level below.
            if (SelectCurrentTooType.ToolType == ToolTypeEnum.AudioSegmentation)
            {
                settings.SegmentationSetting.SelectedBeginTime = SegmentationViewModel.SelectedBeginTime;
                settings.SegmentationSetting.SelectedEndTime = SegmentationViewModel.SelectedEndTime;
            }

            if (SelectCurrentTooType.ToolType == ToolTypeEnum.AudioCompression)
            {
                settings.CompressionLevel = CompressionViewModel.CompressionLevel;
            }

            // The ID3 tool discards everything set above and returns a new SaveSettings that
            // carries only the tag values.
            if (SelectCurrentTooType.ToolType == ToolTypeEnum.AudioID3)
            {
                settings = new SaveSettings();

                settings.AudioInfoID3Item = SelectedExportTypeItem.AudioInfoID3Item;
            }

            return settings;
        }

        /// <summary>
        /// 执行单个任务
        /// </summary>
        /// <param name="model"></param>
        public async Task<bool> ExecuteSingleTask(AudioProcessTaskModel model)
        {
            // Settings are read when the task actually starts, not when it was queued. Changing
            // export options while queued tasks wait therefore affects the tasks that have not yet
            // started.
            var extension = System.IO.Path.GetExtension(model.SourceFilePath);
            var settings = GetSettings();

            try
            {
                // The processor is chosen by the tool selected now. An exception is reported and
                // turned into false instead of being thrown.
                var toolUsage = ToolUsageFactory.GetToolUsage(SelectCurrentTooType.ToolType);

                bool isSucceed = await toolUsage.StartProcess(model, settings);

                // The report uses the tool's display text, the source and target extensions, and a
                // success or failure label.
                AnalysisReportHelper.Report_ConvertFile(SelectCurrentTooType.ToolTypeDec, extension, settings.OutPutExtension, isSucceed ? "成功" : "失败", "", "");

                return isSucceed;
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertFile(SelectCurrentTooType.ToolTypeDec, extension, settings.OutPutExtension, "异常", "", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Merges every task in the list through a single StartProcess call. One result is shared:
        /// every item ends as Succeeded or Failed together.
        /// </summary>
        public async Task<bool> ExecuteAudioMergeTask()
        {


            var settings = GetSettings();

            try
            {

                // Progress and status are changed on the UI thread. The items are started with the
                // same progress values that Convert uses for a single task.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var item in AudioProcessTaskCollection)
                    {
                        item.DisplayStatus = TaskState.Working;
                        item._pvc.SetStepValue(99, 2000);
                        item._pvc.Start();
                    }
                });

                var toolUsage = ToolUsageFactory.GetToolUsage(ToolTypeEnum.AudioMerge);

                var isSucceed = await toolUsage.StartProcess(AudioProcessTaskCollection.ToList(), settings);

                // After the merge finishes, every item's progress is completed and all of them get
                // the one shared result.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var item in AudioProcessTaskCollection)
                    {
                        item._pvc.Done();
                        item.DisplayStatus = isSucceed ? TaskState.Succeed : TaskState.Failed;
                    }
                });

                

                AnalysisReportHelper.Report_ConvertFile(SelectCurrentTooType.ToolTypeDec, "", settings.OutPutExtension, isSucceed ? "成功" : "失败", "", "");

                return isSucceed;
            }
            catch (Exception ex)
            {
                AnalysisReportHelper.Report_ConvertFile(SelectCurrentTooType.ToolTypeDec, "", settings.OutPutExtension, "异常", "", ex.Message);
                return false;
            }
        }


        /// <summary>
        /// The click is reported before any check. When VerifyAvailability fails, the purchase view
        /// opens and the queue is cleared. Under segmentation, an end earlier than the begin is
        /// refused. Otherwise Convert starts, and its Task is not awaited.
        /// </summary>
        private void StartSingleTask(AudioProcessTaskModel model)
        {
            AnalysisReportHelper.Report_ClickTransition("单个转换");

            if (!VerifyAvailability())
            {
                PayHelper.Instance.ShowVipView("单个转换", "Main");

                // Clears the queue so that work still waiting does not run once a check has
                // failed.
                TaskQueue.Clear();

            }
            else
            {
                if (SelectCurrentTooType.ToolType == ToolTypeEnum.AudioSegmentation)
                {
                    if (SegmentationViewModel.SelectedEndTime < SegmentationViewModel.SelectedBeginTime)
                    {
                        CUI.ShowErrorMessageBox(CUI.GetLang("Key295") + "！");
                        return;
                    }
                }

                Convert(model);

            }
        }

        /// <summary>
        /// The Working status and the save-path refresh run on the caller's thread. The conversion
        /// itself runs on the thread pool, and only the progress and the final status go through
        /// the Dispatcher. The returned Task completes after the final status has been set.
        /// </summary>
        public Task Convert(AudioProcessTaskModel model)
        {
            model.DisplayStatus = TaskState.Working;

            // Reapplies the selected save mode to every task before the run, so each task's
            // OutPutPath matches the current mode even if it changed after the file was added.
            UpdateSavePath(SelectSavePathType);

            return Task.Run(async () =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    model._pvc.SetStepValue(99, 2000);

                    model._pvc.Start();
                });

                bool isSucceed = await ExecuteSingleTask(model);

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    model._pvc.Done();

                    model.DisplayStatus = isSucceed ? TaskState.Succeed : TaskState.Failed;
                });

            });

           
        }

        /// <summary>
        /// Passes the same availability and segmentation checks as a single start, but they run
        /// once per click, not once per file.
        /// </summary>
        private void StartAllTask()
        {
            AnalysisReportHelper.Report_ClickTransition("全部转换");
            if (!VerifyAvailability())
            {
                PayHelper.Instance.ShowVipView("全部转换", "Main");
                TaskQueue.Clear();

            }
            else
            {
                if (SelectCurrentTooType.ToolType == ToolTypeEnum.AudioSegmentation)
                {
                    if (SegmentationViewModel.SelectedEndTime < SegmentationViewModel.SelectedBeginTime)
                    {
                        CUI.ShowErrorMessageBox(CUI.GetLang("Key295") + "！");
                        return;
                    }
                }

                // The merge tool runs a single merge on the thread pool instead of queuing each
                // file. The Task is not awaited, so this method returns at once.
                if (SelectCurrentTooType.ToolType == ToolTypeEnum.AudioMerge)
                {
                    Task.Run(async () =>
                    {
                        await ExecuteAudioMergeTask();
                    });

                    return;
                }

                // Every item in the list is queued, whatever its current DisplayStatus. The loop
                // variable is a fresh variable on each pass, so each queued action converts its
                // own item.
                foreach (AudioProcessTaskModel item in AudioProcessTaskCollection)
                {

                    TaskQueue.Add(new TaskAction((p) =>
                    {
                        // Holds the queue's worker until the conversion ends, so at most MaxThreadCount run at once.
                        Convert(item).Wait();

                    }), 0);
                }

            }
        }

        /// <summary>
        /// 验证可用性
        /// </summary>
        /// <returns></returns>
        public bool VerifyAvailability()
        {
            // Under the ID3 tool, a run is refused with a warning when the title, artist,
            // collection, time and genre are all empty. This check comes before the VIP check, so
            // it applies to VIP users as well.
            if (SelectedExportTypeItem.AudioInfoID3Item != null && SelectCurrentTooType.ToolType == ToolTypeEnum.AudioID3)
            {
                if (string.IsNullOrEmpty(SelectedExportTypeItem.AudioInfoID3Item.Title)
                    && string.IsNullOrEmpty(SelectedExportTypeItem.AudioInfoID3Item.Artist)
                    && string.IsNullOrEmpty(SelectedExportTypeItem.AudioInfoID3Item.Collection)
                    && string.IsNullOrEmpty(SelectedExportTypeItem.AudioInfoID3Item.Time)
                    && string.IsNullOrEmpty(SelectedExportTypeItem.AudioInfoID3Item.Genre))
                {
                    CUI.ShowWarningMessageBox(CUI.GetLang("Key296") + "！");

                    return false;
                }
            }

            // A VIP user is always allowed. A non-VIP user is allowed only on the two store
            // publish channels, and only while ConvertTimes is below 3.
            if (!AccountHelper.Instance.IsVip)
            {
                if (AccountConfig.PackageChanne == Torlavex.Models.App.PublishPlatform.应用商店 ||
                AccountConfig.PackageChanne == Torlavex.Models.App.PublishPlatform.微软应用商店)
                {
                    // Each allowed free run increases the stored count. The counts 0, 1 and 2
                    // pass, giving three free runs, and the fourth call returns false. A "convert
                    // all" click counts once, however many files it holds.
                    if (SettingConfig.ConvertTimes < 3)
                    {
                        SettingConfig.ConvertTimes += 1;

                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }




        /// <summary>
        /// Reports the click, then opens the purchase view in the "Main" host with the main-screen
        /// label as its source.
        /// </summary>
        private void OpenVip()
        {
            AnalysisReportHelper.Report_ClickOpenVip();
            PayHelper.Instance.ShowVipView("主界面", "Main");
        }


        /// <summary>
        /// If the user is logged in, the user info view opens; otherwise the login flow is awaited.
        /// </summary>
        private async void LoginIn()
        {
            if (Torlavex.AppBase.AppManager.Current.Account.IsLogin)
            {
                AccountHelper.Instance.ShowUserInfoView();
            }
            else
            {
                await AccountHelper.Instance.Login();
            }

        }

        /// <summary>
        /// Shows the window modally, owned by and centred on the main window, with no taskbar
        /// entry. ShowCustomService and OpenComplain follow the same pattern.
        /// </summary>
        private void ShowAppInfo()
        {
            AppInfoWIndow aboutWin = new AppInfoWIndow()
            {
                ShowInTaskbar = false,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            };
            aboutWin.ShowDialog();
        }

        private void ShowCustomService()
        {
            CustomServiceView customServiceView = new CustomServiceView()
            {
                ShowInTaskbar = false,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            };
            customServiceView.ShowDialog();
        }

        private void OpenComplain()
        {
            ComplainWindow complainWindow = new ComplainWindow(){
                ShowInTaskbar = false,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            };

            complainWindow.ShowDialog();
        }

       

        /// <summary>
        /// 初始化工具
        /// </summary>
        public void InitTool()
        {
            // The order of these adds is the order of the tool list, and the first entry (format
            // conversion) is the default selection. Each entry pairs a normal image with a
            // selected image and a localised label.
            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频格式转换2@2x.png"),
                CheckToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频格式转换@2x.png"),
                ToolType = ToolTypeEnum.AudioCovertFormat,
                ToolTypeDec = CUI.GetLang("AudiFormatConversion")
            });

            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频分割2@2x.png"),
                CheckToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频分割@2x.png"),
                ToolType = ToolTypeEnum.AudioSegmentation,
                ToolTypeDec = CUI.GetLang("AudioSegmentation")
            });

            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频合并2@2x.png"),
                CheckToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频合并@2x.png"),
                ToolType = ToolTypeEnum.AudioMerge,
                ToolTypeDec = CUI.GetLang("AudioMerge")
            });

            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频压缩2@2x.png"),
                CheckToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/音频压缩@2x.png"),
                ToolType = ToolTypeEnum.AudioCompression,
                ToolTypeDec = CUI.GetLang("AudioCompression")
            });

            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/视频转音频2@2x.png"),
                CheckToolImage = ImageSourceHelper.GetBitImageSource("pack://application:,,,/AudioConverter;component/Resource/Img/视频转音频@2x.png"),
                ToolType = ToolTypeEnum.VideoToAudio,
                ToolTypeDec = CUI.GetLang("VideoToAudio"),
            });

            // The last three tools take vector images from application resources instead of pack
            // URIs. FindResource throws if either key is missing.
            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = (System.Windows.Media.DrawingImage)System.Windows.Application.Current.FindResource("NoBiliSelect_DrawingImage_SVG"),
                CheckToolImage = (System.Windows.Media.DrawingImage)System.Windows.Application.Current.FindResource("BiliSelect_DrawingImage_SVG"),
                ToolType = ToolTypeEnum.Bilibili,
                ToolTypeDec = CUI.GetLang("biliVideo"),
            });

            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = (System.Windows.Media.DrawingImage)System.Windows.Application.Current.FindResource("AudioID3DrawingImage_SVG"),
                CheckToolImage = (System.Windows.Media.DrawingImage)System.Windows.Application.Current.FindResource("SelectAudioID3DrawingImage_SVG"),
                ToolType = ToolTypeEnum.AudioID3,
                ToolTypeDec = CUI.GetLang("Key292")
            });

            ToolTypeCollection.Add(new ToolTypeModel
            {
                ToolImage = (System.Windows.Media.DrawingImage)System.Windows.Application.Current.FindResource("LyricDrawingImage_SVG"),
                CheckToolImage = (System.Windows.Media.DrawingImage)System.Windows.Application.Current.FindResource("SelectLyricDrawingImage_SVG"),
                ToolType = ToolTypeEnum.Lyric,
                ToolTypeDec = CUI.GetLang("Key297")
            });

        }


        /// <summary>
        /// Every format follows the same rules. A "same as source" entry with value 0 is first in
        /// the sample-rate and channel lists and is selected. The last, highest quality entry is
        /// selected by default. BiliM4sToFormat holds the FFmpeg encoder name that GetSettings
        /// passes on.
        /// </summary>
        private void SetExportFormat()
        {
            #region Mp3配置

            ExportTypeItem mp3 = new ExportTypeItem("MP3", ".mp3");
            mp3.BiliM4sToFormat = "libmp3lame";
            // The value 0 becomes null in GetSettings, which keeps the source value.
            mp3.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("8000HZ", 8000));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("11025HZ", 11025));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("12000HZ", 12000));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("16000HZ", 16000));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("22050HZ", 22050));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("24000HZ", 24000));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("32000HZ", 32000));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            mp3.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            mp3.SelectedSampleRateItem = mp3.SampleRateItemCollection.FirstOrDefault();

            mp3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            mp3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            mp3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            mp3.SelectedChannelItem = mp3.ChannelItemCollection.FirstOrDefault();

            // Quality values are in bits per second, so the "8kbps" entry holds 8000.
            mp3.QualityItemCollection.Add(new QualityItem("8kbps", 8000));
            mp3.QualityItemCollection.Add(new QualityItem("16kbps", 16000));
            mp3.QualityItemCollection.Add(new QualityItem("24kbps", 24000));
            mp3.QualityItemCollection.Add(new QualityItem("32kbps", 32000));
            mp3.QualityItemCollection.Add(new QualityItem("40kbps", 40000));
            mp3.QualityItemCollection.Add(new QualityItem("48kbps", 48000));
            mp3.QualityItemCollection.Add(new QualityItem("56kbps", 56000));
            mp3.QualityItemCollection.Add(new QualityItem("64kbps", 64000));
            mp3.QualityItemCollection.Add(new QualityItem("80kbps", 80000));
            mp3.QualityItemCollection.Add(new QualityItem("96kbps", 96000));
            mp3.QualityItemCollection.Add(new QualityItem("112kbps", 112000));
            mp3.QualityItemCollection.Add(new QualityItem("128kbps", 128000));
            mp3.QualityItemCollection.Add(new QualityItem("144kbps", 144000));
            mp3.QualityItemCollection.Add(new QualityItem("160kbps", 160000));
            mp3.QualityItemCollection.Add(new QualityItem("192kbps", 192000));
            mp3.QualityItemCollection.Add(new QualityItem("224kbps", 224000));
            mp3.QualityItemCollection.Add(new QualityItem("256kbps", 256000));
            mp3.QualityItemCollection.Add(new QualityItem("320kbps", 320000));
            // LastOrDefault picks 320kbps, the last entry, as the default for MP3.
            mp3.SelectedQualityItem = mp3.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(mp3);

            #endregion

            #region Wav配置

            ExportTypeItem wav = new ExportTypeItem("WAV", ".wav");
            wav.BiliM4sToFormat = "pcm_s16le";
            wav.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            wav.SampleRateItemCollection.Add(new SampleRateItem("8000HZ", 8000));
            wav.SampleRateItemCollection.Add(new SampleRateItem("11025HZ", 11025));
            wav.SampleRateItemCollection.Add(new SampleRateItem("16000HZ", 16000));
            wav.SampleRateItemCollection.Add(new SampleRateItem("22050HZ", 22050));
            wav.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            wav.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            wav.SampleRateItemCollection.Add(new SampleRateItem("88200HZ", 88200));
            wav.SampleRateItemCollection.Add(new SampleRateItem("96000HZ", 96000));
            wav.SampleRateItemCollection.Add(new SampleRateItem("176400HZ", 176400));
            wav.SampleRateItemCollection.Add(new SampleRateItem("192000HZ", 192000));
            wav.SampleRateItemCollection.Add(new SampleRateItem("352800HZ", 352800));
            wav.SampleRateItemCollection.Add(new SampleRateItem("384000HZ", 384000));
            wav.SelectedSampleRateItem = wav.SampleRateItemCollection.FirstOrDefault();

            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ThreeChannel"), 3));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("Quadchannel"), 4));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("PentatonicChannel"), 5));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("SixChannel"), 6));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("SevenChannel"), 7));
            wav.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("EightChannel"), 8));
            wav.SelectedChannelItem = wav.ChannelItemCollection.FirstOrDefault();

            // WAV has a single quality entry with the value -1, and GetSettings passes it on
            // unchanged as BitRate.
            wav.QualityItemCollection.Add(new QualityItem(CUI.GetLang("NonDestructive"), -1));
            wav.SelectedQualityItem = wav.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(wav);

            #endregion

            #region wma配置

            ExportTypeItem wma = new ExportTypeItem("WMA", ".wma");
            wma.BiliM4sToFormat = "wmav2";
            wma.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            wma.SampleRateItemCollection.Add(new SampleRateItem("8000HZ", 8000));
            wma.SampleRateItemCollection.Add(new SampleRateItem("11025HZ", 11025));
            wma.SampleRateItemCollection.Add(new SampleRateItem("16000HZ", 16000));
            wma.SampleRateItemCollection.Add(new SampleRateItem("22050HZ", 22050));
            wma.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            wma.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            wma.SelectedSampleRateItem = wma.SampleRateItemCollection.FirstOrDefault();

            wma.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            wma.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            wma.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            wma.SelectedChannelItem = wma.ChannelItemCollection.FirstOrDefault();

            wma.QualityItemCollection.Add(new QualityItem("24kbps", 24000));
            wma.QualityItemCollection.Add(new QualityItem("32kbps", 32000));
            wma.QualityItemCollection.Add(new QualityItem("40kbps", 40000));
            wma.QualityItemCollection.Add(new QualityItem("48kbps", 48000));
            wma.QualityItemCollection.Add(new QualityItem("64kbps", 64000));
            wma.QualityItemCollection.Add(new QualityItem("80kbps", 80000));
            wma.QualityItemCollection.Add(new QualityItem("96kbps", 96000));
            wma.QualityItemCollection.Add(new QualityItem("128kbps", 128000));
            wma.QualityItemCollection.Add(new QualityItem("160kbps", 160000));
            wma.QualityItemCollection.Add(new QualityItem("192kbps", 192000));
            wma.QualityItemCollection.Add(new QualityItem("256kbps", 256000));
            wma.QualityItemCollection.Add(new QualityItem("320kbps", 320000));
            wma.SelectedQualityItem = wma.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(wma);

            #endregion

            #region Ogg配置

            ExportTypeItem ogg = new ExportTypeItem("OGG", ".ogg");
            ogg.BiliM4sToFormat = "libvorbis";
            ogg.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            ogg.SampleRateItemCollection.Add(new SampleRateItem("24000HZ", 24000));
            ogg.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            ogg.SelectedSampleRateItem = ogg.SampleRateItemCollection.FirstOrDefault();

            ogg.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            ogg.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            ogg.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            ogg.SelectedChannelItem = ogg.ChannelItemCollection.FirstOrDefault();

            // The OGG entries are labelled 1 to 5 and hold bitrates. The default is the last one,
            // 500000.
            ogg.QualityItemCollection.Add(new QualityItem("1", 120000));
            ogg.QualityItemCollection.Add(new QualityItem("2", 160000));
            ogg.QualityItemCollection.Add(new QualityItem("3", 240000));
            ogg.QualityItemCollection.Add(new QualityItem("4", 320000));
            ogg.QualityItemCollection.Add(new QualityItem("5", 500000));
            ogg.SelectedQualityItem = ogg.QualityItemCollection.LastOrDefault();
            ExportTypeItemCollection.Add(ogg);

            #endregion

            #region Flac配置

            ExportTypeItem flac = new ExportTypeItem("FLAC", ".flac");
            flac.BiliM4sToFormat = "flac";
            flac.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            flac.SampleRateItemCollection.Add(new SampleRateItem("8000HZ", 8000));
            flac.SampleRateItemCollection.Add(new SampleRateItem("11025HZ", 11025));
            flac.SampleRateItemCollection.Add(new SampleRateItem("16000HZ", 16000));
            flac.SampleRateItemCollection.Add(new SampleRateItem("22050HZ", 22050));
            flac.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            flac.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            flac.SampleRateItemCollection.Add(new SampleRateItem("88200HZ", 88200));
            flac.SampleRateItemCollection.Add(new SampleRateItem("96000HZ", 96000));
            flac.SampleRateItemCollection.Add(new SampleRateItem("176400HZ", 176400));
            flac.SampleRateItemCollection.Add(new SampleRateItem("192000HZ", 192000));
            flac.SampleRateItemCollection.Add(new SampleRateItem("352800HZ", 352800));
            flac.SampleRateItemCollection.Add(new SampleRateItem("384000HZ", 384000));
            flac.SelectedSampleRateItem = flac.SampleRateItemCollection.FirstOrDefault();

            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ThreeChannel"), 3));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("Quadchannel"), 4));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("PentatonicChannel"), 5));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("SixChannel"), 6));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("SevenChannel"), 7));
            flac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("EightChannel"), 8));
            flac.SelectedChannelItem = flac.ChannelItemCollection.FirstOrDefault();

            // The FLAC entries are also labelled 1 to 5, from 8000 up to 320000, and the last one
            // is the default.
            flac.QualityItemCollection.Add(new QualityItem("1", 8000));
            flac.QualityItemCollection.Add(new QualityItem("2", 120000));
            flac.QualityItemCollection.Add(new QualityItem("3", 160000));
            flac.QualityItemCollection.Add(new QualityItem("4", 240000));
            flac.QualityItemCollection.Add(new QualityItem("5", 320000));
            flac.SelectedQualityItem = flac.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(flac);

            #endregion

            #region Mp2配置

            ExportTypeItem mp2 = new ExportTypeItem("MP2", ".mp2");
            mp2.BiliM4sToFormat = "mp2";
            mp2.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            mp2.SampleRateItemCollection.Add(new SampleRateItem("16000HZ", 16000));
            mp2.SampleRateItemCollection.Add(new SampleRateItem("22050HZ", 22050));
            mp2.SampleRateItemCollection.Add(new SampleRateItem("24000HZ", 24000));
            mp2.SampleRateItemCollection.Add(new SampleRateItem("32000HZ", 32000));
            mp2.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            mp2.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            mp2.SelectedSampleRateItem = mp2.SampleRateItemCollection.FirstOrDefault();

            mp2.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            mp2.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            mp2.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            mp2.SelectedChannelItem = mp2.ChannelItemCollection.FirstOrDefault();

            mp2.QualityItemCollection.Add(new QualityItem("48kbps", 48000));
            mp2.QualityItemCollection.Add(new QualityItem("56kbps", 56000));
            mp2.QualityItemCollection.Add(new QualityItem("64kbps", 64000));
            mp2.QualityItemCollection.Add(new QualityItem("80kbps", 80000));
            mp2.QualityItemCollection.Add(new QualityItem("96kbps", 96000));
            mp2.QualityItemCollection.Add(new QualityItem("112kbps", 112000));
            mp2.QualityItemCollection.Add(new QualityItem("128kbps", 128000));
            mp2.QualityItemCollection.Add(new QualityItem("144kbps", 144000));
            mp2.QualityItemCollection.Add(new QualityItem("160kbps", 160000));
            mp2.QualityItemCollection.Add(new QualityItem("192kbps", 192000));
            mp2.QualityItemCollection.Add(new QualityItem("224kbps", 224000));
            mp2.QualityItemCollection.Add(new QualityItem("256kbps", 256000));
            mp2.QualityItemCollection.Add(new QualityItem("320kbps", 320000));
            mp2.SelectedQualityItem = mp2.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(mp2);

            #endregion

            #region M4a配置

            ExportTypeItem m4a = new ExportTypeItem("M4A", ".m4a");
            // M4A and AAC both use the aac encoder and differ only in extension and preset lists.
            m4a.BiliM4sToFormat = "aac";
            m4a.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("7350HZ", 7350));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("8000HZ", 8000));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("11025HZ", 11025));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("12000HZ", 12000));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("16000HZ", 16000));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("22050HZ", 22050));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("24000HZ", 24000));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("32000HZ", 32000));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("64000HZ", 64000));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("88200HZ", 88200));
            m4a.SampleRateItemCollection.Add(new SampleRateItem("96000HZ", 96000));
            m4a.SelectedSampleRateItem = m4a.SampleRateItemCollection.FirstOrDefault();

            m4a.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            m4a.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            m4a.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            m4a.SelectedChannelItem = m4a.ChannelItemCollection.FirstOrDefault();

            m4a.QualityItemCollection.Add(new QualityItem("8kbps", 8000));
            m4a.QualityItemCollection.Add(new QualityItem("16kbps", 16000));
            m4a.QualityItemCollection.Add(new QualityItem("24kbps", 24000));
            m4a.QualityItemCollection.Add(new QualityItem("32kbps", 32000));
            m4a.QualityItemCollection.Add(new QualityItem("40kbps", 40000));
            m4a.QualityItemCollection.Add(new QualityItem("48kbps", 48000));
            m4a.QualityItemCollection.Add(new QualityItem("56kbps", 56000));
            m4a.QualityItemCollection.Add(new QualityItem("64kbps", 64000));
            m4a.QualityItemCollection.Add(new QualityItem("128kbps", 128000));
            m4a.QualityItemCollection.Add(new QualityItem("192kbps", 192000));
            m4a.QualityItemCollection.Add(new QualityItem("256kbps", 256000));
            m4a.QualityItemCollection.Add(new QualityItem("320kbps", 320000));
            m4a.SelectedQualityItem = m4a.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(m4a);

            #endregion

            #region Ac3配置

            ExportTypeItem ac3 = new ExportTypeItem("AC3", ".ac3");
            ac3.BiliM4sToFormat = "ac3";
            ac3.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            ac3.SampleRateItemCollection.Add(new SampleRateItem("32000HZ", 32000));
            ac3.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            ac3.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            ac3.SelectedSampleRateItem = ac3.SampleRateItemCollection.FirstOrDefault();

            // 6声道支持的采样率：16KHZ 22.050KHZ 24KHZ 32KHZ 44.1KHZ 48KHZ  

            // 8声道支持的采样率：16KHZ 22.050KHZ 24KHZ  

            // 比特率分析

            // 2声道支持的比特率：32KBPS 40KBPS 48KBPS 56KBPS 64KBPS 80KBPS 96KBPS 112KBPS 128KBPS 160KBPS 192KBPS 224KBPS 256KBPS 320KBPS 384KBPS 448KBPS 512KBPS 576KBPS 640KBPS

            // 3声道支持的比特率：32KBPS 40KBPS 48KBPS 56KBPS 64KBPS 80KBPS 96KBPS 112KBPS 128KBPS 160KBPS 192KBPS 224KBPS 256KBPS 320KBPS 384KBPS 448KBPS 512KBPS
            ac3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            // The AC3 channel list stops at six channels.
            ac3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            ac3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            ac3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ThreeChannel"), 3));
            ac3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("Quadchannel"), 4));
            ac3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("PentatonicChannel"), 5));
            ac3.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("SixChannel"), 6));
            ac3.SelectedChannelItem = ac3.ChannelItemCollection.FirstOrDefault();

            // The AC3 bitrates run from 32000 to 512000, and 512000 is the default.
            ac3.QualityItemCollection.Add(new QualityItem("32kbps", 32000));
            ac3.QualityItemCollection.Add(new QualityItem("40kbps", 40000));
            ac3.QualityItemCollection.Add(new QualityItem("48kbps", 48000));
            ac3.QualityItemCollection.Add(new QualityItem("56kbps", 56000));
            ac3.QualityItemCollection.Add(new QualityItem("64kbps", 64000));
            ac3.QualityItemCollection.Add(new QualityItem("80kbps", 80000));
            ac3.QualityItemCollection.Add(new QualityItem("96kbps", 96000));
            ac3.QualityItemCollection.Add(new QualityItem("112kbps", 112000));
            ac3.QualityItemCollection.Add(new QualityItem("128kbps", 128000));
            ac3.QualityItemCollection.Add(new QualityItem("160kbps", 160000));
            ac3.QualityItemCollection.Add(new QualityItem("192kbps", 192000));
            ac3.QualityItemCollection.Add(new QualityItem("224kbps", 224000));
            ac3.QualityItemCollection.Add(new QualityItem("256kbps", 256000));
            ac3.QualityItemCollection.Add(new QualityItem("320kbps", 320000));
            ac3.QualityItemCollection.Add(new QualityItem("384kbps", 384000));
            ac3.QualityItemCollection.Add(new QualityItem("448kbps", 448000));
            ac3.QualityItemCollection.Add(new QualityItem("512kbps", 512000));
            ac3.SelectedQualityItem = ac3.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(ac3);
            #endregion

            #region amr配置

            ExportTypeItem amr = new ExportTypeItem("AMR", ".amr");
            // AMR offers only 8000 Hz and mono besides the "same as source" entries.
            amr.BiliM4sToFormat = "libopencore_amrnb";
            amr.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            amr.SampleRateItemCollection.Add(new SampleRateItem("8000HZ", 8000));
            amr.SelectedSampleRateItem = amr.SampleRateItemCollection.FirstOrDefault();

            amr.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            amr.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            amr.SelectedChannelItem = amr.ChannelItemCollection.FirstOrDefault();

            //4.75 kbit/s (8000 Hz sampling rate, 40 ms) only.
            //5.15 kbit/s; 8000 Hz
            //5.90 kbit/s; 8000 Hz
            //6.70 kbit/s; 8000 Hz
            //7.40 kbit/s; 8000 Hz
            //7.95 kbit/s; 8000 Hz
            //10.20 kbit/s; 8000 Hz
            //12.20 kbit/s; 8000 Hz
            amr.QualityItemCollection.Add(new QualityItem("4.75kbps", 4750));
            // Fractional bitrates are stored in bits per second, so "5.15kbps" holds 5150. The
            // default is 12200, the last entry.
            amr.QualityItemCollection.Add(new QualityItem("5.15kbps", 5150));
            amr.QualityItemCollection.Add(new QualityItem("5.90kbps", 5900));
            amr.QualityItemCollection.Add(new QualityItem("6.70kbps", 6700));
            amr.QualityItemCollection.Add(new QualityItem("7.40kbps", 7400));
            amr.QualityItemCollection.Add(new QualityItem("7.95kbps", 7950));
            amr.QualityItemCollection.Add(new QualityItem("10.20kbps", 10200));
            amr.QualityItemCollection.Add(new QualityItem("12.20kbps", 12200));
            amr.SelectedQualityItem = amr.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(amr);


            #endregion

            #region Aac配置

            ExportTypeItem aac = new ExportTypeItem("AAC", ".aac");
            aac.BiliM4sToFormat = "aac";
            aac.SampleRateItemCollection.Add(new SampleRateItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            aac.SampleRateItemCollection.Add(new SampleRateItem("8000HZ", 8000));
            aac.SampleRateItemCollection.Add(new SampleRateItem("11025HZ", 11025));
            aac.SampleRateItemCollection.Add(new SampleRateItem("12000HZ", 12000));
            aac.SampleRateItemCollection.Add(new SampleRateItem("16000HZ", 16000));
            aac.SampleRateItemCollection.Add(new SampleRateItem("22050HZ", 22050));
            aac.SampleRateItemCollection.Add(new SampleRateItem("24000HZ", 24000));
            aac.SampleRateItemCollection.Add(new SampleRateItem("32000HZ", 32000));
            aac.SampleRateItemCollection.Add(new SampleRateItem("44100HZ", 44100));
            aac.SampleRateItemCollection.Add(new SampleRateItem("48000HZ", 48000));
            aac.SelectedSampleRateItem = aac.SampleRateItemCollection.FirstOrDefault();

            aac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("ConsistentWithSourceAudio"), 0));
            aac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("MonoChannel"), 1));
            aac.ChannelItemCollection.Add(new ChannelItem(CUI.GetLang("DualChannel"), 2));
            aac.SelectedChannelItem = aac.ChannelItemCollection.FirstOrDefault();

            aac.QualityItemCollection.Add(new QualityItem("32kbps", 32000));
            aac.QualityItemCollection.Add(new QualityItem("64kbps", 64000));
            aac.QualityItemCollection.Add(new QualityItem("128kbps", 128000));
            aac.QualityItemCollection.Add(new QualityItem("192kbps", 192000));
            aac.QualityItemCollection.Add(new QualityItem("256kbps", 256000));
            aac.QualityItemCollection.Add(new QualityItem("320kbps", 320000));
            aac.SelectedQualityItem = aac.QualityItemCollection.LastOrDefault();

            ExportTypeItemCollection.Add(aac);
            #endregion


            // One lyric target is added and selected.
            LyricItems.Add(new LyricItem("Lrc", 1));
            SelectedLyricTransition = LyricItems.FirstOrDefault();

            // Selects MP3. This must happen before the constructor assigns SelectCurrentTooType,
            // whose setter reads SelectedExportTypeItem.
            SelectedExportTypeItem = ExportTypeItemCollection.FirstOrDefault();
        }
        #endregion


        #region 拖拽逻辑
        /// <summary>
        /// Registered on the main window in the constructor. Its Drop event supplies the dropped
        /// file paths and the drop point.
        /// </summary>
        private readonly UACFileDroper r_uacDroper = new UACFileDroper();

        /// <summary>
        /// Drops are ignored under the Bilibili tool, which takes files only from its own picker.
        /// Otherwise the files are handled only when a hit test at the drop point finds a
        /// FrameworkElement in the main window.
        /// </summary>
        private void UACDroper_Drop(object sender, UACDropEventArgs e)
        {
            if(SelectCurrentTooType.ToolType == ToolTypeEnum.Bilibili)
                return;
            
            var element = System.Windows.Media.VisualTreeHelper.HitTest(System.Windows.Application.Current.MainWindow, e.Point)?.VisualHit as System.Windows.FrameworkElement;
            if (element != null)
            {
                DropFilesHandler(e.Files);
            }
        }

        /// <summary>
        /// Works like AddTask without the dialog. A null or empty list does nothing, two or more
        /// files go through the progress dialog, and a single file goes to AddFileItem, which
        /// refuses extensions the current tool does not accept.
        /// </summary>
        private async void DropFilesHandler(string[] files)
        {
            if (files == null || files.Length == 0) return;
            var Extension = System.IO.Path.GetExtension(files[0]);

            if (files.Length > 1)
            {
                await ShowAddFileProgressView(files.ToList());
            }
            else
            {
                await AddFileItem(files[0]);
            }
        }

        #endregion
    }
}
