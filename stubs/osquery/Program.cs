// Stand-in for the osquery shell that the suite runs as query.exe, query_org.exe and org2.exe.
// It answers `--json "select * from TABLE [limit N[,M]]"` with rows read from this machine
// (/proc, /sys, the root file system) for the tables the jobs read, and [] for every other table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace OsqueryStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            string strQuery = args.Length > 1 && args[0] == "--json" ? args[1] : String.Join(" ", args);
            Match m = Regex.Match(strQuery, @"from\s+(\w+)(?:\s+limit\s+(\d+)(?:\s*,\s*(\d+))?)?", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                Console.Error.WriteLine("Error: unrecognized query");
                return 1;
            }
            IEnumerable<Dictionary<string, string>> rows = Table(m.Groups[1].Value.ToLowerInvariant());
            if (m.Groups[3].Success)
                rows = rows.Skip(int.Parse(m.Groups[2].Value)).Take(int.Parse(m.Groups[3].Value));
            else if (m.Groups[2].Success)
                rows = rows.Take(int.Parse(m.Groups[2].Value));
            Console.WriteLine("[" + String.Join(",", rows.Select(Json)) + "]");
            return 0;
        }

        static List<Dictionary<string, string>> Table(string strTable)
        {
            var rows = new List<Dictionary<string, string>>();
            switch (strTable)
            {
                case "ralsabex_hwmonitor_cpu":
                    rows.Add(Reading("/intelcpu/0/load/0", "CPU Total", CpuLoad(), "%"));
                    int n = 0;
                    foreach (string strZone in Directory.Exists("/sys/class/thermal") ? Directory.GetDirectories("/sys/class/thermal", "thermal_zone*").OrderBy(s => s) : Enumerable.Empty<string>())
                    {
                        string strTemp = ReadText(Path.Combine(strZone, "temp"));
                        if (strTemp.Length > 0)
                            rows.Add(Reading(String.Format("/intelcpu/0/temperature/{0}", n), String.Format("CPU Core #{0}", ++n), double.Parse(strTemp) / 1000.0, "°C"));
                    }
                    break;
                case "ralsabex_hwmonitor_ram":
                    var mem = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(':')).ToDictionary(p => p[0], p => double.Parse(p[1].Trim().Split(' ')[0]));
                    rows.Add(Reading("/ram/load/0", "Memory", 100.0 * (mem["MemTotal"] - mem["MemAvailable"]) / mem["MemTotal"], "%"));
                    break;
                case "ralsabex_hwmonitor_hdd":
                    var drive = new DriveInfo("/");
                    rows.Add(Reading("/hdd/0/load/0", "Used Space", 100.0 * (drive.TotalSize - drive.AvailableFreeSpace) / drive.TotalSize, "%"));
                    break;
                case "system_info":
                    string strSerial = ReadText("/sys/class/dmi/id/product_serial");
                    string strModel = ReadText("/sys/class/dmi/id/product_name");
                    string strCpu = File.ReadAllLines("/proc/cpuinfo").Where(l => l.StartsWith("model name")).Select(l => l.Split(':')[1].Trim()).FirstOrDefault() ?? "";
                    rows.Add(new Dictionary<string, string>
                    {
                        { "hostname", Environment.MachineName },
                        { "hardware_serial", strSerial.Length > 0 ? strSerial : ReadText("/etc/machine-id") },
                        { "hardware_model", strModel.Length > 0 ? strModel : strCpu },
                        { "cpu_brand", strCpu }
                    });
                    break;
            }
            return rows;
        }

        static Dictionary<string, string> Reading(string strIdentifier, string strName, double dValue, string strUnit)
        {
            return new Dictionary<string, string> { { "Identifier", strIdentifier }, { "Name", strName }, { "Value", dValue.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) }, { "Unit", strUnit } };
        }

        // Busy share of all CPU time over a short sample of /proc/stat.
        static double CpuLoad()
        {
            long[] a = CpuTimes();
            Thread.Sleep(250);
            long[] b = CpuTimes();
            double dTotal = b.Sum() - a.Sum();
            double dIdle = (b[3] + b[4]) - (a[3] + a[4]);
            return dTotal > 0 ? 100.0 * (dTotal - dIdle) / dTotal : 0.0;
        }

        static long[] CpuTimes()
        {
            return File.ReadAllLines("/proc/stat")[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(long.Parse).ToArray();
        }

        static string ReadText(string strPath)
        {
            try { return File.Exists(strPath) ? File.ReadAllText(strPath).Trim() : ""; }
            catch (Exception) { return ""; }
        }

        static string Json(Dictionary<string, string> row)
        {
            var sb = new StringBuilder("{");
            foreach (var kv in row)
                sb.AppendFormat("{0}\"{1}\":\"{2}\"", sb.Length > 1 ? "," : "", kv.Key, kv.Value.Replace("\\", "\\\\").Replace("\"", "\\\""));
            return sb.Append("}").ToString();
        }
    }
}
