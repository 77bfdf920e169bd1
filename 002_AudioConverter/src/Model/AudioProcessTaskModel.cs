/*
 * One file in the task list. It is built from the FileArgs of an added file; the out flag tells
 * whether the file can be used: 003's decoder must open it as audio, while the lyric tool only needs
 * the subtitle file to exist. Its output folder follows the save path choice.
 */
using AudioConverter.Until;
using FFmpegCSharp.Codec;
using System;
using System.IO;
using TorlaVex.Tool.Enums;
using TorlaVex.Tool.Model;
using TorlaVexUI;

namespace AudioConverter.Model
{
    /// <summary>
    /// 音频处理任务
    /// </summary>
    public class AudioProcessTaskModel : NotifyPropertyChangeBase
    {
        private TaskState _displayStatus = TaskState.LoadSuccess;
        private string _outPutPath;

        public AudioProcessTaskModel(FileArgs fileArgs, out bool isSucceed)
        {
            SourceFilePath = fileArgs.SourcePath;
            SourceFolder = Path.GetDirectoryName(fileArgs.SourcePath);
            AudioToolType = fileArgs.AudioToolType;
            OutPutPath = fileArgs.SavePathType == SavePathType.Custome ? fileArgs.CustomPath : SourceFolder;
            isSucceed = AudioToolType == ToolTypeEnum.Lyric ? File.Exists(SourceFilePath) : CanDecode(SourceFilePath);
        }

        public string SourceFilePath { get; }

        public string SourceFolder { get; }

        /// <summary>
        /// 输出文件夹
        /// </summary>
        public string OutPutPath
        {
            get => _outPutPath;
            set => SetValue(ref _outPutPath, value);
        }

        public TaskState DisplayStatus
        {
            get => _displayStatus;
            set => SetValue(ref _displayStatus, value);
        }

        public ToolTypeEnum AudioToolType { get; set; }

        /// <summary>
        /// 哔哩哔哩工具添加的视频
        /// </summary>
        public BilibiliVideoInfo BilibiliVideo { get; set; }

        /// <summary>
        /// 进度动画
        /// </summary>
        public ProgressValueController _pvc { get; } = new ProgressValueController();

        private static bool CanDecode(string fileName)
        {
            try
            {
                using (new FFmpegAudioDecoder(fileName))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
