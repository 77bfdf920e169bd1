/*
 * Assembles an ffmpeg argument string from input paths, named options and an output path through
 * chained calls. Plain options are stored as fixed strings. Options whose value depends on later
 * state are stored as functions and evaluated only inside BuildCommand; the concat filter is one,
 * since it needs the final input count. BuildCommand emits each input as -i, then the fixed
 * options, then the computed options, then the quoted output, so a name stored in both
 * dictionaries appears twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace FFmpegCSharp.Commands
{
    public class FFmpegCommandBuilder
    {
        private readonly List<string> r_inputFiles = new List<string>();
        /// <summary>
        /// Setting the same option name again replaces its earlier value.
        /// </summary>
        private readonly Dictionary<string, string> r_args = new Dictionary<string, string>();
        private readonly Dictionary<string, Func<string>> r_argBuilders = new Dictionary<string, Func<string>>();
        private string _outputFile;

        /// <summary>
        /// Empties the builder for reuse; BuildCommand then throws until an input and an output are
        /// set again.
        /// </summary>
        public void Clear()
        {
            _outputFile = null;
            r_inputFiles.Clear();
            r_args.Clear();
            r_argBuilders.Clear();
        }

        public FFmpegCommandBuilder Input(string path)
        {
            r_inputFiles.Add(path);
            return this;
        }

        public FFmpegCommandBuilder Output(string path)
        {
            _outputFile = path;
            return this;
        }

        public FFmpegCommandBuilder SetArg(string name, string value)
        {
            r_args[name] = value;
            return this;
        }

        public FFmpegCommandBuilder SetArg(string name, Func<string> valueBuilder)
        {
            r_argBuilders[name] = valueBuilder;
            return this;
        }

        public FFmpegCommandBuilder SetSampleRate(int sampleRate)
        {
            return SetArg("-ar", $"{sampleRate}");
        }

        public FFmpegCommandBuilder SetChannels(int channels)
        {
            return SetArg("-ac", $"{channels}");
        }

        public FFmpegCommandBuilder SetBitrate(int bitrate)
        {
            // Appends k, so 128 becomes 128k.
            return SetArg("-b:a", $"{bitrate}k");
        }

        public FFmpegCommandBuilder SetQuality(int quality)
        {
            return SetArg("-qscale:a", $"{quality}");
        }

        public FFmpegCommandBuilder SetCompressionLevel(int compressionLevel)
        {
            return SetArg("-compression_level", $"{compressionLevel}");
        }

        public FFmpegCommandBuilder Concat(StreamType types)
        {
            // The filter is computed at build time, so inputs added after Concat still count; for
            // two inputs and Audio only it yields [0:a][1:a]concat=n=2:v=0:a=1[out].
            SetArg("-filter_complex", () =>
            {
                int n = r_inputFiles.Count;
                int v = types.HasFlag(StreamType.Video) ? 1 : 0;
                int a = types.HasFlag(StreamType.Audio) ? 1 : 0;
                StringBuilder filter = new StringBuilder();
                if (v == 1 && a == 1)
                {
                    for (int i = 0; i < r_inputFiles.Count; i++)
                    {
                        filter.Append($"[{i}:v][{i}:a]");
                    }
                }
                else if (v == 1)
                {
                    for (int i = 0; i < r_inputFiles.Count; i++)
                    {
                        filter.Append($"[{i}:v]");
                    }
                }
                else if (a == 1)
                {
                    for (int i = 0; i < r_inputFiles.Count; i++)
                    {
                        filter.Append($"[{i}:a]");
                    }
                }
                filter.Append($"concat=n={n}:v={v}:a={a}[out]");
                return filter.ToString();
            });
            // Maps the filter's [out] label, which BuildKeyValue emits as -map "[out]".
            return SetArg("-map", () => "[out]");
        }

        public FFmpegCommandBuilder AutoOverwrite()
        {
            // The empty value makes BuildKeyValue emit -y with no argument.
            return SetArg("-y", "");
        }

        public string BuildCommand()
        {
            // Missing inputs or a blank output path raise FileNotFoundException with the field
            // name as the message.
            if (r_inputFiles.Count == 0)
            {
                throw new FileNotFoundException("InputFile");
            }
            if (string.IsNullOrWhiteSpace(_outputFile))
            {
                throw new FileNotFoundException("OutputFile");
            }
            var args = r_args.Select(p => BuildKeyValue(p.Key, p.Value));
            // Builders run on every BuildCommand call; a null builder gives a null value and so
            // only the bare option name.
            var builtArgs = r_argBuilders.Select(p => BuildKeyValue(p.Key, p.Value?.Invoke()));
            var inputFiles = r_inputFiles.Select(p => $@"-i ""{p}""");
            return string.Join(" ", inputFiles) + " " + string.Join(" ", args) + " " + string.Join(" ", builtArgs) + $@" ""{_outputFile}""";
        }

        /// <summary>
        /// A blank key is dropped and a blank value gives the name alone. A value with no quote at
        /// either end is wrapped in quotes, so 44100 becomes -ar "44100". A value with a quote at
        /// either end passes through unchanged.
        /// </summary>
        private string BuildKeyValue(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return "";
            }
            if (string.IsNullOrWhiteSpace(value))
            {
                return $"{key}";
            }
            if (!value.StartsWith(@"""") && !value.EndsWith(@""""))
            {
                return $@"{key} ""{value}""";
            }
            return $@"{key} {value}";
        }
    }
}
