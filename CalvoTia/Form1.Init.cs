/*
 * Builds and starts the main tray window. The constructor logs which account it runs under and
 * opens the named pipes and job queue. It then takes the device ID from the serial number, loads
 * the config files or falls back to defaults, lays out the UI, starts a local gRPC server and
 * nudges the periphery service. It ends by starting the one-second and heartbeat timers. The order
 * matters: later steps read what earlier ones set, such as the pipe client used by the VH queries
 * and the config flags that gate the periphery and update calls. The rest of the file holds DES
 * file helpers, text parsers for the "vhclient" pipe replies and small UI toggles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Security.Principal;
using System.Security.Cryptography;
using GRPCEdgeServer;
using Grpc.Core;
using Grpc.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// In milliseconds; also the staleness limit, so timestamps from GetTimeStamp must use the
        /// same unit for the comparison to hold.
        /// </summary>
        private int PluginHeartBeatTimer_interval = 10000; //ms
        int shellProcessTimeout = 60000;    //ms

        /// <summary>
        /// Starts as the machine name; the constructor replaces it with the serial number when one
        /// is found.
        /// </summary>
        string strDeviceId = Environment.MachineName;
        private string strVHAutoUseState = "";
        private bool bSupportVH = true;

        public Form1()
        {
            // Blocks the constructing thread for three seconds before any control is created.
            System.Threading.Thread.Sleep(3000);

            InitializeComponent();

            MyComm = new RALSABEXCommon.RALSABEXComm();

            // Any identity whose name contains "SYSTEM" counts as a system launch; the
            // administrator check below sets the same flag, so either condition is enough.
            if (System.Security.Principal.WindowsIdentity.GetCurrent().Name.IndexOf("SYSTEM") >= 0)
            {
                bLaunchBySystemAccount = true;
            }

            if (IsAdministrator())
            {
                bLaunchBySystemAccount = true;
            }

            ErrorLog(string.Format("CalvoTia Program Start PID={0}.....", Process.GetCurrentProcess().Id));
            ErrorLog(string.Format("Run by {0} account", WindowsIdentity.GetCurrent().Name));


            // Raises the whole process, not just this form, to High priority.
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;

            // The pipes must exist before VH_GetAutoUseState below, which sends its query through
            // _pipeClient.
            InitServerNamePipe();
            InitClientNamePipe();

            CreateJobQueue();

            //Get Serial Number
            strSerialNumber = queryDataFromOSQuery("SerialNumber");
            // Only the serial number's length is tested below, so queryDataFromOSQuery must return
            // a non-null string.
            strModelName = queryDataFromOSQuery("HardwareModel");

            // An empty serial number falls back to the machine name, so the device ID is never
            // empty.
            if (strSerialNumber.Length > 0)
            {
                strDeviceId = strSerialNumber;
            }
            else
            {
                strDeviceId = Environment.MachineName;
            }

            if (GetRALSABEXConfigFile())
            {
                ErrorLog("Get config data");

                bGotConfigFile = true;
            }

            // When no plugin config file loads, defaults are built in memory instead.
            if (GetPluginConfigFile())
            {
                ErrorLog("Get plugin config data");
            }
            else
            {
                InitPluginData();
            }


            //
            // UI
            Initialize_UI();

            nTableIndex = 0;

            textBox_Version.Text = GetVersionFromFECAPP(@"RALSABEXUpdater");
            ErrorLog(string.Format("Version State: {0}", nVersionState));

            notifyIcon1.Visible = true;

            vhDeviceList = new List<string>();
            VH_GetAutoUseState(ref strVHAutoUseState);

            //server thread
            Initialize_GRPCServer();

            //
            //Run RALSABEXPeriphery for get info
            //
            if (bGotConfigFile)
            {
                // Runs only when the main config file loaded; false asks the periphery service to
                // check for updates without gathering info.
                Trigger_RALSABEXPeriphery(false);
            }

            //
            // Run Update app
            //
            if (bGotConfigFile && bEdgeUpdate)
            {
                ErrorLog("Run RALSABEXUpdater....");

                RunUpdateFromRALSABEXUpdater(true,false);
            }





            if (LoadSNConfigFile())
            {
                ErrorLog("LoadSNConfigFile...");
            }
            else
            {
                InitSNConfigData();
            }



            // InitState is set before the timers start, so their first Elapsed callbacks already
            // see it.
            InitState = 1;
            _TimersTimer = new System.Timers.Timer();
            _TimersTimer.Interval = 1 * 1000;
            _TimersTimer.Elapsed += new System.Timers.ElapsedEventHandler(_TimersTimer_Elapsed);
            _TimersTimer.Start();

            _PluginHeartBeatTimer = new System.Timers.Timer();
            // The heartbeat fires every PluginHeartBeatTimer_interval ms; System.Timers.Timer
            // raises Elapsed on a thread-pool thread, not the UI thread.
            _PluginHeartBeatTimer.Interval = PluginHeartBeatTimer_interval;
            _PluginHeartBeatTimer.Elapsed += new System.Timers.ElapsedEventHandler(_PluginHeartBeatTimer_Elapsed);
            _PluginHeartBeatTimer.Start();

            // Set last, so a tray double-click does nothing until the whole constructor has run.
            bInitFinish = true;
        }

        /// <summary>
        /// Sends a single start_check_update request to the periphery gRPC service on port 9009 and
        /// logs the outcome; any failure is logged, not thrown.
        /// </summary>
        void Trigger_RALSABEXPeriphery(bool bGetInfo)
        {
            var channel = new Channel("127.0.0.1:9009", ChannelCredentials.Insecure);
            try
            {
                string strMessage;

                // The two messages differ only in the getinfo flag.
                if (bGetInfo)
                {
                    strMessage = @"{""function"":""start_check_update"",""parameters"":{getinfo:true}}";
                }
                else
                {
                    strMessage = @"{""function"":""start_check_update"",""parameters"":{getinfo:false}}";
                }


                var client = new GRPCPeripheryServer.gRPC.gRPCClient(channel);
                var reply = client.message2periphery(new GRPCPeripheryServer.messageRequest { Message = strMessage });

                // The reply must be JSON with returns.return_status; a missing field or bad JSON
                // throws and lands in the catch below.
                dynamic json_return = JsonConvert.DeserializeObject(reply.Message);

                // String.Compare is case-sensitive here, so "OK" counts as an error.
                if (String.Compare((string)json_return.returns.return_status, "ok") == 0)
                {
                    ErrorLog("Trigger RALSABEXPeriphery....OK");
                }
                else
                {
                    ErrorLog("Trigger RALSABEXPeriphery....Error");
                }
            }
            catch (Exception ex)
            {
                ErrorLog(string.Format("Not found RALSABEXPeriphery grpc: {0}", ex.Message));
            }
            finally
            {
                // Runs on success and on failure, so the channel is always shut down; Wait blocks
                // the caller until it is.
                channel.ShutdownAsync().Wait();
            }

        }
        /// <summary>
        /// Hosts the gRPCImpl service on localhost:9007 without TLS.
        /// </summary>
        void Initialize_GRPCServer()
        {

            Grpc.Core.Server server = new Grpc.Core.Server();
            server.Services.Add(GRPCEdgeServer.gRPC.BindService(new gRPCImpl()));
            server.Ports.Add(new ServerPort("localhost", 9007, ServerCredentials.Insecure));
            // Start returns once the server is listening; the Server object is not kept, so
            // nothing here can shut it down.
            server.Start();
            
        }

        void Initialize_UI()
        {
            // The taskbar height is the gap between the screen's bottom and the working area's
            // bottom, e.g. 1080 − 1040 = 40.
            var nTaskbarHeight = Screen.PrimaryScreen.Bounds.Bottom - Screen.PrimaryScreen.WorkingArea.Bottom;

            //
            // Form1
            //
            this.Width = 703;
            this.Height = 512;
            // Puts the form in the bottom-right corner just above the taskbar: on a 1920×1080
            // screen with a 40-pixel taskbar, Top = 1080 − 512 − 40 = 528 and Left = 1920 − 703 =
            // 1217.
            this.Top = SystemInformation.PrimaryMonitorSize.Height - this.Height - nTaskbarHeight;
            this.Left = SystemInformation.PrimaryMonitorSize.Width - this.Width;

            //
            // Panel_Status
            //
            panel_Status.Top = 60;
            // The status, features and agreement panels share one 635×400 area at (35, 60), so
            // they stack on top of each other.
            panel_Status.Left = 35;
            panel_Status.Width = 635;
            panel_Status.Height = 400;

            //
            // Panel_Features
            //
            panel_Features.Top = 60;
            panel_Features.Left = 35;
            panel_Features.Width = 635;
            panel_Features.Height = 400;

            //
            // Panel_Agreement
            //
            panel_Agreement.Top = 60;
            panel_Agreement.Left = 35;
            panel_Agreement.Width = 635;
            panel_Agreement.Height = 400;

            //
            // Panel_Buttons
            //
            panel_Buttons.Top = 12;
            panel_Buttons.Left = 212;
            panel_Buttons.Width = 300;
            panel_Buttons.Height = 48;

            // The smart-pairing, VH and DCD panels share a slightly larger 648×418 area at (30,
            // 58).
            panel_SmartParing_On.Top = 58;
            panel_SmartParing_On.Left = 30;
            panel_SmartParing_On.Width = 648;
            panel_SmartParing_On.Height = 418;

            panel_SmartParing_Off.Top = 58;
            panel_SmartParing_Off.Left = 30;
            panel_SmartParing_Off.Width = 648;
            panel_SmartParing_Off.Height = 418;

            panel_VH_On.Top = 58;
            panel_VH_On.Left = 30;
            panel_VH_On.Width = 648;
            panel_VH_On.Height = 418;

            panel_DCD.Top = 58;
            panel_DCD.Left = 30;
            panel_DCD.Width = 648;
            panel_DCD.Height = 418;

        }
        //
        // Encrypt/Decrypt File (DES)
        //
        private void EncryptFile(string sourceFile, string encryptFile) //(输入文件路径，输出文件路径)    
        {
            //
            //DotNet（C#）使用 DESdecrypt加密解密   此方法主要是用流提高效率
            //
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(encryptFile))
            {
                // Empty paths or a missing source file return silently, with no output and no
                // error.
                return;
            }
            if (!File.Exists(sourceFile))
            {
                return;
            }
            //创建服务加密对象
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // DES takes an 8-byte key and IV; ASCII gives one byte per character, so each string
            // must stay exactly 8 characters.
            byte[] rgbKey = Encoding.ASCII.GetBytes("YOUR_KEY");
            byte[] rgbIV = Encoding.ASCII.GetBytes("YOUR_IV_");
            descsp.Key = rgbKey;
            descsp.IV = rgbIV;
            // The whole source is read into one buffer, and the output file is created or
            // overwritten.
            using (FileStream fsIn = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fsOut = new FileStream(encryptFile, FileMode.Create, FileAccess.Write))
                {
                    //读取流
                    byte[] bytIn = new byte[fsIn.Length];
                    fsIn.Read(bytIn, 0, bytIn.Length);
                    //转换流
                    using (CryptoStream cs = new CryptoStream(fsOut, descsp.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytIn, 0, bytIn.Length);
                        // FlushFinalBlock pads and writes the last 8-byte block; without it the
                        // tail of the data would be lost.
                        cs.FlushFinalBlock();
                    }
                }
            }
        }


        // 解密文件
        private void DesDecryptFile(string encryptFile, string decryptFile) //(输入文件路径，输出文件路径)    
        {
            //
            //DotNet（C#）使用 DES解密   此方法主要是用流提高效率
            //
            if (string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(decryptFile))
            {
                // Same silent-return rules as EncryptFile.
                return;
            }
            if (!File.Exists(encryptFile))
            {
                return;
            }
            //创建服务加密对象
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // The key and IV must match EncryptFile byte for byte, or decryption yields garbage or
            // fails.
            byte[] rgbKey = Encoding.ASCII.GetBytes("YOUR_KEY");
            byte[] rgbIV = Encoding.ASCII.GetBytes("YOUR_IV_");
            descsp.Key = rgbKey;
            descsp.IV = rgbIV;

            using (FileStream fsIn = new FileStream(encryptFile, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fsOut = new FileStream(decryptFile, FileMode.Create, FileAccess.Write))
                {
                    //读取流
                    byte[] bytIn = new byte[fsIn.Length];
                    fsIn.Read(bytIn, 0, bytIn.Length);
                    //转换流
                    using (CryptoStream cs = new CryptoStream(fsOut, descsp.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytIn, 0, bytIn.Length);
                        // Input not made by EncryptFile with this key and IV usually fails here
                        // with a padding error, leaving a partly written output file.
                        cs.FlushFinalBlock();
                    }
                }
            }
        }
        #region VH feature
        /// <summary>
        /// Sends "SERVER INFO,&lt;server&gt;" to vhclient and takes the serial number from the
        /// reply; it returns true on any non-empty reply, even one with no serial line.
        /// </summary>
        private bool VH_GetSerialNumberByServerName(ref string strServer, ref string strSerialNumber)
        {
            bool bRet = false;

            if (bSupportVH)
            {
                string strCmd = string.Format("SERVER INFO,{0}", strServer);

                string strInfo = _pipeClient.SendAndGet(strCmd, "vhclient", 100);

                if (strInfo.Length > 0)
                {
                    string[] strInfoLine = strInfo.Split(new char[] { '\n' });

                    foreach (string line in strInfoLine)
                    {
                        // The value is everything after the first 15 characters, the length of
                        // "SERIAL NUMBER: ". For example, "SERIAL NUMBER: ABC" gives "ABC". With
                        // several matching lines, the last one wins.
                        if (line.IndexOf("SERIAL NUMBER: ") >= 0)
                        {
                            strSerialNumber = line.Substring(15, line.Length - 15);
                        }
                    }

                    bRet = true;
                }
            }
            return bRet;
        }
        /// <summary>
        /// Parses the vhclient LIST reply into the hub name and its device names; the outputs are
        /// cleared only once a non-empty reply arrives.
        /// </summary>
        private bool VH_GetServerAndDevices(ref string strServer, ref List<string> devicesList, ref bool bUsed)
        {
            bool bRet = false;

            if (bSupportVH)
            {
                string strInfo = _pipeClient.SendAndGet("LIST", "vhclient", 100);

                if (strInfo.Length > 0)
                {
                    string[] strInfoLine = strInfo.Split(new char[] { '\n' });

                    strServer = "";
                    devicesList.Clear();
                    bUsed = false;

                    foreach (string line in strInfoLine)
                    {
                        // The hub line ends in " (localhost:7575)", and the name is the text
                        // before it.
                        if (line.IndexOf(" (localhost:7575)") > 0)
                        {
                            strServer = line.Substring(0, line.IndexOf(" (localhost:7575)"));
                        }

                        if (line.IndexOf("--> ") > 0)
                        {
                            // For "x--> Cam (localhost...)", nStart = 1 and " (localhost" is at 8,
                            // so the length is 8 − 1 − 4 = 3, and Substring(5, 3) gives "Cam".
                            int nStart = line.IndexOf("--> ");
                            int nEnd = line.IndexOf(" (localhost") - nStart - 4;
                            string device = line.Substring(nStart + 4, nEnd);

                            // A '*' before the arrow marks a device in use. It gets the suffix "
                            // (used)" and sets bUsed, so bUsed is true if any device is in use.
                            if (line.IndexOf("*--> ") > 0)
                            {
                                devicesList.Add(string.Format("{0} (used)", device));
                                bUsed = true;
                            }
                            else
                            {
                                devicesList.Add(string.Format("{0}", device));
                            }
                        }
                    }

                    bRet = true;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Maps the autoUse value in the vhclient state reply to one of three labels; if none
        /// appears, strState keeps its prior value but the method still returns true.
        /// </summary>
        private bool VH_GetAutoUseState(ref string strState)
        {
            bool bRet = false;

            if (bSupportVH)
            {
                string strInfo = _pipeClient.SendAndGet("GET CLIENT STATE", "vhclient", 100);

                if (strInfo.Length > 0)
                {
                    string strState_Server = "autoUse=\"server\"";
                    string strState_NotSet = "autoUse=\"not-set\"";
                    string strState_All = "autoUse=\"all\"";

                    // The checks run in order and the last match wins.
                    if (strInfo.IndexOf(strState_Server) > 0)
                    {
                        strState = "AutoUseServer";
                    }

                    if (strInfo.IndexOf(strState_NotSet) > 0)
                    {
                        strState = "AutoUseNotSet";
                    }

                    if (strInfo.IndexOf(strState_All) > 0)
                    {
                        strState = "AutoUseAll";
                    }

                    bRet = true;
                }
            }

            return bRet;
        }
        #endregion

        /// <summary>
        /// Shows the status text and exactly one of the on/off pictures.
        /// </summary>
        private void SetButton_SmartParing(bool bSetOn, string strStatus)
        {
            textBox_SmartParing.Visible = true;
            textBox_SmartParing.Text = strStatus;

            if (bSetOn)
            {
                pictureBox_SmartParing_On.Visible = true;
                pictureBox_SmartParing_Off.Visible = false;
            }
            else
            {
                pictureBox_SmartParing_On.Visible = false;
                pictureBox_SmartParing_Off.Visible = true;
            }
        }

        /// <summary>
        /// Same pattern as SetButton_SmartParing, for the VH controls.
        /// </summary>
        private void SetButton_VH(bool bSetOn, string strStatus)
        {
            textBox_VH.Visible = true;
            textBox_VH.Text = strStatus;

            if (bSetOn)
            {
                pictureBox_VH_On.Visible = true;
                pictureBox_VH_Off.Visible = false;
            }
            else
            {
                pictureBox_VH_On.Visible = false;
                pictureBox_VH_Off.Visible = true;
            }
        }

        /// <summary>
        /// Double-clicks before bInitFinish is set are ignored, so the form cannot be shown
        /// half-initialized.
        /// </summary>
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (bInitFinish)
            {
                ShowForm();
            }
        }

    }
}
