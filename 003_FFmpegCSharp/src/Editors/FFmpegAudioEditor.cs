using FFmpegCSharp.Codec;
using FFmpegCSharp.Editors.Trans;
using FFmpegCSharp.Players;
using FFmpegCSharp.Streams;
using FFmpeg.AutoGen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Linq.Expressions;

namespace FFmpegCSharp.Editors
{
    /// <summary>
    /// 一个简易的音频编辑器，提供了撤销/回退的功能。当编辑音频时，会自动停止播放。
    /// The simple audio editor provides undo/redo functions. When editing audio, it will automatically stop playing.
    /// </summary>
    public class FFmpegAudioEditor : FFmpegAudioPlayer
    {
        /// <summary>
        /// 临时目录，编辑器将在临时目录中生成临时文件。
        /// The temporary directory in which the editor will generate temporary files.
        /// </summary>
        public string TempAudioDirectory { get; set; } = @"d:\Users\pritalix\Music\Temps";

        private readonly object r_lockObj = new object();
        private readonly Stack<IAudioTransaction> r_backTrans = new Stack<IAudioTransaction>();
        private readonly Stack<IAudioTransaction> r_forwardTrans = new Stack<IAudioTransaction>();
        private int _tempAudioIndex;

        /// <summary>
        /// 是否可以恢复到下个状态
        /// Whether you can return to the next state
        /// </summary>
        public bool CanRedo => r_forwardTrans.Count > 0;

        /// <summary>
        /// 是否存在操作，可以撤销
        /// Whether there is an operation that can be undone
        /// </summary>
        public bool CanUndo => r_backTrans.Count > 0;

        /// <summary>
        /// 当可否恢复改变时发生 | It occurs when it is possible to recover the change
        /// </summary>
        public event EventHandler CanRedoChanged;

        /// <summary>
        /// 当可否撤销改变时发生 | It occurs when the cancallation changes
        /// </summary>
        public event EventHandler CanUndoChanged;


        private void OnCanRedoChanged()
        {
            CanRedoChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnCanUndoChanged()
        {
            CanUndoChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 开始执行编辑操作。
        /// Start the edit operition.
        /// </summary>
        /// <param name="trans"></param>
        public void Do(IAudioTransaction trans)
        {
            Stop();
            if (AudioStream is null)
            {
                throw new InvalidOperationException("You must first call the Load method to load the audio file");
            }
            trans.BindingStream(AudioStream);
            AudioStream = trans.Do(new AudioTransactionContext(this));
            r_backTrans.Push(trans);
            var list = r_forwardTrans.ToArray();
            r_forwardTrans.Clear();
            foreach (IAudioTransaction tran in list)
            {
                tran.Dispose();
            }
            OnCanUndoChanged();
            OnCanRedoChanged();
        }

        /// <summary>
        /// 撤销到上一步编辑操作。
        /// Undo to an earlier state.
        /// </summary>
        /// <returns></returns>
        public IAudioTransaction Undo()
        {
            if (!CanUndo)
            {
                return null;
            }
            Stop();
            IAudioTransaction trans = r_backTrans.Pop();
            AudioStream = trans.Undo(new AudioTransactionContext(this));
            r_forwardTrans.Push(trans);
            OnCanUndoChanged();
            OnCanRedoChanged();
            return trans;
        }

        /// <summary>
        /// 恢复到下一步编辑操作。
        /// Restore to the next state.
        /// </summary>
        /// <returns></returns>
        public IAudioTransaction Redo()
        {
            if (!CanRedo)
            {
                return null;
            }
            Stop();
            IAudioTransaction trans = r_forwardTrans.Pop();
            AudioStream = trans.Do(new AudioTransactionContext(this));
            r_backTrans.Push(trans);
            OnCanUndoChanged();
            OnCanRedoChanged();
            return trans;
        }

        /// <summary>
        /// 重置，恢复到最开始的状态
        /// Reset, return to original state
        /// </summary>
        public void Reset()
        {
            if (r_forwardTrans.Count > 0)
            {
                var forwardTrans = r_forwardTrans.ToArray();
                r_forwardTrans.Clear();
                foreach (IAudioTransaction tran in forwardTrans)
                {
                    tran.Dispose();
                }
            }
            if (r_backTrans.Count > 0)
            {
                var backTrans = r_backTrans.ToArray();
                var newStream = backTrans.Last().Undo(new AudioTransactionContext(this));
                r_backTrans.Clear();
                foreach (IAudioTransaction tran in backTrans)
                {
                    tran.Dispose();
                }
                AudioStream = newStream;
            }
            OnCanUndoChanged();
            OnCanRedoChanged();
        }

        /// <summary>
        /// 获取一个临时目录（如果没有就会创建）
        /// Gets a temporary directory (create one if it doesn't)
        /// </summary>
        /// <returns></returns>
        public string GetTempAudioDirectory(params string[] subDirs)
        {
            lock (r_lockObj)
            {
                string path = TempAudioDirectory;
                if (subDirs != null && subDirs.Length > 0)
                {
                    List<string> list = new List<string>();
                    list.Add(path);
                    list.AddRange(subDirs);
                    path = Path.Combine(list.ToArray());
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// 得到一个临时路径（不能保障文件存在）
        /// Get a temporary path (the file does not guarantee that it exists)
        /// </summary>
        /// <returns></returns>
        public string GetTempAudioPath(string ext = "wav")
        {
            lock (r_lockObj)
            {
                string dir = TempAudioDirectory;
                Directory.CreateDirectory(dir);
                return Path.Combine(dir, $@"a_{_tempAudioIndex++}.{ext.TrimStart('.')}");
            }
        }


        /// <summary>
        /// 获取求音频信息的设置（返回的结果是新创建的，可以直接修改）
        /// Get the settings for audio information (the resulting one is creating and can be modified directly)
        /// </summary>
        /// <returns></returns>
        public FFmpegAudioEncodeSettings GetTempAudioEncodeSettings()
        {
            return new FFmpegAudioEncodeSettings
            {
                BitRate = BitRate,
                Channels = Channels,
                SampleFormat = SampleFormat,
                SampleRate = SampleRate,
            };
        }

        public void Save(string fileName)
        {
            FFmpegAudioEncoder.Encode(AudioStream.Clone(), null, fileName, null, null);
        }

        internal void TransEncodeCallback(double progress)
        {

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (r_forwardTrans.Count > 0)
            {
                var arr = r_forwardTrans.ToArray();
                r_forwardTrans.Clear();
                foreach (IAudioTransaction tran in arr)
                {
                    tran.Dispose();
                }
            }
            if (r_backTrans.Count > 0)
            {
                var arr = r_backTrans.ToArray();
                r_backTrans.Clear();
                foreach (IAudioTransaction tran in arr)
                {
                    tran.Dispose();
                }
            }
            AudioStream = null;
            OnCanUndoChanged();
            OnCanRedoChanged();
        }
    }
}
