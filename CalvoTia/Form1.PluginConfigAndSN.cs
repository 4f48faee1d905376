/*
 * Loads a JSON plugin config from the system directory into PluginData and collects each entry's
 * listen_port into listAllocatePorts. FindAvailablePort then treats those ports as taken, together
 * with active TCP listeners and connections, so GetPluginConfigFile needs to have filled that list
 * first. A second JSON file, sn.cfg, is read into SNConfigData (or InitSNConfigData sets an empty
 * shape) so that GetSNToolName can map a serial string to a tool name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Net;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns true only when the file exists and both the parse and the port list succeed; any
        /// exception is logged and yields false.
        /// </summary>
        private static bool GetPluginConfigFile()
        {
            bool retVal = false;
            string file = System.Environment.SystemDirectory + "\\fecplugin.cfg";
            if (File.Exists(file))
            {
                try
                {
                    PluginData = JsonConvert.DeserializeObject(File.ReadAllText(file));
                    listAllocatePorts = new List<int>();
                    // The loop is bounded by the count field rather than the data array length,
                    // and count is parsed from its string form, so both "3" and 3 work; a count
                    // larger than the data array throws into the catch.
                    for (int i = 0; i < Convert.ToInt32(PluginData.count.ToString()); i++)
                    {
                        listAllocatePorts.Add(Convert.ToInt32(PluginData.data[i].listen_port.ToString()));
                    }
                    retVal = true;
                } 
                catch (Exception e)
                {
                    ErrorLog("GetPluginConfigFile error!!!!!!");
                    ErrorLog(e.Message);
                }
            }
            return retVal;
        }

        //查询当前可用的port
        public static int FindAvailablePort(int startPort, int endPort)
        {
            int result = -1;
            // Declared outside the loop so its final value tells whether a free port was found.
            int i = 0;
            // A reversed range skips the scan entirely and returns -1.
            if (endPort >= startPort)
            {
                // The listener and connection lists are one snapshot, so ports opened during the
                // scan are not seen.
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] listener = properties.GetActiveTcpListeners();
                TcpConnectionInformation[] info = properties.GetActiveTcpConnections();

                for (i = startPort; i <= endPort; i++)
                {
                    bool bInuse = false;

                    //check internal ports used by desktop management first
                    for (int id = 0; id < listAllocatePorts.Count; id++)
                    {
                        if (i == listAllocatePorts[id])
                        {
                            bInuse = true;
                            break;
                        }
                    }
                    if (!bInuse)
                    {
                        //check TCP listening service ports
                        foreach (IPEndPoint o in listener)
                        {
                            if (i == o.Port)
                            {
                                bInuse = true;
                                break;
                            }
                        }
                        if (!bInuse)
                        {
                            //check TCP connection ports
                            foreach (TcpConnectionInformation o in info)
                            {
                                // Ports used as the local side of outgoing connections also count
                                // as busy.
                                if (i == o.LocalEndPoint.Port)
                                {
                                    bInuse = true;
                                    break;
                                }
                            }
                            if (!bInuse)
                            {
                                break;
                            }
                        }
                    }
                }
                // If every port is busy the loop ends with i one past endPort, e.g. range 5000 to
                // 5002 ends at 5003, giving -1.
                if (i <= endPort)
                {
                    result = i;
                }
            }

            return result;
        }

        public static long GetTimeStamp()
        {
            // Subtracting from UtcNow gives milliseconds since the Unix epoch, rounded to a whole
            // number by Convert.ToInt64.
            DateTime ts1 = new DateTime(1970, 1, 1);
            return Convert.ToInt64(DateTime.UtcNow.Subtract(ts1).TotalMilliseconds);
        }

        private void pictureBox_DCD_Click(object sender, EventArgs e)
        {
            panel_DCD.Visible = true;
        }

        private void button_Skip_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
            this.pictureBox_Online.Visible = false;
            this.pictureBox_Offline.Visible = false;
            this.pictureBox_Warning.Visible = false;
            this.Visible = false;
            // The flag is set before ShowForm runs.
            bSkipLicenseAgree = true;
            ShowForm();
        }

        public void InitSNConfigData()
        {
            // count is "0", so GetSNToolName's loop runs zero times and finds nothing.
            SNConfigData = JsonConvert.DeserializeObject("{\"count\":\"0\",\"data\":[]}");
        }

        public bool LoadSNConfigFile()
        {
            bool retVal = false;

            // Resolved against the current working directory, which may differ from the
            // executable's folder.
            string file = Directory.GetCurrentDirectory() + "\\sn.cfg";
            if (File.Exists(file))
            {
                try
                {
                    SNConfigData = JsonConvert.DeserializeObject(File.ReadAllText(file));
                    retVal = true;
                }
                catch (Exception e)
                {
                    ErrorLog("LoadSNConfigFile error!!!!!!");
                    ErrorLog(e.Message);
                }
            }
            return retVal;
        }

        public bool GetSNToolName(string strSN, ref string strTool)
        {
            bool retVal = false;

            // Returns on the first match using a case-sensitive, culture-sensitive compare;
            // strTool stays unchanged when nothing matches.
            for (int i = 0; i < Convert.ToInt32(SNConfigData.count.ToString()); i++)
            {
                if (String.Compare(SNConfigData.data[i].SN.ToString(), strSN) == 0)
                {
                    retVal = true;
                    strTool = SNConfigData.data[i].Tool.ToString();
                    break;
                }
            }
            return retVal;
        }
    }
}
