/*
 * Runs the program as a single-instance Windows Forms app, or prints the entry assembly version
 * when asked. Main first collects the processes that look like copies of this program, then either
 * answers a GetVersion argument or opens Form1 only when no other copy is running. A WebClient
 * subclass gives every request it builds a shorter timeout.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;

namespace CalvoTia
{
    #region  Webクラスのタイムアウト値を設定する
    public class TestWebClient : WebClient
    {
        public Uri ResponseUri;//リダイレクストのURL

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            w.Timeout = 5000;//タイムアウト値5秒
            return w;
        }
    }
    #endregion

    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Process[] ps = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            // Under Mono another copy is listed by the runtime's name: find the copies by the mono command line that runs this program
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                string strExe = System.IO.Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location);
                // Each process's /proc cmdline is split on NUL. It matches when its first argument
                // names a mono executable and any argument equals this assembly's file name;
                // processes whose cmdline can't be read are dropped.
                ps = Array.FindAll(Process.GetProcesses(), p => { try { string[] cmd = System.IO.File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0'); return System.IO.Path.GetFileName(cmd[0]).StartsWith("mono") && Array.Exists(cmd, a => System.IO.Path.GetFileName(a) == strExe); } catch (Exception) { return false; } });
            }
           


            // Arguments without GetVersion let Main return without opening the form.
            if (args.Length != 0)
            {
                for (int i = 0; i <= args.Length - 1; i++)
                {
                    if (string.Compare(args[i], "GetVersion") == 0)
                    {
                        Console.Write(System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
                        System.Environment.Exit(2);
                    }
                }
            }
            else
            {
                // The list includes this process, so more than one entry means another copy is
                // running.
                if (ps.Length > 1)
                {
                    System.Environment.Exit(2);
                }
                else
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Form1());
                }
            }
        }
    }
}
