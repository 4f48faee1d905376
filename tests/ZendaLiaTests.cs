/*
 * Integration and unit tests for ZendaLia's alarm rules. EdgeRecorder stands in for the edge gRPC
 * service and records every alert pushed to it. StartZendaLia runs the program in a scratch
 * directory, and SendAlarm drives its alarm gRPC port on 9008. The rule store at /zendalia.cfg is
 * shared by every test, so it is deleted before and after each one. Unit tests bypass the server:
 * SetAlarmData plants rules in Program's private static AlarmData by reflection, and then
 * CheckTriggerCondition and the *AlarmData methods are called directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Grpc.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZendaLia;

namespace SuiteTests
{
    // Records what reaches message2edge on 127.0.0.1:9007 and answers as CalvoTia's edge server does.
    class EdgeRecorder : GRPCEdgeServer.gRPC.gRPCBase, IDisposable
    {
        /// <summary>
        /// Written from gRPC handler threads and read by the test thread, so every add takes a lock
        /// on the list itself.
        /// </summary>
        public List<string> Messages = new List<string>();
        readonly Server server;

        public EdgeRecorder()
        {
            // Binds with insecure credentials on loopback only; the fixed port 9007 means only one
            // recorder can exist at a time.
            server = new Server { Services = { GRPCEdgeServer.gRPC.BindService(this) }, Ports = { new ServerPort("127.0.0.1", 9007, ServerCredentials.Insecure) } };
            server.Start();
        }

        public override Task<GRPCEdgeServer.messageReply> message2edge(GRPCEdgeServer.messageRequest request, ServerCallContext context)
        {
            lock (Messages) Messages.Add(request.Message);
            // Always answers with an ok return_status, whatever the request contained.
            return Task.FromResult(new GRPCEdgeServer.messageReply { Message = "{\"function\":\"sendiotmessage\",\"returns\":{\"return_status\":\"ok\"}}" });
        }

        /// <summary>
        /// Blocks until shutdown completes so the port is released before the next test binds it.
        /// </summary>
        public void Dispose() { server.ShutdownAsync().Wait(); }
    }

    public class ZendaLiaTests : IDisposable
    {
        /// <summary>
        /// Absolute path at the filesystem root; the constructor and Dispose delete it so each test
        /// starts with no saved rules.
        /// </summary>
        const string strConfig = "/zendalia.cfg";
        const string strRule = "{\"command_id\":\"a1\",\"parameters\":{\"alarm_item\":\"CPU Loading\",\"alarm_operator\":\">=\",\"condition_value\":\"0\",\"alarm_triggered_duration\":\"1\",\"edge_monitoring_interval\":\"1\",\"triggered\":false,\"repeat_times\":0}}";

        public ZendaLiaTests() { File.Delete(strConfig); }

        public void Dispose() { File.Delete(strConfig); }

        /// <summary>
        /// With no directory given, a fresh temp directory is used. A caller passes its own
        /// directory when it needs to tamper with the copied tools.
        /// </summary>
        internal static MonoProcess StartZendaLia(string strDir = null)
        {
            strDir = strDir ?? Helpers.TempDir();
            // File.Copy throws if the target exists, so strDir must not already hold these
            // executables.
            foreach (string strExe in new[] { "query.exe", "query_org.exe", "org2.exe" })
                File.Copy(Path.Combine(Helpers.OutDir, "Osquery", strExe), Path.Combine(strDir, strExe));
            var zendalia = new MonoProcess("ZendaLia/ZendaLia.exe", "", strDir);
            // Startup is considered complete once the output shows the loaded rule store, which
            // begins with {"count". The output is shown if this times out.
            Assert.True(zendalia.WaitFor("{\"count\""), zendalia.Output);
            return zendalia;
        }

        static string SendAlarm(string strFunction, string strAlarm)
        {
            var channel = new Channel("localhost:9008", ChannelCredentials.Insecure);
            try
            {
                var client = new GRPCAlarmServer.gRPC.gRPCClient(channel);
                // Doubled braces are literal braces in String.Format. strAlarm is inserted raw, so
                // it must already be a JSON object, as in
                // {"function":"delete_alarm_setting","parameters":{"alarm_command":{"command_id":"r2"}}}.
                string strRequest = String.Format("{{\"function\":\"{0}\",\"parameters\":{{\"alarm_command\":{1}}}}}", strFunction, strAlarm);
                // WithWaitForReady makes the call wait for the freshly started server to accept
                // connections, up to the 10 second deadline, instead of failing at once.
                var reply = client.message2alarm(new GRPCAlarmServer.messageRequest { Message = strRequest }, new CallOptions(deadline: DateTime.UtcNow.AddSeconds(10)).WithWaitForReady());
                return (string)JObject.Parse(reply.Message)["returns"]["return_status"];
            }
            finally { channel.ShutdownAsync().Wait(); }
        }

        static JObject Config() { return JObject.Parse(File.ReadAllText(strConfig)); }

        /// <summary>
        /// Only the id, operator, threshold and duration vary; the item is always RAM Loading with
        /// a 1 second interval.
        /// </summary>
        static string Rule(string strId, string strOperator, string strValue, string strDuration = "1")
        {
            return String.Format("{{\"command_id\":\"{0}\",\"parameters\":{{\"alarm_item\":\"RAM Loading\",\"alarm_operator\":\"{1}\",\"condition_value\":\"{2}\",\"alarm_triggered_duration\":\"{3}\",\"edge_monitoring_interval\":\"1\",\"triggered\":false,\"repeat_times\":0}}}}", strId, strOperator, strValue, strDuration);
        }

        [Fact]
        public void AlarmSettingsAreChangedSavedAndSurviveARestart()
        {
            using (StartZendaLia())
            {
                Assert.Equal("ok", SendAlarm("create_alarm_setting", Rule("r1", ">", "200")));
                Assert.Equal("ok", SendAlarm("create_alarm_setting", Rule("r2", ">", "300")));
                // A second create with an existing command_id is rejected, and count stays at 2.
                Assert.Equal("failed", SendAlarm("create_alarm_setting", Rule("r2", ">", "400")));
                Assert.Equal("2", (string)Config()["count"]);

                Assert.Equal("ok", SendAlarm("update_alarm_setting", Rule("r1", "<", "5")));
                // After the update, r1 is expected at index 1, behind r2, so the updated rule is
                // read at the end of the list.
                Assert.Equal("<", (string)Config()["data"][1]["parameters"]["alarm_operator"]);

                Assert.Equal("ok", SendAlarm("delete_alarm_setting", "{\"command_id\":\"r2\"}"));
                Assert.Equal("1", (string)Config()["count"]);

                // Edits the saved file directly while the program is still running, to check that
                // these fields are read back on the next start.
                var cfg = Config();
                cfg["data"][0]["parameters"]["triggered"] = true;
                cfg["data"][0]["parameters"]["repeat_times"] = 4;
                File.WriteAllText(strConfig, cfg.ToString());
            }
            // A second start on a new temp directory still reads the same absolute config path, so
            // the rule carries over.
            using (var zendalia = StartZendaLia())
            {
                // the rule written before the restart is read back at start
                Assert.Contains("\"command_id\":\"r1\"", zendalia.Output);
                Assert.Contains("\"triggered\":true", zendalia.Output);
                Assert.Equal("ok", SendAlarm("reset_alarm_setting", "{\"command_id\":\"r1\"}"));
                Assert.False((bool)Config()["data"][0]["parameters"]["triggered"]);
                Assert.Equal(0, (int)Config()["data"][0]["parameters"]["repeat_times"]);
                // An unrecognised function name gets the return_status "unknow" rather than "ok"
                // or "failed".
                Assert.Equal("unknow", SendAlarm("rename_alarm_setting", "{\"command_id\":\"r1\"}"));
            }
        }

        [Fact]
        public void MonitoringFiresOnceAndSendsTheAlertToTheEdgeServer()
        {
            // Makes the temp directory first so the test knows where query.exe is and can rename
            // it.
            string strDir = Helpers.TempDir(), strTool = Path.Combine(strDir, "query.exe");
            using (var edge = new EdgeRecorder())
            using (var zendalia = StartZendaLia(strDir))
            {
                // while the hardware query gives no data the checks go on, and fire once it answers
                File.Move(strTool, strTool + ".off");
                Assert.Equal("ok", SendAlarm("create_alarm_setting", strRule));
                string strLog = Path.Combine(strDir, "error_log_alarm.txt");
                Assert.True(Helpers.WaitUntil(() => File.Exists(strLog) && File.ReadAllText(strLog).Contains("query fail"), 20));
                File.Move(strTool + ".off", strTool);
                Assert.True(zendalia.WaitFor("SendIOTMessage OK!!!"), zendalia.Output);
                // Waits a further 3 seconds so any second alert would reach the recorder before
                // Assert.Single checks that exactly one arrived.
                System.Threading.Thread.Sleep(3000);

                Assert.Single(edge.Messages);
                var request = JObject.Parse(edge.Messages[0]);
                Assert.Equal("sendiotmessage", (string)request["function"]);
                var alert = request["parameters"]["iotmessage"];
                Assert.Equal("alarm_triggered_job", (string)alert["message"]);
                Assert.Equal("a1", (string)alert["data"]["command_id"]);
                Assert.Equal("%", (string)alert["data"]["triggered_unit"]);
                Assert.True((bool)Config()["data"][0]["parameters"]["triggered"]);
            }
        }

        static void SetAlarmData(params string[] rules)
        {
            // AlarmData is a non-public static field. It receives a deserialized JObject shaped
            // like the config file, for example {"count":"1","data":[rule]}, with the count stored
            // as a string.
            typeof(Program).GetField("AlarmData", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, JsonConvert.DeserializeObject(String.Format("{{\"count\":\"{0}\",\"data\":[{1}]}}", rules.Length, String.Join(",", rules))));
        }

        static dynamic RamTable(string strValue)
        {
            // Builds a one-row sensor table whose Value is the reading as a string and whose Unit
            // is "%".
            return JsonConvert.DeserializeObject("[{\"Identifier\":\"/ram/load/0\",\"Name\":\"Memory\",\"Value\":\"" + strValue + "\",\"Unit\":\"%\"}]");
        }

        [Theory]
        [InlineData(">", "50", "50.4", false)]
        [InlineData(">", "50", "50.6", true)]
        [InlineData(">=", "50", "50", true)]
        [InlineData("<", "50", "50", false)]
        [InlineData("<", "50", "49", true)]
        [InlineData("<=", "50", "50", true)]
        [InlineData("==", "50", "50", false)]
        public void CheckTriggerConditionOperators(string strOperator, string strValue, string strReading, bool bFires)
        {
            SetAlarmData(Rule("r1", strOperator, strValue));
            string strIOTMessage = "";
            Assert.Equal(bFires, Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable(strReading), ref strIOTMessage));
        }

        [Fact]
        public void CheckTriggerConditionWaitsForTheRepeatThresholdAndFiresOnce()
        {
            // a duration of 3 with an interval of 1: three readings in a row
            SetAlarmData(Rule("r1", ">", "10", "3"));
            string strIOTMessage = "";
            Assert.False(Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable("20"), ref strIOTMessage));
            Assert.False(Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable("20"), ref strIOTMessage));
            // a miss starts the count again
            Assert.False(Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable("5"), ref strIOTMessage));
            Assert.False(Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable("20"), ref strIOTMessage));
            Assert.False(Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable("20"), ref strIOTMessage));
            Assert.True(Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable("20"), ref strIOTMessage));
            var alert = JObject.Parse(strIOTMessage);
            Assert.Equal("20", (string)alert["data"]["triggered_value"]);
            // CheckTriggerCondition is expected to save the triggered flag to the config file even
            // though the rules were planted in memory.
            Assert.True((bool)Config()["data"][0]["parameters"]["triggered"]);
            // triggered: silent until reset
            Assert.False(Program.CheckTriggerCondition("ralsabex_hwmonitor_ram", RamTable("20"), ref strIOTMessage));
        }

        [Fact]
        public void RulesOnAMissingCommandId()
        {
            SetAlarmData(Rule("r1", ">", "10"));
            // The same JSON shape serves every call; only its command_id matters to update, delete
            // and reset, and none of them match r1.
            dynamic missing = JsonConvert.DeserializeObject(Rule("nope", ">", "10"));
            Assert.False(Program.UpdateAlarmData(missing));
            Assert.False(Program.DeleteAlarmData(missing));
            Assert.False(Program.ResetAlarmData(missing));
            Assert.True(Program.AddAlarmData(missing));
            // the same id again is not added twice
            Assert.False(Program.AddAlarmData(missing));
        }
    }
}
