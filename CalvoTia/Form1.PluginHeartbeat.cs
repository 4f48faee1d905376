/*
 * Each timer tick compares every plugin's last heartbeat timestamp against a shared interval and
 * flips the plugin's heartbeat_state between "start" and "stop". A JSON message reporting the new
 * state is sent only when the state actually changes. The plugin table, serial number and interval
 * are shared form state.
 */
using System;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Timers;
using RALSABEXCommon;
using Newtonsoft.Json;
using GRPCEdgeServer;
using GRPCPluginServer;

namespace CalvoTia
{
    public partial class Form1 : Form
    {

        private System.Timers.Timer _PluginHeartBeatTimer = new System.Timers.Timer();
        private void _PluginHeartBeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (bTimerEntryDebugMessage == true)
                Log(LogLevel.INFO, "Form1", "_PluginHeartBeatTimer_Elapsed", 0, "entry");

            // The timer stays stopped while the table is scanned, so a slow pass cannot overlap
            // the next tick.
            _PluginHeartBeatTimer.Stop();
            // Taken once per pass, so every plugin is judged against the same moment and all
            // messages carry the same timestamp.
            long currentEpochTime = GetTimeStamp();

            int count = Convert.ToInt32(PluginData.count.ToString());
            for (int i = 0; i < count; i++)
            {
                bool bNeedSend = false;
                bool bRequestStart = false;
                string plugin_name;
                string status;
                string subscription_id;
                long last_timestamp;


                plugin_name = PluginData.data[i].plugin_name.ToString();
                status = PluginData.data[i].heartbeat_state.ToString() ;
                subscription_id = PluginData.data[i].subscription_id.ToString();
                last_timestamp = PluginData.data[i].update_timestamp;


                // 마지막 하트비트 메시지에서 인터벌 주기가 지난 경우
                if (currentEpochTime - last_timestamp > PluginHeartBeatTimer_interval)
                {
                    // The age must be strictly greater than the interval. With interval 30 and
                    // last update 100, a time of 140 gives 40 and marks the plugin "stop", while
                    // 130 gives exactly 30 and keeps it alive.
                    if (string.Compare(status, "stop") != 0)
                    {
                        PluginData.data[i].heartbeat_state = "stop";
                        bRequestStart = false;
                        bNeedSend = true;
                    }
                }

                else
                {
                    // Any state other than "start", including an initial one, counts as a change
                    // and triggers a true heartbeat.
                    if (string.Compare(status, "start") != 0)
                    {
                        PluginData.data[i].heartbeat_state = "start";
                        bRequestStart = true;
                        bNeedSend = true;
                    }
                }

                if (bNeedSend == true)
                {
                    string strGetCommandID = "";
                    string strListenPort = "";
                    string strHeartbeatInterval = "";

                    // If the lookup fails, a fixed command id is used instead. The port and
                    // interval values are not used here.
                    if( !GetPluginData(plugin_name, ref strGetCommandID, ref strListenPort, ref  strHeartbeatInterval))
                    {
                        strGetCommandID = "12345678";
                    }

                    string jsonString = "";

                    if (bRequestStart)
                    {
                        // Doubled braces escape the literal JSON braces in the format string, and
                        // the timestamp is sent quoted as a string.
                        jsonString = String.Format(
                            "{{\"device_id\":\"{0}\",\"message\":\"plugin_heartbeat_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"heartbeat\":true}}}}", strSerialNumber, currentEpochTime, strGetCommandID);
                    }
                    else
                    {
                        jsonString = String.Format(
                           "{{\"device_id\":\"{0}\",\"message\":\"plugin_heartbeat_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"heartbeat\":false}}}}", strSerialNumber, currentEpochTime, strGetCommandID);
                    }

                    SendIOTMessage(jsonString);
                }

            }
            _PluginHeartBeatTimer.Start();

            if (bTimerEntryDebugMessage == true)
                Log(LogLevel.INFO, "Form1", "_PluginHeartBeatTimer_Elapsed", 0, "exit");

        }

    }
}
