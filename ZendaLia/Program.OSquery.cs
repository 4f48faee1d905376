/*
 * Runs an external query executable with a JSON select statement, captures its standard output and
 * deserializes it for the hardware monitor tables (cpu, ram, hdd). GetRealTimeData maps a table
 * name to command arguments. queryDataFromOSquery launches the process and accepts output longer
 * than ten characters, sending output that fails JSON parsing through a regex rewrite first. The
 * shared InitState field is set to 0 when a real-time query starts and to 1 when it ends. A helper
 * also returns the current Unix time in seconds as a string.
 */
using Grpc.Core;
using ZendaLia;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.Linq;


namespace ZendaLia {
    internal partial class Program {
        /* ----------------------------------------------------------- */
        /*  檢查字串是否為JSON格式(Method 2 - Beter)                  */
        /*  string strInput : 原始字串                                 */
        /* ----------------------------------------------------------- */
        private static bool IsValidJson(string strInput) {
            // Trimming first lets surrounding whitespace or a trailing newline from process output
            // pass the bracket checks.
            strInput = strInput.Trim();
            // The bracket check is a cheap pre-filter, so only strings shaped like an object or an
            // array reach the parser.
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]")))  //For array
            {
                try {
                    JToken.Parse(strInput);
                    return true;
                }
                catch (JsonReaderException jex) {
                    // Parse failures are printed to the console and reported as false rather than
                    // thrown to the caller.
                    Console.WriteLine(jex.Message);
                    return false;
                }
                catch (Exception ex) //some other exception
                {
                    Console.WriteLine(ex.ToString());
                    return false;
                }
            }
            else {
                return false;
            }
        }
        /* ----------------------------------------------------------- */
        /*  JSON字串格式修正，從Query出來的JSON格式遺失關鍵逗號       */
        /*  string jsonInput : 原始字串                                */
        /* ----------------------------------------------------------- */
        private static void JsonRegexFix(ref string jsonInput) {
            try {
                /* The regex pattern that can fix if json lines is bad. */
                string jsonRegxStr = @"(""[^:""}]+),""";
                string regxReplace = "$1\",\"";
                Regex jsonRegx = new Regex(jsonRegxStr);
                // If the regex throws, the empty catch leaves jsonInput unchanged.
                jsonInput = jsonRegx.Replace(jsonInput, regxReplace);
            }
            catch (Exception) {
                
            }
            
        }
        /* ----------------------------------------------------------- */
        /*  query          */
        /* ----------------------------------------------------------- */
        private static bool queryDataFromOSquery(ref string strQueryTable, ref string strQueryString, ref string strQueryOutput) {
            string exePath = "";
            bool result = false;
            // Output is cleared up front, so callers get an empty string when the executable is
            // missing.
            strQueryOutput = "";
            // Only table names containing "ralsabex_" run query.exe. All other names run
            // query_org.exe. Both paths are built from the current directory, not from the
            // program's own folder.
            if (strQueryTable.IndexOf("ralsabex_") >= 0)
                exePath = Directory.GetCurrentDirectory() + @"\query.exe";
            else
                exePath = Directory.GetCurrentDirectory() + @"\query_org.exe";

            if (File.Exists(exePath)) {
                try {
                    Process process = new Process();
                    process.StartInfo.FileName = exePath;
                    // strQueryString is passed as the whole argument string, so the quoted select
                    // statements built by GetRealTimeData arrive as one argument.
                    process.StartInfo.Arguments = strQueryString;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    // ReadToEnd blocks until the child closes its output, so the 60000 ms wait
                    // only limits how long to wait for exit after that.
                    strQueryOutput = process.StandardOutput.ReadToEnd();
                    process.WaitForExit(60000);
                    process.Close();
                }
                catch (Exception e) {
                    ErrorLog("queryDataFromOSquery:query shell error");
                    ErrorLog(e.Message);
                    strQueryOutput = "";
                }

                // Count() counts characters through LINQ, so eleven or more characters count as
                // success. The result is true even if the regex rewrite still leaves invalid JSON.
                if (strQueryOutput.Count() > 10) {
                    if (!IsValidJson(strQueryOutput))
                        JsonRegexFix(ref strQueryOutput);
                    result = true;
                }
            }
            return result;
        }
        /* ----------------------------------------------------------- */
        /*  query real time data          */
        /* ----------------------------------------------------------- */
        private static void GetRealTimeData(string queryRealTimeTable, ref Object queryData) {
            InitState = 0;

            string queryParameter = "";
            // Only these three table names produce arguments. Any other name leaves queryParameter
            // empty, so the executable runs with no arguments.
            if (String.Compare(queryRealTimeTable, "ralsabex_hwmonitor_cpu") == 0) {
                queryParameter = "--json \"select * from ralsabex_hwmonitor_cpu\"";
            }
            else if (String.Compare(queryRealTimeTable, "ralsabex_hwmonitor_ram") == 0) {
                queryParameter = "--json \"select * from ralsabex_hwmonitor_ram\"";
            }
            else if (String.Compare(queryRealTimeTable, "ralsabex_hwmonitor_hdd") == 0) {
                queryParameter = "--json \"select * from ralsabex_hwmonitor_hdd\"";
            }

            string queryOutputString = "";
            if (queryDataFromOSquery(ref queryRealTimeTable, ref queryParameter, ref queryOutputString)) {
                // queryData is replaced only on success. On failure it keeps the value the caller
                // passed in.
                queryData = JsonConvert.DeserializeObject(queryOutputString);
            }
            else {
                ErrorLog("GetRealTimeData :query fail");
            }

            // InitState becomes 1 after every call, including calls whose query failed.
            if (InitState == 0) {
                InitState = 1;
            }

        }
        public static String GetTimeStampString() {
            DateTime Jan1st1970 = new DateTime(1970, 1, 1);
            DateTime nowdate = System.DateTime.UtcNow;
            // Seconds since 1970-01-01 in UTC. Convert.ToInt32 rounds the fractional seconds to
            // the nearest whole number rather than truncating.
            int timestamp = Convert.ToInt32((nowdate - Jan1st1970).TotalSeconds);
            return String.Format("{0}", timestamp);
        }
    }
}
