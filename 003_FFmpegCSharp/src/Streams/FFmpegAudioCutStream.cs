/*
 * Presents a byte range of another FFmpegAudioStream as a stream of its own that starts at 0. The
 * bounds are kept both as byte offsets into the source and as times, because the byte offsets
 * depend on the output format: when SetOutputFormat changes the source's format, the offsets are
 * recomputed from the saved times. Position is the source's position shifted by the begin offset,
 * and Read and ReadNextFrame stop at the end offset. Format properties forward to the source,
 * which the cut stream disposes together with itself.
 */
using FFmpeg.AutoGen;
using NAudio.Wave;
using System;

namespace FFmpegCSharp.Streams
{
    public class FFmpegAudioCutStream : FFmpegAudioStream
    {
        private readonly object r_lock_obj = new object();

        /// <summary>
        /// The begin and end of the cut as times, taken when the stream is built. They keep the
        /// range on the same span of audio when the bytes per second change.
        /// </summary>
        private TimeSpan _sourceBeginTime;
        private TimeSpan _sourceEndTime;

        public FFmpegAudioStream SourceStream { get; private set; }
        public long SourceBeginPosition { get; private set; }
        public long SourceEndPosition { get; private set; }
        /// <summary>
        /// Recomputed from the byte bounds at the current rate. These can differ slightly from the
        /// saved times because the byte bounds were rounded down to whole blocks.
        /// </summary>
        public TimeSpan SourceBeginTime => TimeSpan.FromSeconds((double)SourceBeginPosition / OutputAverageBytesPerSecond);
        public TimeSpan SourceEndTime => TimeSpan.FromSeconds((double)SourceEndPosition / OutputAverageBytesPerSecond);

        public override WaveFormat WaveFormat => SourceStream.WaveFormat;
        public override long Length => (SourceEndPosition - SourceBeginPosition);

        public override long Position
        {
            get
            {
                return (SourceStream.Position - SourceBeginPosition);
            }
            set
            {
                // The requested value is shifted into source coordinates and clamped to the cut.
                // For example, with begin 4000 and end 8000, a value of 5000 puts the source at
                // 8000, and Position then reads back 4000.
                lock (r_lock_obj)
                {
                    long current = value + SourceBeginPosition;
                    if (current < SourceBeginPosition)
                    {
                        current = SourceBeginPosition;
                    }
                    if (current > SourceEndPosition)
                    {
                        current = SourceEndPosition;
                    }
                    SourceStream.Position = current;
                }
            }
        }

        public override int OutputBlockAlign => SourceStream.OutputBlockAlign;
        public override AVSampleFormat OutputSampleFormat => SourceStream.OutputSampleFormat;
        public override int OutputSampleRate => SourceStream.OutputSampleRate;
        public override int OutputChannels => SourceStream.OutputChannels;
        public override int OutputAverageBytesPerSecond => SourceStream.OutputAverageBytesPerSecond;
        public override long BitRate => SourceStream.BitRate;
        public override unsafe AVDictionary* MetadataPtr => SourceStream.MetadataPtr;

        public override void SetOutputFormat(int? sampleRate, int? channels, AVSampleFormat? sampleFormat)
        {
            SourceStream.SetOutputFormat(sampleRate, channels, sampleFormat);

            // New byte bounds come from the saved times at the source's new bytes-per-second rate.
            // For example, 2 s gives 352800 at 176400 bytes per second but 192000 at 96000 bytes
            // per second. Position then returns to the start of the cut.
            long sourceBeginPosition = (long)(_sourceBeginTime.TotalSeconds * SourceStream.OutputAverageBytesPerSecond);
            long sourceEndPosition = (long)(_sourceEndTime.TotalSeconds * SourceStream.OutputAverageBytesPerSecond);
            sourceBeginPosition -= sourceBeginPosition % SourceStream.OutputBlockAlign;
            sourceEndPosition -= sourceEndPosition % SourceStream.OutputBlockAlign;
            if (sourceBeginPosition < 0)
            {
                sourceBeginPosition = 0;
            }
            if (sourceEndPosition > SourceStream.Length)
            {
                sourceEndPosition = SourceStream.Length;
            }

            SourceBeginPosition = sourceBeginPosition;
            SourceEndPosition = sourceEndPosition;
            Position = 0L;
        }
        internal override void SetOutputFormatToNAudio(int? sampleRate, int? channels, AVSampleFormat? sampleFormat)
        {
            SourceStream.SetOutputFormatToNAudio(sampleRate, channels, sampleFormat);
        }

        public FFmpegAudioCutStream(FFmpegAudioStream stream, long beginPosition, long endPosition)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // Both offsets are rounded down to a whole block, so reads start and stop on sample
            // frame boundaries. For example, 1003 with a block align of 4 becomes 1000.
            beginPosition -= beginPosition % stream.OutputBlockAlign;
            endPosition -= endPosition % stream.OutputBlockAlign;
            if (beginPosition < 0)
            {
                beginPosition = 0;
            }
            if (endPosition > stream.Length)
            {
                endPosition = stream.Length;
            }
            // Checked after clamping: a begin offset past the source's length, with the end
            // clamped below it, throws. Equal bounds give an empty cut.
            if (endPosition < beginPosition)
            {
                throw new ArgumentException("endPosition >= beginPosition");
            }

            SourceStream = stream;
            SourceBeginPosition = beginPosition;
            SourceEndPosition = endPosition;
            // Moves the source to the begin offset; the setter needs SourceStream and both bounds
            // to be assigned first.
            Position = 0L;

            // The times are taken from the already rounded byte bounds, which SetOutputFormat
            // later converts back to bytes.
            _sourceBeginTime = TimeSpan.FromSeconds((double)SourceBeginPosition / stream.OutputAverageBytesPerSecond);
            _sourceEndTime = TimeSpan.FromSeconds((double)SourceEndPosition / stream.OutputAverageBytesPerSecond);
        }
        /// <summary>
        /// Times are converted to bytes at the source's current output rate; the byte constructor
        /// then rounds and clamps them.
        /// </summary>
        public FFmpegAudioCutStream(FFmpegAudioStream stream, TimeSpan beginTime, TimeSpan endTime)
            : this(stream, (long)(beginTime.TotalSeconds * stream.OutputAverageBytesPerSecond), (long)(endTime.TotalSeconds * stream.OutputAverageBytesPerSecond))
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (r_lock_obj)
            {
                if (Position >= Length)
                {
                    return 0;
                }
                // The count is trimmed to what remains in the cut. For example, Length 1000,
                // Position 900 and a count of 4096 read at most 100 bytes.
                if (count > Length - Position)
                {
                    count = (int)(Length - Position);
                }
                return SourceStream.Read(buffer, offset, count);
            }
        }

        public override unsafe int ReadNextFrame(byte*** data, out int bytesSize)
        {
            lock (r_lock_obj)
            {
                bytesSize = 0;
                if (Position >= Length)
                {
                    return 0;
                }
                // A frame that runs past the cut's end is handed out up to the end.
                long remaining = Length - Position;
                int samples = SourceStream.ReadNextFrame(data, out bytesSize);
                if (bytesSize > remaining)
                {
                    bytesSize = (int)remaining;
                    // The sample count follows the trimmed byte count. For example, 400 remaining
                    // bytes with a block align of 4 give 100.
                    samples = bytesSize / OutputBlockAlign;
                }
                return samples;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The source is disposed with the cut, so it belongs to this stream once passed in.
            SourceStream.Dispose();
        }

        public override FFmpegAudioStream Clone()
        {
            // The clone uses the same byte bounds over a cloned source, so it reads independently
            // of this stream.
            var clone = new FFmpegAudioCutStream(SourceStream.Clone(), SourceBeginPosition, SourceEndPosition);
            clone.CopyOutputFormatFrom(this);
            return clone;
        }
    }
}
