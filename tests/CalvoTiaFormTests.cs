using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
