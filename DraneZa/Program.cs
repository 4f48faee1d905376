using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DraneZa
{
    class Program
    {     
        /// <summary>
        /// Field order and 16-bit width must match the Win32 SYSTEMTIME layout, since the struct is
        /// passed by reference to kernel32; reordering fields sets the wrong parts of the clock.
        /// </summary>
        public struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        };

        [DllImport("Kernel32.DLL", SetLastError = true)]
        public static extern bool SetSystemTime(ref SYSTEMTIME st);
              
        static void Main(string[] args)
        {
            // Both modes need a file name in args[1], so one argument is rejected; an unknown mode
            // with two arguments exits silently.
            if (args.Length > 1)
            {
                if(string.Compare(args[0], "output_time") == 0)
                {
                    DateTime local = DateTime.Now;
                    DateTime timeStamp = local.ToUniversalTime();
                    // Writes UTC as "yyyy-MM-dd HH:mm:ss", e.g. 2024-03-05 14:07:09, which
                    // set_time reads back and hands to SetSystemTime as UTC.
                    string strNowTime = string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", timeStamp.Year, timeStamp.Month, timeStamp.Day, timeStamp.Hour, timeStamp.Minute, timeStamp.Second);
                    PrintToFile(strNowTime, args[1]);
                    return;
                }
                else if (string.Compare(args[0], "set_time") == 0)
                {
                    SetSystemTimeFromFile(System.IO.Directory.GetCurrentDirectory(), args[1]);
                    return;
                }
            }
            else
            {
                Console.WriteLine("wrong parameter !!!!!");
            }
        }

        static void PrintToFile(string content, string Filename)
        {
            string CurrentDir = System.IO.Directory.GetCurrentDirectory();          
            string path = string.Format("{0}\\{1}", CurrentDir, Filename);
            System.IO.File.WriteAllText(path, content);
        }


        static void SetSystemTimeFromFile(string CurrentDir, string Filename)
        {
            string path = string.Format("{0}\\{1}", CurrentDir, Filename);

            if (System.IO.File.Exists(path))
            {
                string datestring=System.IO.File.ReadAllText(path);
                var newtime = DateTime.Parse(datestring);
                // wDayOfWeek and wMilliseconds stay zero; only the other fields are filled.
                SYSTEMTIME st = default(SYSTEMTIME);
                st.wYear = (short)newtime.Year;
                st.wMonth=(short)newtime.Month;
                st.wDay=(short)newtime.Day;
                st.wHour = (short)newtime.Hour;
                st.wMinute = (short)newtime.Minute;
                st.wSecond = (short)newtime.Second;
                // Returns false, without throwing, if the process lacks the right to change the
                // clock: that is printed and the exit code is 1.
                if (!SetSystemTime(ref st))
                {
                    Console.WriteLine(string.Format("SetSystemTime error {0} !!!!!", Marshal.GetLastWin32Error()));
                    Environment.ExitCode = 1;
                }
                               
            }
        }
    }
}
