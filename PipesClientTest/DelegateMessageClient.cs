/*
 * Callback signature taking a command and a reply, returning a string.
 */
using System.Windows.Forms;
using System.IO.Pipes;

namespace PipesClientTest
{
    public delegate string DelegateMessageClient(string Cmd, string Reply);
}
