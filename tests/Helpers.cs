using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

[assembly: Xunit.TestCollectionOrderer("SuiteTests.CalvoTiaLastOrderer", "SuiteTests")]

namespace SuiteTests
{
    static class Helpers
    {
        // out/SuiteTests/ -> out/
        public static string OutDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Helpers).Assembly.Location), ".."));

        public static string TempDir()
        {
            string strDir = Path.Combine(Path.GetTempPath(), "suite_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            return strDir;
        }

        public static bool WaitUntil(Func<bool> condition, int nSeconds)
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < nSeconds)
            {
                if (condition())
                    return true;
                System.Threading.Thread.Sleep(100);
            }
            return condition();
        }

        // Runs a built program under mono in the given working folder; returns its output.
        public static string Run(string strProgram, string strArgs, string strWorkDir)
        {
            var psi = new ProcessStartInfo("mono", String.Format("\"{0}\" {1}", Path.Combine(OutDir, strProgram), strArgs))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = strWorkDir
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                string strOutput = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return strOutput;
            }
        }
    }
}

namespace SuiteTests
{
    // A built program started under mono in its own working folder; its output is collected
    // and the process is killed on Dispose.
    class MonoProcess : IDisposable
    {
        readonly Process p;
        readonly System.Text.StringBuilder sbOutput = new System.Text.StringBuilder();

        public MonoProcess(string strProgram, string strArgs, string strWorkDir)
        {
            var psi = new ProcessStartInfo("mono", String.Format("\"{0}\" {1}", Path.Combine(Helpers.OutDir, strProgram), strArgs))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = strWorkDir
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["PATH"] = Path.Combine(Helpers.OutDir, "..", "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            p = new Process { StartInfo = psi };
            p.OutputDataReceived += (s, e) => { lock (sbOutput) sbOutput.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (sbOutput) sbOutput.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        public string Output { get { lock (sbOutput) return sbOutput.ToString(); } }

        public bool HasExited { get { return p.HasExited; } }

        public int ExitCode { get { return p.ExitCode; } }

        // Waits until the output holds strText; false after the timeout.
        public bool WaitFor(string strText, int nSeconds = 20)
        {
            return Helpers.WaitUntil(() => Output.Contains(strText), nSeconds);
        }

        public void Dispose()
        {
            try { if (!p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (Exception) { }
        }
    }
}

namespace SuiteTests
{
    // A pipe server that records what the programs send to a pipe: one per name for the whole run
    // (a pipe server is never closed, and under Mono the servers of one name in one process share
    // a socket). For() clears what was recorded and the reply.
    class PipeRecorder
    {
        static readonly System.Collections.Generic.Dictionary<string, PipeRecorder> recorders = new System.Collections.Generic.Dictionary<string, PipeRecorder>();
        readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();
        public Func<string, string> Reply;

        public static PipeRecorder For(string strPipeName)
        {
            lock (recorders)
            {
                PipeRecorder recorder;
                if (!recorders.TryGetValue(strPipeName, out recorder))
                {
                    recorder = recorders[strPipeName] = new PipeRecorder();
                    var server = new PipesServerTest.PipeServer();
                    server.PipeMessage += (strMessage) => { lock (recorder.Messages) recorder.Messages.Add(strMessage); return recorder.Reply(strMessage); };
                    server.Listen(strPipeName);
                }
                lock (recorder.Messages) recorder.Messages.Clear();
                recorder.Reply = (strMessage) => "ok";
                return recorder;
            }
        }

        public string[] Received { get { lock (Messages) return Messages.ToArray(); } }
    }
}

namespace SuiteTests
{
    // TaltaTo's forms in this process come after the tests that start TaltaTo.exe, and CalvoTia's
    // tests go last: the CalvoTia they start takes the pipe "CalvoTiaPipe" over from the recorder
    // this process serves it with, for the rest of the run.
    public class CalvoTiaLastOrderer : Xunit.ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> testCollections)
        {
            return System.Linq.Enumerable.OrderBy(testCollections, c => c.DisplayName.Contains("CalvoTiaFormExitTests") ? 3 : c.DisplayName.Contains("CalvoTiaForm") ? 2 : c.DisplayName.Contains("CalvoTia") ? 4 : c.DisplayName.Contains("TaltaToFormTests") ? 1 : 0);
        }
    }
}

namespace SuiteTests
{
    // A pipe server in a process of its own that prints each message it gets and answers "ok". It
    // takes a pipe name over from the servers of this process, which share one socket per name.
    class PipeListener : IDisposable
    {
        static string strExe;
        readonly MonoProcess process;

        public PipeListener(string strPipeName)
        {
            lock (typeof(PipeListener))
            {
                if (strExe == null)
                {
                    string strRoot = Path.Combine(Helpers.OutDir, "..");
                    string strMain = Path.Combine(Helpers.TempDir(), "listener.cs");
                    File.WriteAllText(strMain, "class Listener { static void Main(string[] args) { var server = new PipesServerTest.PipeServer(); server.PipeMessage += (m) => { System.Console.WriteLine(m.Replace(\"\\n\", \" \")); return \"ok\"; }; server.Listen(args[0]); System.Console.WriteLine(\"listening\"); System.Threading.Thread.Sleep(-1); } }");
                    var options = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll" }, Path.Combine(Path.GetDirectoryName(strMain), "listener.exe")) { GenerateExecutable = true };
                    var results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromFile(options, strMain, Path.Combine(strRoot, "PipesServerTest/PipeServer.cs"), Path.Combine(strRoot, "PipesServerTest/DelegateMessageServer.cs"));
                    Xunit.Assert.False(results.Errors.HasErrors);
                    strExe = options.OutputAssembly;
                }
            }
            process = new MonoProcess(strExe, strPipeName, Helpers.TempDir());
            Xunit.Assert.True(process.WaitFor("listening"), process.Output);
        }

        public string[] Messages { get { return process.Output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0 && l != "listening").ToArray(); } }

        // the first message that holds strText
        public string WaitFor(string strText, int nSeconds = 30)
        {
            Xunit.Assert.True(Helpers.WaitUntil(() => Messages.Any(m => m.Contains(strText)), nSeconds), process.Output);
            return Messages.First(m => m.Contains(strText));
        }

        public void Dispose() { process.Dispose(); }
    }
}
