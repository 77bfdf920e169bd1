/*
 * Common ground of the tools. Work runs on a worker thread; several tasks are processed one after
 * the other. The output is named from the source, with the chosen extension (the source's when none
 * is chosen), in the task's output folder; a name already taken, by a file or by another task, gets
 * " (1)", " (2)", ... so that no file, the source included, is overwritten.
 */
using AudioConverter.Model;
using FFmpegCSharp.Codec;
using FFmpegCSharp.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 功能工具基类
    /// </summary>
    public abstract class ToolUsageBase : IToolUsage
    {
        private static readonly HashSet<string> s_claimedFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public virtual Task<bool> StartProcess(AudioProcessTaskModel model, SaveSettings settings)
        {
            return Task.Run(() => Process(model, settings));
        }

        public virtual Task<bool> StartProcess(List<AudioProcessTaskModel> models, SaveSettings settings)
        {
            return Task.Run(() => models.TrueForAll(model => Process(model, settings)));
        }

        /// <summary>
        /// 处理一个任务
        /// </summary>
        protected abstract bool Process(AudioProcessTaskModel model, SaveSettings settings);

        /// <summary>
        /// 输出文件路径
        /// </summary>
        protected static string GetOutputFileName(AudioProcessTaskModel model, string extension)
        {
            Directory.CreateDirectory(model.OutPutPath);
            string name = Path.GetFileNameWithoutExtension(model.SourceFilePath);
            extension = extension ?? Path.GetExtension(model.SourceFilePath);
            string fileName = Path.Combine(model.OutPutPath, name + extension);
            lock (s_claimedFileNames)
            {
                for (int i = 1; File.Exists(fileName) || !s_claimedFileNames.Add(fileName); i++)
                {
                    fileName = Path.Combine(model.OutPutPath, $"{name} ({i}){extension}");
                }
            }
            return fileName;
        }

        /// <summary>
        /// 编码设置
        /// </summary>
        protected static FFmpegAudioEncodeSettings GetEncodeSettings(SaveSettings settings)
        {
            return new FFmpegAudioEncodeSettings
            {
                SampleRate = settings.SampleRate,
                Channels = settings.Channels,
                BitRate = settings.BitRate > 0 ? settings.BitRate : (long?)null,
            };
        }

        /// <summary>
        /// 用 ffmpeg 命令行转换，没有报错且写出了文件时成功
        /// </summary>
        protected static bool RunFFmpeg(Action<FFmpegCommandBuilder> commandBuilder, string outputFileName)
        {
            Exception error = null;
            FFmpegProcessUtils.ConvertAsync(commandBuilder.Invoke, null, e => error = e).Wait();
            return error == null && File.Exists(outputFileName) && new FileInfo(outputFileName).Length > 0;
        }
    }
}
