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

            FFmpegProcess processer = new FFmpegProcess();

            try
            {
                processer.ProgressChanged += (s, e) =>
                {
                    progressCallback?.Invoke(e.Value);
                };
                processer.OutputFileExistsNotity += (s, e) =>
                {
                    e.Overwrite = outputFileExistsCallback?.Invoke() ?? false;
                };
                processer.Error += (s, e) =>
                {
                    errorCallback?.Invoke(e.Exception);
                };

                processer.Run(builder.BuildCommand());
            }
            catch
            {
                processer.Close();
                throw;
            }

            return processer;
        }

        public static Task<FFmpegProcess> ConvertAsync(Action<FFmpegCommandBuilder> commandBuilder,
            Action<double> progressCallback = null,
            Action<Exception> errorCallback = null,
            Func<bool> outputFileExistsCallback = null)
        {
            return Task.Run(() =>
            {
                var processer = Convert(commandBuilder, progressCallback, errorCallback, outputFileExistsCallback);

                processer.Wait();

                return processer;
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
