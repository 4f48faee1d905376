// Stand-in for the periphery service (the devices' drivers and tools): its gRPC server
// message2periphery on 127.0.0.1:9009. It prints each request; "run_process_file" runs
// parameters.utilities_file with parameters.utilities_argument and waits for it, and every
// function answers return_status "ok".
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Grpc.Core;
using Newtonsoft.Json.Linq;

namespace PeripheryStandIn
{
    class Program : GRPCPeripheryServer.gRPC.gRPCBase
    {
        static void Main(string[] args)
        {
            var server = new Server { Services = { GRPCPeripheryServer.gRPC.BindService(new Program()) }, Ports = { new ServerPort("127.0.0.1", 9009, ServerCredentials.Insecure) } };
            server.Start();
            Console.WriteLine("listening");
            System.Threading.Thread.Sleep(-1);
        }

        public override Task<GRPCPeripheryServer.messageReply> message2periphery(GRPCPeripheryServer.messageRequest request, ServerCallContext context)
        {
            Console.WriteLine(request.Message);
            JObject message = JObject.Parse(request.Message);
            string strFunction = (string)message["function"];
            if (strFunction == "run_process_file")
            {
                string strArguments = (string)message["parameters"]["utilities_argument"];
                // the arguments as Windows hands them on: Mono splits them as a shell does
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    strArguments = strArguments.Replace("\\", "\\\\");
                using (Process process = Process.Start(new ProcessStartInfo((string)message["parameters"]["utilities_file"], strArguments) { UseShellExecute = false }))
                    process.WaitForExit();
            }
            string strReply = new JObject { ["function"] = strFunction, ["returns"] = new JObject { ["return_status"] = "ok" } }.ToString(Newtonsoft.Json.Formatting.None);
            return Task.FromResult(new GRPCPeripheryServer.messageReply { Message = strReply });
        }
    }
}
