/*
 * Plays an FFmpegAudioStream on the sound device through an NAudio WaveOut and tells listeners
 * about state, position and stream changes. Load opens a file as a decode stream, copies its
 * output format into the public properties and installs it through AudioStream, which stops
 * playback and disposes the previous stream first. Play creates the WaveOut on demand and binds it
 * to the current stream; Stop disposes it, so the next Play binds a fresh one. Every change of
 * State starts or cancels a background loop that reports the position every 100 ms and sets the
 * state to Stop at the end of the stream.
 */
using FFmpeg.AutoGen;
using FFmpegCSharp.Streams;
using System;
using System.Threading;
using System.Threading.Tasks;
using IWaveProvider = NAudio.Wave.IWaveProvider;
using WaveOut = NAudio.Wave.WaveOut;

namespace FFmpegCSharp.Players
{
    public class FFmpegAudioPlayer : IDisposable
    {
        /// <summary>
        /// Guards the WaveOut and stream fields; Monitor locks are re-entrant, so the AudioStream
        /// setter can call Stop while already holding it.
        /// </summary>
        private readonly object r_lock = new object();

        private AudioPlayState _state;

        private WaveOut _waveOut;
        private FFmpegAudioStream _audioStream;

        /// <summary>
        /// Cancels the current position-polling loop; a new one is made on each switch into Play
        /// and the field is set to null when the loop is stopped.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// 是否自动释放音频流
        /// </summary>
        public bool AutoDisposeAudioStream { get; set; } = true;

        /// <summary>
        /// 播放时间改变事件
        /// </summary>
        public event EventHandler<AudioPlayCurrentTimeChangedEventArgs> CurrentTimeChanged;

        /// <summary>
        /// 播放状态改变事件
        /// </summary>
        public event EventHandler<AudioPlayStateChangedEventArgs> StateChanged;

        /// <summary>
        /// 音频流改变事件
        /// </summary>
        public event EventHandler<FFmpegPlayStreamChangedEventArgs> AudioStreamChanged;

        /// <summary>
        /// 播放状态
        /// </summary>
        public AudioPlayState State
        {
            get => _state;
            private set
            {
                // Only a real change raises StateChanged, so calling Play twice does not start a
                // second polling loop.
                if (_state != value)
                {
                    this._state = value;

                    OnStateChanged(this._state);
                }
            }
        }

        /// <summary>
        /// 跟当前播放绑定的音频流
        /// </summary>
        public FFmpegAudioStream AudioStream
        {
            get => _audioStream;
            set
            {
                lock (r_lock)
                {
                    // Assigning the same instance does nothing, which keeps the current stream
                    // from being disposed by the steps below.
                    if (_audioStream == value)
                    {
                        return;
                    }
                    // Playback stops before the old stream is disposed, so the WaveOut no longer
                    // reads from it; Stop also disposes the WaveOut, so the next Play binds the
                    // new stream.
                    Stop();

                    if (_audioStream != null && AutoDisposeAudioStream)
                    {
                        _audioStream.Dispose();
                    }

                    _audioStream = value;

                    OnAudioStreamChanged();
                }
            }
        }

        /// <summary>
        /// 总播放时长
        /// </summary>
        public TimeSpan TotalTime => _audioStream?.TotalTime ?? TimeSpan.Zero;

        /// <summary>
        /// 当前播放时长
        /// </summary>
        public TimeSpan CurrentTime
        {
            get => _audioStream?.CurrentTime ?? TimeSpan.Zero;
            set
            {
                lock (this.r_lock)
                {
                    if (_audioStream == null)
                    {
                        return;
                    }

                    // The event carries the position the stream reports after the assignment, not
                    // the requested value, and setting the current position again raises nothing.
                    if (_audioStream.CurrentTime != value)
                    {
                        _audioStream.CurrentTime = value;
                        OnCurrentTimeChanged(_audioStream.CurrentTime);
                    }
                }
            }
        }

        /// <summary>
        /// 声道数
        /// </summary>
        public int Channels { get; protected set; }

        /// <summary>
        /// 采样率
        /// </summary>
        public int SampleRate { get; protected set; }

        /// <summary>
        /// 采样格式，一般采样格式为 AVSampleFormat.AV_SAMPLE_FMT_S16
        /// </summary>
        public AVSampleFormat SampleFormat { get; protected set; }

        /// <summary>
        /// 比特率
        /// </summary>
        public long BitRate { get; protected set; }

        /// <summary>
        /// 触发 CurrentTimeChanged 方法
        /// </summary>
        /// <param name="time"></param>
        private void OnCurrentTimeChanged(TimeSpan time)
        {
            var eventHandler = CurrentTimeChanged;
            eventHandler?.Invoke(this, new AudioPlayCurrentTimeChangedEventArgs(time));

            // For a 3:00 stream, a tick reporting 3:00 sets the state to Stop, which cancels the
            // polling loop; only the state changes here, and the WaveOut stays in place.
            if (time >= this.TotalTime)
            {
                this.State = AudioPlayState.Stop;
            }
        }

        /// <summary>
        /// 触发 StateChanged 方法
        /// </summary>
        /// <param name="state"></param>
        private void OnStateChanged(AudioPlayState state)
        {
            var eventHandler = StateChanged;
            eventHandler?.Invoke(this, new AudioPlayStateChangedEventArgs(state));

            // Entering Play starts a new polling loop; any other state, Pause included, cancels
            // it, so no position events arrive while paused.
            if (state == AudioPlayState.Play)
            {
                StartProgressTask();
            }
            else
            {
                StopProgressTask();
            }
        }

        /// <summary>
        /// 触发 StreamChanged 方法
        /// </summary>
        private void OnAudioStreamChanged()
        {
            var eventHandler = AudioStreamChanged;
            eventHandler?.Invoke(this, new FFmpegPlayStreamChangedEventArgs());
        }

        /// <summary>
        /// 加载文件
        /// </summary>
        /// <param name="fileName">音频文件路径</param>
        /// <param name="isGetCover">是否获取封面</param>
        public virtual void Load(string fileName, bool isGetCover = false)
        {
            Stop(); // 先停止

            var stream = new FFmpegAudioDecodeStream(fileName);

            // The format is copied before the stream is installed, so these properties already
            // hold the new values when AudioStreamChanged fires.
            Channels = stream.OutputChannels;
            SampleRate = stream.OutputSampleRate;
            SampleFormat = stream.OutputSampleFormat;
            BitRate = stream.BitRate;

            // 设置音频流
            AudioStream = stream;

            if (isGetCover) // 如果要获取封面
            {

            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            lock (r_lock)
            {
                if (AudioStream == null)
                {
                    return;
                }

                // The WaveOut is reused across Pause and Play; after Stop it is null, and a new
                // one is bound to the current stream here.
                if (_waveOut == null)
                {
                    _waveOut = new WaveOut();
                    try
                    {
                        _waveOut.Init(AudioStream);
                    }
                    catch
                    {
                        // A failed Init discards the partly built WaveOut and resets the field
                        // before the exception propagates, so the next Play starts from scratch.
                        _waveOut.Dispose();
                        _waveOut = null;
                        throw;
                    }
                }

                _waveOut.Play();
                State = AudioPlayState.Play;
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            lock (r_lock)
            {
                if (_waveOut != null)
                {
                    _waveOut.Stop();
                    _waveOut.Dispose();
                    _waveOut = null;
                }

                // 改变状态，会触发 StateChanged 事件
                State = AudioPlayState.Stop;
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            lock (r_lock)
            {
                // Without a WaveOut nothing is playing, so Pause on a stopped player returns and
                // leaves the state at Stop.
                if (AudioStream == null || _waveOut == null)
                {
                    return;
                }

                _waveOut.Pause();
                State = AudioPlayState.Pause;
            }
        }

        /// <summary>
        /// 启动进度检查任务
        /// </summary>
        private void StartProgressTask()
        {
            var tmpCts = _cts = new CancellationTokenSource();
            // The loop runs on a thread-pool thread, so CurrentTimeChanged handlers, and any
            // StateChanged the end check raises, run off the caller's thread.
            Task.Run(() =>
            {
                while (!tmpCts.IsCancellationRequested)
                {
                    OnCurrentTimeChanged(this.CurrentTime);
                    Thread.Sleep(100);
                }
            }, tmpCts.Token);
        }

        /// <summary>
        /// 停止进度检查任务
        /// </summary>
        private void StopProgressTask()
        {
            // Repeated calls return at once because the field is cleared after the first.
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }
        }

        #region IDisposable Support

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes later calls do nothing, so each resource is released only once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The WaveOut is disposed directly, without Stop, so disposal raises no
                    // StateChanged event; the polling loop ends with it.
                    StopProgressTask();
                    if (_waveOut != null)
                    {
                        _waveOut.Dispose();
                        _waveOut = null;
                    }

                    // 音频流不为空，且设置了自动释放，则释放它
                    if (_audioStream != null && AutoDisposeAudioStream)
                    {
                        // With AutoDisposeAudioStream false the caller keeps ownership of the
                        // stream and must dispose it.
                        _audioStream.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // 不要更改此代码。请在以上 Dispose(bool disposing) 中写入清理代码。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
