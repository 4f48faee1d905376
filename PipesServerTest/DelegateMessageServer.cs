using System.Windows.Forms;
using System.IO.Pipes;

namespace PipesServerTest
{
    /// <summary>
    /// Takes the message a client sent and returns the reply.
    /// </summary>
    public delegate string DelegateMessageServer(string Message);
}
