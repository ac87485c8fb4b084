/*
 * Static helpers: P/Invoke declarations for Windows API functions and a native helper library, INI
 * read and write wrappers, a number parser that ignores culture, and a short time stamp.
 * MyDoubleParse builds its result from two private digit accumulators. The INI wrappers only act
 * on files that already exist.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace XSpliteS
{
    public class UtilityDll
    {
        [DllImport("HelpUtl", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool KillExistConnectionByIPandPort(string ip, int port);
        /// <summary>
        /// No CharSet is given, so the string is marshalled as ANSI. Passing IntPtr.Zero for
        /// securityAttributes uses default security.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "CreateDirectory", CallingConvention = CallingConvention.StdCall)]
        public static extern bool Create(string name, IntPtr securityAttributes);
        [DllImport("User32", EntryPoint = "MessageBox", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int MsgBox(IntPtr hWnd, string msg, string caption, uint type);
        [DllImport("msvcrt.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int printf(string format, int i, double d);
        [DllImport("msvcrt.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int printf(string format, int i, string s);
        /// <summary>
        /// CharSet.Unicode binds these to the wide-character versions of the profile functions.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]//传入字符串记录日志
        public static extern void OutputDebugStringW(string lpOutputString);
        /// <summary>
        /// When the file is missing, returns String.Empty rather than NoText, so the default
        /// applies only to an existing file. Values longer than the 1024-character buffer are
        /// truncated, and the API's return count is ignored.
        /// </summary>
        public static string ReadIniData(string Section, string Key, string NoText, string iniFilePath)
        {
            if (File.Exists(iniFilePath))
            {
                StringBuilder stringBuilder = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, NoText, stringBuilder, 1024, iniFilePath);
                return stringBuilder.ToString();
            }
            else
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Never creates the file: it returns 0 when the file is missing, and otherwise the API
        /// result, which is nonzero on success.
        /// </summary>
        public static long WriteStringData(string section, string key, string val, string iniFilePath)
        {
            if (File.Exists(iniFilePath))
            {
                return WritePrivateProfileString(section, key, val, iniFilePath);
            }
            return 0;
        }
        // 0 - 9 in ASCII code is from 48 ~ 57
        private static long StringToInt(string str)
        {
            int len = str.Length;
            int each = 0x00;
            long sum = 0;
            char cS = '0';
            for (int j = 0; j < len; j++)
            {
                cS = str[j];
                each = cS - '0';
                sum = sum * 10 + each;
            }
            return sum;
        }
        /// <summary>
        /// Reads the digits after a separator as a fraction by building an integer and dividing by
        /// 10 once per digit. For example, "04" gives 4, then 0.4, then 0.04. Leading zeros
        /// therefore count, and an empty string gives 0.0.
        /// </summary>
        private static double StringToDouble(string str)
        {
            int len = str.Length;
            int each = 0x00;
            double sum = 0;
            char cS = '0';
            double cSum = 0.0;
            if (len > 0) 
            {
                for (int j = 0; j < len; j++)
                {
                    cS = str[j];
                    each = cS - '0';
                    sum = sum * 10 + each;
                }
                cSum = sum;
                for (int j = 0; j < len; j++)
                {
                    cSum = cSum / 10.0;
                }
            }
            return cSum;
        }
        /// <summary>
        /// Parses without culture settings. It tests '.' before ',', and only the first two split
        /// parts are used. For example, "-527.04" splits into "-527" and "04", the dash is trimmed,
        /// 527 + 0.04 is computed, and the result is negated to -527.04. "5." gives 5 + 0.0.
        /// </summary>
        public static double MyDoubleParse(string str_value)
        {
            double ret = 0.0;

            if (str_value.Contains('.'))
            {
                string[] str_value2 = str_value.Split('.');
                long int_part = 0x00;
                double dot_part = 0.0;
                double total = 0.0;
                if (str_value2[0].Contains('-'))
                {
                    str_value2[0] = str_value2[0].Trim('-');
                    int_part = StringToInt(str_value2[0]);
                    dot_part = StringToDouble(str_value2[1]);
                    total = 0 - (int_part + dot_part);
                }
                else
                {
                    int_part = StringToInt(str_value2[0]);
                    dot_part = StringToDouble(str_value2[1]);
                    total = (int_part + dot_part);
                }
                return total;
            }
            else if (str_value.Contains(','))
            {
                string[] str_value2 = str_value.Split(',');
                long int_part = 0x00;
                double dot_part = 0.0;
                double total = 0.0;
                if (str_value2[0].Contains('-'))
                {
                    str_value2[0] = str_value2[0].Trim('-');
                    int_part = StringToInt(str_value2[0]);
                    dot_part = StringToDouble(str_value2[1]);
                    total = 0 - (int_part + dot_part);
                }
                else
                {
                    int_part = StringToInt(str_value2[0]);
                    dot_part = StringToDouble(str_value2[1]);
                    total = (int_part + dot_part);
                }
                return total;
            }
            else
            {
                // With no separator, the value is a whole number: "-12" gives -12.
                if (str_value.Contains('-'))
                {
                    str_value = str_value.Trim('-');
                    ret = StringToInt(str_value);
                    return 0 - ret;
                }
                else
                {
                    ret = StringToInt(str_value);
                    return ret;
                }
            }
        }
        /// <summary>
        /// Formats minute:second:millisecond with no hour and no zero padding, followed by " :".
        /// For example, 5 min 7 s 42 ms gives "5:7:42 :".
        /// </summary>
        public static string GetTimeStamp()
        {
            DateTime local_date = DateTime.Now;
            string current_time = string.Format("{0}:{1}:{2} :",
                local_date.Minute, local_date.Second, local_date.Millisecond);
            return current_time;
        }
    }
}
