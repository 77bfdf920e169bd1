/*
 * Runs an external FFmpeg process. The caller fills an FFmpegCommandBuilder through a delegate,
 * and Convert then connects the process's progress, overwrite-prompt and error events to optional
 * callbacks and starts the built command. ConvertAsync does the same on a thread-pool task and
 * completes only after waiting for the process. FFmpegProgressChangedEventArgs carries the
 * progress value raised by the process.
 */
using System;
using System.Threading.Tasks;

namespace FFmpegCSharp.Commands
{
    public static class FFmpegProcessUtils
    {
        public static string FFmpegPath { get; set; }

        public static FFmpegProcess Convert(Action<FFmpegCommandBuilder> commandBuilder,
            Action<double> progressCallback = null,
            Action<Exception> errorCallback = null,
            Func<bool> outputFileExistsCallback = null)
        {
            FFmpegCommandBuilder builder = new FFmpegCommandBuilder();

            commandBuilder(builder);

            FFmpegProcess process = new FFmpegProcess();

            try
            {
                // The handlers are attached before Run so that events raised as soon as the
                // process starts reach them; a null callback makes its handler do nothing.
                process.ProgressChanged += (s, e) =>
                {
                    progressCallback?.Invoke(e.Value);
                };
                process.OutputFileExistsNotify += (s, e) =>
                {
                    // Without an overwrite callback, Overwrite is set to false for an existing
                    // output file.
                    e.Overwrite = outputFileExistsCallback?.Invoke() ?? false;
                };
                process.Error += (s, e) =>
                {
                    errorCallback?.Invoke(e.Exception);
                };

                process.Run(builder.BuildCommand());
            }
            catch
            {
                // If subscribing or starting throws, the process is closed before the exception is
                // rethrown, so no half-started process is left open.
                process.Close();
                throw;
            }

            // Convert does not call Wait itself; ConvertAsync adds that step.
            return process;
        }

        public static Task<FFmpegProcess> ConvertAsync(Action<FFmpegCommandBuilder> commandBuilder,
            Action<double> progressCallback = null,
            Action<Exception> errorCallback = null,
            Func<bool> outputFileExistsCallback = null)
        {
            return Task.Run(() =>
            {
                var process = Convert(commandBuilder, progressCallback, errorCallback, outputFileExistsCallback);

                // An exception from Convert or Wait faults the returned task.
                process.Wait();

                return process;
            });
        }
    }

    public class FFmpegProgressChangedEventArgs : EventArgs
    {
        public double Value { get; }

        public FFmpegProgressChangedEventArgs(double value)
        {
            Value = value;
        }
    }
}
