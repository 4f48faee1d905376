using System;

namespace ZendaLia
{
	partial class Program
    {
        public static bool DeleteAlarmData(dynamic alarm)
        {
            bool dirty = false;
            string tcah = alarm.command_id.ToString();
            int count = Convert.ToInt32(AlarmData.count.ToString());
            for (int i = 0; i < count; i++)
            {
                string tcau = AlarmData.data[i].command_id.ToString();
                
                // Ordinal-sensitive culture compare; identifiers must match exactly as strings
                // after ToString on both sides.
                if (String.Compare(tcau, tcah) == 0)
                {
                    AlarmData.data.RemoveAt(i);
                    AlarmData.count = Convert.ToString(--count);
                    dirty = true;
                    // Stops after the first match, so duplicates stay, and the loop bound never
                    // outlives the shortened list.
                    break;
                }
            }
            return dirty;
        }
    }
}
