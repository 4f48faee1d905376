/*
 * Sends job results and IoT messages as JSON strings over a named-pipe client, and reads the
 * machine's serial number or hardware model by running a helper executable and parsing its JSON
 * output. The two send methods share the static _pipeClient, and they log failures rather than
 * throwing them. The hardware query lets a saved file in the system directory override the serial
 * number it reports. The remaining helpers check for administrator rights and for a config file.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PipesClientTest;
using Grpc.Core;

using Interfaces;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        public static void SendJobResult(string strJobID, string strJobCmd, string strResult, string strExecedDT, string strUpdateTable,string strRespond)
        {
            // This check sits outside the try block, so a null strRespond throws to the caller. An
            // empty one becomes an empty JSON object so that the message stays valid JSON.
            if((strRespond.Length == 0))
            {
                strRespond = "{}";
            }

            try
            {
                // strRespond is inserted raw as a JSON value, so it must already be valid JSON.
                // The other arguments are placed between quotes without escaping, so a quote or
                // backslash in them would break the message.
                string strMessage = string.Format("{{\"command\":\"jobresult\",\"command_id\":\"{0}\",\"do_command\":\"{1}\",\"command_status\":\"{2}\",\"datetime\":\"{3}\",\"update_table\":\"{4}\",\"respond\":{5}}}", strJobID, strJobCmd, strResult, strExecedDT, strUpdateTable,strRespond);
                string strRes = _pipeClient.SendAndGet(strMessage, "TaltaToPipe", 100);
                ErrorLog(string.Format("SendJobResult: {0} ,Get Retrun {1}", strJobCmd, strRes));
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString());
            }
        }

        public static void SendIOTMessage(string strMessage)
        {
            try
            {
                // strMessage is embedded unquoted as the value of iotmessage, so it must be a
                // valid JSON value.
                string pipeMessage = string.Format("{{\"command\":\"sendiotmessage\",\"iotmessage\":{0}}}", strMessage);

                string strRes = _pipeClient.SendAndGet(pipeMessage, "TaltaToPipe", 100);
                ErrorLog(string.Format("SendIOTMessage: Get Retrun {0}", strRes));
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString());
            }
        }

        public static bool IsAdministrator()
        {
            System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
            // The check uses the process token's Administrators membership. Under UAC, a
            // non-elevated process gets false.
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Performs the same check as IsAdministrator.
        /// </summary>
        public static bool IsAdministrator2()
        {
            System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        string queryDataFromOSQuery(string strDataName)
        {
            string strResult;
            string strOut = "";
            // The path is resolved against the current working directory, which may differ from
            // the executable's folder. If the file is missing, the method returns an empty string.
            string strApp = Directory.GetCurrentDirectory() + "\\org2.exe";
            if (File.Exists(strApp))
            {
                string strCmd = "";
                // Both supported names run the same query. Any other name leaves the arguments
                // empty and ends with an empty result.
                if (string.Compare(strDataName, "SerialNumber") == 0)
                {
                    strCmd = "--json \"select * from system_info\"";
                }
                else if (string.Compare(strDataName, "HardwareModel") == 0)
                {
                    strCmd = "--json \"select * from system_info\"";
                }

                try
                {
                    System.Diagnostics.Process p = new System.Diagnostics.Process()
                    {
                        StartInfo = new System.Diagnostics.ProcessStartInfo()
                        {
                            FileName = strApp,
                            Arguments = strCmd,
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            CreateNoWindow = true,
                        }
                    };

                    p.Start();
                    // Reading all output before waiting avoids a deadlock if the child fills the
                    // redirected pipe; shellProcessTimeout bounds the wait afterwards.
                    strResult = p.StandardOutput.ReadToEnd();
                    p.WaitForExit(shellProcessTimeout);
                    p.Close();
                }
                catch (Exception ex)
                {
                    ErrorLog("queryDataFromOSquery:query shell error");
                    ErrorLog(ex.Message);
                    strResult = "";
                }

                // Output of 10 characters or fewer is treated as no data.
                if (strResult.Count() > 10)
                {
                    // Stripping every bracket turns a one-row array into a single object, e.g.
                    // [{"hardware_serial":"AB 12"}] becomes {"hardware_serial":"AB 12"}, which
                    // parses to AB12 after the spaces are removed.
                    strResult = strResult.Replace("{[", "[").Replace("]}", "]").Replace("[", "").Replace("]", "");
                    if (string.Compare(strDataName, "SerialNumber") == 0)
                    {
                        dynamic objTMp = JsonConvert.DeserializeObject(strResult);
                        strOut = objTMp.hardware_serial;

                        // The ASCII round trip turns any non-ASCII character into '?'.
                        byte[] bytes = Encoding.ASCII.GetBytes(strOut);
                        strOut = Encoding.ASCII.GetString(bytes);
                        strOut = strOut.Replace(" ", "");

                        string strFakeIdfilpath = System.Environment.SystemDirectory + "\\tempfake.cfg";
                        // If tempfake.cfg matches the real serial, it is deleted and the real
                        // value is returned. Otherwise, its contents are returned in place of the
                        // serial.
                        if (File.Exists(strFakeIdfilpath))
                        {
                            ErrorLog(string.Format("It's Fake ID"));
                            string strSavedFakeId = File.ReadAllText(strFakeIdfilpath);
                            if (string.Compare(strSavedFakeId, strOut) == 0)
                            {
                                ErrorLog(string.Format("Clean Fake ID"));
                                File.Delete(strFakeIdfilpath);
                            }
                            else
                            {
                                strOut = strSavedFakeId;
                            }
                        }

                    }
                    else if (string.Compare(strDataName, "HardwareModel") == 0)
                    {
                        dynamic objTMp = JsonConvert.DeserializeObject(strResult);
                        strOut = objTMp.hardware_model;

                        byte[] bytes = Encoding.ASCII.GetBytes(strOut);
                        strOut = Encoding.ASCII.GetString(bytes);
                        strOut = strOut.Replace(" ", "");
                    }
                }

            }

            return strOut;
        }

        private bool IsExistRALSABEXConfigFile()
        {
            bool bFlag = false;
            // The method returns true only when fecedge.cfg exists in the Windows system
            // directory.
            string strCfgFilePath = System.Environment.SystemDirectory + "\\fecedge.cfg";
            if (File.Exists(strCfgFilePath))
            {
                bFlag = true;
            }
            return bFlag;
        }

    }

}
