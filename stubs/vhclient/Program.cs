// Stand-in for the VirtualHere client (the USB-over-network hub client): it serves the pipe
// "vhclient" with the commands CalvoTia sends. `vhclient.exe HUB SERIAL DEVICE...` names the hub
// that MANUAL HUB ADD adds, its serial number and its devices; AUTO USE ALL uses them all.
using System;
using System.Text;

namespace VhClientStandIn
{
    class Program
    {
        static string strHub = "";
        static bool bAutoUseAll = false;
        static bool bUsed = false;

        static void Main(string[] args)
        {
            var server = new PipesServerTest.PipeServer();
            server.PipeMessage += (strCommand) =>
            {
                lock (server)
                {
                    Console.WriteLine(strCommand);
                    return Answer(strCommand, args);
                }
            };
            server.Listen("vhclient");
            Console.WriteLine("listening");
            System.Threading.Thread.Sleep(-1);
        }

        static string Answer(string strCommand, string[] args)
        {
            if (strCommand.StartsWith("MANUAL HUB ADD,"))
            {
                strHub = args.Length > 0 ? args[0] : "";
                bUsed = bAutoUseAll && strHub.Length > 0;
            }
            else if (strCommand == "MANUAL HUB REMOVE ALL")
            {
                strHub = "";
                bUsed = false;
            }
            else if (strCommand == "AUTO USE ALL")
            {
                bAutoUseAll = true;
                bUsed = strHub.Length > 0;
            }
            else if (strCommand == "AUTO USE CLEAR ALL")
            {
                bAutoUseAll = false;
            }
            else if (strCommand == "STOP USING ALL LOCAL")
            {
                bUsed = false;
            }
            else if (strCommand == "LIST")
            {
                var sb = new StringBuilder("VirtualHere Client IPC, below are the available devices:\n(Value in brackets = address, * = In-use by you)\n\n");
                if (strHub.Length > 0)
                {
                    sb.AppendFormat("{0} (localhost:7575)\n", strHub);
                    for (int i = 2; i < args.Length; i++)
                        sb.AppendFormat("   {0}--> {1} (localhost.{2})\n", bUsed ? "*" : "", args[i], 10 + i);
                }
                return sb.ToString();
            }
            else if (strCommand.StartsWith("SERVER INFO,"))
            {
                if (strHub.Length == 0 || strCommand.Substring(12) != strHub)
                    return "FAILED";
                return String.Format("NAME: {0}\nSERIAL NUMBER: {1}\n", strHub, args.Length > 1 ? args[1] : "");
            }
            else if (strCommand == "GET CLIENT STATE")
            {
                return String.Format("<connections autoUse=\"{0}\"></connections>", bAutoUseAll ? "all" : "not-set");
            }
            else
            {
                return "FAILED";
            }
            return "OK";
        }
    }
}
