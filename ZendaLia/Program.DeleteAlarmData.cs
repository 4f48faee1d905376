/*
 * Removes the first alarm entry whose command ID matches the given alarm's, keeps the text count
 * in step, and returns whether one was removed.
 */
using System;

namespace ZendaLia
{
	partial class Program
    {
        public static bool DeleteAlarmData(dynamic alarm)
        {
            bool bDeleted = false;
            string strCommandID = alarm.command_id.ToString();
            int count = Convert.ToInt32(AlarmData.count.ToString());
            for (int i = 0; i < count; i++)
            {
                string strDataCommandID = AlarmData.data[i].command_id.ToString();
                
                if (String.Compare(strDataCommandID, strCommandID) == 0)
                {
                    AlarmData.data.RemoveAt(i);
                    // The count is stored as text, so "3" becomes "2" here.
                    AlarmData.count = Convert.ToString(--count);
                    bDeleted = true;
                    // Only the first match goes; later duplicates remain.
                    break;
                }
            }
            return bDeleted;
        }
    }
}
