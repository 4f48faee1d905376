using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace CalvoTia
{
    /// <summary>
    /// The update channel, taken from the private part of RALSABEXUpdater's version (0, 2, other).
    /// </summary>
    public enum EnumVersionState
    {
        VERSION_RELEASE = 0,
        VERSION_DEVELOPMENT = 1,
        VERSION_STAGING = 2
    }

    public enum LogLevel
    {
        INFO,
        WARNING,
        ERROR
    }

    public partial class Form1 : Form
    {
        public delegate string ServerMessageDelegate(string NewMessage);
        public delegate string ClientMessageDelegate(string NewCommand, string NewMessage);

        private static void Log(LogLevel level, string strClass, string strMethod, int nCode, string strMessage)
        {
            ErrorLog(String.Format("[{0}] {1}.{2} ({3}) {4}", level, strClass, strMethod, nCode, strMessage));
        }

        /// <summary>
        /// Mono splits a command line as a shell does, where a backslash escapes the next
        /// character: doubled, the backslashes reach the program as Windows splits them.
        /// </summary>
        static string WindowsArguments(string arguments)
        {
            return Environment.OSVersion.Platform == PlatformID.Unix ? arguments.Replace("\\", "\\\\") : arguments;
        }

        /// <summary>
        /// Starts the program and goes on without waiting for it.
        /// </summary>
        static void RunProcess(string fileName, string arguments)
        {
            Process.Start(new ProcessStartInfo(fileName, WindowsArguments(arguments)) { UseShellExecute = false, CreateNoWindow = true });
        }

        /// <summary>
        /// Runs the program to its end and returns its exit code.
        /// </summary>
        static int RunProcess2(string fileName, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo(fileName, WindowsArguments(arguments)) { UseShellExecute = false, CreateNoWindow = true }))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Runs the program; the task ends with its exit code, and strProcessAsyncOutput holds what
        /// it printed.
        /// </summary>
        static Task<int> RunProcessAsync(string fileName, string arguments)
        {
            var tcs = new TaskCompletionSource<int>();
            strProcessAsyncOutput = "";

            var process = new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    Arguments = WindowsArguments(arguments),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            process.OutputDataReceived += (sendingProcess, outLine) =>
            {
                if (outLine.Data != null)
                    strProcessAsyncOutput += outLine.Data + "\r\n";
            };

            process.Exited += (sender, args) =>
            {
                // the output ends before the exit code is handed on
                process.WaitForExit();
                tcs.SetResult(process.ExitCode);
                process.Dispose();
            };

            process.Start();
            process.BeginOutputReadLine();

            return tcs.Task;
        }

        /// <summary>
        /// The job queue: {count, data[]}, in arrival order, as CheckDoJobQueue reads it.
        /// </summary>
        private static void CreateJobQueue()
        {
            JobData = JsonConvert.DeserializeObject("{\"count\":\"0\",\"data\":[]}");
        }

        private static void AddJobQueue(Form1 form, dynamic job)
        {
            lock (JobData)
            {
                JobData.data.Add(job);
                JobData.count = Convert.ToString(JobData.data.Count);
            }
        }

        private static void DeleteJobData(dynamic job)
        {
            lock (JobData)
            {
                JobData.data.Remove(job);
                JobData.count = Convert.ToString(JobData.data.Count);
            }
        }
    }
}
