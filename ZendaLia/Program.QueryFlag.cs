/*
 * Resets the CPU, RAM and Storage read flags, intervals and delay counts, then scans the alarm
 * entries and, by substring match on each alarm item, turns reading on for any category with an
 * untriggered alarm and takes that entry's monitoring interval.
 */
using System;

namespace ZendaLia
{
    partial class Program
    {
        public static void CheckQueryFlag()
        {
            // The loop indexes data up to this count, so data must hold at least that many
            // entries.
            int nCount = Convert.ToInt32(AlarmData.count.ToString());
            bReadCPUData = false;
            bReadRAMData = false;
            bReadStorageData = false;
            // 60 stays as the interval for any category with no matching alarm.
            ReadCPUData_Interval = 60;
            ReadRAMData_Interval = 60;
            ReadStorageData_Interval = 60;
            ReadCPUData_DelayCount = 0;
            ReadRAMData_DelayCount = 0;
            ReadStorageData_DelayCount = 0;
            for (int i = 0; i < nCount; i++)
            {
                string strAlarmItem = AlarmData.data[i].parameters.alarm_item.ToString(); //alarm_item的第幾項
                // Matches are checked in order, so an item containing both "CPU" and "RAM" counts
                // only as CPU.
                if (strAlarmItem.IndexOf("CPU") >= 0)
                { //CPU data Count
                    if (AlarmData.data[i].parameters.triggered == false)
                    {
                        bReadCPUData = true;
                    }
                    // The interval is taken whether or not the alarm triggered, so the last CPU
                    // entry's interval wins: untriggered 30 then triggered 120 gives flag true,
                    // interval 120.
                    ReadCPUData_Interval = Convert.ToInt32(AlarmData.data[i].parameters.edge_monitoring_interval.ToString());
                }
                else if (strAlarmItem.IndexOf("RAM") >= 0)
                { //RAM data Count
                    if (AlarmData.data[i].parameters.triggered == false)
                    {
                        bReadRAMData = true;
                    }
                    ReadRAMData_Interval = Convert.ToInt32(AlarmData.data[i].parameters.edge_monitoring_interval.ToString());
                }
                else if (strAlarmItem.IndexOf("Storage") >= 0)
                {//Storage data Count
                    if (AlarmData.data[i].parameters.triggered == false)
                    {
                        bReadStorageData = true;
                    }
                    ReadStorageData_Interval = Convert.ToInt32(AlarmData.data[i].parameters.edge_monitoring_interval.ToString());
                }
            }
        }

    }
}
