using System;
using System.Diagnostics;
using System.IO;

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
