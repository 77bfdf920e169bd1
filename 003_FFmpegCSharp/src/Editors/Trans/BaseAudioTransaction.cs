/*
 * Base for undoable audio edits. BindingStream keeps a clone of the incoming stream. Do re-encodes
 * the stream built by the subclass into a temporary WAV using the editor's channel, sample rate,
 * sample format and bit rate, and then opens a decoder over that file. Undo hands back a clone of
 * the original stream. Both kept streams belong to the transaction and are released on Dispose.
 */
namespace FFmpegCSharp.Editors.Trans
{
    using System;
    using FFmpegCSharp.Codec;
    using FFmpegCSharp.Streams;

    public abstract class BaseAudioTransaction : IAudioTransaction, IDisposable
    {
        public FFmpegAudioStream? OldStream { get; protected set; }
        public FFmpegAudioStream? NewStream { get; protected set; }

        /// <summary>
        /// Must be called before Do or Undo, because both return null while OldStream is unset.
        /// </summary>
        public virtual void BindingStream(FFmpegAudioStream audioStream)
        {
            OldStream = audioStream.Clone();
        }

        public virtual FFmpegAudioStream? Do(AudioTransactionContext context)
        {
            if (OldStream == null)
                return null;

            // The encode runs only on the first Do. Later calls reuse the cached NewStream, so a
            // redo does not re-encode.
            if (NewStream == null)
            {
                var tempWavPath = context.Editor.GetTempAudioPath("wav");
                // The stream from CreateNewStream is disposed once encoding ends. Only the WAV
                // file on disk is kept, and it is reopened just below.
                using (var editedStream = CreateNewStream())
                {
                    var setting = new FFmpegAudioEncodeSettings
                    {
                        Channels = context.Editor.Channels,
                        SampleRate = context.Editor.SampleRate,
                        SampleFormat = context.Editor.SampleFormat,
                        BitRate = context.Editor.BitRate
                    };
                    FFmpegAudioEncoder.Encode(editedStream, setting, tempWavPath, context.Editor.TransEncodeCallback);
                }
                NewStream = new FFmpegAudioDecodeStream(tempWavPath);
            }

            // Callers always receive clones, so the cached streams stay owned by this transaction
            // until Dispose.
            return NewStream.Clone();
        }

        public virtual FFmpegAudioStream? Undo(AudioTransactionContext context)
        {
            if (OldStream == null)
                return null;

            return OldStream.Clone();
        }

        protected abstract FFmpegAudioStream? CreateNewStream();

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    NewStream?.Dispose();
                    OldStream?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
