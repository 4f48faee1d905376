using System;
using System.Windows.Forms;

namespace TaltaTo
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Form1 form = new Form1();
            // The constructor closes (and disposes) the form when the account check refuses it
            if (!form.IsDisposed)
                Application.Run(form);
        }
    }
}
