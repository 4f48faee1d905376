/*
 * Updates a device serial number from the form: the typed value is checked, its first six
 * characters pick a tool executable, and a local gRPC periphery server is asked to run that tool
 * twice, first to write the number and then to dump it into getsn.txt. The dump is read back to
 * confirm the write, after which the number is saved under the system directory and a restart
 * helper is run. CallGRPCServer wraps each request in a fresh channel and reduces the JSON reply
 * to a pass or fail flag.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace CalvoTia
{
    public partial class Form1 : Form
    {
        private void button_Confirm_Click(object sender, EventArgs e)
        {
            string strSN = textBox_InputSN.Text;

            // The number is spliced unescaped into JSON strings further down, so a quote,
            // backslash or control character would break the request; for example, a value with a
            // space or only 17 characters is rejected here.
            if (strSN.Length == 18 && !strSN.Any(c => char.IsWhiteSpace(c) || char.IsControl(c) || c == '"' || c == '\\'))
            {
                string strToolName = "";
                // The six-character prefix selects the tool; an empty name afterwards means the
                // prefix is not recognised and the same input-rule error is shown.
                GetSNToolName(strSN.Substring(0, 6), ref strToolName);

                if (strToolName.Length > 0)
                {
                    string strGetExeInfoFilePath = String.Format("{0}\\getsn.txt", Directory.GetCurrentDirectory());
                    // Backslashes are doubled because these paths go inside JSON string literals,
                    // where a single backslash would start an escape sequence.
                    strGetExeInfoFilePath = strGetExeInfoFilePath.Replace("\\", "\\\\");
                    string strToolExeFilePath = String.Format("{0}\\{1}.exe", Directory.GetCurrentDirectory(), strToolName);
                    strToolExeFilePath = strToolExeFilePath.Replace("\\", "\\\\");
                    string strExeArgumentsSetInfo = String.Format("updatesn {0}", strSN);
                    string strExeArgumentsGetInfo = String.Format("getsn {0}", strGetExeInfoFilePath);

                    // Any previous dump is removed first, so the existence check below reflects
                    // only this run's getsn call; deleting a missing file does not throw.
                    File.Delete(strGetExeInfoFilePath);

                    string strReply = "";
                    string strRequestToolUpdateInfo = String.Format("{{\"utilities_file\":\"{0}\",\"utilities_argument\":\"{1}\"}}", strToolExeFilePath, strExeArgumentsSetInfo);
                    string strRequestToolGetInfo = String.Format("{{\"utilities_file\":\"{0}\",\"utilities_argument\":\"{1}\"}}", strToolExeFilePath, strExeArgumentsGetInfo);
                    string strRequestPeripheryMessage1 = String.Format("{{\"function\":\"run_process_file\",\"parameters\":{0}}}", strRequestToolUpdateInfo);
                    string strRequestPeripheryMessage2 = String.Format("{{\"function\":\"run_process_file\",\"parameters\":{0}}}", strRequestToolGetInfo);
                    // Order matters: updatesn must run before getsn so the dump shows the
                    // post-update value; both calls share strReply and their bool results are not
                    // checked, so success is judged only from the file.
                    CallGRPCServer("GRPCPeripheryServer", strRequestPeripheryMessage1, ref strReply);
                    CallGRPCServer("GRPCPeripheryServer", strRequestPeripheryMessage2, ref strReply);

                    if (File.Exists(strGetExeInfoFilePath))
                    {
                        String strGetFileInfo = File.ReadAllText(strGetExeInfoFilePath);

                        // A plain substring match: the update counts as successful if the 18
                        // characters appear anywhere in the dump.
                        if (strGetFileInfo.IndexOf(strSN) >= 0)
                        {
                            MessageBox.Show("The serial number was successfully updated");

                            string strTempPath = Environment.SystemDirectory + "\\tempfake.cfg";

                            File.Delete(strTempPath);
                            // The number is written after the old file is deleted, and the restart
                            // only runs if the new file exists.
                            File.WriteAllText(strTempPath, strSN);

                            if (File.Exists(strTempPath))
                            {
                                string strRestartExePath = String.Format("{0}\\RALSABEXRestart.exe", Directory.GetCurrentDirectory());
                                string strRestartCleanArgument = String.Format("clean_ora_config");
                                string strRestartAppArgument = String.Format("restart_ora_all");

                                // The clean step runs before the full restart.
                                RunProcess2(strRestartExePath, strRestartCleanArgument);
                                RunProcess2(strRestartExePath, strRestartAppArgument);
                            }
                            else
                            {
                                MessageBox.Show("Can't get serial number file");
                            }
                        }
                        else
                        {
                            MessageBox.Show("The serial number update failed");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Can't get serial number information");
                    }
                }
                else
                {
                    MessageBox.Show("The input name rules are incorrect");
                }
            }
            else
            {
                MessageBox.Show("The input name rules are incorrect");
            }
        }

        /// <summary>
        /// Only the names GRPCPeripheryServer (port 9009) and GRPCAlarmServer (port 8) are handled;
        /// any other name makes no call and returns false.
        /// </summary>
        private bool CallGRPCServer(string strServerName, String strData, ref String strReply)
        {
            bool bRtn = false;

            if (string.Compare(strServerName, "GRPCPeripheryServer") == 0)
            {
                Grpc.Core.Channel channel = new Grpc.Core.Channel("127.0.0.1:9009", Grpc.Core.ChannelCredentials.Insecure);
                try
                {
                    // Each call opens its own channel and shuts it down once the reply is handled.
                    GRPCPeripheryServer.gRPC.gRPCClient client = new GRPCPeripheryServer.gRPC.gRPCClient(channel);
                    GRPCPeripheryServer.messageReply reply = client.message2periphery(new GRPCPeripheryServer.messageRequest() { Message = strData });

                    dynamic jsondata = Newtonsoft.Json.JsonConvert.DeserializeObject(reply.Message);

                    // True only when returns.return_status is exactly "ok"; a reply missing these
                    // fields throws inside the dynamic access and is logged by the catch, also
                    // returning false.
                    if (string.Compare((string)jsondata.returns.return_status, "ok") == 0)
                    {
                        bRtn = true;
                    }
                    else
                    {
                        ErrorLog(String.Format("CallGRPCServer Error: return failure"));
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog(String.Format("CallGRPCServer Error:{0}", ex.Message));
                }
                finally
                {
                    // Waiting on shutdown in finally closes the channel even when the call or the
                    // JSON parsing throws.
                    channel.ShutdownAsync().Wait();
                }
            }
            else if (string.Compare(strServerName, "GRPCAlarmServer") == 0)
            {
                Grpc.Core.Channel channel = new Grpc.Core.Channel("127.0.0.1:9008", Grpc.Core.ChannelCredentials.Insecure);
                try
                {
                    GRPCAlarmServer.gRPC.gRPCClient client = new GRPCAlarmServer.gRPC.gRPCClient(channel);
                    GRPCAlarmServer.messageReply reply = client.message2alarm(new GRPCAlarmServer.messageRequest() { Message = strData });

                    dynamic jsondata = Newtonsoft.Json.JsonConvert.DeserializeObject(reply.Message);

                    if (string.Compare((string)jsondata.returns.return_status, "ok") == 0)
                    {
                        bRtn = true;
                    }
                    else
                    {
                        ErrorLog(String.Format("CallGRPCServer Error: return failure"));
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog(String.Format("CallGRPCServer Error:{0}", ex.Message));
                }
                finally
                {
                    channel.ShutdownAsync().Wait();
                }
            }

            return bRtn;
        }


        /// <summary>
        /// Designer-style cleanup: the components container is released only on explicit disposal,
        /// not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
