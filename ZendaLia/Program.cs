/*
 * Runs a Windows background monitor that loads alarm settings, hosts a local gRPC alarm service
 * and then polls hardware data once per second. Main checks the account, loads the alarm config
 * (or falls back to defaults), starts the service on port 9008, sets InitState to 1 and starts a
 * one-second timer. On each tick the handler advances per-category counters, and when a counter
 * passes its interval it reads the CPU, RAM or storage table. Readings that meet a trigger
 * condition are sent as IoT messages to a local edge gRPC server on port 9007.
 */
using System;
using System.Threading;

using Newtonsoft.Json;

using System.Timers;
using System.Security.Principal;
using System.Diagnostics;
using Grpc.Core;
using GRPCEdgeServer;
using GRPCAlarmServer;
namespace ZendaLia
{
    partial class Program
    {
        /// <summary>
        /// Created unsignalled, so Main blocks on it and the process stays alive while the timer
        /// does the work.
        /// </summary>
        static System.Threading.ManualResetEvent waitHandle = new ManualResetEvent(false);
        static bool bTimerEntryDebugMessage = false;
        static bool bErrorToLogFile = true;

        static bool bGotConfigFile = false;

        /// <summary>
        /// Stays 0 until Main finishes setup; the timer handler does nothing unless it is 1.
        /// </summary>
        static int InitState = 0;


        static bool bReadCPUData = false;
        static bool bReadRAMData = false;
        static bool bReadStorageData = false;

        /// <summary>
        /// Counted in timer ticks of one second each, not in seconds of elapsed time.
        /// </summary>
        static int ReadCPUData_Interval = 60;
        static int ReadRAMData_Interval = 60;
        static int ReadStorageData_Interval = 60;

        /// <summary>
        /// Incremented once per tick while the matching read flag is on, and reset to 0 after each
        /// read.
        /// </summary>
        static int ReadCPUData_DelayCount = 0;
        static int ReadRAMData_DelayCount = 0;
        static int ReadStorageData_DelayCount = 0;

        static bool bLaunchBySystemAccount = false;
        static bool bAllowRunByUserAccount = true;
        static System.Timers.Timer _TimersTimer;

        public static bool SendIOTMessage(string strIOTMessage)
        {
            bool bResult = false;
            // Doubled braces are literal braces, and strIOTMessage is inserted unquoted, so it
            // must already be valid JSON; for example "{}" gives
            // {"function":"sendiotmessage","parameters":{"iotmessage":{}}}.
            string strRequest = string.Format("{{\"function\":\"{0}\",\"parameters\":{{\"{1}\":{2}}}}}", "sendiotmessage", "iotmessage", strIOTMessage);

            // Create a channel
            Channel channel = new Channel("127.0.0.1:9007", ChannelCredentials.Insecure);
            try
            {
                // Create a client and make calls
                var client = new GRPCEdgeServer.gRPC.gRPCClient(channel);
                var reply = client.message2edge(new GRPCEdgeServer.messageRequest { Message = strRequest });

                dynamic replyData = JsonConvert.DeserializeObject(reply.Message);
                string reply_status = replyData.returns.return_status;

                // Only an exact, case-sensitive "ok" counts as success; a missing returns field
                // throws and is logged by the catch.
                if (string.Compare(reply_status, "ok") == 0)
                {
                    RawLog(string.Format("SendIOTMessage OK!!!"));
                    bResult = true;
                }
                else
                {
                    ErrorLog(String.Format("GRPCEdgeServer return error {0}!!!", reply_status));
                }
            }
            catch (Exception e)
            {
                ErrorLog(e.ToString());
            }
            finally
            {
                // A new channel is opened on every call, and this blocks until it has shut down,
                // on success or failure.
                channel.ShutdownAsync().Wait();
            }

            return bResult;
        }

        private static void _TimersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (bTimerEntryDebugMessage)
            {
                Console.WriteLine("_TimersTimer_Elapsed.........Start");
            }

            // Stopping the timer here and restarting it in finally keeps ticks from overlapping
            // while a slow read or gRPC call runs. The next interval counts from the end of this
            // run.
            _TimersTimer.Stop();

            try
            {
                if (InitState == 1)     // 正常執行階段
                {
                    if (bReadCPUData)
                    {
                        // The comparison uses the value before the increment. With an interval of
                        // 60, ticks 1 to 60 see 0 to 59 and skip, and tick 61 sees 60 and reads,
                        // so each read comes about 61 ticks after the last.
                        if (ReadCPUData_DelayCount++ >= ReadCPUData_Interval)
                        {
                            Console.WriteLine("Read ralsabex_hwmonitor_cpu...");

                            dynamic tableData = null;
                            string strIOTMessage = "{}";

                            GetRealTimeData("ralsabex_hwmonitor_cpu", ref tableData);

                            if (CheckTriggerCondition("ralsabex_hwmonitor_cpu_load", tableData, ref strIOTMessage))
                            {
                                SendIOTMessage(strIOTMessage);
                            }
                            // The same strIOTMessage is passed by ref to both CPU checks, so the
                            // temperature check starts from whatever the load check left in it.
                            if (CheckTriggerCondition("ralsabex_hwmonitor_cpu_temp", tableData, ref strIOTMessage))
                            {
                                SendIOTMessage(strIOTMessage);
                            }

                            ReadCPUData_DelayCount = 0;
                        }
                    }
                    if (bReadRAMData)
                    {
                        if (ReadRAMData_DelayCount++ >= ReadRAMData_Interval)
                        {
                            Console.WriteLine("Read ralsabex_hwmonitor_ram...");

                            dynamic tableData = null;
                            string strIOTMessage = "";
                            GetRealTimeData("ralsabex_hwmonitor_ram", ref tableData);

                            if (CheckTriggerCondition("ralsabex_hwmonitor_ram", tableData, ref strIOTMessage))
                            {
                                SendIOTMessage(strIOTMessage);
                            }

                            ReadRAMData_DelayCount = 0;
                        }
                    }
                    if (bReadStorageData)
                    {
                        if (ReadStorageData_DelayCount++ >= ReadStorageData_Interval)
                        {
                            Console.WriteLine("Read ralsabex_hwmonitor_hdd...");

                            dynamic tableData = null;
                            string strIOTMessage = "";

                            GetRealTimeData("ralsabex_hwmonitor_hdd", ref tableData);
                            if (CheckTriggerCondition("ralsabex_hwmonitor_hdd", tableData, ref strIOTMessage))
                            {
                                SendIOTMessage(strIOTMessage);
                            }
                            ReadStorageData_DelayCount = 0;
                        }
                    }
                }
            }
            finally
            {
                _TimersTimer.Start();
            }
        }


        static void Main(string[] args)
        {
            ErrorLog(string.Format("ZendaLia Program Start....."));

            // Either substring marks the process as system-launched. Both checks are
            // case-sensitive matches anywhere in the account name.
            if (WindowsIdentity.GetCurrent().Name.IndexOf("SYSTEM") >= 0)
            {
                bLaunchBySystemAccount = true;
            }
            if (WindowsIdentity.GetCurrent().Name.IndexOf("Sys") >= 0)
            {
                bLaunchBySystemAccount = true;
            }

            ErrorLog(String.Format("Run by {0} account", WindowsIdentity.GetCurrent().Name));

            // With bAllowRunByUserAccount set to true, user accounts pass this check.
            if ((bLaunchBySystemAccount == false) &&
                (bAllowRunByUserAccount == false))
            {
                ErrorLog(String.Format("CaldeLin Program Exit, Current not support launch by user account !!!!!!!! PID={0}", Process.GetCurrentProcess().Id));
                return;
            }
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;

            // When no config file is loaded, InitAlarmData supplies the alarm data instead. Both
            // paths then go through the same dump and query-flag steps.
            if (GetAlarmConfigFile())
            {
                Console.WriteLine("Get alarm config data");
                ErrorLog(string.Format("Get alarm config data"));
                bGotConfigFile = true;
            }
            else
            {
                InitAlarmData();
            }
            DumpAlarmData();
            CheckQueryFlag();

            Initialize_GRPCServer();

            // This is set before the timer starts, so the very first tick already does polling
            // work.
            InitState = 1;


            // Create a timer with a one second interval.
            _TimersTimer = new System.Timers.Timer();
            _TimersTimer.Interval = 1000;
            _TimersTimer.Elapsed += new ElapsedEventHandler(_TimersTimer_Elapsed);
            _TimersTimer.Start();

            waitHandle.WaitOne();
        }

        private static void Initialize_GRPCServer()
        {
            Grpc.Core.Server server = new Server();
            server.Services.Add(GRPCAlarmServer.gRPC.BindService(new gRPCImpl()));
            // The port is bound to localhost without TLS, so only local clients reach the alarm
            // service.
            server.Ports.Add(new ServerPort("localhost", 9008, ServerCredentials.Insecure));
            // The server is held only in a local variable, and the method returns right after
            // Start so Main can go on to start the timer.
            server.Start();
        }

    }
}
