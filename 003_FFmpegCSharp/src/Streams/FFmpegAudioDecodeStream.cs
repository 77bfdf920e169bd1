/*
 * Decodes an audio file through FFmpegAudioDecoder and exposes the result as a byte stream in a
 * format NAudio can play. Read copies bytes out of the most recently decoded frame, and decodes
 * the next frame when that one is used up or when Position changed since the last Read. Position
 * is kept clamped to Length and aligned to whole blocks, and setting it seeks the decoder by time.
 * The format chosen for NAudio is remembered and applied again before each Read, so the bytes
 * match WaveFormat. One lock covers reads, seeks and public format changes.
 */
using FFmpeg.AutoGen;
using FFmpegCSharp.Codec;
using NAudio.Wave;
using System;

namespace FFmpegCSharp.Streams
{
    public partial class FFmpegAudioDecodeStream : FFmpegAudioStream
    {
        private readonly FFmpegAudioDecoder _decoder;
        private FFmpegAudioDecodeSettings _decoderSettings;
        /// <summary>
        /// The frame whose Buffer Read copies from. _outputBuffer, _outputBufferIndex and
        /// _outputBufferSize track how much of it has already been handed out.
        /// </summary>
        private FFmpegAudioData _audioFrame;
        private WaveFormat _waveFormat;
        private long _position;
        /// <summary>
        /// The Position after the last Read. A different Position means a seek or a ReadNextFrame
        /// call happened in between, so the rest of the old frame still in the buffer is dropped.
        /// </summary>
        private long _lastReadPosition;
        private int _outputBufferIndex;
        private int _outputBufferSize;
        private byte[] _outputBuffer;

        private readonly object r_lock_obj = new object();

        /// <summary>
        /// The output format picked for NAudio. Read applies it again when SetOutputFormat has
        /// switched the decoder to something else.
        /// </summary>
        private int? _naudioOutputSampleRate;
        private int? _naudioOutputChannels;
        private AVSampleFormat _naudioOutputSampleFormat;

        public override string FileName { get; protected set; }
        public override WaveFormat WaveFormat => _waveFormat;
        public override long Length => _decoder.BytesLength;
        public override long Position
        {
            get
            {
                return _position;
            }
            set
            {
                lock (r_lock_obj)
                {
                    SetPositionNotSeek(value);
                    // Seeks by a time derived from the aligned byte position. For example, 352800
                    // bytes at 176400 bytes per second seeks to 2 seconds.
                    _decoder.SeekTime(TimeSpan.FromSeconds((double)_position / OutputAverageBytesPerSecond));
                }
            }
        }

        public override int OutputBlockAlign => _decoder.OutputBlockAlign;
        public override AVSampleFormat OutputSampleFormat => _decoder.OutputSampleFormat;
        public override int OutputSampleRate => _decoder.OutputSampleRate;
        public override int OutputChannels => _decoder.OutputChannels;
        public override int OutputAverageBytesPerSecond => _decoder.OutputAverageBytesPerSecond;
        public override long BitRate => _decoder.BitRate;
        public override unsafe AVDictionary* MetadataPtr => _decoder.MetadataPtr;

        public override void SetOutputFormat(int? sampleRate, int? channels, AVSampleFormat? sampleFormat)
        {
            lock (r_lock_obj)
            {
                if (_decoderSettings == null)
                {
                    _decoderSettings = new FFmpegAudioDecodeSettings();
                }
                _decoderSettings.OutputSampleRate = sampleRate;
                _decoderSettings.OutputChannels = channels;
                _decoderSettings.OutputSampleFormat = sampleFormat;
                _decoder.SetOutputFormat(_decoderSettings);
            }
        }
        internal override void SetOutputFormatToNAudio(int? sampleRate, int? channels, AVSampleFormat? sampleFormat)
        {
            bool needSetting = false;
            if (_decoderSettings == null)
            {
                _decoderSettings = new FFmpegAudioDecodeSettings();
                needSetting = true;
            }

            // Reconfigures the decoder only on the first call or when the requested values differ
            // from its current settings; otherwise the call that Read makes each time does
            // nothing.
            if (needSetting || _decoderSettings.OutputSampleRate != sampleRate || _decoderSettings.OutputChannels != channels || _decoderSettings.OutputSampleFormat != sampleFormat)
            {
                _naudioOutputSampleRate = sampleRate;
                // Channels default to the decoder's count and are capped at 2, so a 6-channel file
                // is output as stereo. A missing sample format falls back to the decoder's
                // SampleFormat, and GetOutputFormat then picks the format and encoding to use.
                _naudioOutputChannels = Math.Min(channels == null ? _decoder.OutputChannels : (int)channels, 2);
                GetOutputFormat(sampleFormat == null ? _decoder.SampleFormat : (AVSampleFormat)sampleFormat, out _naudioOutputSampleFormat, out WaveFormatEncoding encoding);

                _decoderSettings.OutputSampleRate = _naudioOutputSampleRate;
                _decoderSettings.OutputChannels = _naudioOutputChannels;
                _decoderSettings.OutputSampleFormat = _naudioOutputSampleFormat;
                _decoder.SetOutputFormat(_decoderSettings);
                // WaveFormat is built from the values the decoder reports after applying the
                // settings, not from the requested ones, so it describes the bytes actually
                // produced.
                _waveFormat = WaveFormat.CreateCustomFormat(encoding, _decoder.OutputSampleRate, _decoder.OutputChannels, _decoder.OutputAverageBytesPerSecond, _decoder.OutputBlockAlign, _decoder.OutputBitsPerSample);
            }
        }

        public FFmpegAudioDecodeStream(string fileName)
            : this(new FFmpegAudioDecoder(fileName))
        {

        }

        public FFmpegAudioDecodeStream(FFmpegAudioDecoder decoder)
        {
            _decoder = decoder;
            // Passing nulls sets up the default NAudio format, so WaveFormat is valid before the
            // first Read.
            SetOutputFormatToNAudio(null, null, null);

            FileName = decoder.FileName;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (r_lock_obj)
            {
                // For example, after SetOutputFormat(48000, 6, null) the stored NAudio values no
                // longer match the settings, so they are applied again before any bytes are
                // copied.
                SetOutputFormatToNAudio(_naudioOutputSampleRate, _naudioOutputChannels, _naudioOutputSampleFormat);
                int totalRead = 0;
                while (totalRead < count)
                {
                    // On the first Read the buffer index and size are both 0, so a frame is
                    // decoded.
                    if (_outputBufferIndex >= _outputBufferSize || Position != _lastReadPosition)
                    {
                        if (!_decoder.ReadNextFrame(ref _audioFrame))
                        {
                            // The audio can end before the container's duration: the stream is at its end.
                            SetPositionNotSeek(Length);
                            break;
                        }

                        _outputBufferIndex = 0;
                        _outputBufferSize = _audioFrame.Buffer.Length;
                        _outputBuffer = _audioFrame.Buffer;
                    }

                    // Copies as much of the current frame as fits; a frame larger than the count
                    // is finished by later Read calls.
                    int currentCopyLength = Math.Min(count - totalRead, _outputBufferSize - _outputBufferIndex);
                    Buffer.BlockCopy(_outputBuffer, _outputBufferIndex, buffer, offset + totalRead, currentCopyLength);
                    totalRead += currentCopyLength;
                    _outputBufferIndex += currentCopyLength;
                }
                // Position advances by the bytes handed out, clamped and aligned, and stays at
                // Length once the audio has ended.
                SetPositionNotSeek(Position + totalRead);
                _lastReadPosition = Position;
                return totalRead;
            }
        }

        public override unsafe int ReadNextFrame(byte*** data, out int bytesSize)
        {
            lock (r_lock_obj)
            {
                int result = _decoder.ReadNextFrame(data, out bytesSize);
                if (result > 0)
                {
                    // Position follows the frame's byte size. The next Read then sees the changed
                    // Position and decodes a new frame instead of continuing its buffer.
                    SetPositionNotSeek(Position + bytesSize);
                }
                return result;
            }
        }

        /// <summary>
        /// Clamps the value to the range 0 through Length and rounds it down to a whole block
        /// without moving the decoder. For example, 1003 with a block align of 4 becomes 1000.
        /// </summary>
        private void SetPositionNotSeek(long position)
        {
            if (position < 0)
            {
                position = 0;
            }
            position = Math.Min(position, Length);
            position -= position % OutputBlockAlign;
            _position = position;
        }

        public override FFmpegAudioStream Clone()
        {
            // The copy opens the file again by name with its own decoder, then takes this stream's
            // output format.
            var clone = new FFmpegAudioDecodeStream(FileName);
            clone.CopyOutputFormatFrom(this);
            return clone;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_decoder != null)
            {
                // The decoder is disposed with the stream, including a decoder that was passed to
                // the constructor.
                _decoder.Dispose();
            }
        }
    }
}
