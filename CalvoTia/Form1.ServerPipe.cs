/*
 * Handles commands that arrive as JSON text and returns the JSON status text to send back. On a
 * worker thread the command is parsed. The three screen commands (agreement result, smart pairing
 * and VH status) are handed to the UI thread through a blocking Invoke of this same method. Job
 * commands are checked against their parameters and feature flags, put on the job queue with
 * AddJobQueue, and answered with queued or failed. The UI-thread pass does the screen and
 * virtual-hub work and returns an empty string, and the worker pass also returns empty for those
 * commands. Any exception is logged and gives an empty reply.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using RALSABEXCommon;


namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Runs twice for screen commands: first on the calling thread, where InvokeRequired is
        /// true, then again on the UI thread through Invoke. Job commands are only recognized in
        /// the first pass, so a job command passed in on the UI thread is ignored and gets an empty
        /// reply.
        /// </summary>
        private string ServerPipesMessageHandler(string message)
        {
            // Stays empty unless a job reply is built below, so an empty return means no status:
            // this happens for screen commands, for calls made on the UI thread and after any
            // exception.
            string msg = "";
            try
            {
                if (this.InvokeRequired)
                {
                    // bContinue is cleared only for the screen commands, so no status reply is
                    // formatted for them; bRunJob records whether the command was accepted onto
                    // the job queue.
                    bool bContinue = true;
                    bool bRunJob = false;
                    // A missing property read through the dynamic JObject comes back as null, so a
                    // Length check on an absent parameter throws and lands in the catch with an
                    // empty reply, not a failed status; a missing parameters object throws as soon
                    // as it is dereferenced.
                    dynamic jObj = JsonConvert.DeserializeObject(message);
                    string strReceivedCmdID = jObj.command_id;
                    string strCmd = jObj.command;

                    if (string.Compare(strCmd, "pass_agreement_result") == 0)
                    {
                        // Invoke blocks until the UI-thread pass finishes, so the screen updates
                        // are done before this call returns; its return value is discarded and the
                        // reply stays empty.
                        this.Invoke(new ServerMessageDelegate(ServerPipesMessageHandler), message);
                        bContinue = false;
                    }
                    else if (string.Compare(strCmd, "update-smartparing") == 0)
                    {
                        this.Invoke(new ServerMessageDelegate(ServerPipesMessageHandler), message);
                        bContinue = false;
                    }
                    else if (string.Compare(strCmd, "update-vh") == 0)
                    {
                        this.Invoke(new ServerMessageDelegate(ServerPipesMessageHandler), message);
                        bContinue = false;
                    }
                    else if (string.Compare(strCmd, "download-file") == 0)
                    {
                        string strURL = jObj.parameters.link;
                        string strFileMD5 = jObj.parameters.md5;
                        string strEncode = jObj.parameters.encode;
                        // Accepted only while bFileDeploy is set and link, md5 and encode are all
                        // non-empty; otherwise bRunJob stays false and the reply is failed.
                        if (bFileDeploy && strURL.Length > 0 && strFileMD5.Length > 0 && strEncode.Length > 0)
                        {
                            AddJobQueue(this, jObj);
                            bRunJob = true;
                        }
                    }
                    else if (string.Compare(strCmd, "launch-file") == 0)
                    {
                        string strURL = jObj.parameters.link;
                        string strFileMD5 = jObj.parameters.md5;
                        string strEncode = jObj.parameters.encode;


                        // execparm is read but never checked, so a launch without it is still
                        // queued.
                        string strFileType = jObj.parameters.filetype;
                        string strLaunchParm = jObj.parameters.execparm;
                        if (bFileLaunch && strURL.Length > 0 && strFileMD5.Length > 0 && strEncode.Length > 0 && strFileType.Length > 0)
                        {
                            // The file type must be exactly exe, msi or zip, compared
                            // case-sensitively; for example filetype "EXE" leaves bRunJob false
                            // and gives a failed reply.
                            if ((string.Compare(strFileType, "exe") == 0) || (string.Compare(strFileType, "msi") == 0) || (string.Compare(strFileType, "zip") == 0))
                            {
                                AddJobQueue(this, jObj);
                                bRunJob = true;
                            }
                        }
                    }
                    else if (string.Compare(strCmd, "ap-update") == 0)
                    {
                        string strOldFileName = jObj.parameters.old_apname;
                        string strURL = jObj.parameters.link;
                        string strFileMD5 = jObj.parameters.md5;
                        string strEncode = jObj.parameters.encode;
                        string strFileType = jObj.parameters.filetype;
                        string strUninstall = jObj.parameters.uninstall_cmd;
                        string strInstall = jObj.parameters.install_cmd;
                        string strNewFileName = jObj.parameters.new_apname;


                        // An application update needs bAPUpdate and all eight parameters
                        // non-empty, and unlike launch-file it accepts only exe or msi, not zip.
                        if (bAPUpdate && strOldFileName.Length > 0 && strURL.Length > 0 && strFileMD5.Length > 0 && strEncode.Length > 0 && strFileType.Length > 0 && strUninstall.Length > 0 && strInstall.Length > 0 && strNewFileName.Length > 0)
                        {
                            if ((string.Compare(strFileType, "exe") == 0) || (string.Compare(strFileType, "msi") == 0))
                            {
                                AddJobQueue(this, jObj);
                                bRunJob = true;
                            }
                        }
                    }
                    else if (string.Compare(strCmd, "ralsabex-update") == 0)
                    {
                        string strRunMode = jObj.parameters.runmode;

                        // Only runmode is checked; no feature flag gates this command.
                        if (strRunMode.Length > 0)
                        {
                            AddJobQueue(this, jObj);
                            bRunJob = true;
                        }
                    }
                    else if (string.Compare(strCmd, "license-update") == 0)
                    {
                        // license-update and the plugin, alarm, peripheral and test commands below
                        // are queued without any parameter or flag check.
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "ota-update") == 0)
                    {
                        string strURL = jObj.parameters.link;
                        // Needs only a non-empty link and, unlike download-file, no feature flag.
                        if (strURL.Length > 0)
                        {
                            AddJobQueue(this, jObj);
                            bRunJob = true;
                        }
                    }
                    else if (string.Compare(strCmd, "vnc-connect") == 0)
                    {
                        string strPort = jObj.parameters.port;
                        // Queued only while bVNC is set and port is non-empty.
                        if (bVNC && strPort.Length > 0)
                        {
                            AddJobQueue(this, jObj);
                            bRunJob = true;
                        }
                    }
                    else if (string.Compare(strCmd, "set-ioboard") == 0)
                    {
                        string strIONum = jObj.parameters.ioboard;
                        string strIO = jObj.parameters.io;
                        string strOutputSet = jObj.parameters.set;

                        // ioboard, io and set must all be non-empty.
                        if (strIONum.Length > 0 && strIO.Length > 0 && strOutputSet.Length > 0)
                        {
                            AddJobQueue(this, jObj);
                            bRunJob = true;
                        }
                    }
                    else if (string.Compare(strCmd, "plugin_deploy") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "plugin_remove") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "plugin_manual_start") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "plugin_manual_stop") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "plugin_cmd") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "create_alarm_setting") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "update_alarm_setting") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "delete_alarm_setting") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "reset_alarm_setting") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "device_peripherals_information") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "update_peripheral_driver") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "update_peripheral_firmware") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }
                    else if (string.Compare(strCmd, "test-command") == 0)
                    {
                        AddJobQueue(this, jObj);
                        bRunJob = true;
                    }



                    // Commands that match no branch leave bRunJob false and so get the same failed
                    // reply as rejected job commands.
                    if (bContinue)
                    {
                        if (bRunJob)
                        {
                            // Any command name containing plugin_ is echoed as command_type. For
                            // example, plugin_deploy with id 7 gives
                            // {"command_id":"7","command_status":"queued","command_type":"plugin_deploy"},
                            // while other queued commands omit the field.
                            if (strCmd.IndexOf("plugin_") >= 0)
                            {
                                msg = String.Format("{{\"command_id\":\"{0}\",\"command_status\":\"queued\",\"command_type\":\"{1}\"}}", strReceivedCmdID, strCmd);
                            }
                            else
                            {
                                msg = String.Format("{{\"command_id\":\"{0}\",\"command_status\":\"queued\"}}", strReceivedCmdID);
                            }
                        }
                        else
                        {
                            msg = String.Format("{{\"command_id\":\"{0}\",\"command_status\":\"failed\"}}", strReceivedCmdID);
                        }
                    }
                }
                else
                {
                    // UI-thread pass, reached through the Invoke calls above, so controls are
                    // updated directly here.
                    dynamic jObj = JsonConvert.DeserializeObject(message);
                    string strReceivedCmdID = jObj.command_id;
                    string strCmd = jObj.command;
                    if (string.Compare(strCmd, "pass_agreement_result") == 0)
                    {
                        string strResult = jObj.parameters.result;
                        string strMessage = jObj.parameters.message;
                        // The agreement text with the device ID is shown whatever the result; only
                        // result ok goes on to the config, minimize and show steps.
                        string strDisplayMsg = String.Format("Device product S/N:{0} {1}", this.strDeviceId, strMessage);
                        richTextBox_agreement.Text = strDisplayMsg;
                        if (string.Compare(strResult, "ok") == 0)
                        {
                            // bGotConfigFile is only ever set here, never cleared, so a config
                            // file fetched on an earlier call still lets Trigger_RALSABEXPeriphery
                            // run when this fetch fails.
                            if (GetRALSABEXConfigFile())
                            {
                                ErrorLog(String.Format("Get config data"));
                                bGotConfigFile = true;
                            }

                            // The click handler is called directly with null sender and args; on
                            // every ok result it runs before the periphery trigger and ShowForm.
                            pictureBox_Minimize_Click(null, null);
                            if (bGotConfigFile)
                            {
                                Trigger_RALSABEXPeriphery(true);
                            }
                            ShowForm();
                        }
                    }
                    else if (string.Compare(strCmd, "update-smartparing") == 0)
                    {
                        string strParingStatus = jObj.parameters.paringStatus;
                        string strMessage = jObj.parameters.message;

                        // Only the exact statuses connected and disconnect act; any other status
                        // falls through to the balloon tip alone.
                        if (string.Compare(strParingStatus, "connected") == 0)
                        {
                            // paringConfig is read only for connected. If it is absent, the binder
                            // throws before any button or hub change and the whole update ends in
                            // the error log.
                            this.strParingAutoParing = jObj.parameters.paringConfig.autoParing;
                            this.strParingSSID = jObj.parameters.paringConfig.ssid;
                            this.strParingKey = jObj.parameters.paringConfig.key;
                            SetButton_SmartParing(true, "Connected");
                            _pipeClient.SendAndGet("MANUAL HUB ADD,192.168.43.1", "vhclient", 100);
                            Thread.Sleep(1000);

                            // AUTO USE ALL is sent for both the AutoUseServer and AutoUseAll
                            // settings; any other strVHAutoUseState value leaves auto-use as it
                            // is.
                            if (string.Compare(strVHAutoUseState, "AutoUseServer") == 0 || string.Compare(strVHAutoUseState, "AutoUseAll") == 0)
                            {
                                _pipeClient.SendAndGet("AUTO USE ALL", "vhclient", 100);
                            }

                            // VH_GetServerAndDevices refreshes vhServerName, vhDeviceList and
                            // bvhDeviceUsed through ref. The VH button then shows Used when a
                            // device is in use, Connected when a server name came back,
                            // Discnnected for an empty name and NONE when the query fails.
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
                                    SetButton_VH(false, "Discnnected");
                                }
                            }
                            else
                            {
                                SetButton_VH(false, "NONE");
                            }
                        }
                        else if (string.Compare(strParingStatus, "disconnect") == 0)
                        {
                            // Disconnect removes every manual hub, waits half a second on the UI
                            // thread, then turns both buttons off.
                            _pipeClient.SendAndGet("MANUAL HUB REMOVE ALL", "vhclient", 100);
                            Thread.Sleep(500);
                            SetButton_SmartParing(false, "Discnnected");
                            SetButton_VH(false, "Discnnected");
                        }

                        // The tip appears for any status. A missing message field makes Length
                        // throw only after the status work is done, so only the tip is lost.
                        if (strMessage.Length > 0)
                        {
                            notifyIcon1.ShowBalloonTip(500, this.Text, strMessage, ToolTipIcon.Info);
                        }
                    }
                    else if (string.Compare(strCmd, "update-vh") == 0)
                    {
                        // The key here is Status with a capital S, unlike paringStatus above; only
                        // connected and disconnect change the VH button.
                        string strStatus = jObj.parameters.Status;
                        string strMessage = jObj.parameters.message;
                        if (string.Compare(strStatus, "connected") == 0)
                        {
                            SetButton_VH(true, "Connected");
                        }
                        else if (string.Compare(strStatus, "disconnect") == 0)
                        {
                            SetButton_VH(false, "Discnnected");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The UI-thread pass runs its own copy of this catch, so its errors are logged
                // there and never reach the worker pass. In either pass msg is still empty here,
                // because replies are formatted only after every check.
                ErrorLog(String.Format("ServerPipesMessageHandler: {0}", ex.Message));
            }
            return msg;
        }
    }
}
