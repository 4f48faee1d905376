/*
 * Keeps the dynamic AlarmData object in step with a JSON file, zendalia.cfg, in the system
 * directory. GetAlarmConfigFile replaces AlarmData with the parsed file, and WriteAlarmConfigFile
 * serializes it back. ResetAlarmData changes one alarm only in memory, so a write must follow for
 * the reset to persist. Both file methods set bGotConfigFile on success and log errors rather than
 * throw.
 */
using Grpc.Core;
using GRPCAlarmServer;
using GRPCEdgeServer;
using System;
using System.IO;

using System.Net.Sockets;
using System.Net.NetworkInformation;
using Newtonsoft.Json;






namespace ZendaLia
{
    partial class Program
    {
        public static bool ResetAlarmData(dynamic alarm)
        {
            bool bResult = false;

            string strCommandID = alarm.command_id.ToString();
            // The loop bound comes from AlarmData.count, so it must not exceed the number of
            // entries in data.
            int nCount = Convert.ToInt32(AlarmData.count.ToString());
            for (int i = 0; i < nCount; i++)
            {
                // Only the first entry whose command_id text matches is reset; later duplicates
                // stay as they were.
                if (string.Compare(AlarmData.data[i].command_id.ToString(), strCommandID) == 0)
                {
                    AlarmData.data[i].parameters.repeat_times = 0;
                    AlarmData.data[i].parameters.triggered = false;
                    bResult = true;
                    break;
                }
            }

            // False when no id matches or count is zero.
            return bResult;
        }




        public static bool WriteAlarmConfigFile()
        {
            bool bResult = false;
            string cfg_filename = Environment.SystemDirectory + "\\" + "zendalia.cfg";
            try
            {

                string output = JsonConvert.SerializeObject(AlarmData);
                System.IO.File.WriteAllText(cfg_filename, output);
                bGotConfigFile = true;
                bResult = true;
            }
            catch (Exception ex)
            {
                ErrorLog("WriteParingConfigFile error!!!!!!");
                ErrorLog(ex.Message);

            }

            return bResult;
        }

        private static bool GetAlarmConfigFile()
        {
            bool bResult = false;
            string cfg_filename = Environment.SystemDirectory + "\\" + "zendalia.cfg";

            if (System.IO.File.Exists(cfg_filename))
            {
                try
                {
                    // On a read or parse error AlarmData keeps its previous value; a missing file
                    // returns false without logging.
                    AlarmData = JsonConvert.DeserializeObject(System.IO.File.ReadAllText(cfg_filename));
                    bGotConfigFile = true;
                    bResult = true;
                }
                catch (Exception ex)
                {
                    ErrorLog("GetAlarmConfigFile error!!!!!!");
                    ErrorLog(ex.Message);
                }



            }

            return bResult;
        }




    }
}
