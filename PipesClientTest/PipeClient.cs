/*
 * Sends a UTF-8 request over a local named pipe and reads back one reply. Send raises PipeMessage
 * from the write callback, while SendAndGet blocks the caller until its callback stores the reply.
 * Both connect synchronously and start an asynchronous write. Each callback then finishes the
 * write, reads at most 4096 bytes and closes the stream. strSend, strReturn and waitHandle are
 * instance fields shared between a call and its callback.
 */
using System;
using System.Text;
using System.IO.Pipes;
using System.Threading;

namespace PipesClientTest
{
    class PipeClient
    {
        public event DelegateMessageClient PipeMessage;


        /// <summary>
        /// Request text kept so the Send callback can pass it to PipeMessage alongside the reply.
        /// </summary>
        private string strSend;
        private string strReturn;
        private ManualResetEvent waitHandle;
        /// <summary>
        /// Returns true once the pipe is connected and the write has started; the reply arrives
        /// later through PipeMessage, and a connect timeout returns false.
        /// </summary>
        public bool Send(string SendStr, string PipeName, int TimeOut=1000)
        {
            bool bWork = false;
            NamedPipeClientStream npc = new NamedPipeClientStream(@".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                npc.Connect(TimeOut);
                //將命令字串轉成byte後送出去
                strSend = SendStr;
                byte[] bSend = Encoding.UTF8.GetBytes(SendStr);

                npc.BeginWrite(bSend, 0, bSend.Length, new AsyncCallback(AsyncSend), npc);
                bWork=true;

            }
            catch (TimeoutException er)
            {
                npc.Dispose();
            }
            return bWork;
        }

        //第一個非同步的儲存函式
        private void AsyncSend(IAsyncResult iar)
        {
            NamedPipeClientStream st = (NamedPipeClientStream)iar.AsyncState;
            try
            {
                st.EndWrite(iar);
                st.Flush();
                byte[] rBuffer = new byte[4096];
                // A single Read takes at most 4096 bytes, so only that much of the reply is
                // decoded; for a 5-byte reply k is 5 and GetString decodes just those bytes.
                int k = st.Read(rBuffer, 0, 4096);

                string strReply = Encoding.UTF8.GetString(rBuffer, 0, k);

                //利用事件回傳回應值
                PipeMessage(strSend, strReply);
            }
            catch (Exception er)
            {
               
            }
            finally
            {
                //關閉串流
                st.Close();
                st.Dispose();
            }
        }

        public string SendAndGet(string SendStr, string PipeName, int TimeOut = 1000)
        {
            strReturn = "";
            NamedPipeClientStream npc = new NamedPipeClientStream(@".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                npc.Connect(TimeOut);
                //將命令字串轉成byte後送出去
                strSend = SendStr;
                byte[] bSend = Encoding.UTF8.GetBytes(SendStr);

                waitHandle = new ManualResetEvent(false);
                npc.BeginWrite(bSend, 0, bSend.Length, new AsyncCallback(AsyncSendAndGet), npc);
                // Waits at most 2000 ms whatever TimeOut is; if the callback has not stored a
                // reply by then, the empty string set at the start is returned.
                waitHandle.WaitOne(2000);

            }
            catch (TimeoutException er)
            {
                npc.Dispose();
            }
            return strReturn;
        }

        private void AsyncSendAndGet(IAsyncResult iar)
        {
            NamedPipeClientStream st = (NamedPipeClientStream)iar.AsyncState;
            try
            {
                st.EndWrite(iar);
                st.Flush();
                byte[] rBuffer = new byte[4096];
                int k=st.Read(rBuffer, 0, 4096);

                string strReply = Encoding.UTF8.GetString(rBuffer, 0, k);

                strReturn = strReply;
                waitHandle.Set();
            }
            catch (Exception er)
            {

            }
            finally
            {
                //關閉串流
                st.Close();
                st.Dispose();
            }
        }
    }
}
