/*
 * Serves the message2edge gRPC call, whose JSON request carries a function field that picks the
 * action. Registration hands a plugin a listen port and heartbeat interval, and heartbeats refresh
 * its timestamp. Status reports, plugin messages and raw IoT messages are wrapped or filled in and
 * sent on with Form1.SendIOTMessage. All state lives in Form1's static members, so every call
 * shares the plugin table, the allocated ports and the current subscription ID. Each reply is a
 * JSON string that echoes the function with a return_status.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GRPCEdgeServer;
using Grpc.Core;
using System.Windows.Forms;

namespace CalvoTia
{
    class gRPCImpl : gRPC.gRPCBase
    {
        /// <summary>
        /// Nothing is caught here: invalid JSON, a missing parameters object or a failing Form1
        /// call ends the RPC with an error status instead of a reply.
        /// </summary>
        public override Task<messageReply> message2edge(messageRequest request, ServerCallContext context)
        {
            dynamic obj = JsonConvert.DeserializeObject(request.Message);
            string strFunction = obj.function;
            string strJsonString = "";
            if (string.Compare(strFunction, "plugin_register") == 0)
            {
                int port;
                string strListenPort = "";
                string strHeartbeatInterval = "";
                string strSubID = "";
                string strPluginName = obj.parameters.plugin_name;
                
                // A plugin that is already known gets its stored port and interval back unchanged,
                // so registering again never allocates a second port.
                if (Form1.GetPluginData(strPluginName, ref strSubID, ref strListenPort, ref strHeartbeatInterval) == false)
                {
                    // A new plugin gets a free port from the dynamic range 49152–65535 and a 5000
                    // heartbeat interval. The port is recorded in listAllocatePorts and the plugin
                    // entry is written to the config file before the reply.
                    port = Form1.FindAvailablePort(49152, 65535);
                    strListenPort = Convert.ToString(port);
                    strHeartbeatInterval = "5000";
                    strSubID = Form1.strCurrSubscriptionID;
                    Form1.listAllocatePorts.Add(port);
                    Form1.AddPluginData(strPluginName, strSubID, strListenPort, strHeartbeatInterval, Form1.GetTimeStamp());

                    Form1.WritePluginConfigFile();

                    // The current subscription ID is replaced with a fixed value after use, so a
                    // second new plugin registers with that value unless strCurrSubscriptionID is
                    // set again in between.
                    Form1.strCurrSubscriptionID = "12345678abc";
                }
                
                // Braces are doubled for String.Format. For example, port 50000 gives
                // {"function":"plugin_register","returns":{"return_status":"ok","listen_port":"50000","heartbeat_interval":"5000"}}.
                strJsonString = @"{{""function"":""{0}"",""returns"":{{""return_status"":""ok"",""listen_port"":""{1}"",""heartbeat_interval"":""{2}""}}}}";
                strJsonString = String.Format(strJsonString, strFunction, strListenPort, strHeartbeatInterval);
            }
            else if (string.Compare(strFunction, "plugin_heartbeat") == 0)
            {
                string strPluginName = obj.parameters.plugin_name;
                long lTimeStamp = Form1.GetTimeStamp();
                // UpdateHeartbeat's result alone picks ok or failure.
                Boolean bReturn = Form1.UpdateHeartbeat(strPluginName, lTimeStamp);
                if (bReturn == true)
                {
                    strJsonString = @"{{""function"":""{0}"",""returns"":{{""return_status"":""ok""}}}}";
                    strJsonString = String.Format(strJsonString, strFunction);
                }
                else
                {
                    strJsonString = @"{{""function"":""{0}"",""returns"":{{""return_status"":""failure""}}}}";
                    strJsonString = String.Format(strJsonString, strFunction);
                }
            }
            else if (string.Compare(strFunction, "status_report") == 0)
            {
                // status_message is serialized back to JSON text and inserted unquoted as
                // status_code, so an object, number or string keeps its JSON form. The plugin's
                // stored subscription ID becomes command_id, with a fixed fallback for an
                // unregistered plugin.
                String strStatusMessage = JsonConvert.SerializeObject(obj.parameters.status_message);
                string strPluginName = obj.parameters.plugin_name;
                string strSubID = "";
                string strListenPort = "";
                string strHeartbeatInterval = "";
                if (Form1.GetPluginData(strPluginName, ref strSubID, ref strListenPort, ref strHeartbeatInterval) == false)
                {
                    strSubID = "12345678";
                }

                String strIOT = String.Format("{{\"device_id\":\"{0}\",\"message\":\"plugin_status_report_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"status_code\":{3}}}}}", Form1.strSerialNumber, Form1.GetTimeStamp(), strSubID, strStatusMessage);

                Form1.SendIOTMessage(strIOT);

                strJsonString = @"{{""function"":""{0}"",""returns"":{{""return_status"":""ok""}}}}";
                strJsonString = String.Format(strJsonString, strFunction);
            }
            else if (string.Compare(strFunction, "plugin_message") == 0)
            {
                // Same wrapping as status_report, with plugin_message placed raw under
                // plugin_messages.
                String strPluginMessage = JsonConvert.SerializeObject(obj.parameters.plugin_message);
                string strPluginName = obj.parameters.plugin_name;
                string strSubID = "";
                string strListenPort = "";
                string strHeartbeatInterval = "";
                if (Form1.GetPluginData(strPluginName, ref strSubID, ref strListenPort, ref strHeartbeatInterval) == false)
                {
                    strSubID = "12345678";
                }

                String strIOT = String.Format("{{\"device_id\":\"{0}\",\"message\":\"plugin_message_job\",\"timestamp\":\"{1}\",\"data\":{{\"command_id\":\"{2}\",\"plugin_messages\":{3}}}}}", Form1.strSerialNumber, Form1.GetTimeStamp(), strSubID, strPluginMessage);

                Form1.SendIOTMessage(strIOT);

                strJsonString = @"{{""function"":""{0}"",""returns"":{{""return_status"":""ok""}}}}";
                strJsonString = String.Format(strJsonString, strFunction);
            }
            else if (string.Compare(strFunction, "sendiotmessage") == 0)
            {                
                // Placeholders are replaced in the serialized JSON text, so #SERIALNUMBER,
                // #DATETIME (the current UTC time as yyyy/MM/dd HH:mm:ss) and #TIMESTAMP are
                // substituted wherever they appear, in keys as well as values.
                String strIOTMessage = JsonConvert.SerializeObject(obj.parameters.iotmessage).Replace("#SERIALNUMBER", Form1.strSerialNumber);
                String strLocalTime = String.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToUniversalTime());
                String strDateTime = strIOTMessage.Replace("#DATETIME", strLocalTime);
                Int64 timeStamp = Form1.GetTimeStamp();
                String strTimeStamp = String.Format("{0}", timeStamp);
                Form1.SendIOTMessage(strDateTime.Replace("#TIMESTAMP", strTimeStamp));
                strJsonString = @"{{""function"":""{0}"",""returns"":{{""return_status"":""ok""}}}}";
                strJsonString = String.Format(strJsonString, strFunction);
            }
            else
            {
                // An unrecognized function still gets a normal reply, with return_status unknow.
                strJsonString = @"{{""function"":""{0}"",""returns"":{{""return_status"":""unknow""}}}}";
                strJsonString = String.Format(strJsonString, strFunction);
            }
            return Task.FromResult(new messageReply { Message = strJsonString });
        }
    }
}
