/*
 * Plays several FFmpegAudioStream sources back to back as one stream. The constructor rewinds
 * every source and gives the later ones the first source's output format, so the bytes join
 * without a format change and the format properties can simply forward to the first source. Length
 * and Position map one byte offset over the sources in order, and Read and ReadNextFrame work on
 * the first source not yet at its end. Setting Position, Read and ReadNextFrame share one lock,
 * and the concat stream disposes its sources together with itself.
 */
using FFmpeg.AutoGen;
using NAudio.Wave;
using System;
using System.Linq;

namespace FFmpegCSharp.Streams
{
    public class FFmpegAudioConcatStream : FFmpegAudioStream
    {
        private readonly object r_lock_obj = new object();

        public FFmpegAudioStream[] SourceStreams { get; private set; }
        /// <summary>
        /// Returns the first source whose Position is below its Length. When every source is
        /// finished it returns the last index, so callers still get a valid stream.
        /// </summary>
        public int CurrentSourceIndex
        {
            get
            {
                for (int i = 0; i < SourceStreams.Length; i++)
                {
                    if (SourceStreams[i].Position < SourceStreams[i].Length)
                    {
                        return i;
                    }
                }
                return SourceStreams.Length - 1;
            }
        }
        public FFmpegAudioStream CurrentSourceStream => SourceStreams[CurrentSourceIndex];

        public override WaveFormat WaveFormat => SourceStreams[0].WaveFormat;
        public override long Length => SourceStreams.Sum(p => p.Length);

        public override long Position
        {
            // Adds up the positions of the sources up to and including the first unfinished one.
            // For example, lengths 100 and 200 with positions 100 and 50 give 150.
            get
            {
                long result = 0;
                foreach (var stream in SourceStreams)
                {
                    result += stream.Position;
                    if (stream.Position < stream.Length)
                    {
                        break;
                    }
                }
                return result;
            }
            set
            {
                lock (r_lock_obj)
                {
                    // Spreads the value over the sources in order, filling each up to its Length.
                    // For example, 150 over lengths 100 and 200 puts the first source at 100 and
                    // the second at 50, and sets any later source to 0.
                    long current = value;
                    foreach (var stream in SourceStreams)
                    {
                        long streamPosition = Math.Min(current, stream.Length);
                        current -= streamPosition;
                        stream.Position = streamPosition;
                    }
                }
            }
        }

        public override int OutputBlockAlign => SourceStreams[0].OutputBlockAlign;
        public override AVSampleFormat OutputSampleFormat => SourceStreams[0].OutputSampleFormat;
        public override int OutputSampleRate => SourceStreams[0].OutputSampleRate;
        public override int OutputChannels => SourceStreams[0].OutputChannels;
        public override int OutputAverageBytesPerSecond => SourceStreams[0].OutputAverageBytesPerSecond;
        public override long BitRate => SourceStreams[0].BitRate;
        public override unsafe AVDictionary* MetadataPtr => SourceStreams[0].MetadataPtr;

        public override void SetOutputFormat(int? sampleRate, int? channels, AVSampleFormat? sampleFormat)
        {
            foreach (var stream in SourceStreams)
            {
                stream.SetOutputFormat(sampleRate, channels, sampleFormat);
            }
        }
        internal override void SetOutputFormatToNAudio(int? sampleRate, int? channels, AVSampleFormat? sampleFormat)
        {
            foreach (var stream in SourceStreams)
            {
                stream.SetOutputFormatToNAudio(sampleRate, channels, sampleFormat);
            }
        }

        public override TimeSpan TotalTime => TimeSpan.FromSeconds(SourceStreams.Sum(p => p.TotalTime.TotalSeconds));

        public FFmpegAudioConcatStream(System.Collections.Generic.IEnumerable<FFmpegAudioStream> streams)
        {
            if (streams == null)
            {
                throw new ArgumentNullException(nameof(streams));
            }
            // The array is taken once. The empty check below guarantees that SourceStreams[0]
            // exists, which every forwarding property reads.
            SourceStreams = streams.ToArray();
            if (SourceStreams.Length == 0)
            {
                throw new ArgumentException(nameof(streams));
            }
            foreach (var stream in SourceStreams)
            {
                stream.Position = 0;
            }
            // Starting at index 1 converts every later source to the first source's output format,
            // so Read hands out bytes in a single format throughout.
            for (int i = 1; i < SourceStreams.Length; i++)
            {
                SourceStreams[i].CopyOutputFormatFrom(SourceStreams[0]);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (r_lock_obj)
            {
                int totalRead = 0;
                while (true)
                {
                    while (totalRead < count)
                    {
                        FFmpegAudioStream stream = CurrentSourceStream;
                        // Capping the request at the source's remaining bytes keeps each call
                        // inside one source. For example, with 1000 bytes left in the first source
                        // and a count of 4096, 1000 bytes come from it and the next pass asks the
                        // following source for up to 3096.
                        int toRead = (int)Math.Min(count - totalRead, stream.Length - stream.Position);
                        int bytesRead = stream.Read(buffer, offset + totalRead, toRead);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        totalRead += bytesRead;
                    }
                    FFmpegAudioStream last = CurrentSourceStream;
                    // If nothing was read although the current source still claims bytes, that
                    // source is moved to its end so the next pass goes on to the following source.
                    // The outer loop ends once data was read or the last source is finished.
                    if (totalRead != 0 || last.Position >= last.Length)
                    {
                        break;
                    }
                    last.Position = last.Length;
                }
                return totalRead;
            }
        }

        public override unsafe int ReadNextFrame(byte*** data, out int bytesSize)
        {
            lock (r_lock_obj)
            {
                bytesSize = 0;
                // Once every source is finished, the summed Position reaches the summed Length and
                // no frame is returned.
                if (Position >= Length)
                {
                    return 0;
                }
                FFmpegAudioStream stream = CurrentSourceStream;
                int result = stream.ReadNextFrame(data, out bytesSize);
                // A source that yields no frame before reaching its Length is marked finished, and
                // the read is retried once on the source after it.
                if (result == 0 && stream.Position < stream.Length)
                {
                    stream.Position = stream.Length;
                    stream = CurrentSourceStream;
                    result = stream.ReadNextFrame(data, out bytesSize);
                }
                return result;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Every source is disposed with the concat stream, so streams handed to the
            // constructor belong to it from then on.
            base.Dispose(disposing);
            foreach (var stream in SourceStreams)
            {
                stream.Dispose();
            }
        }

        public override FFmpegAudioStream Clone()
        {
            // Each source is cloned, so the copy reads and is disposed independently of this
            // stream; its format is then set to match this one.
            var clone = new FFmpegAudioConcatStream(SourceStreams.Select(p => p.Clone()));
            clone.CopyOutputFormatFrom(this);
            return clone;
        }
    }
}
