/*
 * Runs CalvoTia's Form1 inside the test process as one shared form on its own STA thread, and
 * reaches it by reflection. Helpers read and set its fields, call its handlers, click controls and
 * answer message boxes on the UI thread. The test classes cover its pages, the gRPC edge server
 * and plugin registry, the job queue reported to TaltaTo, Smart Pairing with CaldeLin, the hub
 * dialog, serial-number entry and the tray menu. Other programs run as processes or are caught by
 * pipe listeners under their names, and Internet passes the connection check through a loopback
 * proxy.
 */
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
        /// <summary>
        /// Built lazily by Get and never replaced, so every test in the run shares the same form
        /// and whatever state earlier tests left on it.
        /// </summary>
        static CalvoTiaForm instance;
        /// <summary>
        /// The form's working folder; tools put by PutTool and the tools.log they leave live here.
        /// </summary>
        public readonly string strDir = TaltaToTests.WorkFolder();
        /// <summary>
        /// Assigned on the UI thread and null until its constructor has run there; other threads
        /// read it.
        /// </summary>
        public CalvoTia.Form1 form;

        /// <summary>
        /// Every test class takes the form through here in a field initializer. xUnit may build
        /// test classes on several threads, so the lock on the type object ensures only one form,
        /// with its fixed port and pipe name, is ever built.
        /// </summary>
        public static CalvoTiaForm Get()
        {
            lock (typeof(CalvoTiaForm))
                return instance ?? (instance = new CalvoTiaForm());
        }

        CalvoTiaForm()
        {
            foreach (string strFile in new[] { "agreement.mht", "error_config.mht", "sn.cfg" })
                File.Copy(Path.Combine(Helpers.OutDir, "CalvoTia", strFile), Path.Combine(strDir, strFile));
            // This setting is process-wide: from here on, every relative path in the test process,
            // the form's included, resolves against the work folder holding the files copied just
            // before.
            Directory.SetCurrentDirectory(strDir);
            // what reaches the recorder this process serves "CalvoTiaPipe" with goes to the form
            PipeRecorder.For("CalvoTiaPipe").Reply = (strMessage) => (string)Call("ServerPipesMessageHandler", strMessage);
            // Set by the UI thread if building or running the form throws.
            Exception error = null;
            // Application.Run keeps this thread in the form's message loop for the form's whole
            // life. An exception is stored rather than lost, so the wait below stops early and
            // Assert.Null reports it instead of a timeout.
            var ui = new Thread(() => { try { form = new CalvoTia.Form1(); Application.Run(form); } catch (Exception ex) { error = ex; } });
            // Windows Forms needs a single-threaded apartment, and the apartment must be set
            // before Start.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Ready means built, with a window handle, and with the form's own bInitFinish flag
            // true; the && order keeps Field from reading through a form that is still null.
            Assert.True(Helpers.WaitUntil(() => error != null || (form != null && form.IsHandleCreated && (bool)Field("bInitFinish")), 60));
            Assert.Null(error);
        }

        public object Field(string strName, object value = null)
        {
            // Looks in public, non-public, instance and static fields, so statics such as
            // strSerialNumber work too. The field is read and written on the calling thread, not
            // marshalled. A null value means read only, so this cannot set a field to null, and an
            // unknown name throws.
            FieldInfo field = typeof(CalvoTia.Form1).GetField(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (value != null)
                field.SetValue(form, value);
            return field.GetValue(form);
        }

        // a method of the form, called from another thread as the pipe and timer threads call it
        public object Call(string strName, params object[] args)
        {
            // Instance methods only. An exception from the method arrives wrapped in
            // TargetInvocationException, and an overloaded name makes GetMethod throw.
            return typeof(CalvoTia.Form1).GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(form, args);
        }

        // a click on the form's thread, as the window delivers it
        public void Click(string strHandler)
        {
            // The handler gets a null sender and empty event arguments. Invoke waits for it to
            // return, so a handler that opens a modal message box would block the test;
            // ClickAnswering covers that case.
            form.Invoke(new Action(() => Call(strHandler, null, EventArgs.Empty)));
        }

        /// <summary>
        /// Returns the control object from the form's field without marshalling; its properties are
        /// still read through form.Invoke, as Shown, Enabled and Text do.
        /// </summary>
        public T Control<T>(string strName) { return (T)Field(strName); }

        // a click at a point of a panel, as a person aims it: the shown control under it gets the click
        public void ClickAt(string strPanel, int x, int y)
        {
            // Only direct children of the panel are searched, with the point in the panel's client
            // coordinates. Hidden children are skipped, so an invisible control stacked at the
            // point cannot take the click.
            Control target = (Control)form.Invoke(new Func<Control>(() => Control<Control>(strPanel).GetChildAtPoint(new System.Drawing.Point(x, y), GetChildAtPointSkip.Invisible)));
            Assert.True(target != null, String.Format("nothing to click at {0},{1} in {2}", x, y, strPanel));
            // OnClick is protected, so it is reached by reflection on the UI thread, raising the
            // control's Click event as a real click would.
            form.Invoke(new Action(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { EventArgs.Empty })));
        }

        // a click whose message boxes are answered OK as they come up: their texts
        public string[] ClickAnswering(string strHandler)
        {
            var texts = new System.Collections.Generic.List<string>();
            // BeginInvoke queues the handler and returns at once, leaving this thread free to
            // answer the boxes.
            IAsyncResult click = form.BeginInvoke(new Action(() => Call(strHandler, null, EventArgs.Empty)));
            while (!click.IsCompleted)
            {
                // Mono's message box is a form of its own, its text in msgbox_text
                form.Invoke(new Action(() =>
                {
                    // While the handler waits in a modal box, the box's own message loop still
                    // runs the Invoke posted here, so open boxes are found, read and closed on the
                    // UI thread. ToArray copies the list first, because closing a box changes
                    // Application.OpenForms.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                }));
                // Polls every 100 ms until the handler returns; the texts come out in the order
                // the boxes appeared.
                Thread.Sleep(100);
            }
            // Rethrows any exception the handler raised.
            form.EndInvoke(click);
            return texts.ToArray();
        }

        // hidden to the tray, then a double-click on the tray icon
        public void ShowFromTray()
        {
            // Minimize must hide the form and the tray double-click must bring it back; both steps
            // are asserted, so the form ends shown whatever state an earlier test left it in.
            Click("pictureBox_Minimize_Click");
            Assert.False(Showing);
            // The handler receives null for both the sender and the mouse arguments.
            form.Invoke(new Action(() => Call("notifyIcon1_MouseDoubleClick", null, null)));
            Assert.True(Showing);
        }

        /// <summary>
        /// Visible is read on the UI thread, like Enabled, Shown and Text below.
        /// </summary>
        public bool Showing { get { return (bool)form.Invoke(new Func<bool>(() => form.Visible)); } }

        public bool Enabled(string strName) { return (bool)form.Invoke(new Func<bool>(() => Control<Control>(strName).Enabled)); }

        // the product tools' stand-in, or another program, as a tool in the work folder
        public void PutTool(string strPath, string strProgram = null)
        {
            // strPath is relative to the work folder; missing folders are created and an existing
            // file is overwritten, so a test can replace a tool put there by another test.
            string strTarget = Path.Combine(strDir, strPath);
            Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
            // Without strProgram, the RALSABEXUpdater.exe from the Tools output is copied under
            // whatever name strPath gives, so one program takes the place of each tool.
            File.Copy(strProgram ?? Path.Combine(Helpers.OutDir, "Tools", "RALSABEXUpdater.exe"), strTarget, true);
        }

        public bool Shown(string strName) { return (bool)form.Invoke(new Func<bool>(() => Control<Control>(strName).Visible)); }

        public string Text(string strName) { return (string)form.Invoke(new Func<string>(() => Control<Control>(strName).Text)); }
    }

    public class CalvoTiaFormTests
    {
        /// <summary>
        /// Each test instance gets the one shared form, so state set on it lasts for the rest of
        /// the run.
        /// </summary>
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        [Fact]
        public void DoubleClickShowsTheAgreementThenSkipShowsStatusAndFeatures()
        {
            // TaltaTo and CaldeLin both run for the whole test, CaldeLin in a temp work folder of
            // its own.
            using (var taltato = TaltaToTests.StartTaltaTo())
            using (var caldelin = new MonoProcess("CaldeLin/CaldeLin.exe", "", Helpers.TempDir()))
            {
                Assert.True(caldelin.WaitFor("Current connected ssid:"), caldelin.Output);
                calvotia.ShowFromTray();
                Assert.True(calvotia.Shown("panel_Agreement"), "agreement");
                // With TaltaTo running, the warning icon is the one shown; the failure message
                // lists the offline and online icons' states, to tell which one showed instead.
                Assert.True(calvotia.Shown("pictureBox_Warning"), "warning " + calvotia.Shown("pictureBox_Offline") + calvotia.Shown("pictureBox_Online"));
                Assert.True(calvotia.Shown("button_Agree"), "agree");
                Assert.Equal(FormWindowState.Normal, calvotia.form.WindowState);

                calvotia.Click("button_Skip_Click");
                Assert.True(calvotia.Shown("panel_Status"), "status");
                Assert.False(calvotia.Shown("panel_Agreement"));
                string strSerial = (string)calvotia.Field("strSerialNumber");
                Assert.Equal(strSerial, calvotia.Text("textBox_ProductSN"));
                // The model name shown is the first 8 characters of the serial number the form
                // holds.
                Assert.Equal(strSerial.Substring(0, 8), calvotia.Text("textBox_ModelName"));
                // the middle of the Features tab, then of the Smart Pairing tile, then its Cancel
                calvotia.ClickAt("panel_Buttons", 143 + 70, 2 + 21);
                Assert.True(calvotia.Shown("panel_Features"), "features");
                // Smart Pairing reads Disconnected while CaldeLin has no pairing to report.
                Assert.Equal("Disconnected", calvotia.Text("textBox_SmartParing"));
                calvotia.ClickAt("panel_Features", 424 + 103, 99);
                Assert.True(calvotia.Shown("panel_SmartParing_Off"), "smart pairing settings");
                // The click lands on the settings panel's Cancel, which closes the panel.
                calvotia.ClickAt("panel_SmartParing_Off", 336 + 58, 356 + 16);
                Assert.False(calvotia.Shown("panel_SmartParing_Off"));
            }
        }
    
        [Fact]
        public void AgreeReachesTaltaToAndShowsItsRefusalThenDisagreeAndMinimizeHide()
        {
            using (var taltato = TaltaToTests.StartTaltaTo())
            {
                calvotia.ShowFromTray();
                // Agree is already disabled when its handler returns, while registration with
                // TaltaTo is under way.
                calvotia.Click("button_Agree_Click");
                Assert.False(calvotia.Enabled("button_Agree"));
                // strDeviceId is read from the form itself, so the expected prefix matches
                // whatever id it sent.
                string strExpected = String.Format("Device product S/N:{0} registration failed:", calvotia.Field("strDeviceId"));
                // TaltaTo refuses the registration, and the failure text replaces the agreement
                // within the limit of 60; if it does not, the current text becomes the failure
                // message.
                Assert.True(Helpers.WaitUntil(() => calvotia.Text("richTextBox_agreement").StartsWith(strExpected), 60), calvotia.Text("richTextBox_agreement"));

                // Disagree hides the form, and the next show finds Agree enabled again.
                calvotia.Click("button_Disagree_Click");
                Assert.False(calvotia.Showing);
                calvotia.ShowFromTray();
                Assert.True(calvotia.Enabled("button_Agree"));
            }
        }

        /// <summary>
        /// Runs with no TaltaTo process, since the other tests end theirs through using; the form
        /// then shows itself offline, with both agreement buttons disabled.
        /// </summary>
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
            // GetUninitializedObject makes a TaltaTo form without running its constructor, so no
            // window or server starts; only EncryptFile is called on it.
            TaltaToTests.Call(System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TaltaTo.Form1)), "EncryptFile", strPlain, strEncrypted);
            // CalvoTia's decryption of TaltaTo's output must give back the plain text exactly, so
            // the two programs must agree on the cipher.
            calvotia.Call("DesDecryptFile", strEncrypted, strDecrypted);
            Assert.Equal(File.ReadAllText(strPlain), File.ReadAllText(strDecrypted));
        }

        [Fact]
        public void TheUpdaterVersionsLastPartPicksTheUpdateChannel()
        {
            // Pairs of file version and expected nVersionState: a last part of 0 gives 0, 2 gives
            // 2, and 7 gives 1.
            foreach (var channel in new[] { Tuple.Create("1.2.3.0", 0), Tuple.Create("1.2.3.2", 2), Tuple.Create("1.2.3.7", 1) })
            {
                // Each version gets its own temp folder and an exe compiled through CodeDom from a
                // one-line program whose only content is the AssemblyFileVersion attribute.
                string strExe = Path.Combine(Helpers.TempDir(), "updater.exe");
                var options = new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = strExe };
                var results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, String.Format("[assembly: System.Reflection.AssemblyFileVersion(\"{0}\")] class P {{ static void Main() {{ }} }}", channel.Item1));
                Assert.False(results.Errors.HasErrors);
                // Overwrites the updater that the form reads the version from.
                calvotia.PutTool("RALSABEXUpdater/RALSABEXUpdater.exe", strExe);
                // Returns the file version string and, as the next assertion shows, sets
                // nVersionState from its last part.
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

        /// <summary>
        /// Makes one call to the form's edge server on port 9007 over a plain gRPC channel and
        /// parses the reply. strParameters goes inside parameters as raw JSON, so it must begin
        /// with a comma: Edge("plugin_heartbeat", "edge_test") sends
        /// {"function":"plugin_heartbeat","parameters":{"plugin_name":"edge_test"}}.
        /// </summary>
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
                // The channel is shut down even when the call throws, so no connection outlives
                // the call.
                channel.ShutdownAsync().Wait();
            }
        }

        [Fact]
        public void TheEdgeServerRegistersPluginsAndPassesTheirMessagesToTaltaTo()
        {
            // The listener takes TaltaTo's pipe name, so everything the form sends TaltaTo is
            // captured here.
            using (var taltato = new PipeListener("TaltaToPipe"))
            {
                JObject reply = Edge("plugin_register", "edge_test");
                // The port lies in the dynamic range 49152–65535 and the heartbeat interval is
                // 5000; the registration is also written to /fecplugin.cfg.
                Assert.InRange((int)reply["returns"]["listen_port"], 49152, 65535);
                Assert.Equal(5000, (int)reply["returns"]["heartbeat_interval"]);
                Assert.Contains("\"edge_test\"", File.ReadAllText("/fecplugin.cfg"));
                // Registering the same plugin again hands back the same port rather than a new
                // one.
                Assert.Equal(reply["returns"]["listen_port"], Edge("plugin_register", "edge_test")["returns"]["listen_port"]);
                Assert.Equal("ok", (string)Edge("plugin_heartbeat", "edge_test")["returns"]["return_status"]);
                // A heartbeat for an unregistered plugin fails, and an unknown function returns
                // unknow, spelled as the server sends it.
                Assert.Equal("failure", (string)Edge("plugin_heartbeat", "nobody")["returns"]["return_status"]);
                Assert.Equal("unknow", (string)Edge("plugin_other", "edge_test")["returns"]["return_status"]);

                // status_report and plugin_message reach TaltaTo as jobs carrying the plugin's
                // data.
                Edge("status_report", "edge_test", ",\"status_message\":{\"code\":7}");
                Assert.Equal(7, (int)JObject.Parse(taltato.WaitFor("plugin_status_report_job"))["iotmessage"]["data"]["status_code"]["code"]);
                Edge("plugin_message", "edge_test", ",\"plugin_message\":[\"m1\"]");
                Assert.Equal("m1", (string)JObject.Parse(taltato.WaitFor("plugin_message_job"))["iotmessage"]["data"]["plugin_messages"][0]);
                // The #SERIALNUMBER, #DATETIME and #TIMESTAMP tokens are replaced before
                // forwarding: with the form's serial number, a yyyy/MM/dd HH:mm:ss time and a
                // 13-digit number.
                Edge("sendiotmessage", "edge_test", ",\"iotmessage\":{\"message\":\"alarm\",\"device_id\":\"#SERIALNUMBER\",\"datetime\":\"#DATETIME\",\"timestamp\":\"#TIMESTAMP\"}");
                JToken message = JObject.Parse(taltato.WaitFor("\"alarm\""))["iotmessage"];
                Assert.Equal(CalvoTia.Form1.strSerialNumber, (string)message["device_id"]);
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", (string)message["datetime"]);
                Assert.Matches(@"^\d{13}$", (string)message["timestamp"]);
                // Removes the plugin from memory and from the file, so later registrations in the
                // run start from nothing.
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
                // Without heartbeats after registration, the form reports heartbeat false to
                // TaltaTo within the limit of 40; a single heartbeat then brings a true report
                // within 30.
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
            // The first free port in 50000–50100 is added to the static listAllocatePorts, so the
            // next search must pass over it. It is removed again afterwards, because the running
            // form shares the list.
            int nPort = CalvoTia.Form1.FindAvailablePort(50000, 50100);
            CalvoTia.Form1.listAllocatePorts.Add(nPort);
            Assert.True(CalvoTia.Form1.FindAvailablePort(50000, 50100) > nPort);
            CalvoTia.Form1.listAllocatePorts.Remove(nPort);
            // Both return false for a plugin that was never registered.
            Assert.False(CalvoTia.Form1.UpdateHeartbeat("nobody", 1));
            Assert.False(CalvoTia.Form1.DeletePluginData("nobody"));
        }

        /// <summary>
        /// Calls the form's pipe handler directly on the test thread, as a message on CalvoTiaPipe
        /// would, and returns its immediate answer. strParameters is the raw inside of the
        /// parameters object: Queue("t9", "license-update", "") sends
        /// {"command_id":"t9","command":"license-update","parameters":{}}.
        /// </summary>
        string Queue(string strId, string strCommand, string strParameters)
        {
            return (string)calvotia.Call("ServerPipesMessageHandler", String.Format("{{\"command_id\":\"{0}\",\"command\":\"{1}\",\"parameters\":{{{2}}}}}", strId, strCommand, strParameters));
        }

        static JObject Result(PipeListener taltato, string strId, string strCommand)
        {
            // Matches on raw text, so it relies on the form writing command_id directly before
            // do_command with no spaces; it waits up to the limit of 60.
            return JObject.Parse(taltato.WaitFor(String.Format("\"command_id\":\"{0}\",\"do_command\":\"{1}\"", strId, strCommand), 60));
        }

        [Fact]
        public void TheToolCommandsRunTheirToolsAndAreReportedToTaltaTo()
        {
            // The same program is copied under every tool path, the batch file name included; the
            // log asserted at the end records each call's tool name and arguments.
            foreach (string strTool in new[] { "RALSABEXDownloader/RALSABEXDownloader.exe", "RALSABEXUpdater/FECOTA.exe", "RALSABEXUpdater/RALSABEXUpdater.exe", "RALSABEX_XPOS_4thBoard_Tester.exe", "fecpos_frp/callfrpc.bat" })
                calvotia.PutTool(strTool);
            // The template whose section name and remote_port the vnc-connect job rewrites into
            // frpc.ini.
            File.WriteAllText(Path.Combine(calvotia.strDir, "fecpos_frp", "frpc_org.ini"), "[vnc]\nremote_port = 8900\n");
            // Reads the updater's version first, so the form's version state is set before
            // ralsabex-update runs.
            calvotia.Call("GetVersionFromFECAPP", "RALSABEXUpdater");
            string strLog = Path.Combine(calvotia.strDir, "tools.log");
            // what the licence check sets for a licence that enables these functions
            string[] flags = { "bFileDeploy", "bFileLaunch", "bAPUpdate", "bVNC", "bStartVNC" };
            // The flags are set directly on the shared form, and the finally block clears them
            // again.
            foreach (string strFlag in flags)
                calvotia.Field(strFlag, true);
            try
            {
                // The loopback proxy makes the form's connection check succeed while the jobs run.
                using (new Internet())
                using (var taltato = new PipeListener("TaltaToPipe"))
                {
                    // Every command is answered at once with queued; the results reach TaltaTo
                    // later.
                    Assert.Equal("{\"command_id\":\"t1\",\"command_status\":\"queued\"}", Queue("t1", "download-file", "\"link\":\"http://files/a.zip\",\"md5\":\"m1\",\"encode\":\"base64\",\"destination_path\":\"\""));
                    Queue("t2", "launch-file", "\"link\":\"http://files/b.exe\",\"md5\":\"m2\",\"encode\":\"none\",\"filetype\":\"exe\",\"execparm\":\"/S\"");
                    Queue("t3", "ap-update", "\"old_apname\":\"OldAp\",\"link\":\"http://files/c.msi\",\"md5\":\"m3\",\"encode\":\"none\",\"filetype\":\"msi\",\"uninstall_cmd\":\"remove%20all\",\"install_cmd\":\"setup\",\"new_apname\":\"NewAp\"");
                    Queue("t4", "ota-update", "\"link\":\"http://files/ota\"");
                    Queue("t5", "set-ioboard", "\"ioboard\":\"4th\",\"io\":\"cashdrawer\",\"set\":\"level_24v\"");
                    Queue("t6", "set-ioboard", "\"ioboard\":\"4th\",\"io\":\"cashdrawer\",\"set\":\"level_5v\"");
                    Queue("t7", "vnc-connect", "\"port\":\"8901\"");
                    Queue("t8", "ralsabex-update", "\"runmode\":\"silent\"");
                    Queue("t9", "license-update", "");

                    // t5 and t6 are checked apart, because their results carry extra fields.
                    foreach (var job in new[] { Tuple.Create("t1", "download-file"), Tuple.Create("t2", "launch-file"), Tuple.Create("t3", "ap-update"), Tuple.Create("t4", "ota-update"), Tuple.Create("t7", "vnc-connect"), Tuple.Create("t8", "ralsabex-update"), Tuple.Create("t9", "license-update") })
                        Assert.Equal("completed", (string)Result(taltato, job.Item1, job.Item2)["command_status"]);
                    JObject board = Result(taltato, "t5", "set-ioboard");
                    Assert.Equal("completed", (string)board["command_status"]);
                    Assert.Equal("ralsabex_xpos_4thboard", (string)board["update_table"]);
                    // the cash drawer has no 5 V level
                    Assert.Equal("Set IO Port Parameter Error", (string)Result(taltato, "t6", "set-ioboard")["respond"]["error_message"]);
                    // One of the jobs also leads the form to send TaltaTo a pass_agreement
                    // command.
                    taltato.WaitFor("\"command\":\"pass_agreement\"");

                    // vnc-connect rewrote the template: the section is named by the serial number,
                    // and remote_port 8900 became the requested 8901.
                    Assert.Equal(String.Format("[{0}]\nremote_port = 8901\n", CalvoTia.Form1.strSerialNumber), File.ReadAllText(Path.Combine(calvotia.strDir, "fecpos_frp", "frpc.ini")));
                    // The log is compared in order, so the jobs ran one at a time in queue order.
                    // t6 left no line because it failed before any tool ran. The download folder
                    // is fixed, and uninstall_cmd's %20 reached the tool as a space.
                    Assert.Equal(new[] {
                        "RALSABEXDownloader Download http://files/a.zip C:\\Users\\Public\\Downloads m1 none base64",
                        "RALSABEXDownloader Launch http://files/b.exe C:\\Users\\Public\\Downloads m2 none none exe /S",
                        "RALSABEXDownloader APUpdate OldAp remove all http://files/c.msi C:\\Users\\Public\\Downloads m3 none none msi setup NewAp",
                        "FECOTA RunUpdate http://files/ota",
                        "RALSABEX_XPOS_4thBoard_Tester SetCashDrawerPwrSel 24v",
                        "callfrpc ",
                        String.Format("RALSABEXUpdater RunSilentUpdate {0}\\release\\", calvotia.Field("strRALSABEXUpdateServer")) }, File.ReadAllLines(strLog));
                }
            }
            finally
            {
                foreach (string strFlag in flags)
                    calvotia.Field(strFlag, false);
                File.Delete(strLog);
            }
        }

        [Fact]
        public void APluginIsDeployedStartedStoppedAndRemoved()
        {
            calvotia.PutTool("RALSABEXDownloader/RALSABEXDownloader.exe");
            calvotia.PutTool("plugin_ctl.exe");
            string strCtl = Path.Combine(calvotia.strDir, "plugin_ctl.exe"), strLog = Path.Combine(calvotia.strDir, "tools.log");
            try
            {
                using (var taltato = new PipeListener("TaltaToPipe"))
                {
                    // Plugin commands answer with their command_type as well as the queued status.
                    Assert.Equal("{\"command_id\":\"p1\",\"command_status\":\"queued\",\"command_type\":\"plugin_deploy\"}", Queue("p1", "plugin_deploy", "\"plugin_package_windows_name\":\"deploy_test\",\"plugin_link\":\"http://files/p.exe\",\"file_md5\":\"m\",\"install_cmd\":\"\",\"install_options\":\"/S\""));
                    Assert.Equal("completed", (string)Result(taltato, "p1", "plugin_deploy")["command_status"]);
                    string strId = "", strPort = "", strInterval = "";
                    // The deployed plugin is registered under the deploy command's id, with a port
                    // from the dynamic range.
                    Assert.True(CalvoTia.Form1.GetPluginData("deploy_test", ref strId, ref strPort, ref strInterval));
                    Assert.Equal("p1", strId);
                    Assert.InRange(int.Parse(strPort), 49152, 65535);
                    Assert.Contains("\"deploy_test\"", File.ReadAllText("/fecplugin.cfg"));

                    // start_cmd and stop_cmd both give plugin_ctl.exe by full path, and the log
                    // shows it ran with no arguments each time; the three commands are queued
                    // before any result is awaited.
                    Queue("p2", "plugin_manual_start", String.Format("\"plugin_package_windows_name\":\"deploy_test\",\"start_cmd\":\"{0}\"", strCtl));
                    Queue("p3", "plugin_manual_stop", String.Format("\"plugin_package_windows_name\":\"deploy_test\",\"stop_cmd\":\"{0}\"", strCtl));
                    Queue("p4", "plugin_remove", "\"plugin_package_windows_name\":\"deploy_test\",\"uninstall_cmd\":\"uninstall\"");
                    Assert.Equal("completed", (string)Result(taltato, "p2", "plugin_manual_start")["command_status"]);
                    Assert.Equal("completed", (string)Result(taltato, "p3", "plugin_manual_stop")["command_status"]);
                    Assert.Equal("completed", (string)Result(taltato, "p4", "plugin_remove")["command_status"]);
                    // After removal the plugin is gone from memory and from /fecplugin.cfg.
                    Assert.False(CalvoTia.Form1.GetPluginData("deploy_test", ref strId, ref strPort, ref strInterval));
                    Assert.DoesNotContain("\"deploy_test\"", File.ReadAllText("/fecplugin.cfg"));
                    Assert.Equal(new[] { "RALSABEXDownloader APInstall deploy_test http://files/p.exe C:\\Users\\Public\\Downloads m none base64 exe /S", "plugin_ctl ", "plugin_ctl ", "RALSABEXDownloader APRemove deploy_test uninstall" }, File.ReadAllLines(strLog));
                }
            }
            finally
            {
                File.Delete(strLog);
                File.Delete("/fecplugin.cfg");
            }
        }

        [Fact]
        public void AlarmSettingsGoToZendaLiaAndItsAlertsComeBackToTaltaTo()
        {
            // RAM Loading >= 0 holds for any reading, so with a duration of 1 the rule fires soon
            // after it is deployed.
            string strRule = "\"alarm_item\":\"RAM Loading\",\"alarm_operator\":\">=\",\"condition_value\":\"0\",\"alarm_triggered_duration\":\"1\",\"edge_monitoring_interval\":\"1\",\"triggered\":false,\"repeat_times\":0";
            try
            {
                using (var taltato = new PipeListener("TaltaToPipe"))
                {
                    // The form reaches ZendaLia only while this process runs.
                    using (ZendaLiaTests.StartZendaLia())
                    {
                        Assert.Equal("{\"command_id\":\"a1\",\"command_status\":\"queued\"}", Queue("a1", "create_alarm_setting", strRule));
                        Assert.Equal("deployed", (string)Result(taltato, "a1", "create_alarm_setting")["command_status"]);
                        // The created rule is written to /zendalia.cfg under its command id.
                        Assert.Equal("a1", (string)JObject.Parse(File.ReadAllText("/zendalia.cfg"))["data"][0]["command_id"]);
                        // the rule fires: ZendaLia's alert reaches TaltaTo through the edge server
                        Assert.Equal("a1", (string)JObject.Parse(taltato.WaitFor("alarm_triggered_job"))["iotmessage"]["data"]["command_id"]);
                        Queue("a1", "reset_alarm_setting", "");
                        Assert.Equal("reset", (string)Result(taltato, "a1", "reset_alarm_setting")["command_status"]);
                        Queue("a1", "delete_alarm_setting", "");
                        Assert.Equal("deployed", (string)Result(taltato, "a1", "delete_alarm_setting")["command_status"]);
                        // Deleting the only rule leaves a count of 0.
                        Assert.Equal("0", (string)JObject.Parse(File.ReadAllText("/zendalia.cfg"))["count"]);
                    }
                    // ZendaLia is not running
                    Queue("a2", "update_alarm_setting", strRule);
                    Assert.Equal("failed", (string)Result(taltato, "a2", "update_alarm_setting")["command_status"]);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no rule file is left for later tests.
                File.Delete("/zendalia.cfg");
            }
        }

        [Fact]
        public void PeripheralCommandsGoToThePeripheryService()
        {
            // Runs the periphery service in its own temp folder and waits until it listens.
            using (var periphery = new MonoProcess("Periphery/periphery.exe", "", Helpers.TempDir()))
            {
                Assert.True(periphery.WaitFor("listening"), periphery.Output);
                foreach (string strCommand in new[] { "device_peripherals_information", "update_peripheral_driver", "update_peripheral_firmware" })
                {
                    Assert.Equal(String.Format("{{\"command_id\":\"{0}_1\",\"command_status\":\"queued\"}}", strCommand), Queue(strCommand + "_1", strCommand, "\"device\":\"printer\""));
                    // The form forwards the whole command under periphery_command, e.g.
                    // {"function":"device_peripherals_information","parameters":{"periphery_command":{"command_id":"device_peripherals_information_1","command":"device_peripherals_information","parameters":{"device":"printer"}}}}.
                    Assert.True(periphery.WaitFor(String.Format("{{\"function\":\"{0}\",\"parameters\":{{\"periphery_command\":{{\"command_id\":\"{0}_1\",\"command\":\"{0}\",\"parameters\":{{\"device\":\"printer\"}}}}}}}}", strCommand)), periphery.Output);
                }
            }
        }

        // a plugin's gRPC server: plugin_command answers the command it got
        class Plugin : GRPCPluginServer.gRPC.gRPCBase
        {
            /// <summary>
            /// Echoes the command object from the request's parameters under responed, spelled as
            /// the form reads it, so a job's respond holds what the job sent: {"say":"job_now"}
            /// comes back as respond.say equal to job_now.
            /// </summary>
            public override System.Threading.Tasks.Task<GRPCPluginServer.messageReply> message2plugin(GRPCPluginServer.messageRequest request, Grpc.Core.ServerCallContext context)
            {
                string strReply = String.Format("{{\"returns\":{{\"return_status\":\"ok\",\"responed\":{0}}}}}", JObject.Parse(request.Message)["parameters"]["command"]);
                return System.Threading.Tasks.Task.FromResult(new GRPCPluginServer.messageReply { Message = strReply });
            }
        }

        [Fact]
        public void JobsAreQueuedRunAtTheirScheduleTimeAndReportedToTaltaTo()
        {
            // Registering first gives the port the form will call for cmd_test; the gRPC server
            // starts on that port, so plugin_cmd jobs reach the Plugin class.
            int nPort = (int)Edge("plugin_register", "cmd_test")["returns"]["listen_port"];
            var plugin = new Grpc.Core.Server { Services = { GRPCPluginServer.gRPC.BindService(new Plugin()) }, Ports = { new Grpc.Core.ServerPort("127.0.0.1", nPort, Grpc.Core.ServerCredentials.Insecure) } };
            plugin.Start();
            using (var taltato = new PipeListener("TaltaToPipe"))
            {
                // Five seconds ahead, in the format of the schedule_time the form parses.
                string strLater = String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.AddSeconds(5));
                // Puts the job id in the command as say: Send("job_now", "plugin_cmd", "cmd_test",
                // "") gives
                // "plugin_package_windows_name":"cmd_test","plugin_cmd":{"say":"job_now"},"schedule_time":"".
                Func<string, string, string, string, string> Send = (strId, strCommand, strPlugin, strTime) => Queue(strId, strCommand, String.Format("\"plugin_package_windows_name\":\"{1}\",\"plugin_cmd\":{{\"say\":\"{0}\"}},\"schedule_time\":\"{2}\"", strId, strPlugin, strTime));
                Assert.Equal("{\"command_id\":\"job_later\",\"command_status\":\"queued\",\"command_type\":\"plugin_cmd\"}", Send("job_later", "plugin_cmd", "nobody", strLater));
                Assert.Equal("{\"command_id\":\"job_now\",\"command_status\":\"queued\",\"command_type\":\"plugin_cmd\"}", Send("job_now", "plugin_cmd", "cmd_test", ""));
                // An unknown command fails at once, without being queued.
                Assert.Equal("{\"command_id\":\"job_other\",\"command_status\":\"failed\"}", Send("job_other", "no-such-command", "", ""));

                JObject result = JObject.Parse(taltato.WaitFor("job_now", 10));
                Assert.Equal("jobresult", (string)result["command"]);
                Assert.Equal("plugin_cmd", (string)result["do_command"]);
                Assert.Equal("completed", (string)result["command_status"]);
                Assert.Equal("job_now", (string)result["respond"]["say"]);
                // The scheduled job has not run yet when the immediate one is done. It then fails
                // once its time has come, since no plugin named nobody is registered.
                Assert.DoesNotContain(taltato.Messages, m => m.Contains("job_later"));
                Assert.Equal("failed", (string)JObject.Parse(taltato.WaitFor("job_later", 15))["command_status"]);
                Assert.True(DateTime.Now >= DateTime.Parse(strLater));

                // a schedule that is not a date leaves that job waiting and the queue running;
                // a command the queue takes but cannot run is reported as not supported
                Send("job_bad", "plugin_cmd", "nobody", "not a date");
                // test-command gets the plain queued answer without command_type, and its result
                // carries an error message instead of a plugin reply.
                Assert.Equal("{\"command_id\":\"job_test\",\"command_status\":\"queued\"}", Queue("job_test", "test-command", ""));
                Assert.Equal("Command not support", (string)Result(taltato, "job_test", "test-command")["respond"]["error_message"]);
            }
            // Stops the plugin server and removes cmd_test, so later registrations start fresh.
            plugin.ShutdownAsync().Wait();
            CalvoTia.Form1.DeletePluginData("cmd_test");
            File.Delete("/fecplugin.cfg");
        }
    }

    // Smart Pairing with CaldeLin; its VirtualHere hub goes to a listener on "vhclient".
    public class CalvoTiaFormPairingTests : IDisposable
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        /// <summary>
        /// CaldeLin saves its pairings at /fecpar.cfg, so the file is removed before and after to
        /// keep a pairing saved elsewhere from affecting this test.
        /// </summary>
        public CalvoTiaFormPairingTests() { File.Delete("/fecpar.cfg"); }

        public void Dispose() { File.Delete("/fecpar.cfg"); }

        /// <summary>
        /// Fills the Smart Pairing fields on the UI thread, then presses Confirm.
        /// </summary>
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
            // The listener takes the hub client's pipe name, so the hub commands the form sends
            // are captured.
            using (var vhclient = new PipeListener("vhclient"))
            using (var caldelin = new MonoProcess("CaldeLin/CaldeLin.exe", "", Helpers.TempDir()))
            {
                Assert.True(caldelin.WaitFor("Current connected ssid:"), caldelin.Output);
                // CalvoTia waits 100 ms for the answer: CaldeLin answers at once once it has answered
                Assert.True(Helpers.WaitUntil(() => new PipesClientTest.PipeClient().SendAndGet("{\"command_id\":\"x\",\"command\":\"get-apinfo\"}", "CaldeLinPipe").Length > 0, 10));
                Confirm("Joe's Net", "secret-pass");
                // Connecting... shows as soon as Confirm returns, before CaldeLin has answered.
                Assert.Equal("Connecting...", calvotia.Text("textBox_SmartParing"));
                Assert.True(Helpers.WaitUntil(() => calvotia.Text("textBox_SmartParing") == "Connected", 30), caldelin.Output);
                // A successful pairing makes the form add the hub.
                vhclient.WaitFor("MANUAL HUB ADD");

                // a WPA2 pass phrase under 8 characters: CaldeLin cannot connect
                Confirm("OtherNet", "short");
                // The failed state is spelled Discnnected, as the form shows it, and the hub is
                // removed again.
                Assert.True(Helpers.WaitUntil(() => calvotia.Text("textBox_SmartParing") == "Discnnected", 30), caldelin.Output);
                vhclient.WaitFor("MANUAL HUB REMOVE ALL");
            }
        }
    }

    // The VirtualHere dialog, with the vhclient stand-in: hub Hub1, serial SN-HUB-1, two devices.
    public class CalvoTiaFormHubTests
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        /// <summary>
        /// Flattens the tree into each top node's text followed by its children's texts, read on
        /// the UI thread; with this hub that gives SN-HUB-1, Camera, Printer.
        /// </summary>
        string[] Tree()
        {
            var tree = calvotia.Control<TreeView>("treeView_VH_Client");
            return (string[])calvotia.form.Invoke(new Func<string[]>(() => tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n.Text }.Concat(n.Nodes.Cast<TreeNode>().Select(d => d.Text))).ToArray()));
        }

        [Fact]
        public void TheDialogShowsTheHubAndItsDevicesAndUseAndUnUseChangeThem()
        {
            // vhclient takes the hub name, its serial number and the device names as arguments.
            using (var vhclient = new MonoProcess("VhClient/vhclient.exe", "Hub1 SN-HUB-1 Camera Printer", Helpers.TempDir()))
            {
                Assert.True(vhclient.WaitFor("listening"), vhclient.Output);
                // the hub as Smart Pairing adds it
                Assert.Equal("OK", new PipesClientTest.PipeClient().SendAndGet("MANUAL HUB ADD,hub", "vhclient"));
                // Puts the hub button in its connected state on the UI thread, so its click opens
                // the dialog.
                calvotia.form.Invoke(new Action(() => calvotia.Call("SetButton_VH", true, "Connected")));
                calvotia.Click("pictureBox_VH_On_Click");
                // Click returns while the dialog is up, so the dialog flag can be read here.
                Assert.True((bool)calvotia.Field("bShowDialogScreen"));
                Assert.Equal(new[] { "SN-HUB-1", "Camera", "Printer" }, Tree());

                // Use marks every device as used and sets the auto-use state, and the reopened
                // dialog then shows (used) after each device.
                calvotia.Click("pictureBox_VH_On_Use_Click");
                Assert.Equal("Used", calvotia.Text("textBox_VH"));
                Assert.Equal("AutoUseAll", calvotia.Field("strVHAutoUseState"));
                calvotia.Click("pictureBox_VH_On_Click");
                Assert.Equal(new[] { "SN-HUB-1", "Camera (used)", "Printer (used)" }, Tree());

                // Un-use returns both the state and the tree to how they were.
                calvotia.Click("pictureBox_VH_On_UnUse_Click");
                Assert.Equal("Connected", calvotia.Text("textBox_VH"));
                Assert.Equal("AutoUseNotSet", calvotia.Field("strVHAutoUseState"));
                calvotia.Click("pictureBox_VH_On_Click");
                Assert.Equal(new[] { "SN-HUB-1", "Camera", "Printer" }, Tree());
                // Cancel closes the dialog and clears the flag.
                calvotia.Click("pictureBox_VH_On_Cancel_Click");
                Assert.False((bool)calvotia.Field("bShowDialogScreen"));
            }
        }
    }

    // The serial-number entry of the error page, tried from behind the licence check that shows it,
    // with the periphery stand-in running the SN tool.
    public class CalvoTiaFormSerialNumberTests : IDisposable
    {
        readonly CalvoTiaForm calvotia = CalvoTiaForm.Get();

        /// <summary>
        /// Removes the files that a confirmed serial number leaves: /tempfake.cfg at the root and
        /// tools.log in the work folder.
        /// </summary>
        public void Dispose()
        {
            File.Delete("/tempfake.cfg");
            File.Delete(Path.Combine(calvotia.strDir, "tools.log"));
        }

        /// <summary>
        /// Types the serial number on the UI thread and confirms, answering each message box and
        /// returning the box texts.
        /// </summary>
        string[] Confirm(string strSN)
        {
            calvotia.form.Invoke(new Action(() => calvotia.Control<TextBox>("textBox_InputSN").Text = strSN));
            return calvotia.ClickAnswering("button_Confirm_Click");
        }

        [Fact]
        public void AKnownSerialNumberGoesThroughTheSNToolAndRestartsTheServices()
        {
            // The SN tool and the restart tool are both the same copied program as every other
            // tool.
            calvotia.PutTool("SNTool.exe");
            calvotia.PutTool("RALSABEXRestart.exe");
            string strPeripheryDir = Helpers.TempDir();
            using (var periphery = new MonoProcess("Periphery/periphery.exe", "", strPeripheryDir))
            {
                Assert.True(periphery.WaitFor("listening"), periphery.Output);
                // 17 characters, then a prefix that sn.cfg has no tool for
                Assert.Equal(new[] { "The input name rules are incorrect" }, Confirm("RSXEDG12345678901"));
                Assert.Equal(new[] { "The input name rules are incorrect" }, Confirm("ABCDEF123456789012"));
                // Neither rejected number is written to the file.
                Assert.False(File.Exists("/tempfake.cfg"));

                // An 18-character number with a known prefix is accepted.
                Assert.Equal(new[] { "The serial number was successfully updated" }, Confirm("RSXEDG123456789012"));
                // The periphery service stores the number in its own folder, the form writes it to
                // /tempfake.cfg, and the restart tool runs twice in this order.
                Assert.Equal("RSXEDG123456789012", File.ReadAllText(Path.Combine(strPeripheryDir, "serialnumber.txt")));
                Assert.Equal("RSXEDG123456789012", File.ReadAllText("/tempfake.cfg"));
                Assert.Equal(new[] { "RALSABEXRestart clean_ora_config", "RALSABEXRestart restart_ora_all" }, File.ReadAllLines(Path.Combine(calvotia.strDir, "tools.log")));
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
            // The tray icon's menu is the form's contextMenuStrip1 object.
            Assert.Same(calvotia.Field("contextMenuStrip1"), calvotia.Control<NotifyIcon>("notifyIcon1").ContextMenuStrip);
            var vnc = calvotia.Control<ToolStripMenuItem>("enableVNCToolStripMenuItem");
            // Each click flips both the menu text and bStartVNC, so two clicks leave VNC off, as
            // before.
            calvotia.Click("enableVNCToolStripMenuItem_Click");
            Assert.Equal("Disable VNC", vnc.Text);
            Assert.True((bool)calvotia.Field("bStartVNC"));
            calvotia.Click("enableVNCToolStripMenuItem_Click");
            Assert.Equal("Enable VNC", vnc.Text);
            Assert.False((bool)calvotia.Field("bStartVNC"));

            // The updater's version is read and bEdgeUpdate set first, so the update items run the
            // tool.
            calvotia.PutTool("RALSABEXUpdater/RALSABEXUpdater.exe");
            calvotia.Call("GetVersionFromFECAPP", "RALSABEXUpdater");
            calvotia.Field("bEdgeUpdate", true);
            string strLog = Path.Combine(calvotia.strDir, "tools.log");
            // Both updates run while the loopback proxy answers the connection check.
            using (new Internet())
            {
                calvotia.Click("onlineUpdateToolStripMenuItem_Click");
                calvotia.Click("onlineUpdateSilentToolStripMenuItem_Click");
            }
            string strServer = (string)calvotia.Field("strRALSABEXUpdateServer");
            // Each item runs the updater once, normal first and then silent, against the server
            // folder read from the form.
            Assert.Equal(new[] { String.Format("RALSABEXUpdater RunUpdate {0}\\release\\", strServer), String.Format("RALSABEXUpdater RunSilentUpdate {0}\\release\\", strServer) }, File.ReadAllLines(strLog));

            // the balloons of the VNC toggles close on their own timer, while the form runs
            Thread.Sleep(2000);
            // Exit ends the form's message loop; the form must be disposed within the limit of 10,
            // and no later test can use it.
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
        /// <summary>
        /// Port 0 lets the system choose a free loopback port, which is read back after Start.
        /// </summary>
        readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        /// <summary>
        /// Kept so Dispose can restore the process-wide default proxy.
        /// </summary>
        readonly System.Net.IWebProxy oldProxy = System.Net.WebRequest.DefaultWebProxy;

        public Internet()
        {
            listener.Start();
            // DefaultWebProxy is process-wide, so every WebRequest without its own proxy, the
            // form's included, goes to this listener.
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://localhost:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
            // A background thread, so it never keeps the process alive; Stop in Dispose makes
            // AcceptTcpClient throw, and the empty catch turns that into the thread's end.
            new Thread(() =>
            {
                try
                {
                    // Serves one connection at a time: a single read of up to 4096 bytes, with no
                    // parsing, then a fixed empty 204 reply; Connection: close and the using block
                    // end each connection.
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
            // Restores the previous proxy first, then stops the listener.
            System.Net.WebRequest.DefaultWebProxy = oldProxy;
            listener.Stop();
        }
    }
}
