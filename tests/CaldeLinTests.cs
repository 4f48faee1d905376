/*
 * Runs CaldeLin as a separate process in a temp work folder and talks to it through JSON commands
 * on the "CaldeLinPipe" pipe. A PipeRecorder on "CalvoTiaPipe" collects the update-smartparing
 * events CaldeLin pushes. Each test starts a fresh process, sends connect-ap, get-apinfo or
 * delay-connect-ap, and checks the replies, the events and the pairing file at /fecpar.cfg. The
 * constructor and Dispose delete that file, so every test starts unpaired. The last test calls the
 * file's private write and read methods by reflection for a round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SuiteTests
{
    public class CaldeLinTests : IDisposable
    {
        /// <summary>
        /// An absolute path at the file system root, shared by every CaldeLin process started here.
        /// xUnit builds a new instance for each test, so the constructor and Dispose clear the file
        /// before and after each one.
        /// </summary>
        const string strConfig = "/fecpar.cfg";
        /// <summary>
        /// CaldeLin's working folder; it holds wlan_adapter.cfg, whose contents the restart test
        /// changes to make CaldeLin report another ssid.
        /// </summary>
        readonly string strDir = Helpers.TempDir();

        public CaldeLinTests() { File.Delete(strConfig); }

        public void Dispose() { File.Delete(strConfig); }

        /// <summary>
        /// Blocks until CaldeLin logs its current ssid, and uses its log as the failure message;
        /// callers dispose the returned process through using to end it.
        /// </summary>
        MonoProcess StartCaldeLin()
        {
            var caldelin = new MonoProcess("CaldeLin/CaldeLin.exe", "", strDir);
            Assert.True(caldelin.WaitFor("Current connected ssid:"), caldelin.Output);
            return caldelin;
        }

        /// <summary>
        /// Retries until CaldeLin gives a non-empty answer, since its pipe may not be serving yet
        /// just after start; the assignment inside the lambda keeps the last reply for the parse.
        /// </summary>
        static JObject Send(string strMessage)
        {
            string strReply = "";
            Helpers.WaitUntil(() => (strReply = new PipesClientTest.PipeClient().SendAndGet(strMessage, "CaldeLinPipe")).Length > 0, 10);
            return JObject.Parse(strReply);
        }

        /// <summary>
        /// Pared is always no; ConnectAp("HomeNet", "secret-pass", "enable") gives
        /// {"command_id":"x","command":"connect-ap","parameters":{"paringConfig":{"autoParing":"enable","pared":"no","ssid":"HomeNet","key":"secret-pass"}}},
        /// the doubled braces being String.Format escapes.
        /// </summary>
        static string ConnectAp(string strSSID, string strKey, string strAuto = "disable")
        {
            return String.Format("{{\"command_id\":\"x\",\"command\":\"connect-ap\",\"parameters\":{{\"paringConfig\":{{\"autoParing\":\"{0}\",\"pared\":\"no\",\"ssid\":\"{1}\",\"key\":\"{2}\"}}}}}}", strAuto, strSSID, strKey);
        }

        /// <summary>
        /// Matches the raw text against a single-quoted status pair, then parses the first matching
        /// message. A recorder keeps every message, so a test that waits twice needs a new recorder
        /// between the waits, or the earlier event would match again.
        /// </summary>
        static JObject WaitForSmartParing(PipeRecorder calvotia, string strStatus = "connected")
        {
            string strWanted = "'paringStatus':'" + strStatus + "'";
            Assert.True(Helpers.WaitUntil(() => calvotia.Received.Any(m => m.Contains("update-smartparing") && m.Contains(strWanted)), 20));
            return JObject.Parse(calvotia.Received.First(m => m.Contains("update-smartparing") && m.Contains(strWanted)));
        }

        const string strGetApInfo = "{\"command_id\":\"x\",\"command\":\"get-apinfo\"}";

        [Fact]
        public void GetApInfoBeforeAnyPairing()
        {
            using (StartCaldeLin())
            {
                var reply = Send(strGetApInfo);
                // With no pairing file the status is Disconnected and the ssid empty; get-apinfo
                // capitalises the status, while the events use lowercase.
                Assert.Equal("Disconnected", (string)reply["result"]["paringStatus"]);
                Assert.Equal("", (string)reply["result"]["paringConfig"]["ssid"]);
            }
        }

        [Fact]
        public void ConnectApPairsSavesAndTellsCalvoTia()
        {
            var calvotia = PipeRecorder.For("CalvoTiaPipe");
            using (StartCaldeLin())
            {
                // The reply only acknowledges the command; the outcome of the connection arrives
                // later as the event.
                Assert.Equal("ok", (string)Send(ConnectAp("HomeNet", "secret-pass", "enable"))["result"]["return"]);
                var evt = WaitForSmartParing(calvotia);
                Assert.Equal("connected", (string)evt["parameters"]["paringStatus"]);
                Assert.Equal("HomeNet", (string)evt["parameters"]["paringConfig"]["ssid"]);

                // The saved file keeps the autoParing value sent with the command, which the
                // restart test relies on.
                var cfg = JObject.Parse(File.ReadAllText(strConfig));
                Assert.Equal("HomeNet", (string)cfg["paringConfig"]["ssid"]);
                Assert.Equal("enable", (string)cfg["paringConfig"]["autoParing"]);
                var info = Send(strGetApInfo);
                Assert.Equal("Connected", (string)info["result"]["paringStatus"]);
                Assert.Equal("HomeNet", (string)info["result"]["paringConfig"]["ssid"]);
            }
        }

        [Fact]
        public void AutoParingAfterARestartOnAnotherSsid()
        {
            var calvotia = PipeRecorder.For("CalvoTiaPipe");
            using (StartCaldeLin())
            {
                Send(ConnectAp("HomeNet", "secret-pass", "enable"));
                WaitForSmartParing(calvotia);
            }
            // The first process has ended and /fecpar.cfg still holds HomeNet with autoParing
            // enabled; writing CoffeeShop into the adapter file makes the second start see another
            // ssid.
            File.WriteAllText(Path.Combine(strDir, "wlan_adapter.cfg"), "CoffeeShop");
            calvotia = PipeRecorder.For("CalvoTiaPipe");
            using (var caldelin = StartCaldeLin())
            {
                Assert.Contains("Current connected ssid:CoffeeShop", caldelin.Output);
                Assert.Equal("connected", (string)WaitForSmartParing(calvotia)["parameters"]["paringStatus"]);
                // With auto pairing enabled, CaldeLin switches back to the saved network, which
                // rewrites the adapter file to HomeNet.
                Assert.Equal("HomeNet", File.ReadAllText(Path.Combine(strDir, "wlan_adapter.cfg")));
            }
        }

        [Fact]
        public void DelayConnectApIsOnlyLogged()
        {
            using (var caldelin = StartCaldeLin())
            {
                // A single send with no retry: delay-connect-ap gets an empty answer and only a
                // log line, and it leaves the status and the pairing file untouched.
                Assert.Equal("", new PipesClientTest.PipeClient().SendAndGet("{\"command_id\":\"x\",\"command\":\"delay-connect-ap\"}", "CaldeLinPipe"));
                Assert.True(caldelin.WaitFor("delay-connect-ap"));
                Assert.Equal("Disconnected", (string)Send(strGetApInfo)["result"]["paringStatus"]);
                Assert.False(File.Exists(strConfig));
            }
        }

        [Fact]
        public void AFailedConnectionAnswersDisconnectAndKeepsTheOldConfig()
        {
            var calvotia = PipeRecorder.For("CalvoTiaPipe");
            using (StartCaldeLin())
            {
                Send(ConnectAp("HomeNet", "secret-pass"));
                WaitForSmartParing(calvotia);
                // Kept so the failed attempt below can be shown to leave the saved pairing exactly
                // as it was.
                string strSaved = File.ReadAllText(strConfig);

                calvotia = PipeRecorder.For("CalvoTiaPipe");
                // a WPA2 pass phrase under 8 characters: the profile is refused
                Send(ConnectAp("OtherNet", "short"));
                var evt = WaitForSmartParing(calvotia, "disconnect");
                Assert.Equal("disconnect", (string)evt["parameters"]["paringStatus"]);
                // The message text is compared exactly as CaldeLin sends it.
                Assert.Equal("Can not connected!!!", (string)evt["parameters"]["message"]);
                Assert.Equal(strSaved, File.ReadAllText(strConfig));
                Assert.Equal("HomeNet", (string)Send(strGetApInfo)["result"]["paringConfig"]["ssid"]);
            }
        }

        [Fact]
        public void ParingConfigFileReadsBackWhatWasWritten()
        {
            // Runs in this process against CaldeLin.Program's private static fields, so no
            // CaldeLin process is started.
            Type program = typeof(CaldeLin.Program);
            Func<string, FieldInfo> field = (strName) => program.GetField(strName, BindingFlags.NonPublic | BindingFlags.Static);
            field("strConfigAutoParing").SetValue(null, "enable");
            // An apostrophe in the ssid and key, and markup in the profile, check that the write
            // and the read keep quoting and XML intact.
            field("strConfigSSID").SetValue(null, "Joe's Net");
            field("strConfigKey").SetValue(null, "pass'word");
            field("strConfigXmlProfile").SetValue(null, "<WLANProfile><name>Net</name></WLANProfile>");
            Assert.True((bool)program.GetMethod("WriteParingConfigFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));

            // Clearing the fields means the assertions below see only what GetParingConfigFile
            // read back.
            foreach (string strName in new[] { "strConfigAutoParing", "strConfigSSID", "strConfigKey", "strConfigXmlProfile" })
                field(strName).SetValue(null, "");
            Assert.True((bool)program.GetMethod("GetParingConfigFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            Assert.Equal("enable", field("strConfigAutoParing").GetValue(null));
            // This test never sets strConfigPared, yet it reads back as yes after the round trip.
            Assert.Equal("yes", field("strConfigPared").GetValue(null));
            Assert.Equal("Joe's Net", field("strConfigSSID").GetValue(null));
            Assert.Equal("pass'word", field("strConfigKey").GetValue(null));
            Assert.Equal("<WLANProfile><name>Net</name></WLANProfile>", field("strConfigXmlProfile").GetValue(null));
        }
    }
}
