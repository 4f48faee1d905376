/*
 * Builds the tray form's event handlers, centred on ShowForm, which asks the TaltaToPipe service
 * for status and then shows either the status and feature panels or the licence-agreement screen.
 * For the status panel, it also queries the CaldeLinPipe service for pairing state and then the VH
 * server. The instance flags bShowStart, bShowDialogScreen, bStartVNC, nTableIndex and
 * bSkipLicenseAgree are shared between handlers and decide what each click may do. Hiding handlers
 * clear the three status icons so that the next ShowForm sets exactly one. Other handlers toggle
 * the remote-assistance (frpc) process, start updates, send access-point settings over the pipe,
 * write the error log, and shut the program down.
 */
#pragma warning disable IDE1006

using System;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using RALSABEXCommon;
using PipesClientTest;

using System.Timers;
using Grpc.Core;
using Interfaces;
using System.Windows;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Security;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;
using System.Web.Caching;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Restores the minimized tray window and refreshes every panel from the local services
        /// before showing it. bShowStart stops a second call from re-entering while a refresh is
        /// running, and it is cleared only after the form is shown. If the window is shown and not minimized,
        /// the only effect is to activate and focus it.
        /// </summary>
        private void ShowForm()
        {
            // Every path to the tray minimizes and hides the form. Under Mono X reports a hidden
            // form's state late (and never Minimized without a window manager), so hidden counts.
            if (base.WindowState == FormWindowState.Minimized || !this.Visible)
            {
                if ( bShowStart )
                {
                    return;
                }
                else
                {
                    bShowStart = true;
                }
              
                try
                {
                    // The status query waits 100 on the pipe. "normal" shows the online icon,
                    // "warning" the warning icon, and any other reply, including an empty one, the
                    // offline icon. None of them is hidden here; the hiding handlers reset all
                    // three.
                    string strMessage = string.Format("{{\"command_id\":\"CalvoTia\",\"command\":\"getstatus\"}}");
                    string strResponse = _pipeClient.SendAndGet(strMessage, "TaltaToPipe", 100);
                    if ( String.Compare(strResponse, "normal")==0 )
                    {
                        pictureBox_Online.Visible = true;
                    }
                    else if ( String.Compare(strResponse, "warning")==0 )
                    {
                        pictureBox_Warning.Visible = true;
                    }
                    else
                    {
                        pictureBox_Offline.Visible = true;
                    }
                    // bSkipLicenseAgree opens the panels even without a loaded config file. It is
                    // cleared further down, so the skip lasts for one showing only.
                    if ((bGotConfigFile) || (bSkipLicenseAgree))
                    {             
                        panel_Agreement.Visible = false;

                        panel_Buttons.Visible = true;
                        // nTableIndex is 0 for the status tab and 1 for the features tab, as set
                        // by the two tab click handlers.
                        if ( nTableIndex == 0 )
                        {
                            panel_Features.Visible = false;
                            panel_Status.Visible = true;
                        }
                        else
                        {
                            panel_Status.Visible = false;
                            panel_Features.Visible = true;
                        }

                        textBox_ProductSN.Text = Form1.strSerialNumber;
                        // The model name is the first eight characters of the serial number, so
                        // "ABCD1234XYZ" shows "ABCD1234".
                        textBox_ModelName.Text = Form1.strSerialNumber.Substring(0,8);                                              
                        // On a skipped agreement, the data server and online-update boxes keep
                        // whatever they showed before.
                        if ( !bSkipLicenseAgree )
                        {
                            textBox_DataServer.Text = Form1.strIoTHubName;
                            if ( CheckForInternetConnection() )
                            {
                                textBox_OnlineUpdate.Text = GetLastUpdateVersionFromRALSABEXUpdater();
                            }
                            else
                            {
                                textBox_OnlineUpdate.Text = "No Connection!";
                            }
                        }                        

                        if ( bLicenseEffective )
                        {
                            pictureBox_LicenseEnable.Visible = true;
                            pictureBox_LicenseDisable.Visible = false;
                            
                        }
                        else
                        {
                            pictureBox_LicenseEnable.Visible = false;
                            pictureBox_LicenseDisable.Visible = true;
                            
                        }

                        if (!bSkipLicenseAgree)
                        {
                            // Only the text before the first space of each licence date is kept. A
                            // value "D T" contributes "D".
                            string[] strTemp1 = strLicenseStartDate.Split(' ');
                            string[] strTemp2 = strLicenseEndDate.Split(' ');
                            textBox_License.Text = strLicenseKey + "\r\n" + strTemp1[0] + " " + strTemp2[0];
                        }
                        
                        //======================= querry ap info ===============================================
                        
                        string strApInfoMessage = string.Format("{{command_id:'abc12345',command:'get-apinfo',parameters:{{}}}}");
                        // An empty reply from CaldeLinPipe means no AP info, and the pairing
                        // button shows "NONE". Otherwise the result.paringStatus and
                        // result.paringConfig members are read dynamically into the pairing
                        // fields.
                        string strApInfoResponse = _pipeClient.SendAndGet(strApInfoMessage, "CaldeLinPipe", 100);
                        if ( strApInfoResponse.Length > 0 )
                        {
                            dynamic apInfo = JsonConvert.DeserializeObject(strApInfoResponse);
                            this.strParingStatus = apInfo.result.paringStatus;
                            this.strParingSSID = apInfo.result.paringConfig.ssid;
                            this.strParingKey = apInfo.result.paringConfig.key;
                            this.strParingAutoParing = apInfo.result.paringConfig.autoParing;

                            // Only the exact text "Connected" marks pairing as active. Every other
                            // status is passed through as the button label.
                            if ( String.Compare(strParingStatus, "Connected")==0 )
                            {
                                SetButton_SmartParing(true, strParingStatus);
                            }
                            else
                            {
                                SetButton_SmartParing(false, strParingStatus);
                            }
                        }
                        else
                        {
                            SetButton_SmartParing(false, "NONE");
                        }

                        //========================== Check vh server ===========================================
                        if ( String.Compare(strParingStatus, "Connected")==0 )
                        {
                            // VH_GetServerAndDevices fills the three ref fields. A true result
                            // with an empty server name shows "Disconnected". With a name,
                            // bvhDeviceUsed chooses between "Used" and "Connected". A false result
                            // shows "NONE".
                            if (VH_GetServerAndDevices(ref vhServerName, ref vhDeviceList, ref bvhDeviceUsed))
                            {                               
                                if (vhServerName.Length > 0)
                                {
                                    if (bvhDeviceUsed)
                                    {
                                        SetButton_VH(true, "Used");
                                    }
                                    else
                                    {
                                        SetButton_VH(true, "Connected");
                                    }
                                }
                                else
                                {
                                    SetButton_VH(false, "Disconnected");
                                }
                            }
                            else
                            {
                                SetButton_VH(false, "NONE");
                            }
                        }                        
                        else
                        {
                            SetButton_VH(false, "NONE");
                        }

                        bSkipLicenseAgree = false;
                    }
                    else
                    {
                        // The agreement screen is reached only when no config file has been loaded
                        // and no skip was requested.
                        panel_Buttons.Visible = false;
                        panel_Status.Visible = false;
                        panel_Features.Visible = false;
                        panel_Agreement.Visible = true;

                        // Agree and Disagree can be pressed only while the service reports
                        // "normal" or "warning".
                        if ( String.Compare(strResponse, "normal")==0 || String.Compare(strResponse, "warning") == 0 )
                        {
                            this.button_Agree.Enabled = true;
                            this.button_Disagree.Enabled = true;
                        }
                        else
                        {
                            this.button_Agree.Enabled = false;
                            this.button_Disagree.Enabled = false;
                        }
                        webBrowser1.Visible = true;
                        richTextBox_agreement.Visible = false;
                        // The config file is on disk but was not loaded, so an error page is shown
                        // and the serial-number entry replaces the agree buttons.
                        if ((IsExistRALSABEXConfigFile()) )
                        {
                            string strModulePath = System.IO.Directory.GetCurrentDirectory();
                            // Both pages are looked up in the current working directory, not
                            // necessarily beside the executable.
                            Uri uri =  new Uri(string.Format("file:///{0}/error_config.mht", strModulePath));
                            webBrowser1.Navigate(uri);
                            button_Disagree.Visible = false;
                            button_Agree.Visible = false;
                            button_Confirm.Visible = true;
                            textBox_InputSN.Visible = true;
                            label_InputSN.Visible = true;
                        }
                        else
                        {
                            string strModulePath = System.IO.Directory.GetCurrentDirectory();
                            Uri uri = new Uri(string.Format("file:///{0}/agreement.mht", strModulePath));
                            webBrowser1.Navigate(uri);

                            button_Disagree.Visible = true;
                            button_Agree.Visible = true;
                            button_Confirm.Visible = false;
                            textBox_InputSN.Visible = false;
                            label_InputSN.Visible = false;
                        }
                    }
                }
                catch(Exception ex)
                {
                    // After an exception, the form is still shown below, with whatever panels were
                    // set before the failure.
                    ErrorLog(ex.ToString());
                }

                base.Show();
                this.Visible = true;
                base.WindowState = FormWindowState.Normal;
                bShowStart = false;
            }
            // Activation and focus run on every call, including the early return for a window that
            // is already visible.
            Activate();
            this.Focus();
        }
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu Exit is the path that does all shutdown work: timers are stopped and
            // disposed, the pipes are torn down, and frpc is killed if remote access is on, before
            // Close.
            base.WindowState = FormWindowState.Minimized;
            _TimersTimer.Stop();
            _TimersTimer.Close();
            _PluginHeartBeatTimer.Stop();
            _PluginHeartBeatTimer.Close();
            ErrorLog(String.Format("CalvoTia Program Exit by Menu!!!!!!!! PID={0}", Process.GetCurrentProcess().Id));
            this.DeInitServerNamePipe();
            this.DeInitClientNamePipe();
            if (bStartVNC)
            {
               this.KillFrpcProc();
            }
            Close();
        }

        /// <summary>
        /// Closing runs no cleanup here, so a close by any other route skips the teardown done in
        /// the Exit menu handler.
        /// </summary>
        private void Form1FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        private void notifyIcon1_BalloonTipClicked(object sender, EventArgs e)
        {
            // Clicking the balloon restores the form the same way as any other ShowForm call.
            ShowForm();
        }

        /// <summary>
        /// Static so static code can log too. Nothing is written unless bErrorToLogFile is set, and
        /// under the system account a separate file name is used.
        /// </summary>
        private static void ErrorLog(string strErr)
        {
            if ( bErrorToLogFile )
            {
                if ( bLaunchBySystemAccount )
                {
                    // Each entry is one line: local time as year/month/day hour:minute:second,
                    // then " : " and the message.
                    string stringOutput = string.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);

                    string fileNamePath = Directory.GetCurrentDirectory() + "\\error_log_manager_sys.txt";
                    if (!File.Exists(fileNamePath))
                    {
                        File.WriteAllText(fileNamePath, stringOutput);
                    }
                    else
                    {
                        File.AppendAllText(fileNamePath, stringOutput);
                    }
                    
                }
                else
                {
                    string stringOutput = string.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);

                    string fileNamePath = Directory.GetCurrentDirectory() + "\\error_log_manager.txt";
                    if (!File.Exists(fileNamePath))
                    {
                        File.WriteAllText(fileNamePath, stringOutput);
                    }
                    else
                    {
                        File.AppendAllText(fileNamePath, stringOutput);
                    }
                }            
            }
        }
        private void onlineUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shares the picture-box handler, so the bEdgeUpdate check and the arguments (false,
            // true) are the same.
            pictureBox_OnlineUpdate_Click(sender, e);
        }

        private void onlineUpdateSilentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (bEdgeUpdate)
            {
                // Differs from the picture-box update only in the first argument, true here
                // instead of false.
                RunUpdateFromRALSABEXUpdater(true, true);
            }
        }
        public bool KillFrpcProc()
        {
            Process[] localProc = Process.GetProcesses();
            // With one or no processes listed, nothing is searched.
            if (localProc.Length > 1)
            {
                for (int k = 0; k < localProc.Length; k++)
                {
                    // Every process named exactly "frpc" is force-killed by PID, not just the
                    // first. The method returns true whatever happens.
                    if (String.Compare(localProc[k].ProcessName, "frpc") == 0)
                    {
                        RunProcess("taskkill", String.Format("/PID {0} /F", localProc[k].Id));
                    }
                }                
            }
            return true;

        }
        private void enableVNCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disabling kills frpc at once. Enabling only sets bStartVNC and the menu text, and no
            // process is started here.
            if (bStartVNC)
            {
                KillFrpcProc();
                enableVNCToolStripMenuItem.Text = "Enable VNC";
                bStartVNC = false;
                notifyIcon1.ShowBalloonTip(1000, this.Text, "Now is Disable VNC", ToolTipIcon.Info);
            }
            else
            {              
                enableVNCToolStripMenuItem.Text = "Disable VNC";                                              
                notifyIcon1.ShowBalloonTip(1000, this.Text, "Now is Enable VNC", ToolTipIcon.Info);
                bStartVNC = true;
            }          
        }

        private void pictureBox_Minimize_Click(object sender, EventArgs e)
        {
            // Ignored while a smart-pairing dialog panel is open. Otherwise it clears the status
            // icons and hides the form, which ShowForm treats as the tray state.
            if ( !bShowDialogScreen )
            {
                base.WindowState = FormWindowState.Minimized;
                pictureBox_Online.Visible = false;
                pictureBox_Offline.Visible  = false;
                pictureBox_Warning.Visible = false;
                this.Visible = false;
            }
        }

        private void pictureBox_Features_Disable_Click(object sender, EventArgs e)
        {
        }

        private void pictureBox_Status_Disable_Click(object sender, EventArgs e)
        {
        }
        

        private void pictureBox_OnlineUpdate_Click(object sender, EventArgs e)
        {
            if (bEdgeUpdate)
            {
                RunUpdateFromRALSABEXUpdater(false,true);
            }
        }

        private void pictureBox_RemoteAssistance2_Click(object sender, EventArgs e)
        {
            // Toggles the same bStartVNC flag as the Enable VNC menu item, but only when bVNC is
            // set. It updates this text box rather than the menu text.
            if ( bVNC )
            {
                if (bStartVNC)
                {
                    KillFrpcProc();
                    textBox_RemoteAssistance2.Text = "Status : Disable";
                    bStartVNC = false;
                    notifyIcon1.ShowBalloonTip(1000, this.Text, "Now is Disable RemoteAssistance", ToolTipIcon.Info);
                }
                else
                {
                    textBox_RemoteAssistance2.Text = "Status : Enable";
                    bStartVNC = true;
                    notifyIcon1.ShowBalloonTip(1000, this.Text, "Now is Enable RemoteAssistance", ToolTipIcon.Info);
                }
            }
        }
        /// <summary>
        /// Writes and runs a batch file. The file kills this program, waits about one second (two
        /// pings), then starts the TaltaToStarter scheduled task. The ping gives the kill time to
        /// finish before the task starts.
        /// </summary>
        void RestartEdge(string strWorkingPath)
        {
            String strPath = strWorkingPath + "\\restart_edge.bat";
            // Deleting first makes the script rebuilt from scratch. File.Delete does not throw
            // when the file is missing.
            File.Delete(strPath);
            File.WriteAllText(strPath, "@ECHO OFF\r\n");
            // %~d0 and cd %~dp0 switch to the batch file's own drive and folder before the
            // commands run.
            File.AppendAllText(strPath, "%~d0\r\n");
            File.AppendAllText(strPath, "cd %~dp0\r\n");
            // This taskkill also ends the process that wrote and launched the script.
            File.AppendAllText(strPath, "taskkill /F /IM CalvoTia.exe\r\n");
            File.AppendAllText(strPath, "ping 127.0.0.1 -n 2\r\n");
            File.AppendAllText(strPath, "schtasks /RUN /TN TaltaToStarter\r\n");

            RunProcess2(strPath, "");
        }

        private void button_Agree_Click(object sender, EventArgs e)
        {
            string strMessage = String.Format("{{\"command_id\":\"CalvoTia\",\"command\":\"pass_agreement\"}}");
            string strResponse = _pipeClient.SendAndGet(strMessage, "TaltaToPipe", 100);
            // Only an "ok" reply switches to the registering text with strDeviceId and disables
            // both buttons so the request is not sent twice. Any other reply leaves the screen
            // unchanged.
            if ( String.Compare(strResponse, "ok") == 0 )
            {
                webBrowser1.Visible = false;
                richTextBox_agreement.Visible = true;
                string strAgreement = string.Format("Device product S/N:{0} Registering.....", strDeviceId);                
                richTextBox_agreement.Text = strAgreement;
                this.button_Agree.Enabled = false;
                this.button_Disagree.Enabled = false;
            }
        }

        private void button_Disagree_Click(object sender, EventArgs e)
        {
            // Hides the form like the minimize button, but without checking bShowDialogScreen.
            base.WindowState = FormWindowState.Minimized;
            pictureBox_Online.Visible = false;
            pictureBox_Offline.Visible = false;
            pictureBox_Warning.Visible = false;
            this.Visible = false;           
        }
        

        private void pictureBox_Features_Enable_Click(object sender, EventArgs e)
        {
        }


        private void pictureBox_Status_Disable_Click_1(object sender, EventArgs e)
        {
            // Switches to the status tab only when the features tab is active and no dialog panel
            // is open.
            if ( ( !bShowDialogScreen ) && ( nTableIndex == 1 ) )
            {
                pictureBox_Status_Enable.Visible = true;
                pictureBox_Status_Disable.Visible = false;
                pictureBox_Features_Disable.Visible = true;
                pictureBox_Features_Enable.Visible = false;
                nTableIndex = 0;
                panel_Features.Visible = false;
                panel_Status.Visible = true;
            }
        }

        private void pictureBox_Features_Enable_Click_1(object sender, EventArgs e)
        {
        }

        private void pictureBox_Features_Disable_Click_1(object sender, EventArgs e)
        {
            // Switches to the features tab when the status tab is active. Unlike the status tab,
            // it does not check bShowDialogScreen.
            if (nTableIndex == 0)
            {
                pictureBox_Status_Enable.Visible = false;
                pictureBox_Status_Disable.Visible = true;
                pictureBox_Features_Disable.Visible = false;
                pictureBox_Features_Enable.Visible = true;
                nTableIndex = 1;
                panel_Features.Visible = true;
                panel_Status.Visible = false;
            }
        }

        private void pictureBox_SP_ON_Confirm_Click(object sender, EventArgs e)
        {
            string strSSID = textBox_SP_ON_SSID.Text;
            string strPW = textBox_SP_ON_PW.Text;            
            string strEnable;
            // The auto-pairing checkbox is a pair of picture boxes, and a visible Check image
            // means "enable".
            if (pictureBox_SP_ON_Check.Visible)
            {
                strEnable = "enable";
            }
            else
            {
                strEnable = "disable";
            }
            // JsonConvert.ToString with '\'' wraps the text in single quotes and escapes them
            // inside, so the SSID My'Net becomes 'My\'Net'.
            string strMessage = "";
            // The SSID and password go into the single-quoted message as quoted JSON strings.
            strMessage = string.Format("{{command_id:'abc12345',command:'connect-ap',parameters:{{'paringConfig':{{'autoParing':'{0}','pared':'no','ssid':{1},'key':{2},'xml':''}}}}}}", strEnable, JsonConvert.ToString(strSSID, '\''), JsonConvert.ToString(strPW, '\''));
            string strResponse = _pipeClient.SendAndGet(strMessage, "CaldeLinPipe", 100);
            // A non-empty reply sets the pairing button to connecting and the VH button to
            // disconnected, and records the chosen auto-pairing value. An empty reply only writes
            // "NONE" into the pairing text.
            if ( strResponse.Length > 0 )
            {
                SetButton_SmartParing(false, "Connecting...");
                SetButton_VH(false, "Discnnected");
                this.strParingAutoParing = strEnable;
            }
            else
            {
                textBox_SmartParing.Text = "NONE";
            }          

            // The dialog closes and bShowDialogScreen is cleared whatever the reply, which
            // unblocks minimizing and tab switching.
            panel_SmartParing_On.Visible = false;
            bShowDialogScreen = false;
        }

        private void pictureBox_SP_ON_Cancel_Click(object sender, EventArgs e)
        {
            // Cancelling sends nothing and leaves the pairing fields unchanged.
            panel_SmartParing_On.Visible = false;
            bShowDialogScreen = false;
        }
        void pictureBox_UnCheck_Click(object sender, EventArgs e)
        {
            // Each click swaps which of the two images is visible, and the Confirm handler reads
            // that visibility as the setting.
            pictureBox_SP_ON_Check.Visible = true;
            pictureBox_SP_ON_UnCheck.Visible = false;
        }
        void pictureBox_Check_Click(object sender, EventArgs e)
        {
            pictureBox_SP_ON_UnCheck.Visible = true;
            pictureBox_SP_ON_Check.Visible = false;
        }
        /// <summary>
        /// Same request as the ON dialog, built from this panel's fields and checkbox. The only
        /// other difference is the status label "Connecting", without dots.
        /// </summary>
        private void pictureBox_SP_OFF_Confirm_Click(object sender, EventArgs e)
        {
            string strSSID = textBox_SP_OFF_SSID.Text;
            string strPW = textBox_SP_OFF_PW.Text;
            string strEnable;
            if (pictureBox_SP_OFF_Check.Visible)
            {
                strEnable = "enable";
            }
            else
            {
                strEnable = "disable";
            }
            string strMessage = "";
            strMessage = string.Format("{{command_id:'abc12345',command:'connect-ap',parameters:{{'paringConfig':{{'autoParing':'{0}','pared':'no','ssid':{1},'key':{2},'xml':''}}}}}}", strEnable, JsonConvert.ToString(strSSID, '\''), JsonConvert.ToString(strPW, '\''));
            string strResponse = _pipeClient.SendAndGet(strMessage, "CaldeLinPipe", 100);
            if (strResponse.Length > 0)
            {
                SetButton_SmartParing(false, "Connecting");
                SetButton_VH(false, "Discnnected");
                this.strParingAutoParing = strEnable;
            }
            else
            {
                textBox_SmartParing.Text = "NONE";
            }

            panel_SmartParing_Off.Visible = false;
            bShowDialogScreen = false;
        }

        private void pictureBox_SP_OFF_Cancel_Click(object sender, EventArgs e)
        {
            // Closes the OFF dialog without sending anything and clears bShowDialogScreen.
            panel_SmartParing_Off.Visible = false;
            bShowDialogScreen = false;
        }
        void pictureBox_Check2_Click(object sender, EventArgs e)
        {
            // The OFF panel's checkbox pair works like the ON panel's: a visible Check image means
            // "enable".
            pictureBox_SP_OFF_UnCheck.Visible = true;
            pictureBox_SP_OFF_Check.Visible = false;
        }
        void pictureBox_UnCheck2_Click(object sender, EventArgs e)
        {
            pictureBox_SP_OFF_Check.Visible = true;
            pictureBox_SP_OFF_UnCheck.Visible = false;
        }        

    }
}
#pragma warning restore IDE1006
