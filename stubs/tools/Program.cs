// Stand-in for the product tools that CalvoTia runs (RALSABEXUpdater.exe, RALSABEXDownloader.exe,
// FECOTA.exe, RALSABEXRestart.exe, the board testers, the SN tool, callfrpc.bat): one program
// copied under each name. It prints its name and arguments and appends them to tools.log in its
// working folder. As the SN tool, `updatesn SN` keeps SN in serialnumber.txt in its working folder
// (the device's memory) and `getsn FILE` writes the kept SN to FILE.
using System;
using System.IO;

namespace ProductToolStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            string strLine = String.Format("{0} {1}", Path.GetFileNameWithoutExtension(typeof(Program).Assembly.Location), String.Join(" ", args));
            Console.WriteLine(strLine);
            File.AppendAllText("tools.log", strLine + Environment.NewLine);
            string strKept = "serialnumber.txt";
            if (args.Length == 2 && args[0] == "updatesn")
                File.WriteAllText(strKept, args[1]);
            else if (args.Length == 2 && args[0] == "getsn" && File.Exists(strKept))
                File.WriteAllText(args[1], File.ReadAllText(strKept));
            return 0;
        }
    }
}
