/*
 * Holds the form's state plus helpers for version lookup, updater runs, tree view drawing and a
 * named pipe server. Version lookups read product versions from executables under the process
 * working directory. The RALSABEXUpdater lookup also sets nVersionState, which the update calls
 * turn into a release, dev or staging suffix placed after the quoted strRALSABEXUpdateServer.
 * Updates and version queries start RALSABEXUpdater.exe as a hidden child process and read its
 * standard output. InitServerNamePipe must run before DeInitServerNamePipe, which dereferences the
 * server it created.
 */
using RALSABEXCommon;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.IO.Pipes;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Grpc.Core;
namespace CalvoTia
{
    public partial class Form1 : Form
    {
        int InitState = 0;

        private System.Timers.Timer _TimersTimer;

        private bool bRALSABEXServiceIPCOK = false;
        private Interfaces.IMyControler RALSABEXServiceController;

        private bool bQueryByService = false;

        private bool bTimerEntryDebugMessage = false;

        private bool bStartVNC = false;

        private bool bGotConfigFile = false;

        /// <summary>
        /// Public and static, so one serial number value is shared by every Form1 instance and by
        /// any other class in the process.
        /// </summary>
        public static string strSerialNumber = "";
        private string strModelName = "";
        private int nTableIndex = 0;
        /// <summary>
        /// Placed inside quotes as the first argument of every updater command line that the update
        /// methods build.
        /// </summary>
        private string strRALSABEXUpdateServer = "";
        private string strIoTHubConnectionString = "";
        private static string strIoTHubName = "";
        private string strLicenseKey = "";
        private string strLicenseStartDate = "";
        private string strLicenseEndDate = "";
        private List<string> listEnableFunction = new List<string>();
        private bool bLicenseEffective = false;

        private bool bEdgeUpdate = false;
        private bool bFileLaunch = false;
        private bool bAPUpdate = false;
        private bool bFileDeploy = false;
        private bool bVNC = false;

        private bool bShowDialogScreen = false;

        private string strParingStatus = "off";
        private string strParingSSID = "";
        private string strParingKey = "";

        private string strParingAutoParing = "0";

        private bool bvhDeviceUsed = false;

        private bool bInitFinish = false;

        /// <summary>
        /// Starts on the release channel. GetVersionFromFECAPP("RALSABEXUpdater") overwrites it from the
        /// updater's file version.
        /// </summary>
        private int nVersionState = (int)EnumVersionState.VERSION_RELEASE;

        private bool bSkipLicenseAgree = false;

        private RALSABEXComm MyComm;

        /// <summary>
        /// The Win32 tree view item (TVITEM) that TVM_SETITEM takes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        /// <summary>
        /// This SendMessage overload passes the TVITEM by reference, so the tree view control reads
        /// the struct where it sits.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg,
                                        IntPtr wParam, ref TVITEM lParam);

        /// <summary>
        /// TVIF_STATE tells TVM_SETITEM that only state and stateMask are valid, so the item's text
        /// and images are left as they are.
        /// </summary>
        private const int TVIF_STATE = 0x8;
        /// <summary>
        /// Selects bits 12 to 15, which hold the state image index; the tree view draws a node's
        /// checkbox from that index.
        /// </summary>
        private const int TVIS_STATEIMAGEMASK = 0xF000;
        private const int TV_FIRST = 0x1100;
        /// <summary>
        /// 0x1100 + 63 gives 0x113F, the wide-character TVM_SETITEM. It matches the Unicode TVITEM
        /// layout that CharSet.Auto marshals on current Windows.
        /// </summary>
        private const int TVM_SETITEM = TV_FIRST + 63;

        /// <summary>
        /// Set by InitServerNamePipe and cleared to null by DeInitServerNamePipe.
        /// </summary>
        private PipesServerTest.PipeServer _pipeServer;
        private static PipesClientTest.PipeClient _pipeClient;

        public static bool CheckForInternetConnection()
        {
            try
            {
                // Opens a fixed connectivity-check endpoint and disposes the stream at once
                // without reading the body. Getting a readable response is all it takes to return
                // true.
                using (var client = new TestWebClient())
                using (var stream = client.OpenRead("http://clients3.google.com/generate_204"))
                    return true;
            }
            catch
            {
                // Any exception, whatever its kind, maps to false and is then discarded.
                return false;
            }
        }

        /// <summary>
        /// Static and dynamic: there is one value per process, and member access on it is checked
        /// only at run time.
        /// </summary>
        private static dynamic JobData = null;

        private object currJob = null;
        private List<string> vhDeviceList = new List<string>();
        private string vhServerName = "";
        private bool bShowStart = false;
        private static dynamic PluginData = null;
        /// <summary>
        /// Public and static, so this is one list for the whole process; List&lt;int&gt; does no
        /// locking of its own.
        /// </summary>
        public static List<int> listAllocatePorts = new List<int>();
        private static dynamic SNConfigData = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem onlineUpdateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem onlineUpdateSilentToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem enableVNCToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.PictureBox pictureBox_OnlineUpdate;
        private System.Windows.Forms.Panel panel_Features;
        private System.Windows.Forms.TextBox textBox_OnlineUpdate;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox_Disable_Right;
        private System.Windows.Forms.TextBox textBox_DataServer;
        private System.Windows.Forms.TextBox textBox_License;
        private System.Windows.Forms.TextBox textBox_ModelName;
        private System.Windows.Forms.TextBox textBox_ProductSN;
        private System.Windows.Forms.TextBox textBox_Version;
        private System.Windows.Forms.PictureBox pictureBox_Disable_Left;
        private System.Windows.Forms.PictureBox pictureBox_DataServer;
        private System.Windows.Forms.PictureBox pictureBox_ModelName;
        private System.Windows.Forms.PictureBox pictureBox_ProductSN;
        private System.Windows.Forms.PictureBox pictureBox_Version;
        private System.Windows.Forms.Panel panel_Status;
        private System.Windows.Forms.PictureBox pictureBox_LicenseEnable;
        private System.Windows.Forms.PictureBox pictureBox_Offline;
        private System.Windows.Forms.PictureBox pictureBox_Online;
        private System.Windows.Forms.PictureBox pictureBox_Warning;
        private System.Windows.Forms.PictureBox pictureBox_Minimize;
        private System.Windows.Forms.TextBox textBox_RemoteAssistance2;
        private System.Windows.Forms.Panel panel_Agreement;
        private System.Windows.Forms.Button button_Disagree;
        private System.Windows.Forms.Button button_Agree;
        private System.Windows.Forms.Panel panel_Buttons;
        private System.Windows.Forms.PictureBox pictureBox_Features_Enable;
        private System.Windows.Forms.PictureBox pictureBox_Features_Disable;
        private System.Windows.Forms.PictureBox pictureBox_Status_Disable;
        private System.Windows.Forms.PictureBox pictureBox_Status_Enable;
        private System.Windows.Forms.PictureBox pictureBox_LicenseDisable;
        private System.Windows.Forms.RichTextBox richTextBox_agreement;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.PictureBox pictureBox_SmartParing_Off;
        private System.Windows.Forms.TextBox textBox_SmartParing;
        private System.Windows.Forms.PictureBox pictureBox_SmartParing_On;
        private System.Windows.Forms.PictureBox pictureBox_RemoteAssistance2;
        private System.Windows.Forms.Panel panel_SmartParing_On;
        private System.Windows.Forms.PictureBox pictureBox_SmartParing_Setting1;
        private System.Windows.Forms.TextBox textBox_SP_ON_SSID;
        private System.Windows.Forms.TextBox textBox_SP_ON_PW;
        private System.Windows.Forms.TextBox textBox_SP_ON_NewPWAgain;
        private System.Windows.Forms.TextBox textBox_SP_ON_NewPW;
        private System.Windows.Forms.PictureBox pictureBox_SP_On_Confirm;
        private System.Windows.Forms.PictureBox pictureBox_SP_ON_Cancel;
        private System.Windows.Forms.PictureBox pictureBox_SP_ON_UnCheck;
        private System.Windows.Forms.PictureBox pictureBox_SP_ON_Check;
        private System.Windows.Forms.Panel panel_SmartParing_Off;
        private System.Windows.Forms.PictureBox pictureBox_SP_OFF_Check;
        private System.Windows.Forms.PictureBox pictureBox_SP_OFF_UnCheck;
        private System.Windows.Forms.PictureBox pictureBox_SP_OFF_Cancel;
        private System.Windows.Forms.PictureBox pictureBox_SP_OFF_Confirm;
        private System.Windows.Forms.TextBox textBox_SP_OFF_PW;
        private System.Windows.Forms.TextBox textBox_SP_OFF_SSID;
        private System.Windows.Forms.PictureBox pictureBox6;
        private System.Windows.Forms.PictureBox pictureBox_VH_On;
        private System.Windows.Forms.TextBox textBox_VH;
        private System.Windows.Forms.PictureBox pictureBox_VH_Off;
        private System.Windows.Forms.Panel panel_VH_On;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox_VH_On_Cancel;
        private System.Windows.Forms.PictureBox pictureBox_VH_On_UnUse;
        private System.Windows.Forms.PictureBox pictureBox_VH_On_Use;
        private System.Windows.Forms.TreeView treeView_VH_Client;
        private System.Windows.Forms.PictureBox pictureBox_VH_Off_Use;
        private System.Windows.Forms.PictureBox pictureBox_VH_Off_UnUse;
        private System.Windows.Forms.PictureBox pictureBox_24G_Button;
        private System.Windows.Forms.PictureBox pictureBox_50G_Button;
        private System.Windows.Forms.PictureBox pictureBox_DCD;
        private System.Windows.Forms.Panel panel_DCD;
        private System.Windows.Forms.PictureBox pictureBox9;
        private System.Windows.Forms.Button button_Skip;
        private System.Windows.Forms.Button button_Confirm;
        private System.Windows.Forms.TextBox textBox_InputSN;
        private System.Windows.Forms.Label label_InputSN;

        private void HideCheckBox(TreeView tvw, TreeNode node)
        {
            // Setting the state image bits under TVIS_STATEIMAGEMASK to zero removes the node's
            // checkbox. State bits outside stateMask stay unchanged.
            TVITEM tvi = new TVITEM();

            tvi.hItem = node.Handle;
            tvi.mask = TVIF_STATE;
            tvi.stateMask = TVIS_STATEIMAGEMASK;
            tvi.state = 0;
            // The return value of SendMessage is not checked, so a failed item update passes
            // silently.
            SendMessage(tvw.Handle, TVM_SETITEM,
                        IntPtr.Zero, ref tvi);
        }

        private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Level 0 nodes are roots and keep their checkboxes. Every deeper node loses its
            // checkbox each time it is drawn, so a child added later has no checkbox from its
            // first paint. The handler always targets treeView_VH_Client, whatever the sender.
            if (e.Node.Level > 0)
            {
                HideCheckBox(treeView_VH_Client, e.Node);
            }
            // DrawDefault = true hands painting back to the system. The handler therefore changes
            // only checkbox state, not how nodes look.
            e.DrawDefault = true;
        }

        public string GetVersionFromFECAPP(string strAppName)
        {
            string strVersion = "";
            // Names are matched with two-argument String.Compare, which is case-sensitive:
            // "calvotia" matches nothing and gets an empty string.
            string strFilePath = "";
            // TaltaTo reports the version of the running entry assembly, not a file on disk.
            // Unknown names return an empty string, and so does a missing file.
            if (String.Compare(strAppName, "TaltaTo") == 0)
            {
                // This branch never sets strFilePath, so the File.Exists check below fails and the
                // assembly version is what comes back.
                strVersion = String.Format("{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
            }
            else if (String.Compare(strAppName, "RALSABEXUpdater") == 0)
            {
                // Paths hang off Directory.GetCurrentDirectory(), the process working directory.
                // That need not be the folder holding the running executable.
                strFilePath = Directory.GetCurrentDirectory() + "\\RALSABEXUpdater\\RALSABEXUpdater.exe";
            }
            else if (String.Compare(strAppName, "FECOTA") == 0)
            {
                strFilePath = Directory.GetCurrentDirectory() + "\\RALSABEXUpdater\\FECOTA.exe";
            }
            else if (String.Compare(strAppName, "CalvoTia") == 0)
            {
                strFilePath = Directory.GetCurrentDirectory() + "\\CalvoTia.exe";
            }
            else if (String.Compare(strAppName, "TaltaToService") == 0)
            {
                strFilePath = Directory.GetCurrentDirectory() + "\\TaltaToService.exe";
            }
            else if (String.Compare(strAppName, "RALSABEXDownloader") == 0)
            {
                strFilePath = Directory.GetCurrentDirectory() + "\\RALSABEXDownloader\\RALSABEXDownloader.exe";
            }
            else
            {
                return strVersion;
            }
            if (File.Exists(strFilePath))
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(strFilePath);
                // ProductVersion is the version string stored in the file's version resource,
                // returned as written. It can be null when the file carries no version resource.
                strVersion = myFileVersionInfo.ProductVersion;
                // Only the RALSABEXUpdater lookup changes nVersionState. The channel used by the update
                // calls therefore stays at its default until this method has been called with
                // "RALSABEXUpdater" and the file exists.
                if (String.Compare(strAppName, "RALSABEXUpdater") == 0)
                {
                    string majorPart = myFileVersionInfo.ProductMajorPart.ToString();
                    string minorPart = myFileVersionInfo.ProductMinorPart.ToString();
                    string buildPart = myFileVersionInfo.ProductBuildPart.ToString();
                    string privatePart = myFileVersionInfo.ProductPrivatePart.ToString();

                    if (String.Compare(privatePart, "0") == 0)
                    {
                        nVersionState = (int)EnumVersionState.VERSION_RELEASE;
                    }
                    else if (String.Compare(privatePart, "2") == 0)
                    {
                        nVersionState = (int)EnumVersionState.VERSION_STAGING;
                    }
                    else
                    {
                        nVersionState = (int)EnumVersionState.VERSION_DEVELOPMENT;
                    }
                }
            }
            return strVersion;
        }

        public string GetVersionFromRALSABEXUpdater()
        {
            // Asks the updater itself by running it with GetVersion, then returns its standard
            // output untrimmed, including any line break it writes. If the executable is absent or
            // prints nothing, the result is empty.
            string strVersion = "";
            string strOutput = "";
            string strFilePath = Directory.GetCurrentDirectory() + "\\RALSABEXUpdater\\RALSABEXUpdater.exe";
            String strArgument = "GetVersion";

            if (File.Exists(strFilePath))
            {
                Process proc = new Process();
                proc.StartInfo.FileName = strFilePath;
                proc.StartInfo.Arguments = strArgument;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
                // ReadToEnd comes before WaitForExit, so output is drained until the updater
                // closes it. WaitForExit(1000) then allows up to one more second, and Close frees
                // the Process object without ending the child.
                strOutput = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit(1000);
                proc.Close();
                if (strOutput.Length > 0)
                {
                    strVersion = strOutput;
                }
            }
            return strVersion;
        }

        public void RunUpdateFromRALSABEXUpdater(bool bSilent, bool bWait)
        {
            string strFilePath = Directory.GetCurrentDirectory() + "\\RALSABEXUpdater\\RALSABEXUpdater.exe";
            // No update is started without internet access or without RALSABEXUpdater.exe. In that case
            // the call does nothing and reports nothing.
            if (CheckForInternetConnection() && File.Exists(strFilePath))
            {
                // This channel-less form survives only when nVersionState matches none of the
                // three channel values tested below.
                String strArgument = String.Format("RunUpdate \"{0}\"", strRALSABEXUpdateServer);
                // With bSilent, the release channel and a server value of srv, the line becomes
                // RunSilentUpdate "srv"\release\. The channel suffix sits after the closing quote,
                // not inside it.
                if (bSilent)
                {
                    if (nVersionState == (int)EnumVersionState.VERSION_RELEASE)
                    {
                        strArgument = String.Format("RunSilentUpdate \"{0}\"\\release\\", strRALSABEXUpdateServer);
                    }
                    else if (nVersionState == (int)EnumVersionState.VERSION_DEVELOPMENT)
                    {
                        strArgument = String.Format("RunSilentUpdate \"{0}\"\\dev\\", strRALSABEXUpdateServer);
                    }
                    else if (nVersionState == (int)EnumVersionState.VERSION_STAGING)
                    {
                        strArgument = String.Format("RunSilentUpdate \"{0}\"\\staging\\", strRALSABEXUpdateServer);
                    }
                }
                else
                {
                    if (nVersionState == (int)EnumVersionState.VERSION_RELEASE)
                    {
                        strArgument = String.Format("RunUpdate \"{0}\"\\release\\", strRALSABEXUpdateServer);
                    }
                    else if (nVersionState == (int)EnumVersionState.VERSION_DEVELOPMENT)
                    {
                        strArgument = String.Format("RunUpdate \"{0}\"\\dev\\", strRALSABEXUpdateServer);
                    }
                    else if (nVersionState == (int)EnumVersionState.VERSION_STAGING)
                    {
                        strArgument = String.Format("RunUpdate \"{0}\"\\staging\\", strRALSABEXUpdateServer);
                    }
                }
                Process proc = new Process();
                proc.StartInfo.FileName = strFilePath;
                proc.StartInfo.Arguments = WindowsArguments(strArgument);
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
                // With bWait false, the method returns right after starting the updater. With
                // true, it blocks until the updater closes its output and then waits up to one
                // more second for it to exit.
                if (bWait)
                {
                    proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit(1000);
                }
                // Close releases this process handle only; the updater keeps running on its own.
                proc.Close();
            }
        }

        public string GetLastUpdateVersionFromRALSABEXUpdater()
        {
            string strVersion = "";
            string strFilePath = Directory.GetCurrentDirectory() + "\\RALSABEXUpdater\\RALSABEXUpdater.exe";
            if (File.Exists(strFilePath))
            {
                // The same channel rule as RunUpdateFromRALSABEXUpdater applies, but the verb is
                // GetLastVersion. The reply is whatever the updater writes to standard output, so
                // it may be empty.
                String strArgument = String.Format("GetLastVersion \"{0}\"", strRALSABEXUpdateServer);
                // For example, the staging state with a server value of srv yields GetLastVersion
                // "srv"\staging\.
                if (nVersionState == (int)EnumVersionState.VERSION_RELEASE)
                {
                    strArgument = String.Format("GetLastVersion \"{0}\"\\release\\", strRALSABEXUpdateServer);
                }
                else if (nVersionState == (int)EnumVersionState.VERSION_DEVELOPMENT)
                {
                    strArgument = String.Format("GetLastVersion \"{0}\"\\dev\\", strRALSABEXUpdateServer);
                }
                else if (nVersionState == (int)EnumVersionState.VERSION_STAGING)
                {
                    strArgument = String.Format("GetLastVersion \"{0}\"\\staging\\", strRALSABEXUpdateServer);
                }

                Process proc = new Process();
                proc.StartInfo.FileName = strFilePath;
                proc.StartInfo.Arguments = WindowsArguments(strArgument);
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
                // The whole output becomes the result untrimmed. The caller receives it even if
                // the updater has not exited within the one-second wait that follows.
                strVersion = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit(1000);
                proc.Close();
            }
            return strVersion;
        }
        //--------------------------------------Pipe---------------------------------

        public void InitServerNamePipe()
        {
            //创建一个服务器命名管道的实例
            _pipeServer = new PipesServerTest.PipeServer();
            //接收Service PluginData的事件（就是消息事件）
            _pipeServer.PipeMessage += new PipesServerTest.DelegateMessageServer(ServerPipesMessageHandler);
            // The handler is attached before Listen, so a message arriving as soon as listening
            // starts already has a receiver. Clients must connect with the exact name
            // CalvoTiaPipe.
            _pipeServer.Listen("CalvoTiaPipe");
        }
        // 反初始化程序：移除消息处理程序
        public void DeInitServerNamePipe()
        {
            // A fresh delegate for the same instance method compares equal to the one added, so -=
            // removes it. Calling this before InitServerNamePipe, or twice, throws
            // NullReferenceException because _pipeServer is null then.
            _pipeServer.PipeMessage -= new PipesServerTest.DelegateMessageServer(ServerPipesMessageHandler);
            _pipeServer = null;//释放掉实列
        }
    }
}
