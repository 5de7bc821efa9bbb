/*
 * Finds the install root from the loaded library's location and reads and writes settings in a
 * Win32 INI file, by default Config\ClientInfo.ini under that root. Path, ConfigPath and
 * ClientInfoPath build on one another, so a change to Path moves every default read and write,
 * while the overloads taking a path act on another INI file instead.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace MSLib.MSInfo
{
    public static class ClientInfoManager
    {
        /// <summary>
        /// Lowercasing first lets the lowercase patterns match, e.g. C:\App\bin\Service\MSLib.dll
        /// becomes c:\app\; if the library sits in none of the three folders, the whole lowercased
        /// library path is left.
        /// </summary>
        public static string Path = Assembly.GetExecutingAssembly().Location.ToLower().Replace(@"bin\service\mslib.dll", "").Replace(@"bin\setup\mslib.dll", "").Replace(@"bin\updater\mslib.dll", "");
        /// <summary>
        /// Keeps the original casing and matches case-sensitively, so the file name is stripped
        /// only when spelled exactly MSLib.dll, leaving the folder with its trailing backslash.
        /// </summary>
        public static string SystemPath = Assembly.GetExecutingAssembly().Location.Replace(@"MSLib.dll", "");

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(String section, String key, String def, System.Text.StringBuilder retVal, int size, String filePath);
        [DllImport("kernel32.dll")]
        private static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

        public static string MediaGatewaySession
        {
            get { return "MediaGateway"; }
        }

        public static string ConfigPath
        {
            get { return Path + @"Config"; }
        }

        public static string ClientInfoPath
        {
            get { return (Path + @"Config\ClientInfo.ini"); }
        }

        public static bool IsExist()
        {
            bool result = false;
            if (File.Exists(ClientInfoPath) == true) result = true;

            return result;
        }

        public static bool RemoveFile()
        {
            if (File.Exists(ClientInfoPath) == true) File.Delete(ClientInfoPath);
            return true;
        }


        public static void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, ClientInfoPath);
        }
        public static void IniWriteValue(string Section, string Key, string Value, string avsPath)
        {
            WritePrivateProfileString(Section, Key, Value, avsPath);
        }

        /// <summary>
        /// A missing key or file yields an empty string, and values longer than the 2000-character
        /// buffer come back truncated.
        /// </summary>
        public static string IniReadValue(string Section, string Key)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(2000);
            GetPrivateProfileString(Section, Key, "", temp, 2000, ClientInfoPath);
            return temp.ToString();
        }
        public static string IniReadValue(string Section, string Key, string avsPath)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(2000);
            GetPrivateProfileString(Section, Key, "", temp, 2000, avsPath);
            return temp.ToString();
        }
    }
}
