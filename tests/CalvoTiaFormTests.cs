using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SuiteTests
{
    // CalvoTia's Form1 in this process, run on its own UI thread as Program.Main runs it, in a
    // work folder that holds what it reads from its working folder. One form for the whole run:
    // its edge server keeps port 9007 and its pipe server "CalvoTiaPipe" for good.
    public class CalvoTiaForm
    {
        static CalvoTiaForm instance;
        public readonly string strDir = TaltaToTests.WorkFolder();
        public CalvoTia.Form1 form;

        public static CalvoTiaForm Get()
        {
            lock (typeof(CalvoTiaForm))
                return instance ?? (instance = new CalvoTiaForm());
        }

        CalvoTiaForm()
        {
            foreach (string strFile in new[] { "agreement.mht", "error_config.mht", "sn.cfg" })
                File.Copy(Path.Combine(Helpers.OutDir, "CalvoTia", strFile), Path.Combine(strDir, strFile));
            Directory.SetCurrentDirectory(strDir);
            // what reaches the recorder this process serves "CalvoTiaPipe" with goes to the form
            PipeRecorder.For("CalvoTiaPipe").Reply = (strMessage) => (string)Call("ServerPipesMessageHandler", strMessage);
            Exception error = null;
            var ui = new Thread(() => { try { form = new CalvoTia.Form1(); Application.Run(form); } catch (Exception ex) { error = ex; } });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(Helpers.WaitUntil(() => error != null || (form != null && form.IsHandleCreated && (bool)Field("bInitFinish")), 60));
            Assert.Null(error);
        }

        public object Field(string strName, object value = null)
        {
            FieldInfo field = typeof(CalvoTia.Form1).GetField(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (value != null)
                field.SetValue(form, value);
            return field.GetValue(form);
        }

        // a method of the form, called from another thread as the pipe and timer threads call it
        public object Call(string strName, params object[] args)
        {
            return typeof(CalvoTia.Form1).GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(form, args);
        }

        // a click on the form's thread, as the window delivers it
        public void Click(string strHandler)
        {
            form.Invoke(new Action(() => Call(strHandler, null, EventArgs.Empty)));
        }

        public T Control<T>(string strName) { return (T)Field(strName); }

        // hidden to the tray, then a double-click on the tray icon
        public void ShowFromTray()
        {
            Click("pictureBox_Minimize_Click");
            Assert.False(Showing);
            form.Invoke(new Action(() => Call("notifyIcon1_MouseDoubleClick", null, null)));
            Assert.True(Showing);
        }

        public bool Showing { get { return (bool)form.Invoke(new Func<bool>(() => form.Visible)); } }

        public bool Enabled(string strName) { return (bool)form.Invoke(new Func<bool>(() => Control<Control>(strName).Enabled)); }

        // the updater stand-in, or another program, as the updater in the work folder
        public void PutUpdater(string strProgram)
        {
            Directory.CreateDirectory(Path.Combine(strDir, "RALSABEXUpdater"));
            File.Copy(strProgram, Path.Combine(strDir, "RALSABEXUpdater", "RALSABEXUpdater.exe"), true);
        }

        public bool Shown(string strName) { return (bool)form.Invoke(new Func<bool>(() => Control<Control>(strName).Visible)); }

        public string Text(string strName) { return (string)form.Invoke(new Func<string>(() => Control<Control>(strName).Text)); }
    }

    public class CalvoTiaFormTests
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        [Fact]
        public void DoubleClickShowsTheAgreementThenSkipShowsStatusAndFeatures()
        {
            using (var taltato = TaltaToTests.StartTaltaTo())
            using (var caldelin = new MonoProcess("CaldeLin/CaldeLin.exe", "", Helpers.TempDir()))
            {
                Assert.True(caldelin.WaitFor("Current connected ssid:"), caldelin.Output);
                calvotia.ShowFromTray();
                Assert.True(calvotia.Shown("panel_Agreement"), "agreement");
                Assert.True(calvotia.Shown("pictureBox_Warning"), "warning " + calvotia.Shown("pictureBox_Offline") + calvotia.Shown("pictureBox_Online"));
                Assert.True(calvotia.Shown("button_Agree"), "agree");
                Assert.Equal(FormWindowState.Normal, calvotia.form.WindowState);

                calvotia.Click("button_Skip_Click");
                Assert.True(calvotia.Shown("panel_Status"), "status");
                Assert.False(calvotia.Shown("panel_Agreement"));
                string strSerial = (string)calvotia.Field("strSerialNumber");
                Assert.Equal(strSerial, calvotia.Text("textBox_ProductSN"));
                Assert.Equal(strSerial.Substring(0, 8), calvotia.Text("textBox_ModelName"));
                calvotia.Click("pictureBox_Features_Disable_Click_1");
                Assert.True(calvotia.Shown("panel_Features"), "features");
                Assert.Equal("Disconnected", calvotia.Text("textBox_SmartParing"));
            }
        }
    
        [Fact]
        public void AgreeReachesTaltaToAndShowsItsRefusalThenDisagreeAndMinimizeHide()
        {
            using (var taltato = TaltaToTests.StartTaltaTo())
            {
                calvotia.ShowFromTray();
                calvotia.Click("button_Agree_Click");
                Assert.False(calvotia.Enabled("button_Agree"));
                string strExpected = String.Format("Device product S/N:{0} registration failed:", calvotia.Field("strDeviceId"));
                Assert.True(Helpers.WaitUntil(() => calvotia.Text("richTextBox_agreement").StartsWith(strExpected), 60), calvotia.Text("richTextBox_agreement"));

                calvotia.Click("button_Disagree_Click");
                Assert.False(calvotia.Showing);
                calvotia.ShowFromTray();
                Assert.True(calvotia.Enabled("button_Agree"));
            }
        }

        [Fact]
        public void WithoutTaltaToTheStatusIsOfflineAndAgreeIsDisabled()
        {
            calvotia.ShowFromTray();
            Assert.True(calvotia.Shown("pictureBox_Offline"));
            Assert.False(calvotia.Shown("pictureBox_Warning"));
            Assert.False(calvotia.Enabled("button_Agree"));
            Assert.False(calvotia.Enabled("button_Disagree"));
        }

        [Fact]
        public void CalvoTiaDecryptsTheConfigFileTaltaToEncrypts()
        {
            string strDir = Helpers.TempDir();
            string strPlain = Path.Combine(strDir, "plain.json"), strEncrypted = Path.Combine(strDir, "fecedge.cfg"), strDecrypted = Path.Combine(strDir, "temp2.fecdes");
            File.WriteAllText(strPlain, "{\"deviceRegistered\":{\"deviceInfo\":{\"serialNumber\":\"SN1\"}}}");
            TaltaToTests.Call(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TaltaTo.Form1)), "EncryptFile", strPlain, strEncrypted);
            calvotia.Call("DesDecryptFile", strEncrypted, strDecrypted);
            Assert.Equal(File.ReadAllText(strPlain), File.ReadAllText(strDecrypted));
        }

        [Fact]
        public void TheUpdaterVersionsLastPartPicksTheUpdateChannel()
        {
            foreach (var channel in new[] { Tuple.Create("1.2.3.0", 0), Tuple.Create("1.2.3.2", 2), Tuple.Create("1.2.3.7", 1) })
            {
                string strExe = Path.Combine(Helpers.TempDir(), "updater.exe");
                var options = new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = strExe };
                var results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, String.Format("[assembly: System.Reflection.AssemblyFileVersion(\"{0}\")] class P {{ static void Main() {{ }} }}", channel.Item1));
                Assert.False(results.Errors.HasErrors);
                calvotia.PutUpdater(strExe);
                Assert.Equal(channel.Item1, calvotia.Call("GetVersionFromFECAPP", "RALSABEXUpdater"));
                Assert.Equal(channel.Item2, calvotia.Field("nVersionState"));
            }
        }
    }

    // The jobs CalvoTia does with the other programs, with its form in this process: what it sends
    // TaltaTo goes to a listener on "TaltaToPipe".
    public class CalvoTiaFormJobTests
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        static JObject Edge(string strFunction, string strPlugin, string strParameters = "")
        {
            var channel = new Grpc.Core.Channel("localhost:9007", Grpc.Core.ChannelCredentials.Insecure);
            try
            {
                string strMessage = String.Format("{{\"function\":\"{0}\",\"parameters\":{{\"plugin_name\":\"{1}\"{2}}}}}", strFunction, strPlugin, strParameters);
                return JObject.Parse(new GRPCEdgeServer.gRPC.gRPCClient(channel).message2edge(new GRPCEdgeServer.messageRequest { Message = strMessage }).Message);
            }
            finally
            {
                channel.ShutdownAsync().Wait();
            }
        }

        [Fact]
        public void TheEdgeServerRegistersPluginsAndPassesTheirMessagesToTaltaTo()
        {
            using (var taltato = new PipeListener("TaltaToPipe"))
            {
                JObject reply = Edge("plugin_register", "edge_test");
                Assert.InRange((int)reply["returns"]["listen_port"], 49152, 65535);
                Assert.Equal(5000, (int)reply["returns"]["heartbeat_interval"]);
                Assert.Contains("\"edge_test\"", File.ReadAllText("/fecplugin.cfg"));
                Assert.Equal(reply["returns"]["listen_port"], Edge("plugin_register", "edge_test")["returns"]["listen_port"]);
                Assert.Equal("ok", (string)Edge("plugin_heartbeat", "edge_test")["returns"]["return_status"]);
                Assert.Equal("failure", (string)Edge("plugin_heartbeat", "nobody")["returns"]["return_status"]);
                Assert.Equal("unknow", (string)Edge("plugin_other", "edge_test")["returns"]["return_status"]);

                Edge("status_report", "edge_test", ",\"status_message\":{\"code\":7}");
                Assert.Equal(7, (int)JObject.Parse(taltato.WaitFor("plugin_status_report_job"))["iotmessage"]["data"]["status_code"]["code"]);
                Edge("plugin_message", "edge_test", ",\"plugin_message\":[\"m1\"]");
                Assert.Equal("m1", (string)JObject.Parse(taltato.WaitFor("plugin_message_job"))["iotmessage"]["data"]["plugin_messages"][0]);
                Edge("sendiotmessage", "edge_test", ",\"iotmessage\":{\"message\":\"alarm\",\"device_id\":\"#SERIALNUMBER\",\"datetime\":\"#DATETIME\",\"timestamp\":\"#TIMESTAMP\"}");
                JToken message = JObject.Parse(taltato.WaitFor("\"alarm\""))["iotmessage"];
                Assert.Equal(CalvoTia.Form1.strSerialNumber, (string)message["device_id"]);
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", (string)message["datetime"]);
                Assert.Matches(@"^\d{13}$", (string)message["timestamp"]);
                CalvoTia.Form1.DeletePluginData("edge_test");
                File.Delete("/fecplugin.cfg");
            }
        }

        [Fact]
        public void APluginThatStopsItsHeartbeatIsReportedAndAgainWhenItComesBack()
        {
            using (var taltato = new PipeListener("TaltaToPipe"))
            {
                Edge("plugin_register", "beat_test");
                Assert.False((bool)JObject.Parse(taltato.WaitFor("\"heartbeat\":false", 40))["iotmessage"]["data"]["heartbeat"]);
                Edge("plugin_heartbeat", "beat_test");
                Assert.True((bool)JObject.Parse(taltato.WaitFor("\"heartbeat\":true", 30))["iotmessage"]["data"]["heartbeat"]);
                CalvoTia.Form1.DeletePluginData("beat_test");
                File.Delete("/fecplugin.cfg");
            }
        }

        [Fact]
        public void PortsAlreadyGivenAreSkippedAndUnknownPluginsAreRefused()
        {
            int nPort = CalvoTia.Form1.FindAvailablePort(50000, 50100);
            CalvoTia.Form1.listAllocatePorts.Add(nPort);
            Assert.True(CalvoTia.Form1.FindAvailablePort(50000, 50100) > nPort);
            CalvoTia.Form1.listAllocatePorts.Remove(nPort);
            Assert.False(CalvoTia.Form1.UpdateHeartbeat("nobody", 1));
            Assert.False(CalvoTia.Form1.DeletePluginData("nobody"));
        }

        // a plugin's gRPC server: plugin_command answers the command it got
        class Plugin : GRPCPluginServer.gRPC.gRPCBase
        {
            public override System.Threading.Tasks.Task<GRPCPluginServer.messageReply> message2plugin(GRPCPluginServer.messageRequest request, Grpc.Core.ServerCallContext context)
            {
                string strReply = String.Format("{{\"returns\":{{\"return_status\":\"ok\",\"responed\":{0}}}}}", JObject.Parse(request.Message)["parameters"]["command"]);
                return System.Threading.Tasks.Task.FromResult(new GRPCPluginServer.messageReply { Message = strReply });
            }
        }

        [Fact]
        public void JobsAreQueuedRunAtTheirScheduleTimeAndReportedToTaltaTo()
        {
            int nPort = (int)Edge("plugin_register", "cmd_test")["returns"]["listen_port"];
            var plugin = new Grpc.Core.Server { Services = { GRPCPluginServer.gRPC.BindService(new Plugin()) }, Ports = { new Grpc.Core.ServerPort("127.0.0.1", nPort, Grpc.Core.ServerCredentials.Insecure) } };
            plugin.Start();
            using (var taltato = new PipeListener("TaltaToPipe"))
            {
                string strLater = String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.AddSeconds(5));
                Func<string, string, string, string, string> Send = (strId, strCommand, strPlugin, strTime) => (string)calvotia.Call("ServerPipesMessageHandler", String.Format("{{\"command_id\":\"{0}\",\"command\":\"{1}\",\"parameters\":{{\"plugin_package_windows_name\":\"{2}\",\"plugin_cmd\":{{\"say\":\"{0}\"}},\"schedule_time\":\"{3}\"}}}}", strId, strCommand, strPlugin, strTime));
                Assert.Equal("{\"command_id\":\"job_later\",\"command_status\":\"queued\",\"command_type\":\"plugin_cmd\"}", Send("job_later", "plugin_cmd", "nobody", strLater));
                Assert.Equal("{\"command_id\":\"job_now\",\"command_status\":\"queued\",\"command_type\":\"plugin_cmd\"}", Send("job_now", "plugin_cmd", "cmd_test", ""));
                Assert.Equal("{\"command_id\":\"job_other\",\"command_status\":\"failed\"}", Send("job_other", "no-such-command", "", ""));

                JObject result = JObject.Parse(taltato.WaitFor("job_now", 10));
                Assert.Equal("jobresult", (string)result["command"]);
                Assert.Equal("plugin_cmd", (string)result["do_command"]);
                Assert.Equal("completed", (string)result["command_status"]);
                Assert.Equal("job_now", (string)result["respond"]["say"]);
                Assert.DoesNotContain(taltato.Messages, m => m.Contains("job_later"));
                Assert.Equal("failed", (string)JObject.Parse(taltato.WaitFor("job_later", 15))["command_status"]);
                Assert.True(DateTime.Now >= DateTime.Parse(strLater));
            }
            plugin.ShutdownAsync().Wait();
            CalvoTia.Form1.DeletePluginData("cmd_test");
            File.Delete("/fecplugin.cfg");
        }
    }

    // Smart Pairing with CaldeLin; its VirtualHere hub goes to a listener on "vhclient".
    public class CalvoTiaFormPairingTests : IDisposable
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        public CalvoTiaFormPairingTests() { File.Delete("/fecpar.cfg"); }

        public void Dispose() { File.Delete("/fecpar.cfg"); }

        void Confirm(string strSSID, string strKey)
        {
            calvotia.form.Invoke(new Action(() =>
            {
                calvotia.Control<TextBox>("textBox_SP_ON_SSID").Text = strSSID;
                calvotia.Control<TextBox>("textBox_SP_ON_PW").Text = strKey;
            }));
            calvotia.Click("pictureBox_SP_ON_Confirm_Click");
        }

        [Fact]
        public void ConfirmConnectsThroughCaldeLinAndTheHubFollowsThePairing()
        {
            using (var vhclient = new PipeListener("vhclient"))
            using (var caldelin = new MonoProcess("CaldeLin/CaldeLin.exe", "", Helpers.TempDir()))
            {
                Assert.True(caldelin.WaitFor("Current connected ssid:"), caldelin.Output);
                // CalvoTia waits 100 ms for the answer: CaldeLin answers at once once it has answered
                Assert.True(Helpers.WaitUntil(() => new PipesClientTest.PipeClient().SendAndGet("{\"command_id\":\"x\",\"command\":\"get-apinfo\"}", "CaldeLinPipe").Length > 0, 10));
                Confirm("HomeNet", "secret-pass");
                Assert.Equal("Connecting...", calvotia.Text("textBox_SmartParing"));
                Assert.True(Helpers.WaitUntil(() => calvotia.Text("textBox_SmartParing") == "Connected", 30), caldelin.Output);
                vhclient.WaitFor("MANUAL HUB ADD");

                // a WPA2 pass phrase under 8 characters: CaldeLin cannot connect
                Confirm("OtherNet", "short");
                Assert.True(Helpers.WaitUntil(() => calvotia.Text("textBox_SmartParing") == "Discnnected", 30), caldelin.Output);
                vhclient.WaitFor("MANUAL HUB REMOVE ALL");
            }
        }
    }

    // The VirtualHere dialog, with the vhclient stand-in: hub Hub1, serial SN-HUB-1, two devices.
    public class CalvoTiaFormHubTests
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        string[] Tree()
        {
            var tree = calvotia.Control<TreeView>("treeView_VH_Client");
            return (string[])calvotia.form.Invoke(new Func<string[]>(() => tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(n.Nodes.Cast<TreeNode>().Select(d => d.Text))).ToArray()));
        }

        [Fact]
        public void TheDialogShowsTheHubAndItsDevicesAndUseAndUnUseChangeThem()
        {
            using (var vhclient = new MonoProcess("VhClient/vhclient.exe", "Hub1 SN-HUB-1 Camera Printer", Helpers.TempDir()))
            {
                Assert.True(vhclient.WaitFor("listening"), vhclient.Output);
                // the hub as Smart Pairing adds it
                Assert.Equal("OK", new PipesClientTest.PipeClient().SendAndGet("MANUAL HUB ADD,hub", "vhclient"));
                calvotia.form.Invoke(new Action(() => calvotia.Call("SetButton_VH", true, "Connected")));
                calvotia.Click("pictureBox_VH_On_Click");
                Assert.True((bool)calvotia.Field("bShowDialogScreen"));
                Assert.Equal(new[] { "SN-HUB-1", "Camera", "Printer" }, Tree());

                calvotia.Click("pictureBox_VH_On_Use_Click");
                Assert.Equal("Used", calvotia.Text("textBox_VH"));
                Assert.Equal("AutoUseAll", calvotia.Field("strVHAutoUseState"));
                calvotia.Click("pictureBox_VH_On_Click");
                Assert.Equal(new[] { "SN-HUB-1", "Camera (used)", "Printer (used)" }, Tree());

                calvotia.Click("pictureBox_VH_On_UnUse_Click");
                Assert.Equal("Connected", calvotia.Text("textBox_VH"));
                Assert.Equal("AutoUseNotSet", calvotia.Field("strVHAutoUseState"));
                calvotia.Click("pictureBox_VH_On_Click");
                Assert.Equal(new[] { "SN-HUB-1", "Camera", "Printer" }, Tree());
                calvotia.Click("pictureBox_VH_On_Cancel_Click");
                Assert.False((bool)calvotia.Field("bShowDialogScreen"));
            }
        }
    }

    // Exit ends the form, so these run after CalvoTiaFormTests.
    public class CalvoTiaFormExitTests
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        [Fact]
        public void TrayMenuTogglesVncRunsTheUpdaterAndExits()
        {
            Assert.Same(calvotia.Field("contextMenuStrip1"), calvotia.Control<NotifyIcon>("notifyIcon1").ContextMenuStrip);
            var vnc = calvotia.Control<ToolStripMenuItem>("enableVNCToolStripMenuItem");
            calvotia.Click("enableVNCToolStripMenuItem_Click");
            Assert.Equal("Disable VNC", vnc.Text);
            Assert.True((bool)calvotia.Field("bStartVNC"));
            calvotia.Click("enableVNCToolStripMenuItem_Click");
            Assert.Equal("Enable VNC", vnc.Text);
            Assert.False((bool)calvotia.Field("bStartVNC"));

            calvotia.PutUpdater(Path.Combine(Helpers.OutDir, "Tools", "RALSABEXUpdater.exe"));
            calvotia.Call("GetVersionFromFECAPP", "RALSABEXUpdater");
            calvotia.Field("bEdgeUpdate", true);
            string strLog = Path.Combine(calvotia.strDir, "tools.log");
            using (new Internet())
            {
                calvotia.Click("onlineUpdateToolStripMenuItem_Click");
                calvotia.Click("onlineUpdateSilentToolStripMenuItem_Click");
            }
            string strServer = (string)calvotia.Field("strRALSABEXUpdateServer");
            Assert.Equal(new[] { String.Format("RALSABEXUpdater RunUpdate {0}\\release\\", strServer), String.Format("RALSABEXUpdater RunSilentUpdate {0}\\release\\", strServer) }, File.ReadAllLines(strLog));

            // the balloons of the VNC toggles close on their own timer, while the form runs
            Thread.Sleep(2000);
            calvotia.Click("exitToolStripMenuItem_Click");
            Assert.True(Helpers.WaitUntil(() => calvotia.form.IsDisposed, 10));
            // the icon's finalizer would close its balloon on the X connection after it is closed
            GC.SuppressFinalize(calvotia.Control<NotifyIcon>("notifyIcon1"));
        }
    }

    // The Internet as CalvoTia's connection check sees it: a proxy on this machine that answers
    // every request with 204.
    class Internet : IDisposable
    {
        readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        readonly System.Net.IWebProxy oldProxy = System.Net.WebRequest.DefaultWebProxy;

        public Internet()
        {
            listener.Start();
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://localhost:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
            new Thread(() =>
            {
                try
                {
                    while (true)
                        using (var client = listener.AcceptTcpClient())
                        {
                            var stream = client.GetStream();
                            stream.Read(new byte[4096], 0, 4096);
                            byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 204 No Content\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                            stream.Write(reply, 0, reply.Length);
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            System.Net.WebRequest.DefaultWebProxy = oldProxy;
            listener.Stop();
        }
    }
}
