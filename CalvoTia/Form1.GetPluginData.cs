/*
 * Looks up a plugin by exact name in the PluginData table and, on a match, copies that entry's
 * subscription id, listen port and heartbeat interval as strings into the ref arguments, returning
 * true.
 */
using System;
using System.Net.Sockets;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Grpc.Core;
using RALSABEXCommon;
using Interfaces;
using GRPCPluginServer;

namespace CalvoTia
{
    public partial class Form1 : Form
    {

        public static bool GetPluginData(string plugin_name, ref string subscription_id, ref string listen_port, ref string heartbeat_interval)
        {
            bool result = false;
            // The count is converted through its text, so Convert.ToInt32 throws if that text is
            // not an integer.
            int count = Convert.ToInt32(PluginData.count.ToString());
            for (int i = 0; i < count; i++)
            { 
                // The comparison is case-sensitive and uses the current culture; the break below
                // makes the first matching entry win over any later duplicates.
                if(string.Compare(PluginData.data[i].plugin_name.ToString(), plugin_name) == 0)
                {
                    // The ref arguments are only written on a match, so callers keep their own
                    // values when false is returned.
                    subscription_id = PluginData.data[i].subscription_id.ToString();
                    listen_port = PluginData.data[i].listen_port.ToString();
                    heartbeat_interval = PluginData.data[i].heartbeat_interval.ToString();
                    result = true;
                    break;
                }
            }

            return result;
        }

    }
}
