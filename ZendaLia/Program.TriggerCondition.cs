/*
 * Checks one hardware-monitor table against the alarm list in AlarmData. The table rows are first
 * reduced to one whole-number reading, its unit and an alarm item label, chosen by the table name.
 * Then every alarm whose alarm_item matches that label and is not yet triggered is checked. Each
 * such alarm counts consecutive readings that meet its operator and threshold in repeat_times. It
 * fires when that count reaches the trigger duration divided by the monitoring interval. After a
 * firing, a JSON message is written to strIOTMessage, the alarm config is written and
 * CheckQueryFlag runs.
 */
using Grpc.Core;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ZendaLia
{
    internal partial class Program
    {
        /// <summary>
        /// tableData is read by index up to Count, and each row's Identifier, Name, Value and Unit
        /// are used. The method returns true if any alarm fired in this call. strIOTMessage is
        /// assigned only when an alarm fires.
        /// </summary>
        public static bool CheckTriggerCondition(string strTableName, dynamic tableData, ref string strIOTMessage)
        {
            bool bTriggered = false;
            // The reading starts at 0 and the label starts empty. For an unknown table name, or a
            // table with no matching row, alarms are compared against an empty label with a
            // reading of 0.
            int nMaxValue = 0;
            string strUnit = "";
            string strIdentifier = "";
            if (String.Compare(strTableName, "ralsabex_hwmonitor_cpu_load") == 0)
            {
                int nRow = 0;
                while (nRow < tableData.Count)
                {
                    string sID = Convert.ToString(tableData[nRow].Identifier);
                    string sName = Convert.ToString(tableData[nRow].Name);
                    string sValue = Convert.ToString(tableData[nRow].Value);
                    string sUnit = Convert.ToString(tableData[nRow].Unit);
                    // Only the total-load row counts. If more than one row matches, the last one
                    // wins.
                    if ((String.Compare(sID, "/intelcpu/0/load/0") == 0) && (String.Compare(sName, "CPU Total") == 0))
                    {
                        RawLog(String.Format("{0} {1} {2} {3}", sID, sName, sValue, sUnit));
                        // Value is parsed as a double, then rounded to the nearest integer with
                        // ties going to the even number. For example, 45.5 becomes 46 and 44.5
                        // becomes 44. Text that is not numeric throws.
                        nMaxValue = Convert.ToInt32(Convert.ToDouble(sValue));
                        strUnit = sUnit;
                        strIdentifier = "CPU Loading";
                    }
                    nRow++;
                }
            }
            else if (String.Compare(strTableName, "ralsabex_hwmonitor_cpu_temp") == 0)
            {
                int nRow = 0;
                while (nRow < tableData.Count)
                {
                    string sID = Convert.ToString(tableData[nRow].Identifier);
                    string sName = Convert.ToString(tableData[nRow].Name);
                    string sValue = Convert.ToString(tableData[nRow].Value);
                    string sUnit = Convert.ToString(tableData[nRow].Unit);
                    // Five temperature sensors are checked, and the highest of their readings is
                    // kept.
                    if ((String.Compare(sID, "/intelcpu/0/temperature/0") == 0) || (String.Compare(sID, "/intelcpu/0/temperature/1") == 0) ||
                               (String.Compare(sID, "/intelcpu/0/temperature/2") == 0) || (String.Compare(sID, "/intelcpu/0/temperature/3") == 0) ||
                               (String.Compare(sID, "/intelcpu/0/temperature/4") == 0))
                    {
                        int nNewValue = 0;
                        RawLog(String.Format("{0} {1} {2} {3}", sID, sName, sValue, sUnit));
                        nNewValue = Convert.ToInt32(Convert.ToDouble(sValue));
                        // Because the running maximum starts at 0, a reading of 0 still sets the
                        // label. If every reading is negative, the label stays empty and no
                        // temperature alarm matches.
                        if (nNewValue >= nMaxValue)
                        {
                            nMaxValue = nNewValue;
                            strUnit = sUnit;
                            strIdentifier = "CPU Temperature";
                        }
                    }
                    nRow++;
                }
            }
            else if (String.Compare(strTableName, "ralsabex_hwmonitor_ram") == 0)
            {
                int nRow = 0;
                while (nRow < tableData.Count)
                {
                    string sID = Convert.ToString(tableData[nRow].Identifier);
                    string sName = Convert.ToString(tableData[nRow].Name);
                    string sValue = Convert.ToString(tableData[nRow].Value);
                    string sUnit = Convert.ToString(tableData[nRow].Unit);
                    // The row with this memory-load identifier and name supplies the reading. If
                    // several rows match, the last one wins.
                    if (String.Compare(sID, "/ram/load/0") == 0 && String.Compare(sName, "Memory") == 0)
                    {
                        RawLog(String.Format("{0} {1} {2} {3}", sID, sName, sValue, sUnit));
                        nMaxValue = Convert.ToInt32(Convert.ToDouble(sValue));
                        strUnit = sUnit;
                        strIdentifier = "RAM Loading";
                    }
                    nRow++;
                }
            }
            else if (String.Compare(strTableName, "ralsabex_hwmonitor_hdd") == 0)
            {
                int nRow = 0;
                while (nRow < tableData.Count)
                {
                    string sID = Convert.ToString(tableData[nRow].Identifier);
                    string sName = Convert.ToString(tableData[nRow].Name);
                    string sValue = Convert.ToString(tableData[nRow].Value);
                    string sUnit = Convert.ToString(tableData[nRow].Unit);
                    // Only the used-space row of the first disk counts. If several rows match, the
                    // last one wins.
                    if (String.Compare(sID, "/hdd/0/load/0") == 0 && String.Compare(sName, "Used Space") == 0)
                    {
                        RawLog(String.Format("{0} {1} {2} {3}", sID, sName, sValue, sUnit));
                        nMaxValue = Convert.ToInt32(Convert.ToDouble(sValue));
                        strUnit = sUnit;
                        strIdentifier = "Storage Usage";
                    }
                    nRow++;
                }
            }
            int nIndex = 0;
            // AlarmData.count is converted from its text form on every pass of the loop.
            while (nIndex < Convert.ToInt32(Convert.ToString(AlarmData.count)))
            {
                string strAlarmItem = Convert.ToString(AlarmData.data[nIndex].parameters.alarm_item);
                string strCommandId = Convert.ToString(AlarmData.data[nIndex].command_id);
                if (String.Compare(strAlarmItem, strIdentifier) == 0)
                {
                    // An alarm whose triggered flag is true is skipped. Its repeat_times is
                    // neither raised nor reset.
                    if (AlarmData.data[nIndex].parameters.triggered == false)
                    {
                        bool bCondition = false;
                        string condition_op = Convert.ToString(AlarmData.data[nIndex].parameters.alarm_operator);
                        int condition_value = Convert.ToInt32(Convert.ToString(AlarmData.data[nIndex].parameters.condition_value));
                        // An operator other than the four handled here leaves bCondition false, so
                        // the repeat count resets on every call.
                        if (String.Compare(condition_op, ">") == 0)
                        {
                            if (nMaxValue > condition_value)
                            {
                                bCondition = true;
                            }

                        }
                        else if (String.Compare(condition_op, ">=") == 0)
                        {
                            if (nMaxValue >= condition_value)
                            {
                                bCondition = true;
                            }
                        }
                        else if (String.Compare(condition_op, "<") == 0)
                        {
                            if (nMaxValue < condition_value)
                            {
                                bCondition = true;
                            }
                        }
                        else if (String.Compare(condition_op, "<=") == 0)
                        {
                            if (nMaxValue <= condition_value)
                            {
                                bCondition = true;
                            }
                        }
                        // repeat_times counts consecutive calls on which the condition held. A
                        // single miss sets it back to zero.
                        if (bCondition == true)
                        {
                            AlarmData.data[nIndex].parameters.repeat_times += 1;
                        }
                        else
                        {
                            AlarmData.data[nIndex].parameters.repeat_times = 0;
                        }

                        if (bCondition == true)
                        {
                            Console.WriteLine(String.Format("{0} occur {1} : id {2}", strAlarmItem, AlarmData.data[nIndex].parameters.repeat_times, strCommandId));
                        }

                        // This uses integer division: a duration of 60 and an interval of 10 need
                        // 6 hits, while 25 and 10 need 2. An interval of 0 throws. A duration
                        // shorter than the interval gives 0, so the first hit fires.
                        int nRepeatThreshold = Convert.ToInt32(AlarmData.data[nIndex].parameters.alarm_triggered_duration) / Convert.ToInt32(AlarmData.data[nIndex].parameters.edge_monitoring_interval);
                        // repeat_times is already at least 1 here, so a threshold of 0 or 1 fires
                        // on the first matching reading.
                        if (bCondition == true && Convert.ToInt32(AlarmData.data[nIndex].parameters.repeat_times) >= nRepeatThreshold)
                        {
                            AlarmData.data[nIndex].parameters.triggered = true;
                            bTriggered = true;
                            // Braces are doubled to escape them in String.Format. The reading and
                            // unit are sent as JSON strings, and deviceid is the literal text
                            // "#SERIALNUMBER". If two alarms fire in one call, only the last
                            // message is kept.
                            strIOTMessage = String.Format("{{\"deviceid\":\"#SERIALNUMBER\",\"message\":\"alarm_triggered_job\",\"timestamp\":\"{0}\",\"data\":{{\"command_id\":\"{1}\",\"command_status\":\"triggered\",\"triggered_value\":\"{2}\",\"triggered_unit\":\"{3}\"}}}}",
                                GetTimeStampString(), AlarmData.data[nIndex].command_id, Convert.ToString(nMaxValue), strUnit);
                        }
                    }
                }
                nIndex++;
            }
            // The config write and CheckQueryFlag run once per call, and only when at least one
            // alarm fired.
            if (bTriggered)
            {
                WriteAlarmConfigFile();
                CheckQueryFlag();
            }
            return bTriggered;
        }
    }
}
