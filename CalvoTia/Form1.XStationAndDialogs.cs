/*
 * Runs a helper program, fecio_api.exe in the current working directory, to set and read the
 * hotspot's Wi-Fi bandwidth and password, drives the smart-pairing and VH client dialog panels,
 * and keeps a static plugin registry as dynamic JSON. Each hotspot call builds a JSON command,
 * starts the helper with standard output redirected, reads that output to the end, parses it as
 * JSON and compares its Result field with the success text expected for that command. A missing
 * helper, empty output or any exception gives false or an empty string, and exceptions are logged
 * through ErrorLog. The dialog handlers fill panel fields from the stored pairing values and set
 * bShowDialogScreen while a panel is shown. InitPluginData must run before AddPluginData, which
 * reads PluginData.count and appends to PluginData.data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Newtonsoft.Json;
using System.Text.RegularExpressions;

using PipesClientTest;
using System.Resources;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Serializes the command to JSON and wraps it in double quotes as a single command-line
        /// argument. Backslashes directly before a quote are doubled, and each quote gets a
        /// backslash, so that Windows argument parsing returns the original JSON. For example, new
        /// { cmd = "x" } gives {"cmd":"x"}, which becomes "{\"cmd\":\"x\"}". JSON output ends with
        /// a brace, so no backslash can ever run into the closing quote.
        /// </summary>
        private static string QuoteHotspotArgument(object command)
        {
            string json = JsonConvert.SerializeObject(command);
            // The pattern captures any run of backslashes before a quote. The replacement writes
            // that run twice, then a backslash and the quote. A password ending in one backslash
            // serializes as two backslashes plus a quote, which becomes four backslashes plus an
            // escaped quote.
            return "\"" + Regex.Replace(json, "(\\\\*)\"", "$1$1\\\"") + "\"";
        }

        /// <summary>
        /// Sets bandwidth and password in one command. Returns true only when Result exactly
        /// matches "set hotspot wifi bandwidth to &lt;bandwidth&gt; and password ok", with the
        /// caller's bandwidth text inserted unchanged.
        /// </summary>
        private bool SetXStation_BandWidth_NewPW(string strBandWidth, string strNewPW)
        {
            string sImagePath;

            bool bRet = false;
            string strMsg = "";
            // The helper is found relative to the process's current directory, not the directory
            // of the executable, so a changed working directory makes File.Exists fail and the
            // method returns false.
            sImagePath = Directory.GetCurrentDirectory();
            sImagePath += "\\fecio_api.exe";
            try
            {
                if (File.Exists(sImagePath) == true)
                {
                    System.Diagnostics.Process p = new System.Diagnostics.Process();

                    p.StartInfo.FileName = sImagePath;
                    p.StartInfo.Arguments = "HotspotConfigure " + QuoteHotspotArgument(new { cmd = "set bandwidth and password", bandwidth = strBandWidth, password = strNewPW });

                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.CreateNoWindow = true;

                    p.Start();
                    // ReadToEnd blocks until the helper closes its output, and it runs before the
                    // wait. Because of that, a large output can't fill the pipe and stall the
                    // child, and the one-second wait afterwards only bounds the exit. Its result
                    // is not checked.
                    strMsg = p.StandardOutput.ReadToEnd();

                    p.WaitForExit(1000);
                    p.Close();

                    if (strMsg.Length> 0)
                    {
                        // Output that is not valid JSON, or JSON without an object at the top,
                        // throws here or on the member access, and the catch turns that into a
                        // logged false.
                        dynamic dynamicObject = JsonConvert.DeserializeObject(strMsg);

                        // JSON 문자열 사용
                        if (string.Compare(Convert.ToString(dynamicObject.Result), string.Format("set hotspot wifi bandwidth to {0} and password ok", strBandWidth)) == 0)
                        {
                            bRet = true;
                        }
                    }
                    

                }
            }
            catch (Exception ex)
            {
                ErrorLog(string.Format("SetXStation_BandWidth_NewPW error !!!, {0}", ex.Message));
            }
            return bRet;

        }

        /// <summary>
        /// Changes only the password. Success is the fixed Result text "set hotspot wifi password
        /// ok"; string.Format with no arguments just returns that literal.
        /// </summary>
        private bool SetXStation_NewPW(string strNewPW)
        {
            string sImagePath;

            bool bRet = false;
            string strMsg = "";
            sImagePath = Directory.GetCurrentDirectory();
            sImagePath += "\\fecio_api.exe";
            try
            {
                if (File.Exists(sImagePath) == true)
                {
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = sImagePath;
                    p.StartInfo.Arguments = "HotspotConfigure " + QuoteHotspotArgument(new { cmd = "set password", password = strNewPW });
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.CreateNoWindow = true;

                    p.Start();
                    strMsg = p.StandardOutput.ReadToEnd();
                    p.WaitForExit(1000);
                    p.Close();


                    if (strMsg.Length > 0)
                    {
                        dynamic dynamicObject = JsonConvert.DeserializeObject(strMsg);

                        // JSON 문자열 사용
                        if (string.Compare(Convert.ToString(dynamicObject.Result), string.Format("set hotspot wifi password ok")) == 0)
                        {
                            bRet = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog(string.Format("SetXStation_NewPW error !!!, {0}", ex.Message));
            }
            return bRet;
        }

        /// <summary>
        /// Changes only the bandwidth. Success requires Result to equal "set hotspot wifi bandwidth
        /// to &lt;bandwidth&gt; ok".
        /// </summary>
        private bool SetXStation_BandWidthSetting(string strBandWidth)
        {
            string sImagePath;

            bool bRet = false;
            string strMsg = "";
            sImagePath = Directory.GetCurrentDirectory();
            sImagePath += "\\fecio_api.exe";
            try
            {
                if (File.Exists(sImagePath) == true)
                {
                    System.Diagnostics.Process p = new System.Diagnostics.Process();

                    p.StartInfo.FileName = sImagePath;
                    p.StartInfo.Arguments = "HotspotConfigure " + QuoteHotspotArgument(new { cmd = "set bandwidth", bandwidth = strBandWidth });

                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.CreateNoWindow = true;

                    p.Start();
                    strMsg = p.StandardOutput.ReadToEnd();
                    
                    p.WaitForExit(1000);
                    p.Close();


                    if (strMsg.Length > 0)
                    {
                        dynamic dynamicObject = JsonConvert.DeserializeObject(strMsg);

                        // JSON 문자열 사용
                        if (string.Compare(Convert.ToString(dynamicObject.Result), string.Format("set hotspot wifi bandwidth to {0} ok", strBandWidth)) == 0)
                        {
                            bRet = true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog(string.Format("SetXStation_BandWidthSetting error !!!, {0}", ex.Message));
            }
            return bRet;
        }

        /// <summary>
        /// Returns the Result text exactly as the helper reports it. An empty string means the
        /// helper is missing, printed nothing, or the call threw.
        /// </summary>
        private string GetXStation_BandWidthSetting()
        {
            string sImagePath;

            string retBandWidth = "";
            string strMsg = "";
            sImagePath = Directory.GetCurrentDirectory();
            sImagePath += "\\fecio_api.exe";
            try
            {
                if (File.Exists(sImagePath) == true)
                {
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = sImagePath;
                    // The doubled braces in the format string become single braces. The argument
                    // passed is therefore "{\"cmd\":\"get bandwidth\"}", the same form
                    // QuoteHotspotArgument would build for that command.
                    p.StartInfo.Arguments = String.Format("HotspotConfigure \"{{\\\"cmd\\\":\\\"get bandwidth\\\"}}\"");
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.CreateNoWindow = true;

                    p.Start();
                    strMsg = p.StandardOutput.ReadToEnd();
                    
                    p.WaitForExit(1000);
                    p.Close();
                    
                    if (strMsg.Length > 0)
                    {
                        dynamic dynamicObject = JsonConvert.DeserializeObject(strMsg);
                        // JSON 문자열 사용
                        retBandWidth = Convert.ToString(dynamicObject.Result);
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorLog(string.Format("GetXStation_BandWithSetting error !!!, {0}", ex.Message));
            }
            return retBandWidth;
        }

        /// <summary>
        /// A smart-pairing text of "NONE" means there is nothing to configure, so the panel stays
        /// closed. Otherwise the panel opens with the stored SSID and key, the new-password boxes
        /// hidden and both band buttons hidden.
        /// </summary>
        private void pictureBox_SmartParing_On_Click(object sender, EventArgs e)
        {
            if (string.Compare(textBox_SmartParing.Text, "NONE") == 0)
            {
                return;
            }

            textBox_SP_ON_SSID.Text = strParingSSID;
            textBox_SP_ON_PW.Text = strParingKey;
            textBox_SP_ON_NewPW.Visible = false;
            textBox_SP_ON_NewPWAgain.Visible = false;
            // The check image is shown only for the exact, case-sensitive value "enable". Any
            // other value, including null, shows the unchecked image.
            if (string.Compare(strParingAutoParing, "enable") == 0)
            {
                pictureBox_SP_ON_Check.Visible = true;
                pictureBox_SP_ON_UnCheck.Visible = false;
            }
            else
            {
                pictureBox_SP_ON_Check.Visible = false;
                pictureBox_SP_ON_UnCheck.Visible = true;
            }

            pictureBox_24G_Button.Visible = false;
            pictureBox_50G_Button.Visible = false;
            bShowDialogScreen = true;
            panel_SmartParing_On.Visible = true;
        }

        /// <summary>
        /// Same as the ON dialog, but it leaves the new-password boxes and band buttons alone.
        /// </summary>
        private void pictureBox_SmartParing_Off_Click(object sender, EventArgs e)
        {
            if (string.Compare(textBox_SmartParing.Text, "NONE") == 0)
            {
                return;
            }

            textBox_SP_OFF_SSID.Text = strParingSSID;
            textBox_SP_OFF_PW.Text = strParingKey;
            if (string.Compare(strParingAutoParing, "enable") == 0)
            {
                pictureBox_SP_OFF_Check.Visible = true;
                pictureBox_SP_OFF_UnCheck.Visible = false;
            }
            else
            {
                pictureBox_SP_OFF_Check.Visible = false;
                pictureBox_SP_OFF_UnCheck.Visible = true;
            }
            bShowDialogScreen = true;
            panel_SmartParing_Off.Visible = true;
        }

        private void pictureBox_Disable_Left_Click(object sender, EventArgs e)
        {
        }

        private void pictureBox_Disable_Right_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only root nodes are examined, so checking a device child node changes no image. An
        /// unchecked root resets both Off images to visible. A checked root whose text matches the
        /// server's serial number shows one On image without hiding the other On image.
        /// </summary>
        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            foreach (TreeNode rootNode in treeView_VH_Client.Nodes)
            {
                if (rootNode.Checked)
                {
                    string deviceName = rootNode.Text;
                    string serialNumber = "";
                    string serverName = vhServerName;

                    // A copy of vhServerName is passed by ref so that the lookup cannot overwrite
                    // the field. The lookup runs again for every checked root.
                    VH_GetSerialNumberByServerName(ref serverName, ref serialNumber);
                    
                    if (string.Compare(deviceName, serialNumber) == 0)
                    {
                        // When the device is already in use, the "UnUse" image is offered;
                        // otherwise the "Use" image is.
                        if (bvhDeviceUsed == true)
                        {
                            pictureBox_VH_On_UnUse.Visible = true;
                            pictureBox_VH_Off_UnUse.Visible = false;
                        }
                        else
                        {
                            pictureBox_VH_On_Use.Visible = true;
                            pictureBox_VH_Off_Use.Visible = false;

                        }
                    }
                    
                }
                else
                {
                    pictureBox_VH_On_Use.Visible = false;
                    pictureBox_VH_On_UnUse.Visible = false;
                    pictureBox_VH_Off_Use.Visible = true;
                    pictureBox_VH_Off_UnUse.Visible = true;
                }

            }
        }

        /// <summary>
        /// Sets up the client tree for checkboxes with owner drawing through treeView_DrawNode, and
        /// attaches the AfterCheck handler at load.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            
            treeView_VH_Client.CheckBoxes = true;
            treeView_VH_Client.ShowLines = true;
            treeView_VH_Client.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            treeView_VH_Client.DrawNode += treeView_DrawNode;
            treeView_VH_Client.AfterCheck += new TreeViewEventHandler(treeView_AfterCheck);
            // Under Mono a form started minimized comes up shown: it is hidden to the tray.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // BeginInvoke queues the hide until after Load returns. Setting Visible directly
                // inside Load would be undone by the show still in progress.
                BeginInvoke(new Action(() => { Visible = false; }));
            }
        }

        private void pictureBox_VH_Off_Click(object sender, EventArgs e)
        {
            if (string.Compare(textBox_VH.Text, "NONE") == 0)
            {
                return;
            }
         }

        /// <summary>
        /// Refreshes the server name, device list and usage flag fields, then rebuilds the tree as
        /// one root node, titled by the server's serial number, with one child per device.
        /// </summary>
        private void pictureBox_VH_On_Click(object sender, EventArgs e)
        {
            if (string.Compare(textBox_VH.Text, "NONE") == 0)
            {
                return;
            }

            // Clearing before the query means a failed query or an empty server name leaves an
            // empty tree rather than stale nodes. The panel still opens in that case.
            treeView_VH_Client.Nodes.Clear();

            if (VH_GetServerAndDevices(ref vhServerName, ref vhDeviceList, ref bvhDeviceUsed) == true)
            {
                if (vhServerName.Length > 0)
                {
                    string strSerialNumber = "";
                    string serverName = vhServerName;

                    VH_GetSerialNumberByServerName(ref serverName, ref strSerialNumber);
                    
                    TreeNode rootNode = new TreeNode();
                    rootNode.Text = strSerialNumber;
                    treeView_VH_Client.Nodes.Add(rootNode);

                    
                    for (int i = 0; i < vhDeviceList.Count; i++)
                    {
                        TreeNode childNode = new TreeNode();
                        childNode.Text = vhDeviceList[i];
                        rootNode.Nodes.Add(childNode);
                    }
                    treeView_VH_Client.ExpandAll();
                }
            }

            // A freshly built root starts unchecked, so the images are reset to the same state
            // that AfterCheck sets for an unchecked root.
            pictureBox_VH_On_Use.Visible = false;
            pictureBox_VH_On_UnUse.Visible = false;
            pictureBox_VH_Off_Use.Visible = true;
            pictureBox_VH_Off_UnUse.Visible = true;

            bShowDialogScreen = true;
            panel_VH_On.Visible = true;


        }

        private void pictureBox_VH_On_Cancel_Click(object sender, EventArgs e)
        {
            panel_VH_On.Visible = false;
            bShowDialogScreen = false;
        }

        /// <summary>
        /// Sends two commands to "vhclient" with a half-second pause after each. These pauses block
        /// the UI thread for at least one second. The auto-use state is then read back, and the
        /// panel closes with the button set to "Connected".
        /// </summary>
        private void pictureBox_VH_On_UnUse_Click(object sender, EventArgs e)
        {
            _pipeClient.SendAndGet("AUTO USE CLEAR ALL", "vhclient", 100);
            Thread.Sleep(500);
            _pipeClient.SendAndGet("STOP USING ALL LOCAL", "vhclient", 100);
            Thread.Sleep(500);

            VH_GetAutoUseState(ref strVHAutoUseState);
            panel_VH_On.Visible = false;
            bShowDialogScreen = false;

            SetButton_VH(true, "Connected");
        }

        /// <summary>
        /// Sends one command with no pause before the state is read back, then closes the panel
        /// with the button set to "Used".
        /// </summary>
        private void pictureBox_VH_On_Use_Click(object sender, EventArgs e)
        {
            _pipeClient.SendAndGet("AUTO USE ALL", "vhclient", 100);

            VH_GetAutoUseState(ref strVHAutoUseState);
            panel_VH_On.Visible = false;
            bShowDialogScreen = false;

            SetButton_VH(true, "Used");
        }

        /// <summary>
        /// The two band buttons act as one switch: clicking either hides it and shows the other, so
        /// exactly one stays visible.
        /// </summary>
        private void pictureBox_24G_Button_Click(object sender, EventArgs e)
        {
            pictureBox_24G_Button.Visible = false;
            pictureBox_50G_Button.Visible = true;
        }

        private void pictureBox_50G_Button_Click(object sender, EventArgs e)
        {
            pictureBox_50G_Button.Visible = false;
            pictureBox_24G_Button.Visible = true;
        }

        /// <summary>
        /// Leaving the SSID box with text that differs from the stored SSID clears and disables the
        /// password fields and hides the band buttons. Nothing here restores them if the original
        /// SSID is typed back in.
        /// </summary>
        private void textBox_SP_ON_SSID_OnDeFocus(object sender, EventArgs e)
        {
            if (string.Compare(textBox_SP_ON_SSID.Text, strParingSSID) != 0)
            {
                textBox_SP_ON_PW.Text = "";

                textBox_SP_ON_NewPW.Text = "";
                textBox_SP_ON_NewPWAgain.Text = "";

                textBox_SP_ON_NewPW.Enabled = false;
                textBox_SP_ON_NewPWAgain.Enabled = false;
                pictureBox_24G_Button.Visible = false;
                pictureBox_50G_Button.Visible = false;
            }
        }

        /// <summary>
        /// A password that differs from the stored key clears and disables both new-password boxes.
        /// </summary>
        private void textBox_SP_ON_PW_OnDeFocus(object sender, EventArgs e)
        {
            if (string.Compare(textBox_SP_ON_PW.Text, strParingKey) != 0)
            {
                textBox_SP_ON_NewPW.Text = "";
                textBox_SP_ON_NewPWAgain.Text = "";

                textBox_SP_ON_NewPW.Enabled = false;
                textBox_SP_ON_NewPWAgain.Enabled = false;
            }
        }

        private void textBox_SP_ON_NewPW_OnDeFocus(object sender, EventArgs e)
        {
        }

        private void textBox_SP_ON_NewPWAgain_OnDeFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resets the registry to a count of "0", held as a string, and an empty data array, and
        /// starts a new port list. Calling it again discards every registered plugin.
        /// </summary>
        static void InitPluginData( )
        {
            

            // Json Data Init, ['{count:'0', data:[]}
            string strPluginData = "{\"count\":\"0\",\"data\":[]}";
            PluginData = JsonConvert.DeserializeObject(strPluginData);

            // Port Data Init
            listAllocatePorts = new List<int>();
        }

        /// <summary>
        /// Appends one plugin entry with heartbeat_state "none" and update_timestamp as a bare
        /// number. It always returns true, so any failure, such as PluginData never having been
        /// initialized, surfaces as an exception to the caller.
        /// </summary>
        public static bool AddPluginData(string plugin_name, string subscription_id, string listen_port, string heartbeat_interval, Int64 update_timestamp)
        {
            // The count is stored as a string, so it is parsed here. For example, "2" becomes 2,
            // and after the pre-increment below "3" is written back.
            int nCount = Convert.ToInt32(PluginData.count.ToString());
            // Plugin 추가
            string strPluginInfo = string.Format("{{\"plugin_name\":\"{0}\"," +
                                                    "\"subscription_id\":\"{1}\"," +
                                                    "\"listen_port\":\"{2}\"," +
                                                    "\"heartbeat_interval\":\"{3}\"," +
                                                    "\"update_timestamp\":{4}," +
                                                    "\"heartbeat_state\":\"none\""
                                                    + "}}",
                                                    plugin_name, subscription_id, listen_port, heartbeat_interval, update_timestamp);


            // Each string field is inserted between quotes as given, so the parsed entry carries
            // the caller's values unchanged.
            dynamic newPluginInfo = JsonConvert.DeserializeObject(strPluginInfo);
            // count 증가
            PluginData.count = Convert.ToString(++nCount);
            PluginData.data.Add(newPluginInfo);

            return true;
        }


    }
}
