using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace LanlaZo
{
    /// <summary>
    /// Engine Interface
    /// </summary>
    [Guid("F66FE53C-C361-4376-8980-354C1878B451")]
    [Description("LanlaZo class interface")]
    public interface IEngine
    {
        /// <summary>
        /// Package Name list
        /// </summary>
        [DispId(0)]
        [Description("Package Name list")]
        List<String> nameList { get; set; }

        /// <summary>
        /// Package Version List
        /// </summary> 
        [DispId(1)]
        [Description("Identifier List")]
        List<String> versionList { get; set; }


        /// <summary>
        /// Install datetime List
        /// </summary> 
        [DispId(2)]
        [Description("Install datetime List")]
        List<String> installdateList { get; set; }


        /// <summary>
        /// Dump data
        /// </summary> 
        [DispId(3)]
        [Description("Display the OTA Package Info data")]
        bool DumpOTAPackageInfo();

        /// <summary>
        /// Get data
        /// </summary> 
        [DispId(4)]
        [Description("Get the OTA Package Info data")]
        int GetOTAPackageInfo();
        /// <summary>
        /// Execute Initialize
        /// </summary> 
        [DispId(5)]
        [Description("Init list object")]
        Boolean Initialize();

        String DotNetString { get; set; }
    }


    /// <summary>
    /// Engine class
    /// </summary>
    [Guid("2ED74A26-F84F-4EED-971F-A5ABBB0FDB57")]
    [Description("LanlaZo class")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class Engine : IEngine
    {
        /// <summary>
        /// Defaults to false, so lists stay null until Initialize runs.
        /// </summary>
        Boolean bInit;

        public Engine()
        {
        }

        /// <summary>
        /// Package Name list
        /// </summary>
        [ComVisible(true)]
        [Description("Package Name list")]
        public List<String> nameList { get; set; }


        /// <summary>
        /// Package Version List
        /// </summary> 
        [ComVisible(true)]
        [Description("Package Version List")]
        public List<String> versionList { get; set; }


        /// <summary>
        /// Install datetime List
        /// </summary> 
        [ComVisible(true)]
        [Description("Install datetime List")]
        public List<String> installdateList { get; set; }


        /// <summary>
        /// Dump data
        /// </summary> 
        [ComVisible(true)]
        [Description("Dump OTAPackageInfo data")]
        public Boolean DumpOTAPackageInfo()
        {
            Boolean bResult = false;
            Console.WriteLine("DumpOTAPackageInfo function");

            String root_path = System.IO.Directory.GetCurrentDirectory();
            // The path is built from the process's current working directory, not the assembly's
            // folder, so the result depends on where the COM host was started.
            String filename = root_path + "\\ota_package.dat";
            Console.WriteLine(filename);
            if (System.IO.File.Exists(filename))
            {
                Console.WriteLine("found file");
                String jsonbuff = System.IO.File.ReadAllText(filename);
                Console.WriteLine(jsonbuff);
                try
                {
                    JObject o = JObject.Parse(jsonbuff);
                    // The loop runs to this stored count, not to the array's length. A count
                    // larger than the "data" array throws at the indexer, and the exception is
                    // caught below.
                    int count = o["count"].Value<int>();
                    Console.WriteLine(String.Format("count = {0}", count));
                    JArray items = o["data"].Value<JArray>();

                    for (int i = 0; i < count; i++ )
                    {
                        JObject item = items[i].Value<JObject>();
                        Console.WriteLine(String.Format("Name:{0}, Version:{1}, InstallTime:{2}", item["name"].Value<String>(), item["version"].Value<String>(), item["datetime"].Value<String>()));
                    }
                    // Set only after every listed item has printed, so a failure partway through
                    // returns false after some lines are already on the console.
                    bResult = true;
                }
                catch (Exception e)
                {
                    // Errors are reported only on the console. The caller sees only the false
                    // result.
                    Console.WriteLine(e.Message);
                }
            }else{
                Console.WriteLine("Not found file");
            }
            Console.WriteLine("DumpOTAPackageInfo function end");            
            return bResult;
        }


        /// <summary>
        /// Get OTAPackageInfo
        /// </summary>        
        [ComVisible(true)]
        [Description("Get OTAPackageInfo data")]
        public int GetOTAPackageInfo()
        {
            int count = 0;
            String root_path = System.IO.Directory.GetCurrentDirectory();
            String filename = root_path + "\\ota_package.dat";
            if (System.IO.File.Exists(filename))
            {
                String jsonbuff = System.IO.File.ReadAllText(filename);                
                try
                {
                    JObject o = JObject.Parse(jsonbuff);
                    int nItemCount = o["count"].Value<int>();
                    // All three lists are cleared together so that index i refers to the same
                    // package in each.
                    nameList.Clear();
                    versionList.Clear();
                    installdateList.Clear();

                    JArray items = o["data"].Value<JArray>();

                    for (int i = 0; i < nItemCount; i++)
                    {
                        JObject item = items[i].Value<JObject>();
                        // A null "name" value formats to an empty string, which keeps the three
                        // lists the same length.
                        nameList.Add(String.Format("{0}", item["name"].Value<String>()));
                        versionList.Add(String.Format("{0}", item["version"].Value<String>()));
                        installdateList.Add(String.Format("{0}", item["datetime"].Value<String>()));
                    }
                    // The count is taken only once every item is in the lists; if the lists are
                    // null because Initialize was never called, or an item is missing or fails to
                    // parse, the method returns 0.
                    count = nItemCount;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            // Returns 0 when the file is missing or the JSON fails to parse before "count" is
            // read (the lists are left unchanged then), or when an item cannot be read.
            return count;
        }       


        /// <summary>
        /// Engine Methods
        /// </summary>        
        [ComVisible(true)]
        [Description("Execute Initialize")]
        public Boolean Initialize()
        {
            // Lists are created only on the first call. Later calls keep the existing lists and
            // their contents and still return true.
            if (!bInit)
            {
                nameList = new List<String>();
                versionList = new List<String>();
                installdateList = new List<String>();
                bInit = true;
            }
            return bInit;
        }


        /// <summary>
        /// Dot Net String property (invisible to VB6)
        /// </summary>
        [ComVisible(false)]
        [Description("Property visible only to .NET")]
        public String DotNetString { get; set; }
    }
}
