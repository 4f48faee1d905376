/*
 * Starts CalvoTia.exe under Mono in a new temporary folder and checks how the process behaves from
 * outside. GetVersion prints the version of this test assembly and exits with code 2. A second
 * copy started in the same folder exits with code 2 while the first keeps running.
 */
using System;
using System.IO;
using Xunit;

namespace SuiteTests
{
    public class CalvoTiaTests
    {
        [Fact]
        public void GetVersionPrintsTheVersionAndExits2()
        {
            using (var calvotia = new MonoProcess("CalvoTia/CalvoTia.exe", "GetVersion", Helpers.TempDir()))
            {
                Assert.True(Helpers.WaitUntil(() => calvotia.HasExited, 30));
                Assert.Equal(2, calvotia.ExitCode);
                // The expected text comes from this test assembly, so the check holds only while
                // both are built with the same assembly version.
                Assert.Equal(typeof(CalvoTiaTests).Assembly.GetName().Version.ToString(), calvotia.Output.Trim());
            }
        }

        [Fact]
        public void ASecondCopyExitsAtOnce()
        {
            string strDir = Helpers.TempDir();
            string strLog = Path.Combine(strDir, "error_log_manager_sys.txt");
            using (var first = new MonoProcess("CalvoTia/CalvoTia.exe", "", strDir))
            {
                // Waiting for "Version State" in the first copy's log starts the second copy only
                // after the first is up; on timeout the first copy's output becomes the failure
                // message.
                Assert.True(Helpers.WaitUntil(() => File.Exists(strLog) && File.ReadAllText(strLog).Contains("Version State"), 60), first.Output);
                using (var second = new MonoProcess("CalvoTia/CalvoTia.exe", "", strDir))
                {
                    Assert.True(Helpers.WaitUntil(() => second.HasExited, 30));
                    Assert.Equal(2, second.ExitCode);
                }
                // The first copy must still be running, so the second copy's early exit did not
                // end it.
                Assert.False(first.HasExited);
            }
        }
    }
}
