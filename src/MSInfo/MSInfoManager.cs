/*
 * Manages the application's INI configuration under the install root, plus a generated registry
 * import file. Path is derived once from the location of the loaded DLL, and the file path
 * properties append to it. Initialize is the entry point: it makes sure the Config folder exists,
 * then either writes a full default MSInfo.ini or fills only the empty keys of an existing one. It
 * then regenerates xns.reg from MSInfoSp defaults and imports it with regedit. SetInstallConfig
 * copies installer values from Install.ini into MSInfo.ini and then deletes Install.ini. The Ini*
 * methods wrap the kernel32 private-profile calls and use MSInfo.ini when no path is given.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using MSLib.Diagnostics;
using MSLib.Units;
using Microsoft.Win32;

namespace MSLib.MSInfo
{
    public static class MSInfoManager
    {
        public static string Path = Assembly.GetExecutingAssembly().Location.ToLower().Replace("bin\\service\\mslib.dll", "").Replace("bin\\setup\\mslib.dll", "").Replace("bin\\updater\\mslib.dll", "");
        /// <summary>
        /// Keeps the original case and removes the file name, giving the DLL's own folder. Replace
        /// is case-sensitive here, so any other spelling of the file name is left in place.
        /// </summary>
        public static string SystemPath = Assembly.GetExecutingAssembly().Location.Replace("MSLib.dll", "");

        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Section names, passed as the first argument of the Ini* methods.
        /// </summary>
        public static string CommonSession
        {
            get
            {
                return "Common";
            }
        }
        public static string UpdateSession
        {
            get
            {
                return "Update";
            }
        }
        public static string InstallSession
        {
            get
            {
                return "Install";
            }
        }
        public static string WatchDogSession
        {
            get
            {
                return "WatchDog";
            }
        }
        public static string LogSession
        {
            get
            {
                return "Log";
            }
        }

        public static string RecordSession
        {
            get
            {
                return "Record";
            }
        }
        
        /// <summary>
        /// Has no trailing separator. The file paths below add their own Config\ segment rather
        /// than building on this property.
        /// </summary>
        public static string ConfigPath
        {
            get
            {
                return Path + "Config";
            }
        }

        public static string MSInfoPath
        {
            get
            {
                return Path + @"Config\MSInfo.ini";
            }
        }

        public static string InstallPath
        {
            get
            {
                return Path + @"Config\Install.ini";
            }
        }

        public static string NICInfoPath
        {
            get
            {
                return Path + @"Config\NICInfo.ini";
            }
        }

        public static string XnsPath
        {
            get
            {
                return Path + @"Config\xns.reg";
            }
        }

        public static string DefaultHA
        {
            get
            {
                return "N";
            }
        }


        /// <summary>
        /// Call this before reading settings, because it creates the folder and the keys the
        /// readers depend on. Any exception is logged to debug output and trace and then swallowed,
        /// so the remaining steps are skipped silently after a failure.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                OutputDebugString("MSInfoManager", string.Format("Initialize() -----------------"));
                //Config 폴더가 없을경우 폴더 생성
                if (!Directory.Exists(ConfigPath))
                {
                    Directory.CreateDirectory(ConfigPath);
                }

                //Info.ini파일이 없을경우 생성
                if (!File.Exists(MSInfoPath))
                {
                    MakeInfoFile();
                }
                //Info.ini파일이 있으면 Key값 체크
                else
                {
                    // CheckInfoFile writes only keys that read back empty, so values already set
                    // by a user or by SetInstallConfig survive.
                    CheckInfoFile();
                }

                MakeXNSFile();
                // /S imports the .reg file without prompting. Process.Start does not wait for
                // regedit to finish and may return null, hence the null-conditional Dispose.
                Process.Start("regedit", "/S \"" + XnsPath + "\"")?.Dispose();
            }
            catch (Exception e)
            {
                OutputDebugString("MSInfoManager", string.Format("Initialize() Exception : {0}\n", e.Message));              
                Trace.WriteLine(string.Format("Initialize() Exception : {0}\n", e.Message));
            }
        }

        // INSTALL.INI 파일의 값을 보고 Model/Language등을 설정한다.
        public static void SetInstallConfig()
        {
            // Does nothing when Install.ini is absent. Otherwise each non-empty installer value
            // overwrites the matching key in the Common section of MSInfo.ini.
            if (File.Exists(InstallPath))
            {
                string sModel = IniReadValue(InstallSession, "Model", InstallPath);
                if (sModel != "")
                {
                    IniWriteValue(CommonSession, "Model", sModel);
                }

                string sLanguage = IniReadValue(InstallSession, "Language", InstallPath);
                string sOSLanguage = IniReadValue(InstallSession, "OSLanguage", InstallPath);
                // Language takes precedence and OSLanguage is used only when Language is empty. If
                // both are empty, the existing setting is kept.
                if (sLanguage != "")
                {
                    IniWriteValue(CommonSession, "Language", sLanguage);
                }
                else if (sOSLanguage != "")
                {
                    IniWriteValue(CommonSession, "Language", sOSLanguage);
                }

                string sMasterPort = IniReadValue(InstallSession, "MasterPort", InstallPath);
                if (sMasterPort != "")
                {
                    // Install.ini holds the port in hexadecimal and MSInfo.ini in decimal, so 1199
                    // becomes 4505. A value that is not valid hex throws out of the method, and
                    // the delete below is not reached.
                    IniWriteValue(CommonSession, "MasterPort", Convert.ToInt32(sMasterPort, 16).ToString());
                }

                //Install.ini 파일 Master 설정후 지워준다.
                File.Delete(InstallPath);
            }
        }

        /// <summary>
        /// Writes the default only when the key reads back as an empty string, which covers both a
        /// missing key and a key present with an empty value.
        /// </summary>
        public static void IniCheckValue(string Section, string Key, string Value)
        {
            if (IniReadValue(Section, Key).CompareTo("") == 0)
            {
                IniWriteValue(Section, Key, Value);
            }
        }

        /// <summary>
        /// WritePrivateProfileString creates the INI file and the section if they do not exist yet;
        /// MakeInfoFile relies on this to build MSInfo.ini from nothing.
        /// </summary>
        public static void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, MSInfoPath);
        }

        public static void IniWriteValue(string Section, string Key, string Value, string avsPath)
        {
            WritePrivateProfileString(Section, Key, Value, avsPath);
        }

        /// <summary>
        /// Returns an empty string when the file, section or key is missing, because empty is
        /// passed as the default. Values longer than the 2000-character buffer come back truncated.
        /// </summary>
        public static string IniReadValue(string Section, string Key)
        {
            StringBuilder sbResult = new StringBuilder(2000);
            GetPrivateProfileString(Section, Key, "", sbResult, 2000, MSInfoPath);
            return sbResult.ToString();
        }

        /// <summary>
        /// Same as the overload above but for any INI file, such as Install.ini.
        /// </summary>
        public static string IniReadValue(string Section, string Key, string avsPath)
        {
            StringBuilder sbResult = new StringBuilder(2000);
            GetPrivateProfileString(Section, Key, "", sbResult, 2000, avsPath);
            return sbResult.ToString();
        }

        /// <summary>
        /// Returns 0 for null or unparsable text. Parsing uses the current culture's number format.
        /// </summary>
        public static double ToDouble(string value)
        {
            double result = 0;
            double.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Reads ServerRoot from the fixed HKLM key. Returns empty text when the key is absent or
        /// when reading it throws.
        /// </summary>
        private static string GetApachePath()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Apache Software Foundation\Apache\2.2.17"))
                {
                    if (regKey != null)
                        return (string)regKey.GetValue("ServerRoot");
                    else
                        return "";
                }
            }
            catch
            {
                return "";
            }
        }

        //Info.ini파일의 Key값을 생성한다.
        private static void MakeInfoFile()
        {
            // Called only when MSInfo.ini does not exist. It writes every default key across the
            // Common, Update, WatchDog and Record sections. The values match CheckInfoFile except
            // Language, which is default here and English there.
            IniWriteValue(CommonSession, "ApachePath", GetApachePath());
            IniWriteValue(CommonSession, "BackupChannel", "1");
            IniWriteValue(CommonSession, "DBVersion", "MS_MASTER");
            IniWriteValue(CommonSession, "HealthCheckCycle", "10");
            IniWriteValue(CommonSession, "HealthCheckInterval", "1");
            IniWriteValue(CommonSession, "HeartBeat", "6");
            IniWriteValue(CommonSession, "SearchChannel", "16");
            IniWriteValue(CommonSession, "Language", "default"); 
            IniWriteValue(CommonSession, "LogDBVersion", "MS_LOG");
            IniWriteValue(CommonSession, "LogLevel", "3");
            IniWriteValue(CommonSession, "MasterPort", "4505");
            IniWriteValue(CommonSession, "Model", "");
            IniWriteValue(CommonSession, "MulUseMaxCount", "20");
            IniWriteValue(CommonSession, "NetworkDrive", "");
            IniWriteValue(CommonSession, "RecFileSize", "300");
            IniWriteValue(CommonSession, "SSDBVersion", "MS_STORAGE");
            IniWriteValue(CommonSession, "TcpUserMaxCount", "1");
            IniWriteValue(CommonSession, "TraceM", "");
            IniWriteValue(CommonSession, "DisplayEventLog", "N");
            IniWriteValue(CommonSession, "PendingTime", "300000");
            IniWriteValue(CommonSession, "LogSaveDays", "30");
            IniWriteValue(CommonSession, "ESBPeriod", "24");
            IniWriteValue(CommonSession, "ESBBeat", "2");
            IniWriteValue(CommonSession, "RaidCheckCycle", "10");

            IniWriteValue(UpdateSession, "AutoCheck", "N");
            IniWriteValue(UpdateSession, "AutoRun", "Y");
            IniWriteValue(UpdateSession, "CheckCycle", "3");
            IniWriteValue(UpdateSession, "CheckValue1", "1");
            IniWriteValue(UpdateSession, "CheckValue2", "175927");
            // These values are built from Path, so they follow wherever the install root was
            // resolved.
            IniWriteValue(UpdateSession, "DownloadFolder", Path + "Download");
            IniWriteValue(UpdateSession, "LastReleaseNote", Path + @"Download\Recording Server v1.00_Release Note ENG.txt");
            IniWriteValue(UpdateSession, "Layer2", "Recording Server");
            IniWriteValue(UpdateSession, "Layer3", "pro");
            IniWriteValue(UpdateSession, "Layer4", "public");
            IniWriteValue(UpdateSession, "Layer5", "None");
            IniWriteValue(UpdateSession, "ModelTitle", "Recording Server");
            IniWriteValue(UpdateSession, "ServerIP", "203.0.113.22");
            IniWriteValue(UpdateSession, "ServerType", "URL");
            IniWriteValue(UpdateSession, "ServerURL", "update.example");
            IniWriteValue(UpdateSession, "LastCheckCycle", "");          //마지막 검색 시간
            IniWriteValue(UpdateSession, "LastUpdateDate", "");          //마지막 Update된 시간
            IniWriteValue(UpdateSession, "DownloadVersion", "");          //다운로드된 파일 버전

            IniWriteValue(WatchDogSession, "AutoRun", "Y");
            IniWriteValue(WatchDogSession, "HA", DefaultHA);
            IniWriteValue(RecordSession, "RecoveryDrive", "");
        }

        //Info.ini파일의 Key값이 존재하는지 확인한다.
        private static void CheckInfoFile()
        {
            // Mirrors MakeInfoFile key for key, so an older MSInfo.ini gains any key it lacks. For
            // keys whose default is empty, the call only creates an empty entry.
            IniCheckValue(CommonSession, "ApachePath", GetApachePath());
            IniCheckValue(CommonSession, "BackupChannel", "1");
            IniCheckValue(CommonSession, "DBVersion", "MS_MASTER");
            IniCheckValue(CommonSession, "HealthCheckCycle", "10");
            IniCheckValue(CommonSession, "HealthCheckInterval", "1");
            IniCheckValue(CommonSession, "HeartBeat", "6");
            IniCheckValue(CommonSession, "SearchChannel", "16");
            IniCheckValue(CommonSession, "Language", "English");
            IniCheckValue(CommonSession, "LogDBVersion", "MS_LOG");
            IniCheckValue(CommonSession, "LogLevel", "3");
            IniCheckValue(CommonSession, "MasterPort", "4505");
            IniCheckValue(CommonSession, "Model", "");
            IniCheckValue(CommonSession, "MulUseMaxCount", "20");
            IniCheckValue(CommonSession, "NetworkDrive", "");
            IniCheckValue(CommonSession, "RecFileSize", "300");
            IniCheckValue(CommonSession, "SSDBVersion", "MS_STORAGE");
            IniCheckValue(CommonSession, "TcpUserMaxCount", "1");
            IniCheckValue(CommonSession, "TraceM", "");
            IniCheckValue(CommonSession, "DisplayEventLog", "N");
            IniCheckValue(CommonSession, "PendingTime", "300000");
            IniCheckValue(CommonSession, "LogSaveDays", "30");
            IniCheckValue(CommonSession, "ESBPeriod", "24");
            IniCheckValue(CommonSession, "ESBBeat", "2");
            IniCheckValue(CommonSession, "RaidCheckCycle", "10");

            IniCheckValue(UpdateSession, "AutoCheck", "N");
            IniCheckValue(UpdateSession, "AutoRun", "Y");
            IniCheckValue(UpdateSession, "CheckCycle", "3");
            IniCheckValue(UpdateSession, "CheckValue1", "1");
            IniCheckValue(UpdateSession, "CheckValue2", "175927");
            IniCheckValue(UpdateSession, "DownloadFolder", Path + "Download");
            IniCheckValue(UpdateSession, "LastReleaseNote", Path + @"Download\Recording Server v1.00_Release Note ENG.txt");
            IniCheckValue(UpdateSession, "Layer2", "Recording Server");
            IniCheckValue(UpdateSession, "Layer3", "pro");
            IniCheckValue(UpdateSession, "Layer4", "public");
            IniCheckValue(UpdateSession, "Layer5", "None");
            IniCheckValue(UpdateSession, "ModelTitle", "Recording Server");
            IniCheckValue(UpdateSession, "ServerIP", "203.0.113.22");
            IniCheckValue(UpdateSession, "ServerType", "URL");
            IniCheckValue(UpdateSession, "ServerURL", "update.example");
            IniCheckValue(UpdateSession, "LastCheckCycle", "");          //마지막 검색 시간
            IniCheckValue(UpdateSession, "LastUpdateDate", "");          //마지막 Update된 시간
            IniCheckValue(UpdateSession, "DownloadVersion", "");          //다운로드된 파일 버전

            IniCheckValue(WatchDogSession, "AutoRun", "Y");
            IniCheckValue(WatchDogSession, "HA", DefaultHA);
            IniCheckValue(RecordSession, "RecoveryDrive", "");
        }

        private static void MakeXNSFile()
        {
            // The file is rebuilt from scratch on each Initialize, so edits made directly to
            // xns.reg are lost.
            if (File.Exists(XnsPath))
                File.Delete(XnsPath);

            MSInfoSp objMSInfo = MSInfoSp.MakeDefault();

            StringBuilder sb = new StringBuilder();
            // This header line is required by regedit for a version-5 .reg file. The lines after
            // it are key lines with no values, which create those keys.
            sb.AppendLine("Windows Registry Editor Version 5.00");
            sb.AppendLine(string.Format("[{0}]", DEF_NETWORK.XNS_REG_LONG_PATH));
            sb.AppendLine(string.Format("[{0}\\Device ID]", DEF_NETWORK.XNS_REG_LONG_PATH));

            string strLine;
            foreach (MSInfoDeviceID obj in objMSInfo.lstMSInfoDeviceID)
            {
                strLine = string.Format("[{0}\\Device ID\\{1}]", DEF_NETWORK.XNS_REG_LONG_PATH, obj.DeviceID);
                sb.AppendLine(strLine);
                // .reg string values escape backslashes, so C:\Data is written as C:\\Data.
                strLine = "\"SPPath\"=\"" + obj.SPPath.Replace("\\", "\\\\") + "\"";
                sb.AppendLine(strLine);
            }


            sb.AppendLine(string.Format("[{0}\\Vendor]", DEF_NETWORK.XNS_REG_LONG_PATH));
            sb.AppendLine(string.Format("[{0}\\Vendor\\Quavilor]", DEF_NETWORK.XNS_REG_LONG_PATH));

            foreach (MSInfoVendor obj in objMSInfo.lstMSInfoVendor)
            {
                strLine = string.Format("[{0}\\Vendor\\{1}\\{2}]", DEF_NETWORK.XNS_REG_LONG_PATH, obj.Vendor, obj.Name);
                sb.AppendLine(strLine);
                sb.AppendLine(string.Format("\"Address Type\"=\"{0}\"", obj.AddressType));
                // Formats the id as lowercase hex without a prefix, as .reg dword syntax expects:
                // 26 is written as dword:1a.
                sb.AppendLine(string.Format("\"Device ID\"=dword:{0}", obj.DeviceID.ToString("x")));
                sb.AppendLine(string.Format("\"IP\"=\"{0}\"", obj.IP));
                sb.AppendLine(string.Format("\"URL\" = \"{0}\"", obj.URL));
                sb.AppendLine(string.Format("\"Update\"=dword:{0}", obj.Update));
                sb.AppendLine(string.Format("\"iPOLiS DDNS\"=\"{0}\"", obj.iPOLiSDDNS));
                sb.AppendLine(string.Format("\"Quavilor DDNS\"=\"{0}\"", obj.QuavilorDDNS));
                // SUNAPI is written only when it is 1; otherwise no SUNAPI value is emitted for
                // that vendor entry.
                if (obj.SUNAPI == 1)
                    sb.AppendLine(string.Format("\"SUNAPI\"=dword:{0}", obj.SUNAPI));
            }

            File.WriteAllText(XnsPath, sb.ToString());
        }

        /// <summary>
        /// Wraps a message as ### MSInfoManager::method [message] ### and sends the same text to
        /// both SOLRALIXDebug writers.
        /// </summary>
        private static void OutputDebugString(string strMethod, string strMsg)
        {
            string strTotal = string.Format("### MSInfoManager::{0} [{1}] ###\n", strMethod, strMsg);

            SOLRALIXDebug.WriteLine(strTotal);
            SOLRALIXDebug.WriteDebugLine(strTotal);
        }
    }
}
