using System.Windows.Forms;
using System.IO.Pipes;

namespace PipesServerTest
{
    /// <summary>
    /// Takes only the reply and returns a string.
    /// </summary>
    public delegate string DelegateMessageServer(string Reply);
}
