/*
 * Runs as a hidden tray agent that works out a device id, loads an encrypted registration config,
 * registers the device with Azure IoT Hub, connects to it, and sends table data that it collects
 * by running a local query executable. A System.Timers tick drives a state machine held in
 * InitState: 1 registers the device identity, 2 connects, 3 waits for a helper service, and 4
 * schedules the periodic sends. Work that runs asynchronously sets InitState to 0 while it runs,
 * and the tick skips everything in that state. Other local processes feed job results and IoT
 * messages through the "TaltaToPipe" named pipe into lists, which later ticks drain to the hub.
 * Hub direct-method calls are relayed to the "CalvoTiaPipe" pipe, and that pipe's reply becomes
 * the method response.
 */
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PipesClientTest;
using PipesServerTest;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace TaltaTo
{
    /// <summary>
    /// Holds every piece of agent state in one class, which is both the hidden tray window and the
    /// owner of the timer, the pipes and the hub client. Fields are read and written from the timer
    /// thread, the pipe threads and async continuations, and most of them have no locking.
    /// </summary>
    public class Form1 : Form
    {
        #region variable
        /// <summary>
        /// Starts as the machine name. The constructor replaces it with the hardware serial when
        /// one is found. It then serves as the IoT Hub device id, fills the deviceid field of every
        /// message, and must equal the serial number in the config file before that config is
        /// accepted.
        /// </summary>
        private string strDeviceId = System.Environment.MachineName;
        /// <summary>
        /// Static because the static ErrorLog reads it. When true, log lines go to
        /// error_log_sys.txt instead of error_log.txt.
        /// </summary>
        private static bool bLaunchBySystemAccount = false;
        /// <summary>
        /// Step of the timer's state machine: 0 means an async step is running and the tick does
        /// nothing, 1 means register the device identity, 2 means connect, 3 means detect the
        /// service, and 4 means running. Async steps set 0 first and usually restore 4, or set the
        /// next step, when they finish.
        /// </summary>
        private int InitState;
        /// <summary>
        /// First tick period in milliseconds. DetectService switches the timer to baseTimerInterval
        /// (1000 ms) once the service answers.
        /// </summary>
        private int defaultTimerInterval = 500;
        private int baseTimerInterval = 1000;
        /// <summary>
        /// Master switch for ErrorLog. When false, all logging is dropped.
        /// </summary>
        private static bool bErrorToLogFile = true;
        /// <summary>
        /// Fires on a thread-pool thread. The handler stops it on entry and restarts it on exit, so
        /// two ticks never run at once, but async work started by a tick can still be running on
        /// the next tick.
        /// </summary>
        private System.Timers.Timer _TimersTimer;
        /// <summary>
        /// This field and the license, hub and function fields below are set only by
        /// GetRALSABEXConfigFile from the decrypted config JSON.
        /// </summary>
        private string strRALSABEXUpdateServer;
        private string strIoTHubConnectionString;
        /// <summary>
        /// The config's dataServer value. It is used as HostName in the device connection string
        /// and returned by the "mqttserver" pipe command.
        /// </summary>
        private static string strIoTHubName;
        private string strLicenseKey;
        private string strLicenseStartDate;
        private string strLicenseEndDate;
        private System.Collections.Generic.List<string> listEnableFunction;
        /// <summary>
        /// True only when the current UTC time falls strictly between the license start and end
        /// dates parsed from the config.
        /// </summary>
        private bool bLicenseEffective;

        //Version
        private static string[,] strRALSABEXAppsInfo = new string[,] { { "TaltaTo", "" }, { "TaltaToService", "" }
            , { "CalvoTia", "" },{ "RALSABEXUpdater", "" },{ "FECOTA", "" }, { "RALSABEXDownloader", "" } };
        /// <summary>
        /// Windows message sent when the user session is ending. WndProc logs it and lets default
        /// handling answer.
        /// </summary>
        private static int WM_QUERYENDSESSION = 0x0011;
        
        //RALSABEX Register
        private string strDevicePrimaryKey;

        //Send to the messages
        private bool bDoSendInventory = false;
        /// <summary>
        /// Set by the running state when job results are queued. It is cleared only after a
        /// jobresult send finishes with a zero hub error count, so a failed send is retried on
        /// later ticks.
        /// </summary>
        private bool bDoSendJobResult = false;
        /// <summary>
        /// Same rule as bDoSendJobResult, applied to the IoT message list, which is sent one
        /// message per pass.
        /// </summary>
        private bool bDoSendIOTMessage = false;

        //Send setting
        private string strSendTime_RealTime = "1900/01/01 00:00:00";
        /// <summary>
        /// Seconds between realtime sends. The 1900 start time above makes the first check due at
        /// once.
        /// </summary>
        private int interval_Realtime = 60;
        private string strSendTime_Inventory = "1900/01/01 00:00:00";
        /// <summary>
        /// 86400 seconds, so the full inventory is scheduled once a day, and once right after start
        /// because its start time is also 1900.
        /// </summary>
        private int interval_Inventory = 86400;
        /// <summary>
        /// Gates every hub call. When false, queries still run and lists are still drained as if
        /// sent, but no event is sent and the hub error count is not touched.
        /// </summary>
        private bool bEnableAzure = true;
        /// <summary>
        /// This flag and bInventoryMessage start true. GetRALSABEXConfigFile sets both false when
        /// the license is not in effect.
        /// </summary>
        private bool bRealtimeMessage = true;
        private bool bInventoryMessage = true;
        private bool bJobQueueExec = true;

        /// <summary>
        /// Set in the running state when jobs are waiting and job execution is allowed. On the next
        /// tick it makes ExecJobQueueAsync run, which clears it.
        /// </summary>
        private bool bDoJobQueue = false;
        /// <summary>
        /// Set true by a successful ConnectMQTTServer. DisconnectMQTTServer only closes the client
        /// when this and bEnableAzure are both true.
        /// </summary>
        private bool bAzureConnected = false;
        /// <summary>
        /// Once true, the next tick calls quitSystem, and Form1FormClosing stops turning close
        /// requests into hide-to-tray.
        /// </summary>
        private bool bQuitSystem = false;
        /// <summary>
        /// True once a config whose serial matches strDeviceId has been loaded. Until then the tick
        /// only handles quitting and pass_agreement registration.
        /// </summary>
        private bool bGotConfigFile = false;
        /// <summary>
        /// Set by the "pass_agreement" pipe command. The next tick then runs RegisterRALSABEXCloud,
        /// which clears it whether or not registration worked.
        /// </summary>
        private bool bpass_agreement = false;
        /// <summary>
        /// When true, queries and process kills go through the remoting service in
        /// serviceController. When false, queries run as direct child processes and DetectService
        /// moves straight to the running state.
        /// </summary>
        private bool bQueryByService = false;
        /// <summary>
        /// With this false, the constructor closes the form unless the process runs under a
        /// system-like account.
        /// </summary>
        private bool bAllowRunByUserAccount = false;
        private bool bTimerEntryDebugMessage = false;
        /// <summary>
        /// Command and parameter read by the inventory branch of SendMessagesAsync to choose which
        /// tables to query: "inventory", "sendtable" with a table name, or "osquery" with a raw
        /// query argument string.
        /// </summary>
        private string strServerMessageCmd;
        private string strServerMessageParm;
        private int ServerMessageDelay = 0;

        /// <summary>
        /// Milliseconds passed to WaitForExit after a query child's output has been read to the
        /// end.
        /// </summary>
        private int shellProcessTimeout = 60000;

        /// <summary>
        /// Matches the signature of ClientPipesMessageHandler. ServerMessageDelegate below matches
        /// ServerPipesMessageHandler.
        /// </summary>
        public delegate string ClientMessageDelegate(string NewCommand, string NewMessage);
        public delegate string ServerMessageDelegate(string NewMessage);

        /// <summary>
        /// Entry assembly version, shown in the window title and in the start log line.
        /// </summary>
        private static string strTaltaToVer;
        
        //Azure IOT hub
        private static DeviceClient s_deviceClient;
        /// <summary>
        /// Serial returned by querySerialNumber, or empty. When non-empty it replaces strDeviceId.
        /// </summary>
        private string strDeviceSerialNumber;

        //Version
        private int nVersionState = 0;

        //NamePipe
        private PipeServer _pipeServer;
        /// <summary>
        /// Outgoing pipe client used to send text to "CalvoTiaPipe" and read the reply, for both
        /// relayed hub commands and registration results.
        /// </summary>
        private PipeClient _pipeClient;

        //Current user account
        private static string strCurrentLoginUser;


        /// <summary>
        /// Written into the "ver" field of inventory, realtime and alarm or generic job messages.
        /// </summary>
        private string strMessageVer = "V1.00";


        /// <summary>
        /// Default token and registration endpoints. The constructor always replaces both according
        /// to the version state read from the updater executable.
        /// </summary>
        private string strTokenAPI = "https://api-dev.example/oauth/token";
        private string strRegisterAPI = "https://api-dev.example/api/v1/device/register";

        /// <summary>
        /// Counts consecutive failed hub sends. It goes back to zero on any successful send. Once
        /// it exceeds nIOTHubResetCount (3), which is the fourth failure in a row,
        /// SendMessagesAsync closes the client and moves back to the connect step.
        /// </summary>
        private int nIOTHubErrorCount = 0;
        private int nIOTHubResetCount = 3;

        /// <summary>
        /// Remoting proxy to the local service. DetectService or KillTaltaToProc creates it on
        /// first use, and only when bQueryByService is true.
        /// </summary>
        private Interfaces.IMyControler serviceController = null;


        //Job Queue
        private List<object> _JobList;
        //Job Result
        private List<string[]> _JobResult;
        //IOT Message
        private List<object> _IOTMessageList;
        #endregion

        #region function
        /// <summary>
        /// Shared by every caller of the static ErrorLog, from any thread.
        /// </summary>
        private static readonly object oErrorLogLock = new object();
        /// <summary>
        /// Appends one line "timestamp : text" in local time to a log file in the process's current
        /// directory. Which file is used depends on whether the process runs under a system-like
        /// account.
        /// </summary>
        private static void ErrorLog(string strErr)
        {
            // sends that overlap can fail together; one writer at a time keeps the file open for each
            lock (oErrorLogLock)
            if (bErrorToLogFile)
            {
                if(bLaunchBySystemAccount == true)
                {
                    string strErrMsg = string.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);
                    string logFilePathName = Directory.GetCurrentDirectory() + "\\error_log_sys.txt";
                    // AppendAllText also creates a missing file, so both branches leave the same
                    // file contents; the check only picks which call does it.
                    if (File.Exists(logFilePathName) == false)
                        File.WriteAllText(logFilePathName, strErrMsg);
                    else
                        File.AppendAllText(logFilePathName, strErrMsg);
                }else
                {
                    string strErrMsg = string.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);
                    string logFilePathName = Directory.GetCurrentDirectory() + "\\error_log.txt";
                    if (File.Exists(logFilePathName) == false)
                        File.WriteAllText(logFilePathName, strErrMsg);
                    else
                        File.AppendAllText(logFilePathName, strErrMsg);
                }
            }
        }

        /// <summary>
        /// Returns true only for text that looks like a JSON object or array and that JToken.Parse
        /// accepts. For example "abc" fails the bracket check without parsing, and "{a}" passes the
        /// bracket check but fails to parse, so it also gives false.
        /// </summary>
        private static bool IsValidJson(string strInput)
        {
            bool bRet = false;
            // Trims only the local copy, so a caller's string keeps its leading and trailing
            // whitespace or newlines from process output.
            strInput = strInput.Trim();
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    JToken.Parse(strInput);
                    bRet = true;
                }
                catch (JsonReaderException jex)
                {
                    //Exception in parsing json
                    Console.WriteLine(jex.Message);
                    bRet = false;
                }
                catch (Exception ex) //some other exception
                {
                    Console.WriteLine(ex.ToString());
                    bRet = false;
                }
            }
            else
            {
                return false;
            }
            return bRet;
        }

        /// <summary>
        /// Gets a hardware serial for use as the device id. A text file in the system directory,
        /// when present, supplies it verbatim. Otherwise the method runs query_org.exe on the
        /// system_info table and reads hardware_serial. It returns "" when the executable is
        /// missing or its output is 10 characters or fewer.
        /// </summary>
        private string querySerialNumber()
        {
            string strJsonData;
            string strRet = "";
            string fileQuery = Directory.GetCurrentDirectory() + "\\query_org.exe";

            //Check if it's fake ID
            string strFakeIDFile = System.Environment.SystemDirectory + "\\tempfake.cfg";
            // The file's whole contents are returned without trimming or JSON parsing. The query
            // executable is not run in this case.
            if (File.Exists(strFakeIDFile) == true)
            {
                ErrorLog(String.Format("It's Fake ID"));
                strRet = File.ReadAllText(strFakeIDFile);
                return strRet;
            }

            if (File.Exists(fileQuery) == true)
            {
                try
                {
                    var process = new System.Diagnostics.Process
                    {
                        StartInfo =
                    {
                        FileName = fileQuery,
                        Arguments = "--json \"select * from system_info\"",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow=true
                    }
                    };
                    process.Start();
                    // Standard output is read to its end before WaitForExit, so a child that
                    // writes a lot of output cannot block on a full pipe while this process waits
                    // for it.
                    strJsonData = process.StandardOutput.ReadToEnd();
                    process.WaitForExit(shellProcessTimeout);
                    process.Close();
                }
                catch (Exception e)
                {
                    ErrorLog("queryDataFromOSquery:query shell error");
                    ErrorLog(e.Message);
                    strJsonData = "";
                }

                // Count() here is the LINQ character count. Output of 10 characters or fewer is
                // treated as no data, and the method returns "".
                if (strJsonData.Count() > 10)
                {
                    if (IsValidJson(strJsonData) == false)
                    {
                        JsonRegexFix(ref strJsonData);
                    }

                    // Removes every square bracket, so a one-row array such as
                    // [{"hardware_serial":"X"}] becomes the bare object {"hardware_serial":"X"},
                    // which lets the dynamic member access below work.
                    strJsonData = strJsonData.Replace("{[", "[").Replace("]}", "]").Replace("[", "").Replace("]", "");
                    
                    dynamic jsonDevicesOut = JsonConvert.DeserializeObject(strJsonData);
                    strRet = jsonDevicesOut.hardware_serial;
                    // The ASCII round trip replaces each non-ASCII character with '?'. The next
                    // step then strips spaces, so " AB 12" becomes "AB12".
                    strRet = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(strRet));
                    strRet = strRet.Replace(" ", "");
                }
            }
            return strRet;
        }

        /// <summary>
        /// Fills strQueryOutput with JSON text for one table and returns true when it has more than
        /// 10 characters. strQueryTable is only read, both to select the pseudo-table and to choose
        /// the executable. strQueryString is the exact argument string given to the executable.
        /// </summary>
        private bool queryDataFromOSquery(ref string strQueryTable, ref string strQueryString, ref string strQueryOutput)
        {
            string fileQuery = "";
            bool bRet = false;
            strQueryOutput = "";

            // "RALSABEXAppInfo" is a pseudo-table built in memory from the component version
            // array, without running any process.
            if (String.Compare(strQueryTable, "RALSABEXAppInfo") == 0)
            {
                strQueryOutput = string.Format("[\r\n");
                // Length of a 2-D array counts every cell, so with 6 rows of 2 columns, 12 / 2
                // gives 6 rows. Each row becomes {"Name":...,"ver":...}, and the last one closes
                // the array with "]".
                for (int i = 0; i < (strRALSABEXAppsInfo.Length / 2); i++)
                {
                    if (i == (strRALSABEXAppsInfo.Length / 2) - 1)//the last item
                        strQueryOutput += string.Format("{{\"Name\":\"{0}\",\"ver\":\"{1}\"}}]", strRALSABEXAppsInfo[i, 0], strRALSABEXAppsInfo[i, 1]);
                    else
                        strQueryOutput += string.Format("{{\"Name\":\"{0}\",\"ver\":\"{1}\"}},", strRALSABEXAppsInfo[i, 0], strRALSABEXAppsInfo[i, 1]);
                }
                bRet = true;
            }
            else
            {
                // Table names containing "ralsabex_" use query.exe, and all other names use
                // query_org.exe. For the "osquery" command the name is the raw query text itself,
                // so the same substring test applies to that text.
                if (strQueryTable.IndexOf("ralsabex_") >= 0)
                {
                    fileQuery = Directory.GetCurrentDirectory() + "\\query.exe";
                }
                else
                {
                    fileQuery = Directory.GetCurrentDirectory() + "\\query_org.exe";
                }

                if (File.Exists(fileQuery) == true)
                {
                    if (bQueryByService == true)
                    {
                        try
                        {
                            // When the service reports busy, no query runs, the output stays "",
                            // and the method returns false for this call.
                            if (serviceController.checkBusy() == false)
                            {
                                strQueryOutput = serviceController.ShellExec(fileQuery, strQueryString);
                            }
                        }
                        catch (Exception e)
                        {
                            ErrorLog("queryDataFromOSquery:query service error");
                            ErrorLog(e.Message);
                            strQueryOutput = "";
                        }
                    }
                    else
                    {
                        try
                        {
                            // Runs the executable directly with the same redirected, windowless
                            // setup that querySerialNumber uses.
                            var process = new System.Diagnostics.Process();
                            process.StartInfo.FileName = fileQuery;
                            process.StartInfo.Arguments = strQueryString;
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.RedirectStandardOutput = true;
                            process.StartInfo.CreateNoWindow = true;
                            process.Start();
                            strQueryOutput = process.StandardOutput.ReadToEnd();
                            process.WaitForExit(shellProcessTimeout);
                            process.Close();
                            
                        }
                        catch (Exception e)
                        {
                            ErrorLog("queryDataFromOSquery:query shell error");
                            ErrorLog(e.Message);
                            strQueryOutput = "";
                        }
                    }

                    if (strQueryOutput.Count() > 10)
                    {
                        if (IsValidJson(strQueryOutput) == false)
                        {
                            // JsonRegexFix is applied when parsing fails. The method still returns
                            // true afterwards, even if the text remains invalid.
                            JsonRegexFix(ref strQueryOutput);
                        }
                        bRet = true;
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Inserts a missing closing quote before a comma. The pattern matches a quote, a run of
        /// characters that are not colon, quote or brace, then ',"'. For example {"a":"x,"b":1} has
        /// "x followed by ," so it becomes {"a":"x","b":1}. On an exception the input is left
        /// unchanged.
        /// </summary>
        public void JsonRegexFix(ref string jsonInput)
        {
            try
            {
                string pattern = "(\"[^:\"}]+),\"";
                string replacement = "$1\",\"";
                Regex rgx = new Regex(pattern);
                jsonInput = rgx.Replace(jsonInput, replacement);
            }
            catch(Exception)
            {
                
            }
        }

        /// <summary>
        /// Builds the opening of one message object, up to and including "data":. The caller
        /// appends the table JSON and the closing brace. The datetime is UTC, and deviceid comes
        /// from strDeviceId at call time.
        /// </summary>
        private string GetMessagePrefixString(string strMessageType, string strTableName, string strVer)
        {
            string strRet;
            strRet = string.Format("{{\"deviceid\":\"{0}\",\"message\":\"{1}\",\"ver\":\"{2}\",\"table\":\"{3}\",\"datetime\":\"{4:yyyy/MM/dd HH:mm:ss}\",\"data\":",
                                    strDeviceId, strMessageType, strVer, strTableName, DateTime.Now.ToUniversalTime());
            return strRet;
        }

        /// <summary>
        /// Collects data for one message type and sends it to the hub. The method is async void, so
        /// the timer does not wait for it. It sets InitState to 0 at the start so later ticks do
        /// nothing until it finishes and restores 4. After any branch, too many consecutive hub
        /// failures make it drop the client and fall back to the connect step.
        /// </summary>
        private async void SendMessagesAsync(string strMessageType)
        {
            InitState = 0;
            if (String.Compare(strMessageType, "realtime") == 0)
            {
                // The three realtime tables. Their entries must line up index by index with
                // queryStringsTableName below.
                string[] queryStrings = { "--json \"select * from ralsabex_hwmonitor_cpu\"",
                                            "--json \"select * from ralsabex_hwmonitor_ram\"",
                                            "--json \"select * from ralsabex_hwmonitor_hdd\""
                                            };
                string[] queryStringsTableName = { "ralsabex_hwmonitor_cpu",
                                            "ralsabex_hwmonitor_ram",
                                            "ralsabex_hwmonitor_hdd"
                                            };
                string strQueryString = "";
                string strJsonData;

                string strRealMessage = "[";
                for (int index = 0; index < queryStrings.Count(); index++)
                {
                    strJsonData = "";
                    strQueryString = queryStrings[index];

                    if (queryDataFromOSquery(ref queryStringsTableName[index],ref strQueryString, ref strJsonData) == true)
                    {
                        string strPrefixString = GetMessagePrefixString(strMessageType, queryStringsTableName[index], strMessageVer);
                        // Joins the three results into one JSON array of message objects. Each
                        // item ends with "},\r\n" and the last one closes with "}\r\n]". If every
                        // query fails, the trailing check below turns the lone "[" into "[\r\n]",
                        // an empty array that is still sent.
                        if (index == queryStrings.Count() - 1)//the last item
                            strRealMessage += (strPrefixString + strJsonData + "}\r\n]");
                        else
                            strRealMessage += (strPrefixString + strJsonData + "},\r\n");
                    }
                    else
                    {
                        ErrorLog("SendMessagesAsync RealTime:query fail");
                    }
                }
                // a failed last query leaves the array open after the last item that was added
                if (!strRealMessage.EndsWith("]"))
                    strRealMessage = strRealMessage.TrimEnd(',', '\r', '\n') + "\r\n]";
                try
                {
                    if (bEnableAzure == true)
                    {
                        var message = new Microsoft.Azure.Devices.Client.Message(Encoding.UTF8.GetBytes(strRealMessage));
                        await s_deviceClient.SendEventAsync(message);
                        // A successful send resets the count, so only failures in a row lead to
                        // the reset below.
                        nIOTHubErrorCount = 0;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog("SendMessagesAsync RealTime:SendEventAsync Fail");
                    ErrorLog(ex.Message);
                    nIOTHubErrorCount++;
                }

                if (InitState == 0)
                    InitState = 4;
            }
            else if (String.Compare(strMessageType, "inventory") == 0)
            {
                
                // Full inventory: 40 argument strings. The drivers, programs, processes and
                // services tables are read in pages with "limit offset,count" in steps of 500
                // rows, which caps drivers, processes and services at 1000 rows each and programs
                // at 1500.
                string[] inventoryQueryStrings = {"RALSABEXAppInfo",
                                            "--json \"select * from os_version\"",
                                            "--json \"select * from system_info\"",
                                            "--json \"select * from platform_info\"",
                                            "--json \"select * from disk_info\"",
                                            "--json \"select * from logical_drives\"",
                                            "--json \"select * from interface_addresses\"",
                                            "--json \"select * from patches\"",
                                            "--json \"select * from uptime\"",
                                            "--json \"select * from cpuid\"",
                                            "--json \"select * from users\"",
                                            "--json \"select * from user_groups\"",
                                            "--json \"select * from interface_details\"",
                                            "--json \"select * from ralsabex_smbios_type0\"",
                                            "--json \"select * from ralsabex_smbios_type1\"",
                                            "--json \"select * from ralsabex_smbios_type4\"",
                                            "--json \"select * from ralsabex_smbios_type11\"",
                                            "--json \"select * from ralsabex_smart_driveinfo\"",
                                            "--json \"select * from ralsabex_smart_info_PhyDrive0\"",
                                            "--json \"select * from ralsabex_smart_info_PhyDrive1\"",
                                            "--json \"select * from ralsabex_smart_info_PhyDrive2\"",
                                            "--json \"select * from ralsabex_smart_health_PhyDrive0\"",
                                            "--json \"select * from ralsabex_smart_health_PhyDrive1\"",
                                            "--json \"select * from ralsabex_smart_health_PhyDrive2\"",
                                            "--json \"select * from ralsabex_smart_attribute_PhyDrive0\"",
                                            "--json \"select * from ralsabex_smart_attribute_PhyDrive1\"",
                                            "--json \"select * from ralsabex_smart_attribute_PhyDrive2\"",
                                            "--json \"select * from ralsabex_devices_info\"",
                                            "--json \"select * from ralsabex_ota_package\"",
                                            "--json \"select * from ralsabex_xpos_3rdboard\"",
                                            "--json \"select * from ralsabex_xpos_4thboard\"",
                                            "--json \"select * from drivers limit 0,500\"",
                                            "--json \"select * from drivers limit 500,500\"",
                                            "--json \"select * from programs limit 0,500\"",
                                            "--json \"select * from programs limit 500,500\"",
                                            "--json \"select * from programs limit 1000,500\"",
                                            "--json \"select * from processes limit 0,500\"",
                                            "--json \"select * from processes limit 500,500\"",
                                            "--json \"select * from services limit 0,500\"",
                                            "--json \"select * from services limit 500,500\"" };
                // Table name for each entry in inventoryQueryStrings, at the same index. Paged
                // tables repeat their name once per page, so the two lists must keep the same
                // length and order.
                string[] inventoryTableNames = {"RALSABEXAppInfo",
                                            "os_version",
                                            "system_info",
                                            "platform_info",
                                            "disk_info",
                                            "logical_drives",
                                            "interface_addresses",
                                            "patches",
                                            "uptime",
                                            "cpuid",
                                            "users",
                                            "user_groups",
                                            "interface_details",
                                            "ralsabex_smbios_type0",
                                            "ralsabex_smbios_type1",
                                            "ralsabex_smbios_type4",
                                            "ralsabex_smbios_type11",
                                            "ralsabex_smart_driveinfo",
                                            "ralsabex_smart_info_PhyDrive0",
                                            "ralsabex_smart_info_PhyDrive1",
                                            "ralsabex_smart_info_PhyDrive2",
                                            "ralsabex_smart_health_PhyDrive0",
                                            "ralsabex_smart_health_PhyDrive1",
                                            "ralsabex_smart_health_PhyDrive2",
                                            "ralsabex_smart_attribute_PhyDrive0",
                                            "ralsabex_smart_attribute_PhyDrive1",
                                            "ralsabex_smart_attribute_PhyDrive2",
                                            "ralsabex_devices_info",
                                            "ralsabex_ota_package",
                                            "ralsabex_xpos_3rdboard",
                                            "ralsabex_xpos_4thboard",
                                            "drivers",
                                            "drivers",
                                            "programs",
                                            "programs",
                                            "programs",
                                            "processes",
                                            "processes",
                                            "services",
                                            "services" };

                // Empty by default. An unrecognised command, or a "sendtable" parameter that no
                // branch matches, runs no queries and sends nothing, but the flag below is still
                // cleared.
                string[] queryALLStrings = { };
                string[] queryALLStringsTableName = { };

                if (String.Compare(strServerMessageCmd, "inventory") == 0)
                {
                    queryALLStrings = inventoryQueryStrings;
                    queryALLStringsTableName = inventoryTableNames;
                }
                else if (String.Compare(strServerMessageCmd, "sendtable") == 0)
                {

                    // "sendtable" queries the single named table in full, without paging.
                    if (String.Compare(strServerMessageParm, "drivers") == 0)
                    {
                        queryALLStrings = new string[] { "--json \"select * from drivers\"" };
                        queryALLStringsTableName = new string[] { "drivers" };
                    }
                    else if (String.Compare(strServerMessageParm, "processes") == 0)
                    {
                        queryALLStrings = new string[] { "--json \"select * from processes\"" };
                        queryALLStringsTableName = new string[] { "processes" };
                    }
                    else if (String.Compare(strServerMessageParm, "services") == 0)
                    {
                        queryALLStrings = new string[] { "--json \"select * from services\"" };
                        queryALLStringsTableName = new string[] { "services" };
                    }
                    else if (String.Compare(strServerMessageParm, "programe") == 0)
                    {
                        queryALLStrings = new string[] { "--json \"select * from programe\"" };
                        queryALLStringsTableName = new string[] { "programe" };
                    }
                    else if (String.Compare(strServerMessageParm, "patches") == 0)
                    {
                        queryALLStrings = new string[] { "--json \"select * from patches\"" };
                        queryALLStringsTableName = new string[] { "patches" };
                    }
                    else if (String.Compare(strServerMessageParm, "system_info") == 0)
                    {
                        queryALLStrings = new string[] { "--json \"select * from system_info\"" };
                        queryALLStringsTableName = new string[] { "system_info" };
                    }
                    else if (String.Compare(strServerMessageParm, "os_version") == 0)
                    {
                        queryALLStrings = new string[] { "--json \"select * from os_version\"" };
                        queryALLStringsTableName = new string[] { "os_version" };
                    }
                }
                else if (String.Compare(strServerMessageCmd, "osquery") == 0)
                {
                    // "osquery" passes the parameter through as the executable's argument string
                    // and also uses it as the table name, so the message's "table" field carries
                    // the query text.
                    queryALLStrings = new string[] { strServerMessageParm };
                    queryALLStringsTableName = queryALLStrings;
                }

                string strQueryAllString = "";
                string strJsonData;
                
                // Unlike realtime, each table goes out as its own hub message, wrapped as a
                // one-element array. A table whose query fails is skipped without a message.
                for (int i = 0; i < queryALLStrings.Count(); i++)
                {
                    string strRealMessageAll = "[";
                    strJsonData = "";
                    strQueryAllString = queryALLStrings[i];
                    
                    if (queryDataFromOSquery(ref queryALLStringsTableName[i], ref strQueryAllString, ref strJsonData) == true)
                    {
                        string strPrefixString = GetMessagePrefixString(strMessageType, queryALLStringsTableName[i], strMessageVer);
                        strRealMessageAll += (strPrefixString + strJsonData + "}\r\n]");
                        
                        try
                        {
                            if (bEnableAzure == true) {
                                var messageAll = new Microsoft.Azure.Devices.Client.Message(Encoding.UTF8.GetBytes(strRealMessageAll));
                                await s_deviceClient.SendEventAsync(messageAll);
                                nIOTHubErrorCount = 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorLog("SendMessagesAsync Inventory:SendEventAsync Fail");
                            ErrorLog(ex.Message);
                            nIOTHubErrorCount++;
                        }
                    }
                }

                if (InitState == 0)
                    InitState = 4;

                // Cleared even when some sends failed, so a failed inventory is not retried until
                // the next daily schedule or the next request.
                bDoSendInventory = false;
            }
            else if (String.Compare(strMessageType, "jobresult") == 0)
            {
                // The same 40-entry list as the inventory branch. Here it is used only to look up
                // the tables named in job results' update_table fields.
                string[] queryALLStrings = {"RALSABEXAppInfo",
                                            "--json \"select * from os_version\"",
                                            "--json \"select * from system_info\"",
                                            "--json \"select * from platform_info\"",
                                            "--json \"select * from disk_info\"",
                                            "--json \"select * from logical_drives\"",
                                            "--json \"select * from interface_addresses\"",
                                            "--json \"select * from patches\"",
                                            "--json \"select * from uptime\"",
                                            "--json \"select * from cpuid\"",
                                            "--json \"select * from users\"",
                                            "--json \"select * from user_groups\"",
                                            "--json \"select * from interface_details\"",
                                            "--json \"select * from ralsabex_smbios_type0\"",
                                            "--json \"select * from ralsabex_smbios_type1\"",
                                            "--json \"select * from ralsabex_smbios_type4\"",
                                            "--json \"select * from ralsabex_smbios_type11\"",
                                            "--json \"select * from ralsabex_smart_driveinfo\"",
                                            "--json \"select * from ralsabex_smart_info_PhyDrive0\"",
                                            "--json \"select * from ralsabex_smart_info_PhyDrive1\"",
                                            "--json \"select * from ralsabex_smart_info_PhyDrive2\"",
                                            "--json \"select * from ralsabex_smart_health_PhyDrive0\"",
                                            "--json \"select * from ralsabex_smart_health_PhyDrive1\"",
                                            "--json \"select * from ralsabex_smart_health_PhyDrive2\"",
                                            "--json \"select * from ralsabex_smart_attribute_PhyDrive0\"",
                                            "--json \"select * from ralsabex_smart_attribute_PhyDrive1\"",
                                            "--json \"select * from ralsabex_smart_attribute_PhyDrive2\"",
                                            "--json \"select * from ralsabex_devices_info\"",
                                            "--json \"select * from ralsabex_ota_package\"",
                                            "--json \"select * from ralsabex_xpos_3rdboard\"",
                                            "--json \"select * from ralsabex_xpos_4thboard\"",
                                            "--json \"select * from drivers limit 0,500\"",
                                            "--json \"select * from drivers limit 500,500\"",
                                            "--json \"select * from programs limit 0,500\"",
                                            "--json \"select * from programs limit 500,500\"",
                                            "--json \"select * from programs limit 1000,500\"",
                                            "--json \"select * from processes limit 0,500\"",
                                            "--json \"select * from processes limit 500,500\"",
                                            "--json \"select * from services limit 0,500\"",
                                            "--json \"select * from services limit 500,500\"" };
                string[] queryALLStringsTableName = {"RALSABEXAppInfo",
                                            "os_version",
                                            "system_info",
                                            "platform_info",
                                            "disk_info",
                                            "logical_drives",
                                            "interface_addresses",
                                            "patches",
                                            "uptime",
                                            "cpuid",
                                            "users",
                                            "user_groups",
                                            "interface_details",
                                            "ralsabex_smbios_type0",
                                            "ralsabex_smbios_type1",
                                            "ralsabex_smbios_type4",
                                            "ralsabex_smbios_type11",
                                            "ralsabex_smart_driveinfo",
                                            "ralsabex_smart_info_PhyDrive0",
                                            "ralsabex_smart_info_PhyDrive1",
                                            "ralsabex_smart_info_PhyDrive2",
                                            "ralsabex_smart_health_PhyDrive0",
                                            "ralsabex_smart_health_PhyDrive1",
                                            "ralsabex_smart_health_PhyDrive2",
                                            "ralsabex_smart_attribute_PhyDrive0",
                                            "ralsabex_smart_attribute_PhyDrive1",
                                            "ralsabex_smart_attribute_PhyDrive2",
                                            "ralsabex_devices_info",
                                            "ralsabex_ota_package",
                                            "ralsabex_xpos_3rdboard",
                                            "ralsabex_xpos_4thboard",
                                            "drivers",
                                            "drivers",
                                            "programs",
                                            "programs",
                                            "programs",
                                            "processes",
                                            "processes",
                                            "services",
                                            "services" };

                string strRealMessageAll = "[";

                List<string> listmessage = new List<string>();
                // Count taken once. Results added while this message is being built are left for a
                // later pass, because only this many are removed after a successful send.
                int iCount = GetJobResultCount();
                for (int index = 0; index < iCount; index++)
                {
                    string strOutput = "";
                    string strUpdateTable = "";
                    GetJobResultToMessage(index, ref strOutput, ref strUpdateTable);

                    // A non-empty update_table asks for that table's inventory to follow the job
                    // results in the same message. Duplicates are kept, so a table named by two
                    // results is queried twice.
                    if (strUpdateTable.Length > 0)
                    {
                        listmessage.Add(strUpdateTable);
                    }

                    // The last job result closes the array only when no inventory tables follow.
                    // Otherwise a comma is added and the table objects are appended after it.
                    if (index == (iCount - 1))
                    {
                        if(listmessage.Count > 0)
                            strRealMessageAll += (strOutput + ",\r\n");
                        else
                            strRealMessageAll += (strOutput + "\r\n]");
                    }
                    else
                    {
                        strRealMessageAll += (strOutput + ",\r\n");
                    }
                }

                if (listmessage.Count > 0)
                {
                    for (int index = 0; index < listmessage.Count;index++)
                    {
                        string osUpdateStr = listmessage[index];
                        // Matches the name against every entry, so a paged table such as "drivers"
                        // matches two entries and both pages are queried and appended. A name with
                        // no match adds nothing.
                        for (int indexT = 0; indexT < queryALLStringsTableName.Count(); indexT++)
                        {
                            if (String.Compare(osUpdateStr, queryALLStringsTableName[indexT]) == 0)
                            {
                                string strOutput = "";
                                string strQueryAllString = queryALLStrings[indexT];
                                if (queryDataFromOSquery(ref queryALLStringsTableName[indexT], ref strQueryAllString, ref strOutput) == true)
                                {
                                    string strPrefixString = GetMessagePrefixString("inventory", queryALLStringsTableName[indexT], strMessageVer);
                                    strRealMessageAll += (strPrefixString + strOutput + "},\r\n");
                                }
                            }
                        }

                    }
                    // Drops the last four characters "},\r\n" and closes with "}\r\n]". If no
                    // table query succeeded, the four characters removed are the final "}" of the
                    // last job object plus ",\r\n", which the added "}" restores, so the array
                    // stays closed either way.
                    strRealMessageAll = strRealMessageAll.Remove(strRealMessageAll.Length - 4, 4);
                    strRealMessageAll += "}\r\n]";
                }

                try
                {
                    if (bEnableAzure == true)
                    {
                        var messageAll = new Microsoft.Azure.Devices.Client.Message(Encoding.UTF8.GetBytes(strRealMessageAll));
                        await s_deviceClient.SendEventAsync(messageAll);
                        nIOTHubErrorCount = 0;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog("SendMessagesAsync jobresult:SendEventAsync Fail");
                    ErrorLog(ex.Message);
                    nIOTHubErrorCount++;
                }
                

                // Job results are removed only when the error count is zero after the send. On
                // failure they stay queued and the flag stays set, so the next tick sends them
                // again.
                if (nIOTHubErrorCount == 0)
                {
                    bDoSendJobResult = false;
                    RemoveAllJobResult(iCount);
                }

                if (InitState == 0)
                    InitState = 4;
            }
            else if (String.Compare(strMessageType, "iotmessage") == 0)
            {
                string strIOTMessageAll = "";

                // Only the oldest queued message is sent in each pass. It is removed on success,
                // and the running state sets the flag again while more remain.
                if (GetIOTMessageCount() > 0)
                {
                    GetIOTMessage(ref strIOTMessageAll);
                }
                try
                {
                    if (bEnableAzure == true)
                    {
                        var messageAll = new Microsoft.Azure.Devices.Client.Message(Encoding.UTF8.GetBytes(strIOTMessageAll));
                        await s_deviceClient.SendEventAsync(messageAll);
                        nIOTHubErrorCount = 0;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog("SendMessagesAsync iotMessage:SendEventAsync Fail");
                    ErrorLog(ex.Message);
                    nIOTHubErrorCount++;
                }
                
                if (nIOTHubErrorCount == 0)
                {
                    bDoSendIOTMessage = false;
                    RemoveIOTMessage(0);
                }

                if (InitState == 0)
                    InitState = 4;
            }

            // Triggers on the fourth consecutive failure. The hub client is closed and dropped,
            // and InitState 2 makes the next tick reconnect with a new client.
            if (nIOTHubErrorCount > nIOTHubResetCount)
            {
                ErrorLog(String.Format("@@@@@ IOTHubErrorCount over then {0} @@@@@", nIOTHubResetCount));
                await s_deviceClient.CloseAsync();
                s_deviceClient = null;
                nIOTHubErrorCount = 0;
                InitState = 2;
            }

        }

        /// <summary>
        /// Builds a device connection string from the config's dataServer host, the device id and
        /// the primary key fetched by RegisterMQTTServer, so registration must succeed before this
        /// step. It connects over MQTT and registers the direct-method handler. Success moves to
        /// state 3; failure moves to state 2, so the next tick retries.
        /// </summary>
        private async void ConnectMQTTServer()
        {
            string strConnectionString = String.Format("HostName={0};DeviceId={1};SharedAccessKey={2}", strIoTHubName, strDeviceId, strDevicePrimaryKey);
            
            InitState = 0;
            
            try
            {
                if(bEnableAzure == true)
                {
                    s_deviceClient = DeviceClient.CreateFromConnectionString(strConnectionString, Microsoft.Azure.Devices.Client.TransportType.Mqtt);

                    //Add the method to receive the server command
                    s_deviceClient.SetMethodHandlerAsync("ReceivedServerCommand", ReceivedServerCommand, null).Wait();

                    bAzureConnected = true;
                    ErrorLog(string.Format("OperationTimeoutInMilliseconds  {0}", s_deviceClient.OperationTimeoutInMilliseconds));
                    
                }
                
            }
            catch (Exception mEx)
            {
                ErrorLog(String.Format("ConnectMQTTServer: Error !!!!"));
                ErrorLog(mEx.Message);
            }

            if (bAzureConnected == true)
            {
                InitState = 3;
            }
            else
            {
                InitState = 2;
            }
        }

        /// <summary>
        /// Not awaited by quitSystem, so the close may still be running when the form closes.
        /// </summary>
        private async void DisconnectMQTTServer()
        {
            if (bEnableAzure == true && bAzureConnected == true)
            {
                await s_deviceClient.CloseAsync();
            }
        }

        /// <summary>
        /// Uses the config's service-side hub connection string to fetch the device identity for
        /// strDeviceId, creating it when absent, and keeps its primary symmetric key for
        /// ConnectMQTTServer. Success sets state 2. Any failure leaves state 1, so the next tick
        /// tries again.
        /// </summary>
        private async void RegisterMQTTServer()
        {
            bool bRegisterd = false;

            Device device = null;

            InitState = 0;

            try
            {
                if (bEnableAzure == true)
                {
                    RegistryManager registryManager = RegistryManager.CreateFromConnectionString(strIoTHubConnectionString);
                    device = await registryManager.GetDeviceAsync(strDeviceId);
                    if (device == null)
                        device = await registryManager.AddDeviceAsync(new Device(strDeviceId));

                    if (device != null)
                    {
                        strDevicePrimaryKey = device.Authentication.SymmetricKey.PrimaryKey;
                        bRegisterd = true;
                    }
                    else
                    {
                        ErrorLog(String.Format("RegisterMQTTServer: Can't Register !!!!"));
                    }
                    // Reached only when no exception occurred before it; on an exception the
                    // registry manager is not closed here.
                    await registryManager.CloseAsync();
                }
            }
            catch (Exception mEx)
            {
                ErrorLog(String.Format("RegisterMQTTServer: Error !!!!"));
                ErrorLog(mEx.Message);
            }


            if (bRegisterd == true)
                InitState = 2;
            else
                InitState = 1;
        }

        /// <summary>
        /// Decrypts fecedge.cfg from the system directory into a temporary file, reads the JSON and
        /// deletes the temporary file. It copies server, license and function settings into fields
        /// and sets the realtime and inventory switches from the license dates. It returns true
        /// only when the config's serial number equals strDeviceId, but the other fields are
        /// assigned even when it returns false.
        /// </summary>
        private bool GetRALSABEXConfigFile()
        {
            bool bResult = false;

            // Read File
            string strCfgFile = System.Environment.SystemDirectory + "\\fecedge.cfg";
            string temporaryFile = System.Environment.SystemDirectory + "\\temp1.fecdes";

            if (File.Exists(strCfgFile))
            {
                try
                {
                    //decrypt and read json file
                    DesDecryptFile(strCfgFile, temporaryFile);
                    string strJson = File.ReadAllText(temporaryFile);
                    File.Delete(temporaryFile);

                    
                    
                    // Parse Json
                    string strSN;
                    // Expected layout: deviceRegistered with deviceInfo.serialNumber, serverInfo
                    // (updateServer, iotHubConnection, dataServer), license (key, startDatetime,
                    // endDatetime) and a functions array of strings. A missing level throws and is
                    // caught below.
                    dynamic jsonDevicesOut = JsonConvert.DeserializeObject(strJson);
                    strSN = jsonDevicesOut.deviceRegistered.deviceInfo.serialNumber;
                    strRALSABEXUpdateServer = jsonDevicesOut.deviceRegistered.serverInfo.updateServer;
                    strIoTHubConnectionString = jsonDevicesOut.deviceRegistered.serverInfo.iotHubConnection;
                    strIoTHubName = jsonDevicesOut.deviceRegistered.serverInfo.dataServer;
                    strLicenseKey = jsonDevicesOut.deviceRegistered.license.key;
                    strLicenseStartDate = jsonDevicesOut.deviceRegistered.license.startDatetime;
                    strLicenseEndDate = jsonDevicesOut.deviceRegistered.license.endDatetime;
                    listEnableFunction = new List<string>();

                    var count = jsonDevicesOut.deviceRegistered.functions.Count;
                    for (int i = 0; i < count; i++)
                    {
                        string strFunc = jsonDevicesOut.deviceRegistered.functions[i];
                        listEnableFunction.Add(strFunc);
                    }

                    // Ordinal, case-sensitive comparison, so a serial that differs only in letter
                    // case is rejected.
                    if (String.Compare(strDeviceId, strSN) == 0) {
                        bResult = true;
                    }

                    // Both dates are parsed with the current culture and compared with UTC now.
                    // tss > 0 means start is in the past and tse < 0 means end is in the future;
                    // only both together make the license effective.
                    DateTime dtS = Convert.ToDateTime(strLicenseStartDate);
                    DateTime dtE = Convert.ToDateTime(strLicenseEndDate);
                    TimeSpan tss = DateTime.Now.ToUniversalTime() - dtS;
                    TimeSpan tse = DateTime.Now.ToUniversalTime() -dtE;

                    if(tss.TotalSeconds > 0 && tse.TotalSeconds < 0)
                    {
                        bLicenseEffective = true;
                    }
                    else
                    {
                        bLicenseEffective = false;
                    }

                    // With an effective license, a listed "realtime" or "inventory" sets its
                    // switch true, and unlisted functions keep their current value. Without one,
                    // both switches are turned off.
                    if (bLicenseEffective == true)
                    {
                        for (int i = 0; i < listEnableFunction.Count; i++)
                        {
                            if (String.Compare(listEnableFunction[i], "realtime") == 0)
                            {
                                bRealtimeMessage = true;
                            }
                            if (String.Compare(listEnableFunction[i], "inventory") == 0)
                            {
                                bInventoryMessage = true;
                            }
                        }
                    }
                    else
                    {
                        bRealtimeMessage = false;
                        bInventoryMessage = false;
                    }

                }
                catch (Exception e)
                {
                    ErrorLog(String.Format("GetConfigFile error!!!!!!"));
                    ErrorLog(e.Message);
                }
            }

            return bResult;
        }

        /// <summary>
        /// Writes sourceFile DES-encrypted into encryptFile, using a key and IV built from fixed
        /// ASCII text. DES requires both to be 8 bytes, and they must match DesDecryptFile for the
        /// config to be read back. It returns without doing anything when either name is empty or
        /// the source is missing.
        /// </summary>
        private void EncryptFile(string sourceFile, string encryptFile)
        {
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(encryptFile))
            {
                return;
            }
            if (!File.Exists(sourceFile))
            {
                return;
            }
            DESCryptoServiceProvider desc = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.ASCII.GetBytes("YOUR_KEY");
            byte[] iv = System.Text.Encoding.ASCII.GetBytes("YOUR_IV_");
            desc.Key = key;
            desc.IV = iv;
            using (FileStream fileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                using (FileStream dstStream = new FileStream(encryptFile, FileMode.Create, FileAccess.Write))
                {
                    // The whole source is read into one buffer whose size is the file length.
                    byte[] fileBuffer = new byte[fileStream.Length];
                    fileStream.Read(fileBuffer, 0, fileBuffer.Length);
                    using (CryptoStream cs = new CryptoStream(dstStream, desc.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(fileBuffer, 0, fileBuffer.Length);
                        // Writes the final padded block before the streams are disposed.
                        cs.FlushFinalBlock();
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of EncryptFile with the same key and IV. Exceptions from a bad file reach the
        /// caller, which for the config is the catch in GetRALSABEXConfigFile.
        /// </summary>
        private void DesDecryptFile(string encryptFile, string decryptFile)
        {
            if (string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(decryptFile))
            {
                return;
            }
            if (!File.Exists(encryptFile))
            {
                return;
            }
            DESCryptoServiceProvider desc = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.ASCII.GetBytes("YOUR_KEY");
            byte[] iv = System.Text.Encoding.ASCII.GetBytes("YOUR_IV_");
            desc.Key = key;
            desc.IV = iv;
            using (FileStream fileStream = new FileStream(encryptFile, FileMode.Open, FileAccess.Read))
            {
                using (FileStream dstStream = new FileStream(decryptFile, FileMode.Create, FileAccess.Write))
                {
                    byte[] fileBuffer = new byte[fileStream.Length];
                    fileStream.Read(fileBuffer, 0, fileBuffer.Length);
                    using (CryptoStream cs = new CryptoStream(dstStream, desc.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(fileBuffer, 0, fileBuffer.Length);
                        cs.FlushFinalBlock();
                    }
                }
            }
        }


        /// <summary>
        /// Has no await, so despite async void it runs to completion on the timer thread within one
        /// tick. It first gets an OAuth token with a client-credentials request, then posts the
        /// serial number to the registration endpoint. On success it stores the response as the
        /// encrypted config and reloads it. It always reports the outcome to "CalvoTiaPipe".
        /// </summary>
        private async void RegisterRALSABEXCloud(string strSerialNumber)
        {
            string strResult = "";
            string strMessage = "";
            ErrorLog("RegisterRALSABEXCloud.....");

            InitState = 0;
            try
            {
                // get token

                var client = new RestClient(strTokenAPI);
                var request = new RestRequest(Method.POST);
                // Sets the protocols for the whole process before the request is made.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.AddParameter("undefined", "grant_type=client_credentials&client_id=YOUR_CLIENT_ID&scope=*&client_secret=YOUR_CLIENT_SECRET&undefined=", ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    dynamic jsonData = JsonConvert.DeserializeObject(response.Content);
                    // token_type and access_token are joined with a space to form the
                    // Authorization header value for the registration call.
                    string access_token_id = jsonData.token_type;
                    string access_token_auth = jsonData.access_token;

                    //
                    // register
                    //

                    var client1 = new RestClient(strRegisterAPI);
                    var request1 = new RestRequest(Method.POST);
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    string authorization = String.Format("{0} {1}", access_token_id, access_token_auth);
                    // Sends the serial number in a form field named deviceInfo whose value is
                    // URL-encoded JSON.
                    string parameterxx = String.Format("deviceInfo=%7B%22serialNumber%22%3A%20%22{0}%22%7D&undefined=", strSerialNumber);

                    request1.AddHeader("Authorization", authorization);
                    request1.AddHeader("Accept", "application/json");
                    request1.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                    request1.AddParameter("undefined", parameterxx, ParameterType.RequestBody);
                    IRestResponse response1 = client1.Execute(request1);
                    if (response1.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string strCfgFile = System.Environment.SystemDirectory + "\\fecedge.cfg";
                        string temporaryFile = System.Environment.SystemDirectory + "\\temp0.fecdes";

                        string strJson = response1.Content;

                        // The response body is written as plaintext to a temporary file, encrypted
                        // into fecedge.cfg and the temporary file is deleted.
                        // GetRALSABEXConfigFile then decrypts it again, and it sets bGotConfigFile
                        // only when the returned serial matches strDeviceId.
                        File.WriteAllText(temporaryFile, strJson);
                        EncryptFile(temporaryFile, strCfgFile);
                        File.Delete(temporaryFile);
                        ErrorLog(String.Format("Get Register data success."));
                        {
                            if (GetRALSABEXConfigFile())
                            {
                                ErrorLog(string.Format("Get config data"));
                                bGotConfigFile = true;
                            }
                        }
                    }
                    else
                    {
                        ErrorLog(String.Format("Get register error !!!"));
                        // On a non-OK status, the error body's "message" field is kept for the
                        // failure text sent over the pipe.
                        dynamic jsonDevicesOut1 = JsonConvert.DeserializeObject(response1.Content);
                        strMessage = jsonDevicesOut1.message;
                    }

                }
                else
                {
                    ErrorLog(String.Format("Get token error !!!"));
                    dynamic jsonDevicesOut = JsonConvert.DeserializeObject(response.Content);
                    strMessage = jsonDevicesOut.message;
                }
            }
            catch (Exception mEx)
            {
                ErrorLog(String.Format("RegisterRALSABEXCloud: Error !!!!"));
                ErrorLog(mEx.Message);
                strMessage = "RegisterRALSABEXCloud: Error !!!!";
            }

            // The reply uses single-quoted, JSON-like text with a fixed command_id. Its result is
            // "ok" only if a matching config is now loaded.
            if (bGotConfigFile)
            {
                strResult = "{ command_id: '123456',command: 'pass_agreement_result',parameters: { result: 'ok',message:'registration success'}}";
            }
            else
            {
                strResult = string.Format("{{ command_id: '123456',command: 'pass_agreement_result',parameters: {{ result: 'error',message: 'registration failed:{0}'}}}}", strMessage);
            }

            // The reply from the other pipe is not used.
            _pipeClient.SendAndGet(strResult, "CalvoTiaPipe", 100);

            // Clears the request so the next tick does not register again. State 1 lets a newly
            // loaded config proceed to RegisterMQTTServer.
            bpass_agreement = false;
            InitState = 1;
        }

        /// <summary>
        /// Handles hub direct-method calls by forwarding the raw JSON payload to "CalvoTiaPipe". A
        /// reply containing "queued" returns status 200 with that reply. Any other non-empty reply
        /// returns 400 with that reply. An empty reply returns 400 with a failed status for the
        /// request's command_id. Payloads that fail to parse return 400 with command_id "failed".
        /// The work is synchronous, and the result is wrapped in a completed task.
        /// </summary>
        private Task<MethodResponse> ReceivedServerCommand(MethodRequest methodRequest, object userContext)
        {
            string strResult = "";
            int retCode = 0;
            try
            {
                string strJSONString = System.Text.Encoding.UTF8.GetString(methodRequest.Data);
                dynamic jsonDevicesOut = JsonConvert.DeserializeObject(strJSONString);
                string command_id = jsonDevicesOut.command_id;

                string Reply = _pipeClient.SendAndGet(strJSONString, "CalvoTiaPipe", 100);
                if (Reply.Length > 0)
                {
                    strResult = Reply;
                    if (strResult.IndexOf("queued") >= 0)
                    {
                        retCode = 200;
                    }
                    else
                    {
                        retCode = 400;
                    }
                }
                else
                {
                    strResult = String.Format("{{\"command_id\":\"{0}\",\"command_status\":\"failed\"}}", command_id);
                    retCode = 400;
                }
            }
            catch (Exception mEx)
            {
                ErrorLog(String.Format("ReceivedServerCommand: Parser Error !!!!"));
                ErrorLog(mEx.Message);
                strResult = String.Format("{{\"command_id\":\"failed\",\"command_status\":\"failed\"}}");
                retCode = 400;
            }
            return Task.FromResult(new MethodResponse(Encoding.UTF8.GetBytes(strResult),retCode));
        }

        /// <summary>
        /// Runs in state 3. Without the service option it moves straight to state 4. With it, the
        /// method creates the remoting proxy once and moves to state 4 only when DoFunction("get")
        /// returns 1, also slowing the tick to baseTimerInterval. Any other answer or an exception
        /// leaves state 3, so the next tick asks again.
        /// </summary>
        private void DetectService()
        {
            try
            {
                if (bQueryByService == true)
                {
                    if (serviceController == null)
                    {
                        // Registering the client channel a second time would throw, so this runs
                        // only while serviceController is still null; KillTaltaToProc uses the
                        // same guard.
                        ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                        RemotingConfiguration.RegisterWellKnownClientType(typeof(Interfaces.IMyControler), "ipc://RALSABEXServicePort/RALSABEXServiceControl");
                        serviceController = (Interfaces.IMyControler)Activator.GetObject(typeof(Interfaces.IMyControler),"ipc://RALSABEXServicePort/RALSABEXServiceControl");
                    }
                    if (serviceController.DoFunction("get") == 1)
                    {
                        InitState = 4;
                        _TimersTimer.Interval = baseTimerInterval;
                    }
                }
                else
                {
                    InitState = 4;
                }
            }
            catch (Exception mEx)
            {
                ErrorLog(String.Format("DetectService: Error !!!!"));
                ErrorLog(mEx.Message);
            }
        }

        /// <summary>
        /// Starts a windowless child and blocks with no timeout until it exits, then returns its
        /// exit code.
        /// </summary>
        static int RunProcess(string fileName, string arguments)
        {
            var process = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow=true
                }
            };
            process.Start();
            process.WaitForExit();
            return process.ExitCode;
        }

        /// <summary>
        /// Returns a task that completes with the child's exit code. EnableRaisingEvents is needed
        /// for Exited to fire, and each line of standard output is written to the error log as it
        /// arrives.
        /// </summary>
        static Task<int> RunProcessAsync(string fileName, string arguments)
        {
            var tcs = new TaskCompletionSource<int>();

            var process = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            process.OutputDataReceived += (sendingProcess, outLine) => {
                // A null Data marks the end of the output stream and is not logged.
                if (outLine.Data != null)
                    ErrorLog(outLine.Data.ToString());
            };

            process.Exited += (sender, args) =>
            {
                // The result is set before the process is disposed, because ExitCode cannot be
                // read after disposal.
                tcs.SetResult(process.ExitCode);
                process.Dispose();
            };

            process.Start();
            process.BeginOutputReadLine();

            return tcs.Task;
        }
        #endregion

        #region Job Queue
        //
        //Job Queue working 
        //
        private void CreateJobQueue()
        {
            // Queue of dynamic job objects. Items are taken from index 0, so jobs run in the order
            // they were added.
            _JobList = new List<object>();
        }

        private void AddJobQueue(dynamic job)
        {
            _JobList.Add(job);
        }

        private bool CheckDoJobQueue()
        {
            bool bRet = false;

            if (_JobList.Count > 0)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Takes the oldest job, reads its command field, then removes it and clears bDoJobQueue,
        /// so each pass consumes exactly one job. It runs only after the running state has seen a
        /// non-empty list; an empty list would throw on the first index.
        /// </summary>
        private async void ExecJobQueueAsync()
        {
            dynamic job = _JobList[0];
            string strCommand = "";

            InitState = 0;

            strCommand = job.command;

            if (String.Compare(strCommand, "download-file") == 0)
            {
            }else if (String.Compare(strCommand, "sayhi") == 0)
            {
            }
           
            bDoJobQueue = false;
            _JobList.RemoveAt(0);

            if (InitState == 0)
                InitState = 4;
        }
        #endregion


        #region Job Result
        //
        //JobResult working 
        //
        private void CreateJobResultQueue()
        {
            // Each entry is a 6-element string array; see AddJobResult for the meaning of each
            // slot.
            _JobResult = new List<string[]>();
        }

        private void AddJobResult(string strJobID, string strResult, string strExecedDT, string strUpdateTable, string strJobCommand, string strRespond)
        {
            // Slot order that GetJobResultToMessage relies on: 0 execution time, 1 job id, 2
            // status, 3 table to resend, 4 command name, 5 raw response.
            string[] strJobResult = { strExecedDT, strJobID, strResult, strUpdateTable, strJobCommand, strRespond  };
            // Locked because the pipe handler adds entries on its own thread while the timer
            // thread sends and removes them.
            lock (_JobResult)
            {
                _JobResult.Add(strJobResult);
            }
        }

        private int GetJobResultCount()
        {
            return _JobResult.Count;
        }

        // Removes the first iCount results, the ones just sent; those added meanwhile stay.
        private void RemoveAllJobResult(int iCount)
        {
            lock (_JobResult)
            {
                for (int index = 0; index < iCount; index++)
                {
                    _JobResult.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Formats one queued result as a JSON object chosen by its command name, and returns the
        /// table it asks to resend. Exact plugin names are tested first, then any name containing
        /// "plugin_", then "_alarm_setting", and anything else falls to the generic form. The order
        /// matters because "plugin_cmd" would also match the general "plugin_" test.
        /// </summary>
        private void GetJobResultToMessage(int index, ref string strOutput, ref string strUpdateTable)
        {
            string[] strJobResult = _JobResult[index];
            
            string strRespond = strJobResult[5];
            if (String.Compare(strJobResult[4], "plugin_cmd") == 0)
            {
                // The response is inserted without quotes as a JSON value here and for status
                // reports and plugin messages, so it must already be valid JSON text for the
                // message to parse.
                strOutput = string.Format("{{\"device_id\":\"{0}\",\"message\":\"plugin_cmd_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"command_status\":\"{3}\",\"command_result\":{4}}}}}", strDeviceId, strJobResult[0], strJobResult[1], strJobResult[2], strRespond);
            }else if (String.Compare(strJobResult[4], "plugin_status_report") == 0)
            {
                strOutput = string.Format("{{\"device_id\":\"{0}\",\"message\":\"plugin_status_report_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"status_code\":{3}}}}}", strDeviceId, strJobResult[0], strJobResult[1], strRespond);
            }
            else if (String.Compare(strJobResult[4], "plugin_message") == 0)
            {
                strOutput = string.Format("{{\"device_id\":\"{0}\",\"message\":\"plugin_message_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"plugin_messages\":{3}}}}}", strDeviceId, strJobResult[0], strJobResult[1], strRespond);
            }
            else if (String.Compare(strJobResult[4], "plugin_heartbeat") == 0)
            {
                // Only the exact text "True" gives heartbeat true; "true", an empty string or
                // anything else gives false.
                if (String.Compare(strRespond, "True") == 0)
                    strOutput = string.Format("{{\"device_id\":\"{0}\",\"message\":\"plugin_heartbeat_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"heartbeat\":true}}}}", strDeviceId, strJobResult[0], strJobResult[1]);
                else
                    strOutput = string.Format("{{\"device_id\":\"{0}\",\"message\":\"plugin_heartbeat_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"heartbeat\":false}}}}", strDeviceId, strJobResult[0], strJobResult[1]);
            }
            else if (strJobResult[4].IndexOf("plugin_") >= 0)
            {
                // Any other plugin command gets a message name built from the command itself, for
                // example "plugin_restart" becomes "plugin_restart_job".
                strOutput = string.Format("{{\"device_id\":\"{0}\",\"message\":\"{1}_job\",\"timestamp\":\"{2}\",\"data\":{{\"command_id\":\"{3}\",\"command_status\":\"{4}\"}}}}", strDeviceId, strJobResult[4], strJobResult[0], strJobResult[1], strJobResult[2]);
            }
            else if (strJobResult[4].IndexOf("_alarm_setting") >= 0)
            {
                strOutput = string.Format("{{\"deviceid\":\"{0}\",\"message\":\"{1}_job\",\"ver\":\"{2}\",\"datetime\":\"{3}\",\"data\":{{\"command_id\":\"{4}\",\"command_status\":\"{5}\"}}}}", strDeviceId, strJobResult[4],strMessageVer, strJobResult[0], strJobResult[1], strJobResult[2]);
            }
            else
            {
                // The generic form parses the response as JSON and copies its error_message field
                // into the output. A missing field yields an empty error_message, while a response
                // that is not JSON throws out of this method and out of the send that called it.
                dynamic jsonData = JsonConvert.DeserializeObject(strRespond);
                string strErrorMsg = jsonData.error_message;
                strOutput = string.Format("{{\"deviceid\":\"{0}\",\"message\":\"job\",\"ver\":\"{1}\",\"datetime\":\"{2}\",\"data\":{{\"command_id\":\"{3}\",\"command_status\":\"{4}\",\"error_message\":\"{5}\"}}}}", strDeviceId, strMessageVer, strJobResult[0], strJobResult[1], strJobResult[2], strErrorMsg);
            }
            strUpdateTable = strJobResult[3];
        }
        #endregion


        #region IOTMessage
        //
        // IOT Message working 
        //
        private void CreateIOTMessageList()
        {
            // Holds IoT messages as dynamic values taken from pipe JSON. They are sent oldest
            // first.
            _IOTMessageList = new List<object>();
        }

        private void AddIOTMessage(dynamic message)
        {
            _IOTMessageList.Add(message);
        }

        private int GetIOTMessageCount()
        {
            return _IOTMessageList.Count;
        }

        private bool CheckDoIOTMessage()
        {
            bool bRet = false;

            if (_IOTMessageList.Count > 0)
            {
                bRet = true;
            }
            return bRet;
        }

        private void RemoveIOTMessage(int index)
        {
            _IOTMessageList.RemoveAt(index);
        }

        private void GetIOTMessage(ref string strOutput)
        {
            // Serializes the oldest message back to JSON text. It stays in the list until
            // RemoveIOTMessage(0) runs after a successful send.
            dynamic message = _IOTMessageList[0];

            strOutput = JsonConvert.SerializeObject(message);
        }
        #endregion

        /// <summary>
        /// One tick of the agent's state machine. At most one branch of the chain runs per tick,
        /// checked in this order: quit, nothing while InitState is 0, pass-agreement registration,
        /// and then only with a loaded config the states 1 to 3, pending jobs, job results, IoT
        /// messages, inventory, and finally the running state. The running state mostly sets flags
        /// that later ticks act on, except the realtime send, which it starts at once.
        /// </summary>
        private void _TimersTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _TimersTimer.Stop();

            if (bQuitSystem == true)
            {
                ErrorLog(String.Format("TaltaTo Program Exit by NamePipe Command!!!!!!!! PID={0}",System.Diagnostics.Process.GetCurrentProcess().Id));
                quitSystem();
            }
            else if (InitState != 0)
            {
                // Checked before bGotConfigFile, so cloud registration can run on a device that
                // has no config yet.
                if(bpass_agreement)
                {
                    RegisterRALSABEXCloud(strDeviceId);
                }else if(bGotConfigFile == true)
                {
                    if (InitState == 1)
                    {
                        // Register Task
                        ErrorLog(string.Format("RegisterMQTTServer"));
                        RegisterMQTTServer();
                    }else if (InitState == 2)
                    {
                        // Connect MQTT Task
                        ErrorLog(string.Format("ConnectMQTTServer"));
                        ConnectMQTTServer();
                    }else if (InitState == 3)
                    {
                        // Detect Service
                        DetectService();
                    }else if (bDoJobQueue == true)
                    {
                        ExecJobQueueAsync();
                    }else if (bDoSendJobResult == true)
                    {
                        // Send Job Result
                        SendMessagesAsync("jobresult");
                    }else if (bDoSendIOTMessage == true)
                    {
                        SendMessagesAsync("iotmessage");
                    }else if (bDoSendInventory == true)
                    {
                        // Send Inventory
                        SendMessagesAsync("inventory");
                    }else if (InitState == 4)
                    {
                        // Do IOT Message task
                        if (CheckDoJobQueue() == true)
                        {
                            if (bJobQueueExec == true)
                            {
                                bDoJobQueue = true;
                            }
                        }

                        if (CheckSend_JobResult() == true)
                        {
                            bDoSendJobResult = true;
                        }
                        if (CheckDoIOTMessage() == true)
                        {
                            bDoSendIOTMessage = true;
                        }

                        // Send to Realtime message to cloud
                        if (CheckSendTime_RealTime() == true)
                        {
                            if (bRealtimeMessage == true)
                            {
                                SendMessagesAsync("realtime");
                            }
                        }

                        // Send to Inventory message to cloud
                        if (CheckSendTime_Inventory() == true)
                        {
                            // Scheduling inventory fills the command fields with the full
                            // "inventory" table set. This overwrites any pending "sendtable" or
                            // "osquery" request that has not run yet.
                            if (bInventoryMessage == true) {
                                bDoSendInventory = true;
                                strServerMessageCmd = "inventory";
                                strServerMessageParm = "data";
                                ServerMessageDelay = 0;
                            }
                        }
                    }else if (InitState == 9)
                    {
                        ErrorLog("InitState 9 !!!!!!");
                    }
                }
            }

            _TimersTimer.Start();
        }

        /// <summary>
        /// Returns true when at least interval_Realtime seconds have passed since the stored time,
        /// and then stores the current time. The time is kept as local-time text with seconds
        /// precision and parsed back with the current culture. The first call always fires because
        /// of the 1900 start value.
        /// </summary>
        private bool CheckSendTime_RealTime()
        {
            bool bRet = false;

            DateTime dtNew = Convert.ToDateTime(strSendTime_RealTime);
            TimeSpan ts = DateTime.Now - dtNew;
            if (ts.TotalSeconds >= interval_Realtime)
            {
                strSendTime_RealTime =  string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now);
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Same logic as CheckSendTime_RealTime, applied to the daily inventory schedule and
        /// interval_Inventory.
        /// </summary>
        private bool CheckSendTime_Inventory()
        {
            bool bRet = false;
            DateTime dtNew = Convert.ToDateTime(strSendTime_Inventory);
            TimeSpan ts = DateTime.Now - dtNew;
            if (ts.TotalSeconds >= interval_Inventory)
            {
                strSendTime_Inventory = string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now);
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Only logs the session-end query. Passing the message on to base keeps the default
        /// answer.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_QUERYENDSESSION)
            {
                ErrorLog("WM_QUERYENDSESSION Event!!!!");
            }
            base.WndProc(ref m);
        }

        private bool CheckSend_JobResult()
        {
            bool bRet = false;
            if (GetJobResultCount() > 0)
            {
                bRet = true;
            }
            return bRet;
        }

        public static string GetProcessOwner(int processId)
        {
            string query = "Select * From Win32_Process Where ProcessID = " + processId;
            ManagementObjectCollection processList;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                processList = searcher.Get();
            }

            foreach (ManagementObject obj in processList.OfType<ManagementObject>())
            {
                object[] argList = new object[] { string.Empty, string.Empty };
                int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                if (returnVal == 0) return argList[1] + "\\" + argList[0];
            }
            return "NO OWNER";
        }

        #region Server Namepipe
        /// <summary>
        /// On Server PipeMessage receive handler
        /// </summary>
        /// <param name="message">the received message</param>
        /// <returns></returns>
        private string ServerPipesMessageHandler(string message)
        {
            string strResult = "";
            
            try
            {
                // Acts only when called off the form's UI thread. A call made on the UI thread
                // falls through and returns "". Commands are matched exactly and are
                // case-sensitive; an unknown command also returns "".
                if (this.InvokeRequired == true)
                {
                    dynamic jsonData = JsonConvert.DeserializeObject(message);
                    string name = jsonData.command;

                    if (String.Compare(name, "jobresult") == 0)
                    {
                        // Every listed field must be present. A missing one throws on ToString, is
                        // logged by the catch below, and the reply is "".
                        AddJobResult(jsonData.command_id.ToString(), jsonData.command_status.ToString(), jsonData.datetime.ToString(), jsonData.update_table.ToString(), jsonData.do_command.ToString(), jsonData.respond.ToString());
                        strResult = "ok";
                    }
                    else if (String.Compare(name, "sendiotmessage") == 0)
                    {
                        var iotmessage = jsonData.iotmessage;
                        AddIOTMessage(iotmessage);
                        strResult = "ok";
                    }
                    else if (String.Compare(name, "deviceid") == 0)
                    {
                        strResult = strDeviceId;
                    }
                    else if (String.Compare(name, "mqttserver") == 0)
                    {
                        strResult = strIoTHubName;
                    }
                    else if (String.Compare(name, "getstatus") == 0)
                    {
                        // Reports "warning" while no config is loaded, during registration,
                        // connection or service detection, or after any recent hub send failure. A
                        // busy state (0) or the running state with no errors reports "normal".
                        if (bGotConfigFile == false || InitState == 1 || InitState == 2 || InitState == 3)
                        {
                            strResult = "warning";
                        }else if(nIOTHubErrorCount > 0)
                        {
                            strResult = "warning";
                        }
                        else
                        {
                            strResult = "normal";
                        }
                    }
                    else if (String.Compare(name, "registered") == 0)
                    {
                        if (bGotConfigFile == true)
                            strResult = "yes";
                        else
                            strResult = "no";
                    }
                    else if (String.Compare(name, "pass_agreement") == 0)
                    {
                        strResult = "ok";
                        // Only sets the request flag. The registration itself runs on the next
                        // timer tick, and its result is sent to "CalvoTiaPipe" rather than
                        // returned here.
                        bpass_agreement = true;
                    }
                    else if (String.Compare(name, "licensekey") == 0)
                    {
                        strResult = strLicenseKey;
                    }
                    else if (String.Compare(name, "licensestart") == 0)
                    {
                        strResult = strLicenseStartDate;
                    }
                    else if (String.Compare(name, "licenseend") == 0)
                    {
                        strResult = strLicenseEndDate;
                    }
                    else if (String.Compare(name, "updateserver") == 0)
                    {
                        strResult = strRALSABEXUpdateServer;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog(String.Format("ServerPipesMessageHandler: {0}", ex.Message));
            }
            return strResult;
        }

        /// <summary>
        /// Init c sharp server named pipe
        /// </summary>
        public void InitServerNamePipe()
        {
            // Creates the server, wires ServerPipesMessageHandler as its message callback, and
            // starts listening on "TaltaToPipe" for the other local components.
            _pipeServer = new PipeServer();
            // Register to receive mesages from Server Pipe
            _pipeServer.PipeMessage += ServerPipesMessageHandler;
            // Start listening
            _pipeServer.Listen("TaltaToPipe");
        }

        public void DeInitServerNamePipe()
        {
            // Unsubscribes and drops the reference; no stop call is made on the server here.
            _pipeServer.PipeMessage -= ServerPipesMessageHandler;
            _pipeServer = null;
        }
        #endregion

        #region Client Namepipe
        /// <summary>
        /// Pipe message Handler
        /// </summary>
        /// <param name="command"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private string ClientPipesMessageHandler(string command, string message)
        {
            // Every path returns an empty string.
            string strResult = "";
            try
            {
                if (this.InvokeRequired == true)
                {
                    if (String.Compare(command, "hi") == 0)
                    {
                    }
                    else if (String.Compare(command, "version") == 0)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog(e.ToString());
            }
            return strResult;
        }

        /// <summary>
        /// Init namepipe client instance
        /// </summary>
        public void InitClientNamePipe()
        {
            // The client must exist before any registration result or relayed hub command is sent,
            // since both call SendAndGet on it.
            _pipeClient = new PipeClient();
            _pipeClient.PipeMessage += ClientPipesMessageHandler;
        }

        public void DeInitClientNamePipe()
        {
            _pipeClient.PipeMessage -= ClientPipesMessageHandler;
            _pipeClient = null;
        }
        #endregion


        #region Get Component version from RALSABEX APP
        //Get Version from RALSABEX apps
        public string GetVersionFromFECAPP(string strAppName)
        {
            string strVersion = "";
            string strAppFullPath = "";
            if (String.Compare(strAppName, "TaltaTo") == 0) {
                strVersion = string.Format("{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
            } else if (String.Compare(strAppName, "RALSABEXUpdater") == 0)
            {
                strAppFullPath = Directory.GetCurrentDirectory() + "\\RALSABEXUpdater\\RALSABEXUpdater.exe";
            }else if (String.Compare(strAppName, "FECOTA") == 0)
            {
                strAppFullPath = Directory.GetCurrentDirectory() + "\\RALSABEXUpdater\\FECOTA.exe";
            }
            else if (String.Compare(strAppName, "CalvoTia") == 0)
            {
                strAppFullPath = Directory.GetCurrentDirectory() + "\\CalvoTia.exe";
            }
            else if (String.Compare(strAppName, "TaltaToService") == 0)
            {
                strAppFullPath = Directory.GetCurrentDirectory() + "\\TaltaToService.exe";
            }
            else if (String.Compare(strAppName, "RALSABEXDownloader") == 0)
            {
                strAppFullPath = Directory.GetCurrentDirectory() + "\\RALSABEXDownloader\\RALSABEXDownloader.exe";
            }

            // For TaltaTo the path stays "", File.Exists returns false, and the assembly version
            // set above is kept.
            if (File.Exists(strAppFullPath))
            {
                System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(strAppFullPath);
                strVersion = versionInfo.ProductVersion;
                
                //RalsabexUpdate Version State
                if (String.Compare(strAppName, "RALSABEXUpdater") == 0)
                {
                    string strMajorP = versionInfo.ProductMajorPart.ToString();
                    string strMinorP = versionInfo.ProductMinorPart.ToString();
                    string strBuildP = versionInfo.ProductBuildPart.ToString();
                    string strPrivateP = versionInfo.ProductPrivatePart.ToString();
                    if (String.Compare(strPrivateP, "0") == 0)
                    {
                        nVersionState = 0;//release
                    }else if (String.Compare(strPrivateP, "2") == 0)
                    {
                        nVersionState = 2;//staging
                    }
                    else
                    {
                        nVersionState = 1;//development
                    }
                }
            }

            return strVersion;
        }
        #endregion

        #region main
        /// <summary>
        /// Startup order: identify the account and quit if it is not allowed, open the pipes and
        /// lists, derive the device id, load the config, which needs that id, read component
        /// versions to choose the API endpoints, and only then start the timer in state 1.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            strTaltaToVer = string.Format("{0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);

            // Matches any account name containing "SYSTEM", such as the local system account's "NT
            // AUTHORITY\SYSTEM".
            if (WindowsIdentity.GetCurrent().Name.IndexOf("SYSTEM") >= 0)
            {
                bLaunchBySystemAccount = true;
            }

            //root is the system account of a Unix machine
            if (WindowsIdentity.GetCurrent().Name.IndexOf("Sys") >= 0 || String.Compare(WindowsIdentity.GetCurrent().Name, "root") == 0)
            {
                bLaunchBySystemAccount = true;
            }



            ErrorLog(String.Format("TaltaTo Program Start PID={0}.....{1}", System.Diagnostics.Process.GetCurrentProcess().Id,strTaltaToVer));

            ErrorLog(String.Format("Run by {0} account", WindowsIdentity.GetCurrent().Name));

            // Closing inside the constructor ends start-up at once; the return also skips creating
            // the timer, so no tick ever runs.
            if (bLaunchBySystemAccount == false && bAllowRunByUserAccount == false)
            {
                ErrorLog(String.Format("TaltaTo Program Exit, Current not support launch by user account !!!!!!!! PID={0}", System.Diagnostics.Process.GetCurrentProcess().Id));
                this.Close();
                return;
            }

            // High priority is applied to the whole process, including the query children it waits
            // on only indirectly.
            System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.High;

            InitServerNamePipe();   // 初始化命名管道服务器
            InitClientNamePipe();   // 初始化命名管道客户端
            CreateJobQueue();       // 建立工作队列
            CreateJobResultQueue(); // 建立工作队列结果
            CreateIOTMessageList(); // 建立IOT队列

            // Get unique ID from device
            string strData = querySerialNumber();
            // An empty serial makes strDeviceId fall back to the machine name.
            if (strData.Length > 0)
            {
                strDeviceSerialNumber = strData;
            }
            else
            {
                strDeviceSerialNumber = "";
            }

            if (strDeviceSerialNumber.Length > 0)
            {
                strDeviceId = strDeviceSerialNumber;
            }
            else
            {
                strDeviceId =System.Environment.MachineName;
            }
            ErrorLog(String.Format("Device ID :{0}", strDeviceId));

            // Must run after strDeviceId is final, because the config is accepted only when its
            // serial equals that id.
            if (GetRALSABEXConfigFile())
            {
                ErrorLog(string.Format("Get config data"));
                bGotConfigFile= true;
            }


            textBox_AgentID.Text = strDeviceId;
            textBox_DeviceName.Text = System.Environment.MachineName;
            textBox_MQTTServer.Text = strIoTHubName;
            
            this.Text = "RALSABEX Agent " + strTaltaToVer;

            // Disables the cross-thread control check for the whole application, so code on timer
            // and pipe threads can touch controls without an exception.
            Control.CheckForIllegalCrossThreadCalls = false;

            // Fills the version column that the "RALSABEXAppInfo" pseudo-table reports. The same
            // pass reads nVersionState from the updater row.
            for (int i = 0; i < (strRALSABEXAppsInfo.Length / 2); i++)
            {
                strRALSABEXAppsInfo[i, 1] = GetVersionFromFECAPP(strRALSABEXAppsInfo[i, 0]);
                ErrorLog(string.Format("Version Info: {0}={1}", strRALSABEXAppsInfo[i, 0], strRALSABEXAppsInfo[i, 1]));
            }
            ErrorLog(string.Format("Version State: {0}", nVersionState));
            // A missing updater leaves nVersionState at 0, which selects the production endpoints.
            if (nVersionState == 0)//production
            {
                strTokenAPI = "https://api.example/oauth/token";
                strRegisterAPI = "https://api.example/api/v1/device/register";
            } else if (nVersionState == 2)//staging
            {
                strTokenAPI = "https://api-staging.example/oauth/token";
                strRegisterAPI = "https://api-staging.example/api/v1/device/register";
            }
            else//development
            {
                strTokenAPI = "https://api-dev.example/oauth/token";
                strRegisterAPI = "https://api-dev.example/api/v1/device/register";
            }
            // State 1 means the first tick with a loaded config registers the device identity. The
            // first tick comes after 500 ms.
            InitState = 1;
            _TimersTimer = new System.Timers.Timer();
            _TimersTimer.Interval = defaultTimerInterval;
            _TimersTimer.Elapsed += new ElapsedEventHandler(_TimersTimer_Elapsed);
            _TimersTimer.Start();
        }

        #region notify
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Restore the form window when notify icon double clicked.
            ShowForm();
        }

        /// <summary>
        /// Un-minimizes and shows the window when it is in the tray, then brings it to the front.
        /// </summary>
        private void ShowForm()
        {
            // 将窗体状态设置为正常
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.Show();
                this.Visible = true;
                this.WindowState = FormWindowState.Normal;
            }

            // 激活窗体并给予它焦点
            this.Activate();
            this.Focus();
        }

        private void quitSystem()
        {
            //Under X11 the minimized state arrives later, so Form1FormClosing also checks bQuitSystem
            bQuitSystem = true;
            // Setting the quit flag and minimizing first makes Form1FormClosing let the coming
            // Close go through. The timer is stopped before the pipes are torn down so that no
            // tick uses them afterwards.
            this.WindowState = FormWindowState.Minimized;
            _TimersTimer.Stop();
            _TimersTimer.Close();
            DisconnectMQTTServer();
            DeInitServerNamePipe(); //關閉命名管道服務器
            DeInitClientNamePipe(); //關閉命名管道客戶端
            this.Close();
        }

        /// <summary>
        /// Tray menu Exit, which takes the same shutdown path as the pipe-triggered quit.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
            // close this windows form when click the exit menu node.
            ErrorLog(String.Format("TaltaTo Program Exit by Menu!!!!!!!! PID={0}", System.Diagnostics.Process.GetCurrentProcess().Id));
            quitSystem();
        }

        /// <summary>
        /// Turns a close request into hide-to-tray while the window is visible and not quitting. A
        /// minimized window or a quit in progress closes normally.
        /// </summary>
        private void Form1FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.WindowState != FormWindowState.Minimized && bQuitSystem == false)
            {
                e.Cancel = true;
                this.Visible = false;
                this.WindowState = FormWindowState.Minimized;
                notifyIcon1.Tag = string.Empty;              
            }
        }

        private void notifyIcon1_BalloonTipClicked(object sender, EventArgs e)
        {
            ShowForm();
        }
        #endregion

        #region Kill TaltaTo.exe if multi taltato process running
        /// <summary>
        /// Only acts when the service option is on and the service answers DoFunction("get") with
        /// 1. It asks the service to force-kill every other process with this executable's name,
        /// polling the service's busy flag up to 6000 times at 10 ms intervals, about 60 s per
        /// process. It returns true when there is no service mode, when there are no duplicates, or
        /// after a kill request was issued; it returns false when the service is not ready.
        /// </summary>
        public bool KillTaltaToProc()
        {
            bool bResult = false;

            if (bQueryByService == true)
            {
                if (serviceController == null)
                {
                    ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                    RemotingConfiguration.RegisterWellKnownClientType(typeof(Interfaces.IMyControler), "ipc://RALSABEXServicePort/RALSABEXServiceControl");
                    serviceController = (Interfaces.IMyControler)Activator.GetObject(typeof(Interfaces.IMyControler),"ipc://RALSABEXServicePort/RALSABEXServiceControl");
                }
                if (serviceController.DoFunction("get") == 1)
                {
                    System.Diagnostics.Process[] allProcs = System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                    if (allProcs.Length > 1)
                    {
                        for (int i = 0; i < allProcs.Length; i++)
                        {
                            if (allProcs[i].Id != System.Diagnostics.Process.GetCurrentProcess().Id)
                            {
                                try
                                {
                                    // 6000 polls of 10 ms each give about a 60-second wait per
                                    // process before giving up on it.
                                    for (int j = 0; j < 6000; j++)
                                    {
                                        if (serviceController.checkBusy() == false)
                                        {
                                            serviceController.ShellExec("taskkill", string.Format("/PID {0} /F", allProcs[i].Id));
                                            bResult = true;
                                            break;
                                        }
                                        Thread.Sleep(10);
                                    }
                                }
                                catch (Exception e)
                                {
                                    ErrorLog("TaskKill error!!!!!!");
                                    ErrorLog(e.Message);
                                }

                                if (bResult == true)
                                {
                                    ErrorLog(string.Format("Kill proc {0} by Service", allProcs[i].Id));
                                }else
                                {
                                    ErrorLog(string.Format("Kill proc {0} failure !!!!!!!", allProcs[i].Id));
                                }
                            }
                        }
                    }
                    else
                    {
                        bResult = true;
                    }
                }
            }
            else
            {
                bResult = true;
            }
            return bResult;
        }
        #endregion
        #endregion



        #region Windows Form Designer generated code

        /// <summary>
        /// Owns the tray icon and its context menu, so Dispose releases both.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_AgentID;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_DeviceName;
        private System.Windows.Forms.TextBox textBox_MQTTServer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_CloudServer;
        private System.Windows.Forms.Label label4;

        /// <summary>
        /// Disposes the designer-owned components, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {            
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed, minimized form with no taskbar entry, a tray icon whose menu has only
        /// Exit, and read-only text boxes. The constructor later overwrites the agent id, device
        /// name and hub host boxes; the cloud server box keeps its designer text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_AgentID = new System.Windows.Forms.TextBox();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_DeviceName = new System.Windows.Forms.TextBox();
            this.textBox_MQTTServer = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_CloudServer = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(49, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "RALSABEX Agent ID:";
            // 
            // textBox_AgentID
            // 
            this.textBox_AgentID.Enabled = false;
            this.textBox_AgentID.Location = new System.Drawing.Point(149, 19);
            this.textBox_AgentID.Name = "textBox_AgentID";
            this.textBox_AgentID.Size = new System.Drawing.Size(410, 25);
            this.textBox_AgentID.TabIndex = 1;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "RALSABEX Agent";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(103, 28);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(102, 24);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(49, 79);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 15);
            this.label2.TabIndex = 2;
            this.label2.Text = "Device Name:";
            // 
            // textBox_DeviceName
            // 
            this.textBox_DeviceName.Enabled = false;
            this.textBox_DeviceName.Location = new System.Drawing.Point(149, 76);
            this.textBox_DeviceName.Name = "textBox_DeviceName";
            this.textBox_DeviceName.Size = new System.Drawing.Size(410, 25);
            this.textBox_DeviceName.TabIndex = 3;
            this.textBox_DeviceName.Text = "demo_nb";
            // 
            // textBox_MQTTServer
            // 
            this.textBox_MQTTServer.Enabled = false;
            this.textBox_MQTTServer.Location = new System.Drawing.Point(149, 132);
            this.textBox_MQTTServer.Name = "textBox_MQTTServer";
            this.textBox_MQTTServer.Size = new System.Drawing.Size(410, 25);
            this.textBox_MQTTServer.TabIndex = 5;
            this.textBox_MQTTServer.Text = "iothub.example";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(49, 135);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(93, 15);
            this.label3.TabIndex = 4;
            this.label3.Text = "MQTT Server:";
            // 
            // textBox_CloudServer
            // 
            this.textBox_CloudServer.Enabled = false;
            this.textBox_CloudServer.Location = new System.Drawing.Point(149, 177);
            this.textBox_CloudServer.Name = "textBox_CloudServer";
            this.textBox_CloudServer.Size = new System.Drawing.Size(410, 25);
            this.textBox_CloudServer.TabIndex = 7;
            this.textBox_CloudServer.Text = "127.0.0.1";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(49, 180);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(86, 15);
            this.label4.TabIndex = 6;
            this.label4.Text = "Cloud Server:";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 228);
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.textBox_CloudServer);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox_MQTTServer);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_DeviceName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_AgentID);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.Text = "RALSABEX Agent";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1FormClosing);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
