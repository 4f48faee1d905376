/*
 * Keeps an in-memory JSON alarm list and writes timestamped log lines to files in the working
 * directory. InitAlarmData must run before AddAlarmData or DumpAlarmData, since AlarmData is null
 * until then. AddAlarmData appends an alarm only if its command_id is new, and keeps a string
 * count in step with the list.
 */
using System;
using System.Timers;
using System.IO;
using Newtonsoft.Json;

using Grpc.Core;

using GRPCEdgeServer;
using GRPCAlarmServer;


namespace ZendaLia
{
    partial class Program
    {
        static dynamic AlarmData;

        public static void ErrorLog(string strErr)
        {
            if (bErrorToLogFile)
            {
                string strErrMessage = string.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);
                // The log file's location depends on the working directory at the time of the
                // call, not on where the program lives.
                string strLogFilePath = Directory.GetCurrentDirectory() + "\\error_log_alarm.txt";
                if (File.Exists(strLogFilePath))
                    File.AppendAllText(strLogFilePath, strErrMessage);
                else
                    File.WriteAllText(strLogFilePath, strErrMessage);
            }
        }

        private static void RawLog(string strRAW)
        {
            Console.WriteLine(strRAW);

            string strErrMessage = string.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strRAW);
            string strLogFilePath = Directory.GetCurrentDirectory() + "\\Raw_log_alarm.txt";
            if (File.Exists(strLogFilePath))
                File.AppendAllText(strLogFilePath, strErrMessage);
            else
                File.WriteAllText(strLogFilePath, strErrMessage);
        }

        public static void DumpAlarmData()
        {
            string strJson = JsonConvert.SerializeObject(AlarmData);
            Console.WriteLine(strJson);
        }

        private static void InitAlarmData()
        {
            // The count starts as the string "0", so readers convert it with Convert.ToInt32.
            AlarmData = JsonConvert.DeserializeObject("{\"count\":\"0\",\"data\":[]}");
        }

        public static bool AddAlarmData(dynamic alarm)
        {
            bool bResult = false;
            bool bFind = false;
            string strCommandID = alarm.command_id.ToString();
            // The scan is bounded by count, not by the length of data, so the two must stay equal.
            int nCount = Convert.ToInt32(AlarmData.count.ToString());

            for (int nIndex = 0; nIndex < nCount; nIndex++)
            {
                string strDataCommandID = AlarmData.data[nIndex].command_id.ToString();
                if (string.Compare(strDataCommandID, strCommandID) == 0)
                {
                    bFind = true;
                    break;
                }
            }

            if (!bFind)
            {
                // Pre-increment: a count of "2" becomes "3" before the alarm is appended.
                AlarmData.count = Convert.ToString(++nCount);
                AlarmData.data.Add(alarm);
                bResult = true;
            }

            // False means the command_id was already present and the list is unchanged.
            return bResult;
        }

    }
}
