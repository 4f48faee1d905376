/*
 * Runs a named-pipe server that answers each connection with one request and one reply. The
 * request is UTF-8 decoded and handed to the PipeMessage handler, and the string it returns is
 * written back. Listen creates the first instance and starts an asynchronous wait. Each connection
 * callback serves its client, then creates and arms the next instance before closing the current
 * one, so listening continues as a chain of callbacks. _pipeName, set by Listen, is reused for
 * every new instance.
 */
using System;
using System.Text;
using System.IO.Pipes;
using System.Security.AccessControl;

namespace PipesServerTest
{
    class PipeServer
    {
        //管道名稱
        private string _pipeName;

        //The pipe ACL and WaitForPipeDrain work only on Windows (Mono throws on both); under Mono the next
        //instance is made before the last one closes, so the instance count is not limited there
        private static readonly bool bWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        public event DelegateMessageServer PipeMessage;

        //建構一個管道實例 (with its ACL on Windows)
        private NamedPipeServerStream NewPipeServer()
        {
            // The world SID is translated to an account name so the read/write rule below can be
            // built from that name string.
            System.Security.Principal.NTAccount sidEveryone = (System.Security.Principal.NTAccount)(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null).Translate(typeof(System.Security.Principal.NTAccount)));
            PipeSecurity ps = new PipeSecurity();
            if (bWindows)
            {
                PipeAccessRule par = new PipeAccessRule(sidEveryone.ToString(), PipeAccessRights.ReadWrite | PipeAccessRights.Synchronize, AccessControlType.Allow);
                ps.AddAccessRule(par);
                ps.AddAccessRule(new PipeAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));
                // On Windows at most two instances may exist at once, which covers the one being
                // closed and the next one waiting.
                return new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 2, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 4096, 4096, ps);
            }
            return new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 4096, 4096);
        }

        //等待連線(管道名稱)
        public void Listen(string PipeName)
        {
            try
            {
                this._pipeName = PipeName;

                //建構通道
                NamedPipeServerStream pipeServer = NewPipeServer();
            

                //開始監聽
                pipeServer.BeginWaitForConnection(new AsyncCallback(WaitForConnectionCallBack), pipeServer);
            }
            catch (Exception er)
            {
                // A failure to create or arm the first instance is swallowed, leaving nothing
                // listening.
                return;
            }
        }

       
        //一接到通訊請求後的回呼
        private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            NamedPipeServerStream pipeServer = (NamedPipeServerStream)iar.AsyncState;
            try
            {   
                //線接中...
              pipeServer.EndWaitForConnection(iar);
              
              byte[] buffer = new byte[4096];
              //唸入
              int nRead = pipeServer.Read(buffer, 0, 4096);
              // Only nRead bytes are decoded, so a request longer than 4096 bytes is cut at that
              // point and an empty read gives an empty request.
              string strRequest = Encoding.UTF8.GetString(buffer, 0, nRead);

                // The handler runs on the callback thread and its reply is what gets written back;
                // a null reply becomes an empty write.
                string strReply = PipeMessage(strRequest);

                //回傳
                byte[] buffer2 = Encoding.UTF8.GetBytes(strReply ?? "");
                pipeServer.Write(buffer2, 0, buffer2.Length);
                pipeServer.Flush();
                //等候客戶端讀取完畢
                if (bWindows)
                    pipeServer.WaitForPipeDrain();
            }
            catch (Exception er)
            {
                //a failed exchange (the client went away) still goes on to the next connection
            }

            try
            {
                //--------------------------開始等待下一次連線 (before this one closes: under Mono the pipe's socket goes with its last instance)
                NamedPipeServerStream pipeServer2 = NewPipeServer();
                pipeServer2.BeginWaitForConnection(new AsyncCallback(WaitForConnectionCallBack), pipeServer2);
            }
            catch (Exception er)
            {
                return;
            }
            finally
            {
              // Runs even if the next instance could not be made, so the connection just served is
              // closed in every case.
              pipeServer.Close();
            }
        }


    }
}
