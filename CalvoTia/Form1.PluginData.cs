/*
 * Keeps the plugin registry in PluginData, whose count is stored as a string and parsed before
 * each scan. Updates and deletions act on the first entry whose name matches exactly, and
 * WritePluginConfigFile saves the whole registry as JSON.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Grpc.Core;

namespace CalvoTia
{
    public partial class Form1 : Form
    {

        

        
        public static bool UpdateHeartbeat(string plugin_name,Int64 update_timestamp)
        {
            bool result = false;

            // The loop runs to count rather than the list length, so count must equal the number
            // of entries.
            var count = Convert.ToInt32(Convert.ToString(PluginData.count));

            for (var i = 0; i < count; ++i)
            {
                if (string.Compare(Convert.ToString(PluginData.data[i].plugin_name), plugin_name) == 0)
                {
                    // Only the first match is updated; with no match, or count "0", the result
                    // stays false.
                    PluginData.data[i].update_timestamp = update_timestamp;
                    result = true;
                    break;
                }
            }

            return result;
        }



        public static bool DeletePluginData(string plugin_name)
        {
            bool result = false;

            var count = Convert.ToInt32(Convert.ToString(PluginData.count));

            for (var i = 0; i < count; ++i)
            {
                if (string.Compare(Convert.ToString(PluginData.data[i].plugin_name), plugin_name) == 0)
                {
                    PluginData.data.RemoveAt(i);
                    // Count is decremented and stored back as a string to stay in step with data.
                    PluginData.count = Convert.ToString(--count);
                    result = true;
                    break;
                }
            }

            return result;
        }



        public static bool WritePluginConfigFile()
        {
            bool result = false;
            string path = Environment.SystemDirectory + "\\fecplugin.cfg";

            try
            {
                string jsonStr = JsonConvert.SerializeObject(PluginData);

                // Replaces any existing fecplugin.cfg in the system directory.
                File.WriteAllText(path, jsonStr);
                result = true;
            }
            catch (Exception e)
            {
                // Serialization or I/O failures are logged and return false rather than throwing.
                ErrorLog("WritePluginConfigFile error!!!!!!");
                ErrorLog(e.Message);
            }

            return result;
        }

    }
}
