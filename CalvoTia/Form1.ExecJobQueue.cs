using System;
using System.IO;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;

using Newtonsoft.Json;
using GRPCPluginServer;
using GRPCAlarmServer;
using GRPCPeripheryServer;

namespace CalvoTia
{
    public partial class Form1 : Form
    {

        private async void ExecJobQueueAsync()
        {   // async function 

            dynamic job = currJob; // currJob is a global variable, thread safe need
                                   // otherwise currJob may empty during param sent - DeleteJobData
            InitState = 0;
            string strCommand = job.command;
            ErrorLog(String.Format("ExecJobQueueAsync:{0}", strCommand));

            if (string.Compare(strCommand, "download-file") == 0)
            {
                ///////////////////////////////////////////////////////////////
                // command is download file                                  //
                // execute RALSABEXDownloader.exe in RALSABEXDownloader folder         //
                ///////////////////////////////////////////////////////////////
                string strCommandID = job.command_id; // for report job result 
                string strLink = job.parameters.link;
                string strMD5 = job.parameters.md5;
                string strEncode = job.parameters.encode;
                string destination_path = job.parameters.destination_path;
                string strDownloaderPath = Directory.GetCurrentDirectory() + @"\RALSABEXDownloader\RALSABEXDownloader.exe";
                if (strEncode.Length == 0)
                {
                    strEncode = "none";
                }
                if (string.IsNullOrEmpty(destination_path))
                {
                    destination_path = String.Format("C:\\Users\\Public\\Downloads");
                }
                string strDownloaderParam = String.Format("Download \"{0}\" \"{1}\" {2} {3} {4}", strLink, destination_path, strMD5, "none", strEncode);
                ErrorLog(strDownloaderParam);
                int ret = await RunProcessAsync(strDownloaderPath, strDownloaderParam);
                ErrorLog(String.Format("return = {0}", ret));
                if (ret == 0)
                {   // download task done , need to send back job rult 
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", String.Format("{{\"error_message\":\"\"}}"));
                }
                else
                {
                    string strErrorMessage = ParserErrorMessage(strProcessAsyncOutput);
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", String.Format("{{\"error_message\":\"{0}\"}}", strErrorMessage));
                }
            }
            else if (string.Compare(strCommand, "launch-file") == 0)
            {
                string strCommandID = job.command_id; // for report job result 
                string strLink = job.parameters.link;
                string strMD5 = job.parameters.md5;
                string strEncode = job.parameters.encode;
                string strAppFileType = job.parameters.filetype;
                string strAppExecParam = job.parameters.execparm;
                string destination_path = String.Format("C:\\Users\\Public\\Downloads");
                string strDownloaderPath = Directory.GetCurrentDirectory() + @"\RALSABEXDownloader\RALSABEXDownloader.exe";
                if (strEncode.Length == 0)
                {
                    strEncode = "none";
                }
                string strDownloaderParam = String.Format("Launch \"{0}\" \"{1}\" {2} {3} {4} {5} \"{6}\"", strLink, destination_path, strMD5, "none", strEncode, strAppFileType, strAppExecParam);
                ErrorLog(strDownloaderParam);
                int ret = await RunProcessAsync(strDownloaderPath, strDownloaderParam);
                if (ret == 0)
                {   // download task done , need to send back job rult 
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", String.Format("{{\"error_message\":\"\"}}"));
                }
                else
                {
                    string strErrorMessage = ParserErrorMessage(strProcessAsyncOutput);
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", String.Format("{{\"error_message\":\"{0}\"}}", strErrorMessage));
                }
            }
            else if (string.Compare(strCommand, "ap-update") == 0)
            {
                string strCommandID = job.command_id; // for report job result 
                string strOldAPName = job.parameters.old_apname;
                string strLink = job.parameters.link;
                string strMD5 = job.parameters.md5;
                string strEncode = job.parameters.encode;
                string strAppFileType = job.parameters.filetype;
                string strAppUninstallExecParam = job.parameters.uninstall_cmd;
                string strAppInstallExecParam = job.parameters.install_cmd;
                string strNewAPName = job.parameters.new_apname;
                string destination_path = String.Format("C:\\Users\\Public\\Downloads");
                string strDownloaderPath = Directory.GetCurrentDirectory() + @"\RALSABEXDownloader\RALSABEXDownloader.exe";
                if (strEncode.Length == 0)
                {
                    strEncode = "none";
                }
                strAppUninstallExecParam = HttpUtility.UrlDecode(strAppUninstallExecParam);
                strAppInstallExecParam = HttpUtility.UrlDecode(strAppInstallExecParam);

                strAppUninstallExecParam = strAppUninstallExecParam.Replace("\"", "\\\"");
                strAppInstallExecParam = strAppInstallExecParam.Replace("\"", "\\\"");

                string strDownloaderParam = String.Format("APUpdate \"{0}\" \"{1}\" {2} \"{3}\" {4} {5} {6} {7} \"{8}\" \"{9}\"",
                                              strOldAPName, strAppUninstallExecParam, strLink, destination_path, strMD5,
                                              "none", strEncode, strAppFileType, strAppInstallExecParam, strNewAPName);
                ErrorLog(strDownloaderParam);
                int ret = await RunProcessAsync(strDownloaderPath, strDownloaderParam);
                if (ret == 0)
                {   // download task done , need to send back job rult 
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "programs", String.Format("{{\"error_message\":\"\"}}"));
                }
                else
                {
                    string strErrorMessage = ParserErrorMessage(strProcessAsyncOutput);
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "programs", String.Format("{{\"error_message\":\"{0}\"}}", strErrorMessage));
                }
            }
            else if (string.Compare(strCommand, "ralsabex-update") == 0)
            {
                string strCommandID = job.command_id; // for report job result 
                string strRunMode = job.parameters.runmode;
                if (string.Compare(strRunMode, "silent") == 0)
                {
                    RunUpdateFromRALSABEXUpdater(true, true);
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", "");
                }
                else if (string.Compare(strRunMode, "normal") == 0)
                {
                    RunUpdateFromRALSABEXUpdater(false, true);
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", "");
                }
            }
            else if (string.Compare(strCommand, "license-update") == 0)
            {
                string strCommandID = job.command_id; // for report job result 
                _pipeClient.SendAndGet(String.Format("{{\"command_id\":\"CalvoTia\",\"command\":\"pass_agreement\"}}"), "TaltaToPipe", 100);
                SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", "");
            }
            else if (string.Compare(strCommand, "ota-update") == 0)
            {
                string strCommandID = job.command_id; // for report job result 
                string strLink = job.parameters.link;
                string strFECOTAPath = Directory.GetCurrentDirectory() + @"\RALSABEXUpdater\FECOTA.exe";
                string strFECOTAParam = String.Format("RunUpdate \"{0}\"", strLink);
                int ret = await RunProcessAsync(strFECOTAPath, strFECOTAParam);
                if (ret == 0)
                {   // download task done , need to send back job rult 
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", "");
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", "");
                }
            }
            else if (string.Compare(strCommand, "vnc-connect") == 0)
            {
                string strCommandID = job.command_id; // for report job result 
                string strPort = job.parameters.port;
                string strSerial;
                if (strSerialNumber.Length > 0)
                {
                    strSerial = strSerialNumber;
                }
                else
                {
                    strSerial = Environment.MachineName;
                }
                if (bStartVNC)
                {
                    ErrorLog("call VNC");
                    KillFrpcProc();
                    string strOriFrpcFilePath = Directory.GetCurrentDirectory() + @"\fecpos_frp\frpc_org.ini";
                    string strFrpcFilePath = Directory.GetCurrentDirectory() + @"\fecpos_frp\frpc.ini";
                    if (System.IO.File.Exists(strOriFrpcFilePath))
                    {
                        String strFrpcConfig = System.IO.File.ReadAllText(strOriFrpcFilePath).Replace("8900", strPort).Replace("vnc", strSerial);
                        System.IO.File.WriteAllText(strFrpcFilePath, strFrpcConfig);
                    }
                    RunProcess(Directory.GetCurrentDirectory() + @"\fecpos_frp\callfrpc.bat", "");
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", String.Format("{{\"error_message\":\"\"}}"));
                }
                else
                {
                    ErrorLog("Can't call VNC");
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", String.Format("{{\"error_message\":\"RemoteAssistance not enabled\"}}"));
                }
            }
            else if ((string.Compare(strCommand, "set-ioboard") == 0))
            {
                string strCommandID = job.command_id; // for report job result 
                string strIOBoard = job.parameters.ioboard;
                string strIO = job.parameters.io;
                string strSet = job.parameters.set;
                string strIOP3PathName = Directory.GetCurrentDirectory() + @"\RALSABEX_XPOS_3rdBoard_Tester.exe";
                string strIOP4PathName = Directory.GetCurrentDirectory() + @"\RALSABEX_XPOS_4thBoard_Tester.exe";
                string strIOBoardName = "";
                string strParam = "";
                string strUpdateTable = "";
                if (string.Compare(strIOBoard, "3rd") == 0)
                {
                    strIOBoardName = strIOP3PathName;
                    strUpdateTable = "ralsabex_xpos_3rdboard";
                }
                else if (string.Compare(strIOBoard, "4th") == 0)
                {
                    strIOBoardName = strIOP4PathName;
                    strUpdateTable = "ralsabex_xpos_4thboard";
                }
                if (string.Compare(strIO, "coma") == 0)
                {
                    if (string.Compare(strSet, "out_enable") == 0)
                    {
                        strParam = String.Format("SetComAMode enable");
                    }
                    else if (string.Compare(strSet, "out_disable") == 0)
                    {
                        strParam = String.Format("SetComAMode disable");
                    }
                    else if (string.Compare(strSet, "level_5v") == 0)
                    {
                        strParam = String.Format("SetComAPwr 5v");
                    }
                    else if (string.Compare(strSet, "level_12v") == 0)
                    {
                        strParam = String.Format("SetComAPwr 12v");
                    }
                }
                else if (string.Compare(strIO, "comb") == 0)
                {
                    if (string.Compare(strSet, "out_enable") == 0)
                    {
                        strParam = String.Format("SetComBMode enable");
                    }
                    else if (string.Compare(strSet, "out_disable") == 0)
                    {
                        strParam = String.Format("SetComBMode disable");
                    }
                    else if (string.Compare(strSet, "level_5v") == 0)
                    {
                        strParam = String.Format("SetComBPwr 5v");
                    }
                    else if (string.Compare(strSet, "level_12v") == 0)
                    {
                        strParam = String.Format("SetComBPwr 12v");
                    }
                }
                else if (string.Compare(strIO, "cashdrawer") == 0)
                {
                    if (string.Compare(strSet, "level_12v") == 0)
                    {
                        strParam = String.Format("SetCashDrawerPwrSel 12v");
                    }
                    else if (string.Compare(strSet, "level_24v") == 0)
                    {
                        strParam = String.Format("SetCashDrawerPwrSel 24v");
                    }
                }
                if ((strIOBoardName.Length > 0) && (strParam.Length > 0))
                {
                    ErrorLog(String.Format("{0} {1}", strIOBoardName, strParam));
                    int ret = await RunProcessAsync(strIOBoardName, strParam);
                    if (ret == 0)
                    {
                        SendJobResult(strCommandID, strCommand, "completed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), strUpdateTable, String.Format("{{\"error_message\":\"\"}}"));
                    }
                    else
                    {
                        SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), strUpdateTable, String.Format("{{\"error_message\":\"Set IO Port Error\"}}"));
                    }
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), strUpdateTable, String.Format("{{\"error_message\":\"Set IO Port Parameter Error\"}}"));
                }
            }
            else if (string.Compare(strCommand, "plugin_deploy") == 0)
            {
                string strCommandID = job.command_id; // for report job result 
                string strPluginWindowsName = job.parameters.plugin_package_windows_name;
                string strLink = job.parameters.plugin_link;
                string strMD5 = job.parameters.file_md5;
                string strEncode = "base64";
                string strAppFileType = "exe";
                string strAppInstallExecParam = job.parameters.install_cmd;
                string strAppInstallExecParamEncode = job.parameters.install_options;
                string destination_path = String.Format("C:\\Users\\Public\\Downloads");
                string strDownloaderPath = Directory.GetCurrentDirectory() + @"\RALSABEXDownloader\RALSABEXDownloader.exe";
                strAppInstallExecParamEncode = strAppInstallExecParamEncode.Replace(@"\", @"\\");
                strAppInstallExecParamEncode = strAppInstallExecParamEncode.Replace("\"", "\\\"");
                string strDownloaderParam = String.Format("APInstall \"{0}\" \"{1}\" \"{2}\" {3} {4} {5} {6} \"{7}\"",
                                              strPluginWindowsName, strLink, destination_path, strMD5, "none", strEncode,
                                              strAppFileType, strAppInstallExecParamEncode);
                ErrorLog(strDownloaderParam);
                strCurrSubscriptionID = strCommandID;
                int ret = await RunProcessAsync(strDownloaderPath, strDownloaderParam);
                ErrorLog(String.Format("return = {0}", ret));
                if (ret == 0)
                {
                    string strSubscriptionID = "";
                    string strListenPort = "";
                    string strHeartbeatInterval = "";
                    if (GetPluginData(strPluginWindowsName, ref strSubscriptionID, ref strListenPort, ref strHeartbeatInterval) == false)
                    {
                        strSubscriptionID = strCommandID;
                        int intPort = FindAvailablePort(49152, 65535);
                        strListenPort = Convert.ToString(intPort);
                        strHeartbeatInterval = "5000";
                        listAllocatePorts.Add(intPort);

                        AddPluginData(strPluginWindowsName, strSubscriptionID, strListenPort, strHeartbeatInterval, GetTimeStamp());
                        WritePluginConfigFile();
                    }

                }
                if (ret == 0)
                {
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0}", GetTimeStamp()), "", "");
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0}", GetTimeStamp()), "", "");
                }
            }
            else if ((string.Compare(strCommand, "plugin_remove") == 0))
            {
                string strCommandID = job.command_id; // for report job result 
                string strPluginWindowsName = job.parameters.plugin_package_windows_name;
                string strAppUninstallExecParam = job.parameters.uninstall_cmd;
                string strDownloaderPath = Directory.GetCurrentDirectory() + @"\RALSABEXDownloader\RALSABEXDownloader.exe";
                string strDownloaderParam = String.Format("APRemove \"{0}\" \"{1}\"", strPluginWindowsName, strAppUninstallExecParam);
                ErrorLog(strDownloaderParam);
                int ret = await RunProcessAsync(strDownloaderPath, strDownloaderParam);
                ErrorLog(String.Format("return = {0}", ret));
                if (ret == 0)
                {
                    if (DeletePluginData(strPluginWindowsName))
                    {
                        WritePluginConfigFile();
                    }
                }
                if (ret == 0)
                {
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0}", GetTimeStamp()), "", "");
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0}", GetTimeStamp()), "", "");
                }
            }
            else if ((string.Compare(strCommand, "plugin_manual_start") == 0))
            {
                string strCommandID = job.command_id; // for report job result 
                string strPluginWindowsName = job.parameters.plugin_package_windows_name;
                if (RunProcess2((string)job.parameters.start_cmd, "") == 0)
                {
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0}", GetTimeStamp()), "", "");
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0}", GetTimeStamp()), "", "");
                }
            }
            else if ((string.Compare(strCommand, "plugin_manual_stop") == 0))
            {
                string strCommandID = job.command_id; // for report job result 
                string strPluginWindowsName = job.parameters.plugin_package_windows_name;
                if (RunProcess2((string)job.parameters.stop_cmd, "") == 0)
                {
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0}", GetTimeStamp()), "", "");
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0}", GetTimeStamp()), "", "");
                }
            }
            else if ((string.Compare(strCommand, "plugin_cmd") == 0))
            {
                string strCommandID = job.command_id; // for report job result 
                string strPluginWindowsName = job.parameters.plugin_package_windows_name;
                string strStopCmd = job.parameters.stop_cmd;
                dynamic objPluginData = job.parameters.plugin_cmd;
                string strData = JsonConvert.SerializeObject(objPluginData);
                int intSendRData = -1;
                string strRData = "";
                Grpc.Core.Channel pluginChannel = null;
                try
                {
                    string strInputData = String.Format("{{\"function\":\"plugin_command\",\"parameters\":{{\"command\":{0}}}}}", strData);
                    string strSubscriptionID = "";
                    string strListenPort = "";
                    string strHeartbeatInterval = "";
                    if (GetPluginData(strPluginWindowsName, ref strSubscriptionID, ref strListenPort, ref strHeartbeatInterval))
                    {
                        pluginChannel = new Grpc.Core.Channel(String.Format("127.0.0.1:{0}", strListenPort), Grpc.Core.ChannelCredentials.Insecure);
                        var pluginClient = new GRPCPluginServer.gRPC.gRPCClient(pluginChannel);
                        var pluginResults = pluginClient.message2plugin(new GRPCPluginServer.messageRequest { Message = strInputData });
                        dynamic jResult = JsonConvert.DeserializeObject(pluginResults.Message);
                        if (string.Compare((string)jResult.returns.return_status, "ok") == 0)
                        {
                            dynamic objReturns = jResult.returns.responed;
                            strRData = JsonConvert.SerializeObject(objReturns);
                            intSendRData = 0;
                        }
                    }
                }
                catch (Exception)
                {
                    // nothing to do
                }
                finally
                {
                    if (pluginChannel != null)
                    {
                        pluginChannel.ShutdownAsync().Wait();
                    }
                }
                if (intSendRData == 0)
                {
                    SendJobResult(strCommandID, strCommand, "completed", String.Format("{0}", GetTimeStamp()), "", strRData);
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0}", GetTimeStamp()), "", strRData);
                }
            }
            else if ((string.Compare(strCommand, "create_alarm_setting") == 0) ||
                     (string.Compare(strCommand, "update_alarm_setting") == 0) ||
                     (string.Compare(strCommand, "delete_alarm_setting") == 0) ||
                     (string.Compare(strCommand, "reset_alarm_setting") == 0))
            {
                string strCommandID = job.command_id; // for report job result 
                int intSendRData = -1;
                string strRData = "";
                string strData = JsonConvert.SerializeObject(job);
                Grpc.Core.Channel alarmChannel = new Grpc.Core.Channel("127.0.0.1:9008", Grpc.Core.ChannelCredentials.Insecure);
                try
                {
                    string strInputData = String.Format("{{\"function\":\"{0}\",\"parameters\":{{\"alarm_command\":{1}}}}}", strCommand, strData);
                    var alarmClient = new GRPCAlarmServer.gRPC.gRPCClient(alarmChannel);
                    var alarmResults = alarmClient.message2alarm(new GRPCAlarmServer.messageRequest { Message = strInputData });
                    dynamic jResult = JsonConvert.DeserializeObject(alarmResults.Message);
                    if (string.Compare((string)jResult.returns.return_status, "ok") == 0)
                    {
                        dynamic objReturns = jResult.returns.responed;
                        strRData = JsonConvert.SerializeObject(objReturns);
                        intSendRData = 0;
                    }
                }
                catch (Exception)
                {
                    // nothing to do
                }
                finally
                {
                    alarmChannel.ShutdownAsync().Wait();
                }
                if (intSendRData == 0)
                {
                    if (string.Compare(strCommand, "reset_alarm_setting") == 0)
                    {
                        SendJobResult(strCommandID, strCommand, "reset", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", strRData);
                    }
                    else
                    {
                        SendJobResult(strCommandID, strCommand, "deployed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", strRData);
                    }
                }
                else
                {
                    SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", strRData);
                }
            }
            else if ((string.Compare(strCommand, "device_peripherals_information") == 0) ||
                     (string.Compare(strCommand, "update_peripheral_driver") == 0) ||
                     (string.Compare(strCommand, "update_peripheral_firmware") == 0))
            {
                string strData = JsonConvert.SerializeObject(job);
                Grpc.Core.Channel peripheryChannel = new Grpc.Core.Channel("127.0.0.1:9009", Grpc.Core.ChannelCredentials.Insecure);
                try
                {
                    string strInputData = String.Format("{{\"function\":\"{0}\",\"parameters\":{{\"periphery_command\":{1}}}}}", strCommand, strData);
                    var peripheryClient = new GRPCPeripheryServer.gRPC.gRPCClient(peripheryChannel);
                    var peripheryResults = peripheryClient.message2periphery(new GRPCPeripheryServer.messageRequest { Message = strInputData });
                    dynamic jResult = JsonConvert.DeserializeObject(peripheryResults.Message);
                    string strReturnStatus = jResult.returns.return_status;
                }
                catch (Exception)
                {
                    // nothing to do
                }
                finally
                {
                    peripheryChannel.ShutdownAsync().Wait();
                }
            }
            else
            {
                string strCommandID = job.command_id;
                SendJobResult(strCommandID, strCommand, "failed", String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime()), "", String.Format("{{\"error_message\":\"Command not support\"}}"));
            }
            DeleteJobData(job);

            if (InitState == 0)
            {
                InitState = 1;
            }
        } // ExecJobQueueAsync()
    }
}
