/*
 * Replaces the stored alarm whose command_id matches the given alarm and returns whether one was
 * found; an unmatched alarm is not added.
 */
using System;
using Grpc.Core;
using GRPCAlarmServer;
using GRPCEdgeServer;
using System.Timers;
using Newtonsoft.Json.Linq;

namespace ZendaLia
{
    internal partial class Program
    {
        public static bool UpdateAlarmData(dynamic alarm)
        {
            bool match = false;
            string strCommandID = alarm.command_id.ToString();
            int nCount = Convert.ToInt32(AlarmData.count.ToString());

            for (int i = 0; i < nCount; i++)
            {
                if (String.Compare(AlarmData.data[i].command_id.ToString(), strCommandID) == 0)
                {
                    // The match is removed and the new alarm appended, so it moves to the end of
                    // the list and the entry total stays the same.
                    AlarmData.data.RemoveAt(i);
                    AlarmData.data.Add(alarm);
                    match = true;
                    break;
                }

            }
            return match;
        }
    }
}
