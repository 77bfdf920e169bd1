/*
 * Starts the conversion tool as a child process with its standard streams redirected. A background
 * task then reads its error stream line by line. Each line is matched against, in order: the
 * overwrite prompt, input duration, progress, completion summary and conversion failure. From
 * these the class raises ProgressChanged, OutputFileExistsNotify and Error events. Every line is
 * also kept so that a failure message can be assembled from earlier output. Run returns as soon as
 * the process starts, and Wait blocks until it exits and its output is read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace FFmpegCSharp.Commands {
    public class FFmpegProcess {
        /// <summary>
        /// Every trimmed output line of the current run. GetErrorMessage searches this list when a
        /// failure is reported.
        /// </summary>
        private readonly List<string> _outputMessages = new List<string>();
        private Process? _process;
        private Task? _readTask;
        /// <summary>
        /// Null until a Duration line is seen. Without it, progress lines never raise
        /// ProgressChanged.
        /// </summary>
        private TimeSpan? _duration;
        private TimeSpan _currentTime;
        private double _progress;

        public bool ShowDebugInfo { get; set; } = false;
        public string? FFmpegPath { get; set; }
        public bool IsRunning => _process != null && !_process.HasExited;
        public Exception? LastError { get; private set; }

        public event EventHandler<FFmpegProgressChangedEventArgs>? ProgressChanged;
        public event EventHandler<FFmpegOutputFileExistsNotityEventArgs>? OutputFileExistsNotify;
        public event EventHandler<FFmpegErrorEventArgs>? Error;

        private void OnProgressChanged(double progress) {
            ProgressChanged?.Invoke(this, new FFmpegProgressChangedEventArgs(progress));
        }

        /// <summary>
        /// The handler decides by setting Overwrite on the shared args object. If no handler is
        /// attached, the value read back is whatever the args object starts with.
        /// </summary>
        private void OnOutputFileExistsNotify(out bool overwrite) {
            var args = new FFmpegOutputFileExistsNotityEventArgs();
            OutputFileExistsNotify?.Invoke(this, args);
            overwrite = args.Overwrite;
        }

        private void OnError(Exception ex) {
            LastError = ex;
            Error?.Invoke(this, new FFmpegErrorEventArgs(ex ?? new Exception("error")));
        }

        /// <summary>
        /// Resets per-run state so that durations, progress and messages from a previous run do not
        /// carry into the next one.
        /// </summary>
        private void Clear() {
            _duration = null;
            _progress = 0.0;
            _currentTime = TimeSpan.Zero;
            _outputMessages.Clear();
            LastError = null;
        }

        /// <summary>
        /// Throws InvalidOperationException if a previous process is still running. The command
        /// string is passed as the tool's argument line.
        /// </summary>
        public void Run(string? command) {
            if (IsRunning)
                throw new InvalidOperationException();

            Close();
            Clear();

            _process = new Process();
            _process.StartInfo = CreateProcessStartInfo(command);

            _process.Start();
            // Reading happens on a background task, so all events are raised off the caller's
            // thread.
            ReadOutputLoop(_process);
        }

        /// <summary>
        /// Killing errors are swallowed so that Close is always safe to call. It is called from
        /// Run, from the finalizer, and at the end of the read loop.
        /// </summary>
        public void Close() {
            try {
                if (IsRunning) {
                    _process?.Kill();
                }
            }
            catch {
                //ignore
            }
            _process = null;
            ShowDebug("Close");
        }

        public void Wait() {
            if (IsRunning) {
                _process?.WaitForExit();
            }
            // The last lines are read, and the process closed, after it exits.
            _readTask?.Wait();
        }

        public void SendYes() {
            if (!IsRunning)
                return;

            // Answers the tool's overwrite prompt through the redirected standard input.
            _process!.StandardInput.WriteLine("y");
        }

        ~FFmpegProcess() {
            Close();
        }

        void ShowDebug(object obj) {
            if (ShowDebugInfo)
                Debug.WriteLine(obj);
        }

        private ProcessStartInfo CreateProcessStartInfo(string? arguments) {
            // An instance path takes precedence over the shared default.
            var file = FFmpegPath ?? FFmpegProcessUtils.FFmpegPath;

            return new ProcessStartInfo {
                FileName = file,
                Arguments = arguments,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardErrorEncoding = Encoding.UTF8,
            };
        }

        private bool CanReadOutput(Process? process) {
            try {
                // EndOfStream waits for data or for the stream to end. Any exception, such as the
                // process already being closed, is treated as end of output and stops the read
                // loop.
                return process != null && !process.StandardError.EndOfStream;
            }
            catch {
                return false;
            }
        }

        private int ReadOutput(Process process, char[] buffer, int index, int count) {
            try {
                return process.StandardError.Read(buffer, index, count);
            }
            catch {
                return 0;
            }
        }

        /// <summary>
        /// Reads in 1024-char chunks and splits on both '\r' and '\n', because progress lines are
        /// separated by carriage returns rather than newlines. Empty segments between consecutive
        /// separators are skipped. For example, "a\r\nb" yields the lines "a" and "b".
        /// </summary>
        private void ReadOutputLoop(Process? process) {
            _readTask = Task.Run(() => {
                var sbuilder = new StringBuilder();

                while (CanReadOutput(process)) {
                    var buffer = new char[1024];
                    var bufferLen = ReadOutput(process!, buffer, 0, buffer.Length);

                    if (bufferLen > 0) {
                        foreach (var c in buffer.Take(bufferLen)) {
                            if (c == '\r' || c == '\n') {
                                if (sbuilder.Length > 0) {
                                    ProcessOutputLine(sbuilder.ToString().Trim());
                                    sbuilder.Clear();
                                }
                            }
                            else {
                                sbuilder.Append(c);
                            }
                        }

                        // The overwrite prompt ends no line and waits for its answer, so it is
                        // handled as soon as it arrives.
                        if (sbuilder.ToString().Contains("[y/N]")) {
                            ProcessOutputLine(sbuilder.ToString().Trim());
                            sbuilder.Clear();
                        }
                    }
                }

                // Flushes any text left after the last separator before the process is released.
                if (sbuilder.Length > 0) {
                    ProcessOutputLine(sbuilder.ToString().Trim());
                    sbuilder.Clear();
                    sbuilder = null;
                }

                Close();
            });
        }

        /// <summary>
        /// When the prompt line is seen, the handler is asked. "y" is sent if the handler
        /// approves, and "n" otherwise, so that the tool never waits for an answer.
        /// </summary>
        private bool AnalyseOutput_Overwrite(string line) {
            //File ‘output.mp4’ already exists. Overwrite? [y/N]
            if (line.Contains("[y/N]")) {
                OnOutputFileExistsNotify(out var overwrite);

                if (overwrite)
                    SendYes();
                else if (IsRunning)
                    _process!.StandardInput.WriteLine("n");

                return true;
            }

            return false;
        }

        /// <summary>
        /// With several inputs, each Duration line adds to the total. For example, 00:01:00.00 and
        /// 00:00:30.00 give 90 seconds as the denominator for progress.
        /// </summary>
        private bool AnalyseOutput_Duration(string line) {
            if (line.StartsWith("Duration:")) {
                var match = Regex.Match(line, @"(?<=(Duration:\s))[0-9]{2}:[0-9]{2}:[0-9]{2}.[0-9]{2}");

                if (match.Success) {
                    if (!_duration.HasValue) {
                        _duration = TimeSpan.Parse(match.Value);
                    }
                    else {
                        _duration = _duration.Value + TimeSpan.Parse(match.Value);
                    }
                }

                return true;
            }

            return false;
        }

        private bool AnalyseOutput_Progress(string line) {
            //frame=  31 fps=0.0 q=-0.0 size=       0kB time=00:00:00.12 bitrate=1511.2kbits/s dup=0 drop=14 speed=0.25x    
            if (line.StartsWith("frame=") || line.StartsWith("size=")) {
                // The lookbehind keeps only the hh:mm:ss.xx value that follows "time=".
                var match = Regex.Match(line, @"(?<=(time=))[0-9]{2}:[0-9]{2}:[0-9]{2}.[0-9]{2}");

                if (match.Success) {
                    _currentTime = TimeSpan.Parse(match.Value);
                    if (_duration.HasValue) {
                        // Once completion has set progress to 100, later progress lines are
                        // ignored.
                        if (_progress < 100.0) {
                            // For example, a time of 00:00:45.00 against a 90-second duration
                            // gives 50. Values are clamped to 0–99, so 100 is reported only by the
                            // completion summary.
                            _progress = _currentTime.TotalSeconds / _duration.Value.TotalSeconds * 100.0;
                            if (_progress < 0.0) {
                                _progress = 0.0;
                            }
                            else if (_progress > 99.0) {
                                _progress = 99.0;
                            }

                            OnProgressChanged(_progress);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        private bool AnalyseOutput_Completed(string line) {
            //video:304338kB audio:19779kB subtitle:0kB other streams:0kB global headers:0kB muxing overhead: 5.7
            if (line.Contains("video:") && line.Contains("audio:") && line.Contains("subtitle:")) {
                _progress =100.0;
                OnProgressChanged(_progress);
                return true;
            }

            return false;
        }

        private bool AnalyseOutput_Error(string line) {
            ////[dash @ 000001730160fbc0] 640 columns (2 chunks), 360 rows (9 chunks); 1.74% compression efficiency
            ////[dash @ 000001730160fbc0] Conversion failed!

            if (line.StartsWith("Conversion failed")) {
                var message = GetErrorMessage();
                OnError(new FFmpegProcessException(message));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Each line is recorded before analysis, and the first analyser that claims the line stops
        /// the chain.
        /// </summary>
        private void ProcessOutputLine(string line) {
            ShowDebug(line);
            _outputMessages.Add(line);

            if (AnalyseOutput_Overwrite(line))
                return;

            if (AnalyseOutput_Duration(line))
                return;

            if (AnalyseOutput_Progress(line))
                return;

            if (AnalyseOutput_Completed(line))
                return;

            if (AnalyseOutput_Error(line))
                return;
        }

        private string GetErrorMessage() {
            //\r\n[out#0/dash @ 00000250d2bbdcc0] Could not write header (incorrect codec parameters ?): Error setting option max_keyframe_interval to value 25.\r\n[aost#0:1/libx264 @ 00000250d2cc3c80] Error submitting a packet to the muxer: Invalid argument\r\n[out#0/dash @ 00000250d2bbdcc0] Error muxing a packet\r\n[vost#0:0/libx264 @ 00000250d2edbec0] Task finished with error code: -22 (Invalid argument)\r\n[vost#0:0/libx264 @ 00000250d2edbec0] Terminating thread with return code -22 (Invalid argument)\r\n[out#0/dash @ 00000250d2bbdcc0] Nothing was written into output file, because at least one of its streams received no packets.\r\n\r\n
            //\r\n[out#0/null @ 0000022f0c90cc00] Nothing was written into output file, because at least one of its streams received no packets.\r\n\r\n
            //\r\n[out#0/mp4 @ 0000022f0c90cc00] Could not write header (incorrect codec parameters ?): Invalid argument\r\n[aost#0:1/aac @ 0000022f0c911400] Error initializing output stream 0:1 -- \r\n[sost#0:2/subrip @ 0000022f0cb6a040] Subtitle encoding currently only possible from text to text or bitmap to bitmap\r\n[out#0/mp4 @ 0000022f0c90cc00] Error setting up codec context options.\r\n[sost#0:2/subrip @ 0000022f0cb6a040] Error initializing output stream 0:2 -- \r\nError opening output file output.mp4.\r\nError opening output files: Invalid argument\r\n\r\n
            //\r\n[out#0/dash @ 00000223fc4ca040] Could not write header (incorrect codec parameters ?): Error setting option max_keyframe_interval to value 25.\r\n[aost#0:1/libx264 @ 00000223fc7253c0] Error submitting a packet to the muxer: Invalid argument\r\n[out#0/dash @ 00000223fc4ca040] Error muxing a packet\r\n[vost#0:0/libx264 @ 00000223fc7a0c00] Task finished with error code: -22 (Invalid argument)\r\n[vost#0:0/libx264 @ 00000223fc7a0c00] Terminating thread with return code -22 (Invalid argument)\r\n[out#0/dash @ 00000223fc4ca040] Nothing was written into output file, because at least one of its streams received no packets.\r\n\r\n

            //\r\n[out#0/null @ 0000029eb53c84c0] video:0kB audio:0kB subtitle:0kB other streams:0kB global headers:0kB muxing overhead: unknown\r\n[vf#0:0  @ 0000029eb5292b00] Task finished with error code: -22 (Invalid argument)\r\n[vf#0:0  @ 0000029eb5292b00] Nothing was written into output file, because at least one of its streams received no packets.\r\n\r\n

            //\r\nframe=    0 fps=0.0 q=0.0 Lsize=       0kB time=00:00:00.00 bitrate=N/A speed=   0x    \r\n[out#0/null @ 000001bb0bbf8b40] video:0kB audio:0kB subtitle:0kB other streams:0kB global headers:0kB muxing overhead: unknown\r\n[vf#0:0  @ 000001bb0aeeb040] Task finished with error code: -22 (Invalid argument)\r\n[vf#0:0  @ 000001bb0aeeb040] Nothing was written into output file, because at least one of its streams received no packets.\r\n\r\n


            var outputLine = _outputMessages.FirstOrDefault(p => p.StartsWith("[out#0/"));
            // Uses the first line tagged with "[out#0/" to learn the output muxer's name.
            if (outputLine == null)
                return "Conversion failed!";

            // Takes the text between "[out#0/" and the "@", then trims it. For example,
            // "[out#0/mp4 @ addr] ..." yields "mp4".
            var muxer = Regex.Match(outputLine, @"(?<=(\[out#0/)).*?\s(?=(@))").Value?.Trim();
            if (string.IsNullOrWhiteSpace(muxer))
                return "Conversion failed!";

            // Collects lines written by that muxer directly, meaning lines starting with "[mp4 @
            // ". Any empty step along the way falls back to the generic failure text.
            var items = _outputMessages.Where(p => p.StartsWith("[" + muxer + " @ "));
            if (items.Count() == 0)
                return "Conversion failed!";

            // Keeps only the text after the closing bracket of each tag.
            items = items.Select(p => Regex.Match(p, @"(?<=(\[" + muxer + @" @ .*])).*").Value?.Trim());
            if (items.Count() == 0)
                return "Conversion failed!";

            // The muxer lines are joined in reverse, newest first. For example, "A" then "B" gives
            // "B. A".
            return string.Join(". ", items.Reverse());
        }
    }
}
