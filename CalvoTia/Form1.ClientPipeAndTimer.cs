/*
 * Connects the form to a named-pipe client and a remoting IPC service, and drives periodic work
 * from a timer. Pipe messages reach a handler that re-enters itself on the UI thread. IPC setup
 * builds a proxy once and sets a flag after a version query answers. The timer handler pauses the
 * timer while it dispatches on InitState.
 */
using Google.Protobuf;
using System;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using System.Web;
using System.IO.Pipes;
using Grpc.Core;
using GRPCAlarmServer;
using GRPCEdgeServer;
using GRPCPeripheryServer;
using Newtonsoft.Json;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using Google.Protobuf.WellKnownTypes;

namespace CalvoTia
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region Client Pipe

        public void InitClientNamePipe()
        {
            _pipeClient = new PipesClientTest.PipeClient();
            _pipeClient.PipeMessage += new PipesClientTest.DelegateMessageClient(ClientPipesMessageHandler);
        }

        public void DeInitClientNamePipe()
        {
            // Removing a new delegate instance still works because delegate equality compares
            // target and method, so this detaches the handler added in InitClientNamePipe.
            _pipeClient.PipeMessage -= new PipesClientTest.DelegateMessageClient(ClientPipesMessageHandler);
            _pipeClient = null;
        }
        private string ClientPipesMessageHandler(string command, string message)
        {
            string retVal = "";
            try
            {

                // When raised from a non-UI thread, the call is replayed synchronously on the
                // form's thread; that replay sees InvokeRequired false and falls through.
                if (this.InvokeRequired)
                {
                    this.Invoke(new ClientMessageDelegate(this.ClientPipesMessageHandler), command, message);
                }
            }
            catch (Exception ex)
            {
                ErrorLog(ex.ToString());
            }

            // The value returned by Invoke is discarded, so callers get the empty string on every
            // path.
            return retVal;
        }
        #endregion
        #region RALSABEX Service IPC
        public void InitRALSABEXServiceIPC()
        {
            if (RALSABEXServiceController == null)
            {
                try
                {
                    ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                    RemotingConfiguration.RegisterWellKnownClientType(
                        typeof(Interfaces.IMyControler),
                        "ipc://RALSABEXServicePort/RALSABEXServiceControl");

                    RALSABEXServiceController =
                    (Interfaces.IMyControler)Activator.GetObject(
                                   typeof(Interfaces.IMyControler),
                                   "ipc://RALSABEXServicePort/RALSABEXServiceControl");

                    // Activator.GetObject only builds a proxy; this call is the first to reach the
                    // service, so a connection failure surfaces here and the flag stays unset.
                    string strServiceVersion = RALSABEXServiceController.GetData("version");
                    ErrorLog(string.Format("RALSABEXServiceIPC version = {0}", strServiceVersion));
                    bRALSABEXServiceIPCOK = true;
                }
                catch (Exception ex)
                {
                    ErrorLog(ex.ToString());
                    // Returning here leaves bRALSABEXServiceIPCOK unchanged after a failure.
                    return;
                }
            }
        }
        #endregion

        #region Timer
        private void _TimersTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first keeps elapsed events from overlapping while a job-queue pass runs;
            // the timer restarts after the switch.
            _TimersTimer.Stop();
            switch (InitState)
            {
                case 0:
                    break;
                case 1:
                    // Only state 1 does work, and only when CheckDoJobQueue reports something to
                    // run.
                    if (CheckDoJobQueue())
                    {
                        ExecJobQueueAsync();
                    }
                    break;
                case 9:
                    ErrorLog("InitState 9 !!!!!!");
                    break;
                default:
                    break;

            }
            _TimersTimer.Start();
        }

        #endregion
    }
}
