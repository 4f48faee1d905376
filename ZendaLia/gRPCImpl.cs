/*
 * Serves one gRPC call whose message is a JSON command: it reads the "function" field, runs the
 * matching alarm routine on Program, and replies with a JSON status string that names the same
 * function. Create, update and delete each change the alarm data, rewrite the config file, re-run
 * the query-flag check and dump the data, in that order; reset does the same but skips the dump.
 */
using System;
using System.Threading.Tasks;
using GRPCAlarmServer;
using Grpc.Core;
using Newtonsoft.Json;

namespace ZendaLia
{
    class gRPCImpl : gRPC.gRPCBase
    {
        public override Task<messageReply> message2alarm(messageRequest request, ServerCallContext context)
        {
            var json = request.Message;
            // Invalid JSON makes DeserializeObject throw; a JSON object with no function member
            // leaves cmd null, which falls to the default case.
            dynamic obj = JsonConvert.DeserializeObject(json);
            string cmd = obj.function;
            string returnMsg = "";
            switch (cmd)
            {
                case "create_alarm_setting":
                    System.Console.WriteLine("create_alarm_setting");
                    Program.ErrorLog("create_alarm_setting");
                    var alarmCreate = obj.parameters.alarm_command;
                    // Only create checks a result: false skips the config write and the following
                    // steps and replies "failed", while update, delete and reset reply "ok"
                    // unconditionally.
                    var status = Program.AddAlarmData(alarmCreate);
                    if (status)
                    {
                        Program.WriteAlarmConfigFile();
                        Program.CheckQueryFlag();
                        Program.DumpAlarmData();
                        // Doubled braces are literal braces, so cmd "create_alarm_setting" gives
                        // {"function":"create_alarm_setting","returns":{"return_status":"ok"}}.
                        returnMsg = $"{{\"function\":\"{cmd}\",\"returns\":{{\"return_status\":\"ok\"}}}}";
                    }
                    else
                    {
                        returnMsg = $"{{\"function\":\"{cmd}\",\"returns\":{{\"return_status\":\"failed\"}}}}";
                    }
                    break;
                case "update_alarm_setting":
                    System.Console.WriteLine("update_alarm_setting");
                    Program.ErrorLog("update_alarm_setting");
                    var alarmUpdate = obj.parameters.alarm_command;
                    Program.UpdateAlarmData(alarmUpdate);
                    Program.WriteAlarmConfigFile();
                    Program.CheckQueryFlag();
                    Program.DumpAlarmData();
                    returnMsg = $"{{\"function\":\"{cmd}\",\"returns\":{{\"return_status\":\"ok\"}}}}";
                    break;
                case "delete_alarm_setting":
                    System.Console.WriteLine("delete_alarm_setting");
                    Program.ErrorLog("delete_alarm_setting");
                    var alarmDelete = obj.parameters.alarm_command;
                    Program.DeleteAlarmData(alarmDelete);
                    Program.WriteAlarmConfigFile();
                    Program.CheckQueryFlag();
                    Program.DumpAlarmData();
                    returnMsg = $"{{\"function\":\"{cmd}\",\"returns\":{{\"return_status\":\"ok\"}}}}";
                    break;
                case "reset_alarm_setting":
                    System.Console.WriteLine("reset_alarm_setting");
                    Program.ErrorLog("reset_alarm_setting");
                    var alarmReset = obj.parameters.alarm_command;
                    // Unlike the other three branches, reset does not call DumpAlarmData
                    // afterwards.
                    Program.ResetAlarmData(alarmReset);
                    Program.WriteAlarmConfigFile();
                    Program.CheckQueryFlag();
                    returnMsg = $"{{\"function\":\"{cmd}\",\"returns\":{{\"return_status\":\"ok\"}}}}";
                    break;
                default:
                    // A null cmd interpolates as empty, giving "function":"" with status "unknow".
                    returnMsg = $"{{\"function\":\"{cmd}\",\"returns\":{{\"return_status\":\"unknow\"}}}}";
                    break;
            }
            // All work is done synchronously, so the reply is returned as an already completed
            // task.
            return Task.FromResult(new messageReply
            {
                Message = returnMsg,
            });


        }    
    }
}
