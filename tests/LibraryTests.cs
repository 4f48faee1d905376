/*
 * Exercises the shared libraries and small tools directly: the named-pipe server and client,
 * DraneZa's output_time and set_time commands, LanlaZo's package list parsing, and RALSABEXComm's
 * process runner and error log. The tools run through Helpers in temporary folders. LanlaZo is
 * called in this process with the current directory switched, because GetOTAPackageInfo reads
 * ota_package.dat from the current folder.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace SuiteTests
{
    public class LibraryTests
    {
        [Fact]
        public void PipeServerAnswersTwoMessagesInARow()
        {
            // A GUID in the pipe name keeps this server apart from any other test's or earlier
            // run's pipe.
            string strPipe = "SuiteTestPipe" + Guid.NewGuid().ToString("N");
            var server = new PipesServerTest.PipeServer();
            server.PipeMessage += (strRequest) => "re:" + strRequest;
            server.Listen(strPipe);

            var client = new PipesClientTest.PipeClient();
            // Two requests on the same pipe name check that the server still answers after its
            // first reply; each answer is the handler's result for that request.
            Assert.Equal("re:one", client.SendAndGet("one", strPipe));
            Thread.Sleep(200);
            Assert.Equal("re:two", client.SendAndGet("two", strPipe));
        }

        [Fact]
        public void DraneZaWritesTheUtcTimeAndSetsItBack()
        {
            string strDir = Helpers.TempDir();
            Helpers.Run("DraneZa/DraneZa.exe", "output_time now.txt", strDir);
            string strTime = File.ReadAllText(Path.Combine(strDir, "now.txt"));
            DateTime time = DateTime.Parse(strTime);
            // The file must hold a time within 60 seconds of UtcNow, so output_time writes UTC and
            // not local time.
            Assert.True(Math.Abs((DateTime.UtcNow - time).TotalSeconds) < 60);

            // set_time reads the file back and echoes the same string with " UTC" appended; with
            // no file name it prints the wrong-parameter message instead.
            string strOutput = Helpers.Run("DraneZa/DraneZa.exe", "set_time now.txt", strDir);
            Assert.Contains("SetSystemTime " + strTime + " UTC", strOutput);
            Assert.Contains("wrong parameter !!!!!", Helpers.Run("DraneZa/DraneZa.exe", "set_time", strDir));

            // a user that may not change the clock (not root) is told so, with exit code 1
            var psi = new System.Diagnostics.ProcessStartInfo("setpriv", String.Format("--reuid=65534 --regid=65534 --clear-groups mono \"{0}\" set_time now.txt", Path.Combine(Helpers.OutDir, "DraneZa/DraneZa.exe"))) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = strDir };
            // The child starts with this process's environment and these two values override it;
            // MONO_IOMAP=all lets Mono match paths regardless of case and separators.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["HOME"] = "/tmp";
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so the child can't block
                // on a full output pipe while the test waits for it.
                Assert.Contains("SetSystemTime error 1314 !!!!!", p.StandardOutput.ReadToEnd());
                p.WaitForExit();
                Assert.Equal(1, p.ExitCode);
            }
        }

        /// <summary>
        /// Writes the JSON to ota_package.dat in a new folder (no file when strJson is null), calls
        /// GetOTAPackageInfo with that folder as the current directory, and restores the old
        /// directory even if the call throws. The current directory is process-wide, so other code
        /// running in this process meanwhile sees the change.
        /// </summary>
        static int GetOTAPackageInfoIn(string strJson, LanlaZo.Engine engine)
        {
            string strDir = Helpers.TempDir();
            if (strJson != null)
                File.WriteAllText(Path.Combine(strDir, "ota_package.dat"), strJson);
            string strOld = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(strDir);
            try { return engine.GetOTAPackageInfo(); }
            finally { Directory.SetCurrentDirectory(strOld); }
        }

        [Fact]
        public void LanlaZoReadsThePackageList()
        {
            var engine = new LanlaZo.Engine();
            engine.Initialize();
            string strJson = "{\"count\":2,\"data\":[{\"name\":\"agent\",\"version\":\"1.2\",\"datetime\":\"2024-03-05\"},{\"name\":\"ui\",\"version\":\"3.4\",\"datetime\":\"2024-03-06\"}]}";
            // count 2 with two data items returns 2, and each list gets one entry per item, in
            // file order.
            Assert.Equal(2, GetOTAPackageInfoIn(strJson, engine));
            Assert.Equal(new[] { "agent", "ui" }, engine.nameList);
            Assert.Equal(new[] { "1.2", "3.4" }, engine.versionList);
            Assert.Equal(new[] { "2024-03-05", "2024-03-06" }, engine.installdateList);
        }

        [Fact]
        public void LanlaZoErrorPaths()
        {
            var engine = new LanlaZo.Engine();
            engine.Initialize();
            // no file: 0 and the lists are left as they were
            engine.nameList.Add("kept");
            Assert.Equal(0, GetOTAPackageInfoIn(null, engine));
            Assert.Equal(new[] { "kept" }, engine.nameList);
            // count larger than data: 0, with the items that could be read
            Assert.Equal(0, GetOTAPackageInfoIn("{\"count\":3,\"data\":[{\"name\":\"a\",\"version\":\"1\",\"datetime\":\"d\"}]}", engine));
            // Only "a" is left, so the lists are cleared before parsing even though the result is
            // 0.
            Assert.Equal(new[] { "a" }, engine.nameList);
        }

        [Fact]
        public void RunProcessWaitsForAChildWithMoreOutputThanThePipeHolds()
        {
            var comm = new RALSABEXCommon.RALSABEXComm();
            // seq 1 100000 writes about 589 KB, far more than a pipe buffer holds; the call runs
            // on a worker task, so a hang turns into a failed 30-second wait instead of a stuck
            // test run.
            Assert.True(System.Threading.Tasks.Task.Run(() => comm.RunProcess("seq", "1 100000", Helpers.TempDir(), true, true, true)).Wait(30000));
        }

        [Fact]
        public void ErrorLogAppendsOneLinePerCall()
        {
            string strLog = Path.Combine(Helpers.TempDir(), "log.txt");
            var comm = new RALSABEXCommon.RALSABEXComm();
            comm.ErrorLog("first", strLog);
            comm.ErrorLog("second", strLog);
            // Each call appends one line ending in " : " and the message, so two calls give
            // exactly two lines, in call order.
            string[] lines = File.ReadAllLines(strLog);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" : first", lines[0]);
            Assert.EndsWith(" : second", lines[1]);
        }
    }
}
