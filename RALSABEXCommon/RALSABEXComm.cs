/*
 * Starts external programs with optional output redirection, waiting and windowless launch, and
 * writes timestamped error lines to a log file; logging is gated by two instance flags that
 * RunProcess does not use.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace RALSABEXCommon
{
    public class RALSABEXComm
    {
        /// <summary>
        /// Chooses between the two ErrorLog branches, which format and write the entry identically.
        /// </summary>
        bool bLaunchBySystemAccount = false;
        /// <summary>
        /// When false, ErrorLog writes nothing at all.
        /// </summary>
        bool bErrorToLogFile = true;
        public string TestEcho()
        {
            return "Echo";
        }

        public void RunProcess(string fileName, string arguments, string workingpath, bool bWait, bool stdout, bool nowin)
        {
            Process p = new Process();
            p.StartInfo.FileName = fileName;
            p.StartInfo.Arguments = arguments;

            // Shell execution must be off for RedirectStandardOutput to be allowed.
            p.StartInfo.UseShellExecute = false;
            // Redirected output is read and dropped as it comes, so a child writing much output
            // never blocks on a full pipe.
            p.StartInfo.RedirectStandardOutput = stdout;
            p.StartInfo.CreateNoWindow = nowin;
            p.StartInfo.WorkingDirectory = workingpath;
            p.Start();
            if (stdout)
            {
                p.BeginOutputReadLine();
            }

            if (bWait)
            {
                p.WaitForExit();
            }

            // Close frees this Process object but does not end the child, so without bWait the
            // child keeps running after the method returns.
            p.Close();
        }

        public void ErrorLog(string strErr, string logFile)
        {
            if (bErrorToLogFile == true)
            {

                if (bLaunchBySystemAccount == true)
                {
                    // Each entry is one line: local time as year/month/day and 24-hour time, a
                    // colon, the message, then CRLF.
                    string strError = String.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);

                    // A missing file is created holding just this entry; an existing one keeps its
                    // lines and gets the entry at the end.
                    if (!System.IO.File.Exists(logFile))
                        System.IO.File.WriteAllText(logFile, strError);
                    else
                        System.IO.File.AppendAllText(logFile, strError);
                }
                else
                {
                    string strError = String.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);

                    if (!System.IO.File.Exists(logFile))
                        System.IO.File.WriteAllText(logFile, strError);
                    else
                        System.IO.File.AppendAllText(logFile, strError);
                }
            }
        }
    }
}
