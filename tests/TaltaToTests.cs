/*
 * Tests TaltaTo both as a separate process and as Form1 inside this process. TaltaToTests starts
 * TaltaTo.exe in a work folder holding copies of the Osquery executables, waits for its log and
 * its pipe, and talks to it over TaltaToPipe; PipeRecorder listens on CalvoTiaPipe to capture what
 * TaltaTo sends there. Field and Call reach Form1's private members by reflection.
 * TaltaToFormTests builds Form1 here with its registration state set by hand and follows its
 * traffic through the iothub folder: events.txt per device, registry.json, and method request and
 * response files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SuiteTests
{
    public class TaltaToTests
    {
        /// <summary>
        /// The hub name goes into the connection string and is also the folder under iothub where
        /// the events, registry and method files are found.
        /// </summary>
        internal const string strHub = "hub.test";

        /// <summary>
        /// A new PipeClient is made for every call; the pipe defaults to TaltaToPipe.
        /// </summary>
        internal static string Send(string strCommand, string strPipe = "TaltaToPipe")
        {
            return new PipesClientTest.PipeClient().SendAndGet(strCommand, strPipe);
        }

        // An answer that must not be empty: asked again while it is (the pipe now and then drops
        // a connection under Mono).
        static string Ask(string strCommand)
        {
            string strAnswer = "";
            // The assignment inside the lambda keeps the latest answer, so after 30 seconds of
            // empty answers an empty string is returned and the caller's assertion fails.
            Helpers.WaitUntil(() => (strAnswer = Send(strCommand)).Length > 0, 30);
            return strAnswer;
        }

        internal static string WorkFolder()
        {
            string strDir = Helpers.TempDir();
            // Copies the three Osquery executables into a new temporary folder that becomes
            // TaltaTo's working directory.
            foreach (string strExe in new[] { "query.exe", "query_org.exe", "org2.exe" })
                File.Copy(Path.Combine(Helpers.OutDir, "Osquery", strExe), Path.Combine(strDir, strExe));
            return strDir;
        }

        internal static MonoProcess StartTaltaTo()
        {
            string strDir = WorkFolder();
            var taltato = new MonoProcess("TaltaTo/TaltaTo.exe", "", strDir);
            // its pipe server is up once the constructor logs the versions
            string strLog = Path.Combine(strDir, "error_log_sys.txt");
            Assert.True(Helpers.WaitUntil(() => File.Exists(strLog) && File.ReadAllText(strLog).Contains("Version State"), 30), taltato.Output);
            // and it answers once its window is up (the handler needs the form's handle)
            Assert.True(Helpers.WaitUntil(() => Send("{\"command\":\"getstatus\"}").Length > 0, 30));
            return taltato;
        }

        internal static object Field(object form, string strName, object value = null)
        {
            // Finds a private instance or static field of Form1. A non-null value is written first
            // and the current value is then returned, so null can't be set through this helper.
            FieldInfo field = typeof(TaltaTo.Form1).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (value != null)
                field.SetValue(form, value);
            return field.GetValue(form);
        }

        internal static object Call(object form, string strName, params object[] args)
        {
            // Invokes a private instance method; exceptions come wrapped in
            // TargetInvocationException, and for out or ref parameters the results are written
            // back into args.
            return typeof(TaltaTo.Form1).GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }


        [Fact]
        public void AnswersOnItsPipeWithoutConfig()
        {
            // Without /tempfake.cfg the device id must come from system_info, as asserted below.
            File.Delete("/tempfake.cfg");
            using (StartTaltaTo())
            {
                // With no config the status is "warning".
                Assert.Equal("warning", Ask("{\"command\":\"getstatus\"}"));
                // The expected device id is the hardware_serial of the first system_info row,
                // taken by running query.exe directly.
                string strSerial = JArray.Parse(Helpers.Run("Osquery/query.exe", "--json \"select * from system_info\"", Helpers.OutDir))[0]["hardware_serial"].ToString();
                Assert.Equal(strSerial, Ask("{\"command\":\"deviceid\"}"));
                // no config: empty answers, and the pipe keeps answering after them
                foreach (string strCommand in new[] { "mqttserver", "updateserver", "licensekey", "licensestart", "licenseend" })
                    Assert.Equal("", Send("{\"command\":\"" + strCommand + "\"}"));
                // Even without config, jobresult, sendiotmessage and pass_agreement are
                // acknowledged with "ok", while registered stays "no".
                Assert.Equal("ok", Ask("{\"command\":\"jobresult\",\"command_id\":\"j1\",\"command_status\":\"success\",\"datetime\":\"2024/03/05 10:00:00\",\"update_table\":\"\",\"do_command\":\"vnc-connect\",\"respond\":\"{}\"}"));
                Assert.Equal("ok", Ask("{\"command\":\"sendiotmessage\",\"iotmessage\":{\"message\":\"m\"}}"));
                Assert.Equal("ok", Ask("{\"command\":\"pass_agreement\"}"));
                Assert.Equal("no", Ask("{\"command\":\"registered\"}"));
            }
        }

        [Fact]
        public void PassAgreementReportsTheRefusedRegistrationToCalvoTia()
        {
            // The recorder starts before TaltaTo, so the pass_agreement result sent to
            // CalvoTiaPipe is captured.
            var calvotia = PipeRecorder.For("CalvoTiaPipe");
            using (var taltato = StartTaltaTo())
            {
                Assert.Equal("ok", Ask("{\"command\":\"pass_agreement\"}"));
                // pass_agreement answers "ok" at once and reports its result later, so this waits
                // up to 60 seconds for it.
                Assert.True(Helpers.WaitUntil(() => calvotia.Received.Any(m => m.Contains("pass_agreement_result")), 60), taltato.Output);
                var result = JObject.Parse(calvotia.Received.First(m => m.Contains("pass_agreement_result")));
                // Registration fails without config: the result is "error", the message starts
                // with "registration failed:", and registered remains "no".
                Assert.Equal("error", (string)result["parameters"]["result"]);
                Assert.StartsWith("registration failed:", (string)result["parameters"]["message"]);
                Assert.Equal("no", Ask("{\"command\":\"registered\"}"));
            }
        }

        [Fact]
        public void DeviceIdFromTempfakeOverSystemInfo()
        {
            // The file's content is taken as the device id over system_info; finally deletes it so
            // later tests read system_info again.
            File.WriteAllText("/tempfake.cfg", "FAKE-SN-0001");
            try
            {
                using (StartTaltaTo())
                    Assert.Equal("FAKE-SN-0001", Ask("{\"command\":\"deviceid\"}"));
            }
            finally { File.Delete("/tempfake.cfg"); }
        }

        [Fact]
        public void JobResultMessageShapes()
        {
            // GetUninitializedObject skips Form1's constructor, so there is no window, pipe server
            // or hub connection; only the fields set here and whatever CreateJobResultQueue sets
            // exist.
            var form = (TaltaTo.Form1)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TaltaTo.Form1));
            Field(form, "strDeviceId", "SN1");
            Field(form, "strMessageVer", "V1.00");
            Func<string, string, JObject> shape = (strCommand, strRespond) =>
            {
                // A new queue on every call means each shape reads back only the one job just
                // added.
                Call(form, "CreateJobResultQueue");
                Call(form, "AddJobResult", "id1", "success", "2024/03/05 10:00:00", "os_version", strCommand, strRespond);
                // After the call, args[1] holds the message JSON and args[2] the update_table
                // value passed to AddJobResult, written back through Invoke.
                var args = new object[] { 0, "", "" };
                Call(form, "GetJobResultToMessage", args);
                Assert.Equal("os_version", args[2]);
                return JObject.Parse((string)args[1]);
            };
            // plugin_cmd puts the respond JSON as an object under data.command_result,
            // plugin_heartbeat turns "True" or "False" into a boolean, and plugin_status_report
            // turns "7" into the integer status_code 7.
            Assert.Equal("{\"r\":1}", shape("plugin_cmd", "{\"r\":1}")["data"]["command_result"].ToString(Formatting.None));
            Assert.Equal("plugin_cmd_job", (string)shape("plugin_cmd", "{}")["message"]);
            Assert.True((bool)shape("plugin_heartbeat", "True")["data"]["heartbeat"]);
            Assert.False((bool)shape("plugin_heartbeat", "False")["data"]["heartbeat"]);
            Assert.Equal(7, (int)shape("plugin_status_report", "7")["data"]["status_code"]);
            Assert.Equal("plugin_deploy_job", (string)shape("plugin_deploy", "")["message"]);
            var alarm = shape("create_alarm_setting", "");
            Assert.Equal("create_alarm_setting_job", (string)alarm["message"]);
            Assert.Equal("V1.00", (string)alarm["ver"]);
            // Commands with no special shape, such as download-file, give message "job", copy
            // error_message out of the respond JSON into data, and carry deviceid from
            // strDeviceId.
            var job = shape("download-file", "{\"error_message\":\"no space\"}");
            Assert.Equal("job", (string)job["message"]);
            Assert.Equal("no space", (string)job["data"]["error_message"]);
            Assert.Equal("SN1", (string)job["deviceid"]);
        }
    }

    // Form1 in this process: these run after the tests that start TaltaTo.exe (the pipe server a
    // form starts here would keep "TaltaToPipe" in this process).
    public class TaltaToFormTests
    {
        // What TaltaToPipe hands to the form in this process (off the form's thread, as the pipe does):
        // under Mono a pipe name that another process has taken over can't be served here again.
        static string Handle(TaltaTo.Form1 form, string strMessage)
        {
            // Task.Run takes the call off the test thread; Result blocks until the handler returns
            // and rethrows its exception inside an AggregateException.
            return System.Threading.Tasks.Task.Run(() => (string)TaltaToTests.Call(form, "ServerPipesMessageHandler", strMessage)).Result;
        }

        // Form1 in this process, with the state GetRALSABEXConfigFile sets from a valid fecedge.cfg.
        static TaltaTo.Form1 RegisteredForm(string strDir)
        {
            File.Delete("/tempfake.cfg");
            // The current directory is set before construction because the tests read the form's
            // error log and iothub folder from strDir.
            Directory.SetCurrentDirectory(strDir);
            var form = new TaltaTo.Form1();
            // Reading Handle creates the window handle without showing the form.
            var handle = form.Handle;
            TaltaToTests.Field(form, "strIoTHubConnectionString", "HostName=" + TaltaToTests.strHub + ";SharedAccessKeyName=iothubowner;SharedAccessKey=c2VydmljZQ==");
            TaltaToTests.Field(form, "strIoTHubName", TaltaToTests.strHub);
            TaltaToTests.Field(form, "bLicenseEffective", true);
            TaltaToTests.Field(form, "bGotConfigFile", true);
            return form;
        }

        static string[] Events(string strDir, string strDeviceId)
        {
            string strFile = Path.Combine(strDir, "iothub", TaltaToTests.strHub, "devices", strDeviceId, "events.txt");
            // Each line of events.txt is a JSON string literal holding one message, so
            // deserialising it as a string gives the message text; with no file there are no
            // events and WaitUntil keeps polling.
            return File.Exists(strFile) ? File.ReadAllLines(strFile).Select(l => JsonConvert.DeserializeObject<string>(l)).ToArray() : new string[0];
        }

        static JObject CallMethod(string strDir, string strDeviceId, string strPayload)
        {
            // Every call writes a request file with a unique name under the device's methods
            // folder and expects a response file beside it with the .response extension.
            string strRequest = Path.Combine(strDir, "iothub", TaltaToTests.strHub, "devices", strDeviceId, "methods", "ReceivedServerCommand." + Guid.NewGuid().ToString("N") + ".request");
            File.WriteAllText(strRequest, strPayload);
            string strResponse = Path.ChangeExtension(strRequest, ".response");
            Assert.True(Helpers.WaitUntil(() => File.Exists(strResponse), 20));
            // The short pause after the response file appears gives its writer time to finish
            // before it is parsed.
            Thread.Sleep(100);
            return JObject.Parse(File.ReadAllText(strResponse));
        }

        [Fact]
        public void RegisteredAgentTalksToTheHub()
        {
            string strOld = Directory.GetCurrentDirectory(), strDir = TaltaToTests.WorkFolder();
            var form = RegisteredForm(strDir);
            try
            {
                string strDeviceId = (string)TaltaToTests.Field(form, "strDeviceId");
                // A system_info event shows the device client has connected and sent data, and
                // registry.json must then list the device.
                Assert.True(Helpers.WaitUntil(() => Events(strDir, strDeviceId).Any(e => e.Contains("\"table\":\"system_info\"")), 60));
                Assert.Contains(strDeviceId, File.ReadAllText(Path.Combine(strDir, "iothub", TaltaToTests.strHub, "registry.json")));
                var realtime = JArray.Parse(Events(strDir, strDeviceId).First(e => e.Contains("\"message\":\"realtime\"")));
                // The realtime message is an array of three tables in this order: cpu, ram, hdd.
                Assert.Equal(new[] { "ralsabex_hwmonitor_cpu", "ralsabex_hwmonitor_ram", "ralsabex_hwmonitor_hdd" }, realtime.Select(t => (string)t["table"]));

                // respond is itself JSON, escaped inside the request string.
                Assert.Equal("ok", Handle(form, "{\"command\":\"jobresult\",\"command_id\":\"j1\",\"command_status\":\"success\",\"datetime\":\"2024/03/05 10:00:00\",\"update_table\":\"\",\"do_command\":\"vnc-connect\",\"respond\":\"{\\\"error_message\\\":\\\"\\\"}\"}"));
                Assert.Equal("ok", Handle(form, "{\"command\":\"sendiotmessage\",\"iotmessage\":{\"message\":\"alarm_triggered_job\"}}"));
                Assert.True(Helpers.WaitUntil(() => Events(strDir, strDeviceId).Any(e => e.Contains("\"command_id\":\"j1\"")), 20));
                Assert.True(Helpers.WaitUntil(() => Events(strDir, strDeviceId).Contains("{\"message\":\"alarm_triggered_job\"}"), 20));
                // Once registered and sending, the status is "normal" instead of "warning".
                Assert.Equal("normal", Handle(form, "{\"command\":\"getstatus\"}"));

                var calvotia = PipeRecorder.For("CalvoTiaPipe");
                // The reply depends on command_id: c1 is answered "queued" and gives status 200,
                // and anything else is answered "failed" and gives 400; the method payload reaches
                // CalvoTiaPipe unchanged.
                calvotia.Reply = (strMessage) => strMessage.Contains("\"c1\"") ? "{\"command_id\":\"c1\",\"command_status\":\"queued\"}" : "{\"command_id\":\"c2\",\"command_status\":\"failed\"}";
                var response = CallMethod(strDir, strDeviceId, "{\"command_id\":\"c1\",\"command\":\"vnc-connect\"}");
                Assert.Equal(200, (int)response["status"]);
                Assert.Equal("{\"command_id\":\"c1\",\"command\":\"vnc-connect\"}", calvotia.Received.Last());
                Assert.Equal(400, (int)CallMethod(strDir, strDeviceId, "{\"command_id\":\"c2\",\"command\":\"vnc-connect\"}")["status"]);
            }
            finally
            {
                // quitSystem runs in finally, so the form stops even when an assertion fails; the
                // old current directory is then restored.
                TaltaToTests.Call(form, "quitSystem");
                Directory.SetCurrentDirectory(strOld);
            }
        }

        [Fact]
        public void SendErrorsOverTheLimitCloseTheClientAndReconnect()
        {
            string strOld = Directory.GetCurrentDirectory(), strDir = TaltaToTests.WorkFolder();
            var form = RegisteredForm(strDir);
            try
            {
                string strDeviceId = (string)TaltaToTests.Field(form, "strDeviceId");
                string strRegistry = Path.Combine(strDir, "iothub", TaltaToTests.strHub, "registry.json");
                // InitState 4 together with at least one event marks the form as connected; Field
                // returns the int boxed.
                Assert.True(Helpers.WaitUntil(() => (int)TaltaToTests.Field(form, "InitState") == 4 && Events(strDir, strDeviceId).Length > 0, 60));
                object firstClient = TaltaToTests.Field(form, "s_deviceClient");

                // the hub forgets the device key: every send fails
                string strKeys = File.ReadAllText(strRegistry);
                // With the device keys removed from registry.json every send fails; sending "late"
                // raises the error count until the log shows "IOTHubErrorCount over then 3" and
                // the status turns "warning".
                File.WriteAllText(strRegistry, "{}");
                Handle(form, "{\"command\":\"sendiotmessage\",\"iotmessage\":{\"message\":\"late\"}}");
                Assert.True(Helpers.WaitUntil(() => File.ReadAllText(Path.Combine(strDir, "error_log_sys.txt")).Contains("IOTHubErrorCount over then 3"), 30));
                Assert.Equal("warning", Handle(form, "{\"command\":\"getstatus\"}"));

                // With the keys back, "late" is still delivered, and s_deviceClient is a different
                // object, so the failing client was closed and replaced.
                File.WriteAllText(strRegistry, strKeys);
                Assert.True(Helpers.WaitUntil(() => Events(strDir, strDeviceId).Contains("{\"message\":\"late\"}"), 30));
                Assert.NotSame(firstClient, TaltaToTests.Field(form, "s_deviceClient"));
            }
            finally
            {
                TaltaToTests.Call(form, "quitSystem");
                Directory.SetCurrentDirectory(strOld);
            }
        }

        [Fact]
        public void TrayMenuExitEndsTheProgram()
        {
            string strOld = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(TaltaToTests.WorkFolder());
            TaltaTo.Form1 form = null;
            Exception error = null;
            // Form1 runs on its own STA thread under Application.Run, as Windows Forms needs; any
            // exception is kept in error so the test can report it.
            var ui = new Thread(() => { try { form = new TaltaTo.Form1(); Application.Run(form); } catch (Exception ex) { error = ex; } });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                // Waits until the handle exists or the constructor has failed.
                Assert.True(Helpers.WaitUntil(() => error != null || (form != null && form.IsHandleCreated), 30));
                Assert.Null(error);
                var menu = (ContextMenuStrip)TaltaToTests.Field(form, "contextMenuStrip1");
                // The context menu must be the tray icon's menu.
                Assert.Same(menu, ((NotifyIcon)TaltaToTests.Field(form, "notifyIcon1")).ContextMenuStrip);
                // The click runs on the form's thread through Invoke; Exit must end
                // Application.Run, so the thread ends within 20 seconds and the form is disposed.
                form.Invoke(new Action(() => menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Exit").PerformClick()));
                Assert.True(ui.Join(20000));
                Assert.True(form.IsDisposed);
            }
            finally { Directory.SetCurrentDirectory(strOld); }
        }

    }
}
