// Stand-in for the product tools that CalvoTia runs (RALSABEXUpdater.exe and the others): one
// program copied under each name. It prints its name and arguments and appends them to tools.log
// in its working folder.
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
            return 0;
        }
    }
}
