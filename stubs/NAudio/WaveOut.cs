/*
 * Stand-in for NAudio's WaveOut, the Windows sound device (winmm.dll). There is no sound device
 * here: Play pulls the provider's bytes on a background thread at its real-time byte rate and
 * discards them, until Pause, Stop, Dispose or the end of the provider.
 */
using System;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOut : IDisposable
    {
        private const int BufferMilliseconds = 100;

        private readonly object r_lock = new object();
        private IWaveProvider _waveProvider;
        private Thread _thread;
        private volatile bool _playing;

        public void Init(IWaveProvider waveProvider)
        {
            _waveProvider = waveProvider;
        }

        public void Play()
        {
            lock (r_lock)
            {
                if (_waveProvider == null)
                {
                    throw new InvalidOperationException("Must call Init first");
                }
                if (_playing)
                {
                    return;
                }
                Halt();
                _playing = true;
                _thread = new Thread(PlayLoop) { IsBackground = true };
                _thread.Start();
            }
        }

        public void Pause()
        {
            lock (r_lock)
            {
                Halt();
            }
        }

        public void Stop()
        {
            lock (r_lock)
            {
                Halt();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Halt()
        {
            _playing = false;
            _thread?.Join();
            _thread = null;
        }

        private void PlayLoop()
        {
            var buffer = new byte[_waveProvider.WaveFormat.ConvertLatencyToByteSize(BufferMilliseconds)];
            while (_playing)
            {
                if (_waveProvider.Read(buffer, 0, buffer.Length) == 0)
                {
                    _playing = false;
                    break;
                }
                Thread.Sleep(BufferMilliseconds);
            }
        }
    }
}
