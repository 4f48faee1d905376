using Interfaces;
using System;
using System.Net;
using System.Runtime.Remoting;
using System.Windows.Forms;
using RALSABEXCommon;
using System.Diagnostics;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so shared by every Form1 instance: false turns ErrorLog off.
        /// </summary>
        private static bool bErrorToLogFile = true;
        /// <summary>
        /// True under the system account or an administrator; ErrorLog then writes error_log_manager_sys.txt.
        /// </summary>
        private static bool bLaunchBySystemAccount = false;

        /// <summary>
        /// Starts empty rather than null, so string comparisons and concatenation work before any
        /// plugin deploy sets it.
        /// </summary>
        public static String strCurrSubscriptionID = "";
        /// <summary>
        /// Static and starts empty, so output from a started process can be appended without a null
        /// check.
        /// </summary>
        public static String strProcessAsyncOutput = "";
    }
}
