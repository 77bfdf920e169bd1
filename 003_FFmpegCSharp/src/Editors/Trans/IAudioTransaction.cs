/*
 * Editing step bound to an FFmpegAudioStream; Do and Undo each take a context and return a stream.
 */
using System;
using FFmpegCSharp.Streams;

namespace FFmpegCSharp.Editors.Trans
{
    public interface IAudioTransaction : IDisposable
    {
        void BindingStream(FFmpegAudioStream audioStream);

        
        FFmpegAudioStream Do(AudioTransactionContext context);

        FFmpegAudioStream Undo(AudioTransactionContext context);
    }
}
