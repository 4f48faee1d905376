/*
 * Picks the next job to run from the loaded job list and pulls a short message out of error text.
 * CheckDoJobQueue stores the first due job in currJob and reports whether one was found.
 * ParserErrorMessage returns bracketed text from a message.
 */
using System;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using RALSABEXCommon;
using Interfaces;
using Newtonsoft.Json;
using System.Runtime.Remoting;
using CalvoTia;
using System.Web;
using Grpc.Core;
using GRPCPeripheryServer;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        private bool CheckDoJobQueue()
        {
            bool ret = false;
            // Loops over JobData.count entries, so JobData.data must hold at least that many.
            int nCount = Convert.ToInt32(JobData.count.ToString());

            for (int i = 0; i < nCount; i++)
            {
                string schedule_time = JobData.data[i].parameters.schedule_time;

                // A job with no schedule time is due at once, so it wins if nothing earlier in the
                // list was due.
                if (String.IsNullOrEmpty(schedule_time))
                {
                    currJob = JobData.data[i];
                    ret = true;
                    break;
                }
                // A schedule text that is not a date is never due; parsed in local time to match
                // DateTime.Now.
                DateTime dtSchedule;
                // A time equal to now counts as due.
                if (DateTime.TryParse(schedule_time, out dtSchedule) && (DateTime.Now - dtSchedule).TotalSeconds >= 0)
                {
                    currJob = JobData.data[i];
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        private string ParserErrorMessage(string strErrorMessage)
        {
            string ret = "";

            // Matches brackets with no nested brackets inside and captures the text between them.
            string strPattern = "\\[([^\\[\\]]+)\\]";
            MatchCollection matches = Regex.Matches(strErrorMessage, strPattern);
            foreach (Match match in matches)
            {
                // Each match overwrites the last, so "a [x] b [y]" yields "y", and no brackets
                // yields "".
                ret = match.Groups[1].Value;
            }

            return ret;
        }
    }
}
