/*
 * Provides process-wide logging through log4net and background cleanup of the log directory. The
 * static constructor does three things: it picks a logger name from the running process,
 * configures log4net, and starts two thread-pool timers. Configuration comes from log_config.xml,
 * or else from a programmatic rolling CSV appender. WriteLine formats a message, turns it into a
 * tab-separated record with SetLogData, then queues the record and drains the queue to the logger
 * under a lock. One timer deletes files older than the retention period. The other deletes every
 * file not written today when the drive under MSInfoManager.Path runs short of free space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.IO;
using MSLib.MSInfo;
using log4net;
using System.Text.RegularExpressions;

namespace MSLib.Diagnostics
{
    public static class SOLRALIXDebug
    {

        /// <summary>
        /// Periods in milliseconds: the free-space check repeats every 10 seconds and the age-based
        /// cleanup every 20 seconds.
        /// </summary>
        private const int ENOUGH_PERIOD = 10000;
        private const int ROLLING_PERIOD = 20000;
        static private System.Threading.Timer enoughTimer = null;
        static private System.Threading.Timer rollingTimer = null;
        static private DirectoryInfo dirInfo = null;
        /// <summary>
        /// Formatted records waiting for log4net; it is only read or changed while WriteLine holds
        /// its lock.
        /// </summary>
        static private Queue<string> m_queue = null;

        private static readonly ILog normalLogger;

        public static Level DebugLevel { get; set; }
        /// <summary>
        /// Captured once from the current process and put at the front of every formatted record.
        /// </summary>
        public static int PID {get;set;}

        static SOLRALIXDebug()
        {
            enoughTimer = null;
            rollingTimer = null;
            dirInfo=null;
            m_queue = null;
            DebugLevel = Level._5;
            PID = Process.GetCurrentProcess().Id;

            // Process.ToString() includes the process name in parentheses, so these substring
            // tests tell the services apart. The first match wins, and any unrecognized process
            // logs as RSServiceManager.
            string strProcess = Process.GetCurrentProcess().ToString();

            string logName = null;
            if (strProcess.Contains("RSRecord"))
            {
                logName = "RSRecord";
            }
            else if (strProcess.Contains("RSStorage"))
            {
                logName = "RSStorage";
            }
            else if (strProcess.Contains("RSMaster"))
            {
                logName = "RSMaster";
            }
            else if (strProcess.Contains("RSWatchDog"))
            {
                logName = "RSWatchDog";
            }
            else
            {
                //RSServiceManager
                logName = "RSServiceManager";
            }


            // The same name goes to InitLogSystem, where the default appender uses it as its own
            // name and as the log file prefix.
            normalLogger = log4net.LogManager.GetLogger(logName);

            InitLogSystem(logName);

            enoughTimer = new Timer(LogEnoughTimer);
            rollingTimer = new Timer(LogRollingTimer);
            // A due time of 0 runs each callback at once on a pool thread, after which it repeats
            // at its period.
            enoughTimer.Change(0, ENOUGH_PERIOD);
            rollingTimer.Change(0, ROLLING_PERIOD);

            dirInfo = new DirectoryInfo(MSInfoManager.Path + "Log/Repository");

            m_queue = new Queue<string>();

        }

        /// <summary>
        /// The level is written as its integer value. serviceName and methodName fill the
        /// "MS.service.method" tag, which SetLogData later splits into category fields.
        /// </summary>
        public static void WriteLine(string msg, string serviceName = "NULL", string methodName = "NULL", Level level = Level._2)
        {
            // DateTime.Now.ToString() follows the current culture; SetLogData expects a space
            // between its date and time parts to split them.
            string temp = string.Format("[{0}][{1}][{2}][MS.{3}.{4}] {5} -End.", PID, (int)level, DateTime.Now.ToString(), serviceName, methodName, msg);

            temp = SetLogData(temp);

            // The timers log from pool threads, so the queue is shared
            lock (m_queue)
            {
                m_queue.Enqueue(temp);
                // The queue is drained right after each enqueue, so it normally holds just the new
                // record.
                Log4netWrite();
            }
        }

        /// <summary>
        /// Writes only to the debug output listeners and skips SetLogData, so nothing from here
        /// reaches the log files.
        /// </summary>
        public static void WriteDebugLine(string msg, string serviceName = "NULL", string methodName = "NULL", Level level = Level._2)
        {
            string temp;
            temp = string.Format("[{0}][{1}][{2}][MS.{3}.{4}] {5} -End.", PID, DateTime.Now.ToString(), (int)level, serviceName, methodName, msg);
            Debug.WriteLine(temp);
        }

        /// <summary>
        /// Runs only while the caller holds the m_queue lock. A logger exception stops the drain
        /// and is swallowed. The record being written is lost, and any records behind it stay
        /// queued for the next call.
        /// </summary>
        private static void Log4netWrite()
        {
            string value = "";
            try
            {
                while (m_queue.Count > 0)
                {
                    value = m_queue.Dequeue();
                    normalLogger.Debug(value);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 変換してcsv出力
        /// </summary>
        /// <param name="msgstring"></param>
        /// <returns></returns>
        private static string SetLogData(string msgstring)
        {
            try
            {
                if (msgstring == "")
                {
                    return "";
                }
                else
                {
                    // Text without "][" is returned unchanged. The first pattern needs a space
                    // inside the timestamp and splits date from time at the first space. When it
                    // fails, the second pattern keeps the whole timestamp as one field.
                    if (msgstring.Contains("]["))
                    {
                        string pid, level, date, time, category, subcategory, subsubcategory, msg;
                        Regex reg = new Regex(@"\[(?<pid>.*?)\]\[(?<level>.*?)\]\[(?<date>.*?) (?<time>.*?)\]\[(?<category>.*?)\.(?<subcategory>.*?)\.(?<subsubcategory>.*?)\](?<msg>.*?)$"
                                              , RegexOptions.IgnoreCase |
                                               RegexOptions.Singleline);
                        Regex reg2 = new Regex(@"\[(?<pid>.*?)\]\[(?<level>.*?)\]\[(?<time>.*?)\]\[(?<category>.*?)\.(?<subcategory>.*?)\.(?<subsubcategory>.*?)\](?<msg>.*?)$"
                                              , RegexOptions.IgnoreCase |
                                               RegexOptions.Singleline);

                        // Take "[1234][2][D T][MS.Rec.Init] ok -End.". The first pattern yields
                        // level 2, date D, time T, the three category parts MS, Rec and Init, pid
                        // 1234 and msg " ok -End.". These are output tab-separated in the order
                        // level, date, time, category, pid, message.
                        Match m = reg.Match(msgstring);
                        if (m.Success)
                        {
                            pid = m.Groups["pid"].Value;
                            level = m.Groups["level"].Value;
                            date = m.Groups["date"].Value;
                            time = m.Groups["time"].Value;
                            category = m.Groups["category"].Value;
                            subcategory = m.Groups["subcategory"].Value;
                            subsubcategory = m.Groups["subsubcategory"].Value;
                            // Trailing CR and LF characters are removed from the message part
                            // only; the other fields are copied as matched.
                            msg = m.Groups["msg"].Value.TrimEnd(new char[] { '\r', '\n' });
                            return string.Format("{0}\t{1}\t{2}\t{3}.{4}.{5}\t{6}\t{7}", level, date, time, 
                                                               category, subcategory, subsubcategory, pid, msg);
                        }
                        else
                        {
                            Match m2 = reg2.Match(msgstring);
                            if (m2.Success)
                            {
                                pid = m2.Groups["pid"].Value;
                                level = m2.Groups["level"].Value;
                                time = m2.Groups["time"].Value;
                                category = m2.Groups["category"].Value;
                                subcategory = m2.Groups["subcategory"].Value;
                                subsubcategory = m2.Groups["subsubcategory"].Value;
                                msg = m2.Groups["msg"].Value.TrimEnd(new char[] { '\r', '\n' });
                                return string.Format("{0}\t{1}\t{2}.{3}.{4}\t{5}\t{6}", level, time, category,
                                                                subcategory, subsubcategory, pid, msg);

                            }
                        }
                    }
                }

                // Also reached when neither pattern matches, in which case the record is logged as
                // originally formatted.
                return msgstring;
            }
            catch (Exception e)
            {
                WriteLine(string.Format("### MSLib::SOLRALIXDebug  SetLogData() - " + e.Message), "NULL", "NULL", Level._2);
                // A failure turns the record into an empty string, which WriteLine still queues
                // and writes.
                return "";
            }

        }

        //----------------------------------
        // 定義ファイルlog_config.xmlの設定
        //----------------------------------
        private static void InitLogSystem(string strProcess)
        {
            // When log_config.xml exists it alone defines logging, and the process name is not
            // used. Otherwise the built-in rolling file setup is applied.
            FileInfo fInfo = new FileInfo(MSInfoManager.Path + "Bin/Service/log_config.xml");

            if (fInfo.Exists)
            {
                log4net.Config.XmlConfigurator.Configure(fInfo);
                log4net.MDC.Set("tab", "\t");
            }
            else
            {
                DefaultConfigureLog(strProcess);
            }
        }

        /// <summary>
        /// 定義ファイルlog_config.xmlの設定 Default
        /// </summary>
        /// <param name="strProcess"></param>
        private static void DefaultConfigureLog(string strProcess)
        {

            // Attaching the appender to the root logger makes every named logger in the repository
            // write through it. The repository is then marked configured.
            log4net.Repository.Hierarchy.Logger root = ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository()).Root;
            root.AddAppender(GetFileAppender(strProcess));
            root.Repository.Configured = true;
        }

        // <RollingFileAppender>
        // 参考：http://logging.apache.org/log4net/release/sdk/log4net.Appender.RollingFileAppender.html 
        private static log4net.Appender.FileAppender GetFileAppender(string strProcess)
        {
            log4net.Appender.RollingFileAppender appender = new log4net.Appender.RollingFileAppender();
            appender.Name = strProcess ;

            //---------------------- ファイルの名前 ---------------------
            //-----------------------------------------------------------
            appender.LockingModel = new log4net.Appender.FileAppender.MinimalLock();        //Append のとき 使用できる
            // With StaticLogFileName false, the date pattern is appended to this path, giving
            // names like "RSRecord_yyyy-MM-dd.csv" filled with the current day.
            appender.File = MSInfoManager.Path  + "Log/Repository/"+strProcess;
            appender.DatePattern = "_yyyy-MM-dd.'csv'";
            appender.StaticLogFileName = false;
            appender.AppendToFile = true;          // append か self overwrite
            // Composite rolling starts a new file each day and whenever a file reaches 10MB.
            // MaxSizeRollBackups -1 keeps every size backup, leaving deletion to the timer
            // callbacks below.
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Composite;
            appender.MaxSizeRollBackups=-1;
            appender.MaximumFileSize = "10MB";

            //--------------------出力する文字フォーマットを設定-----------
            //------------------------------------------------------------
            appender.Layout = new log4net.Layout.PatternLayout("%message%n");

            //--------------------- logging 設定 ------------------------
            //-----------------------------------------------------------
            appender.Threshold = log4net.Core.Level.Debug;
            // ActivateOptions must run after every property is set so the appender opens its file
            // with these settings.
            appender.ActivateOptions();
            return appender;
        }

        //保存に保存制限期限30日を超えてたら、ファイルを削除する
        private static void LogRollingTimer(object sender)
        {
            // Retention in days comes from the LogSaveDays setting; a missing or non-numeric value
            // falls back to 30.
            int days = 0;
            string strDays = MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "LogSaveDays");
            if (!Int32.TryParse(strDays, out days))
            {
                days = 30;
            }

            try
            {

                if (Directory.Exists(MSInfoManager.Path + "Log/Repository"))
                {
                    // dirInfo is the same Log/Repository folder checked above, so every file in it
                    // is a candidate, not only this process's logs.
                    FileInfo[] fInfo = dirInfo.GetFiles();
                    DateTime today = System.DateTime.Now;
                    foreach (FileInfo deleteFile in fInfo)
                    {
                        // TimeSpan.Days counts whole days only. With 30, a file last written 30
                        // days and 23 hours ago is kept, and one 31 days old is deleted.
                        if ((today.Subtract(deleteFile.LastWriteTime)).Days > days)
                        {
                            deleteFile.Delete();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteLine(string.Format("### MSLib::SOLRALIXDebug  LogRollingTimer() - " + e.Message), "NULL", "NULL", Level._2);
                // After any failure the period becomes 12 hours (43,200,000 ms), with the next run
                // after ROLLING_PERIOD. Nothing shown ever restores the 20-second period.
                rollingTimer.Change(ROLLING_PERIOD, 12 * 60 * 60 * 1000);
            }

        }

        //空き容量が不足したら、古いログファイルを削除する
        private static void LogEnoughTimer(object sender)
        {
            try
            {

                if (Directory.Exists(MSInfoManager.Path + "Log/Repository"))
                {
                    // Files are deleted only when IsEnoughSpace reports a shortage.
                    if (!IsEnoughSpace())
                    {
                        FileInfo[] files = dirInfo.GetFiles();
                        DateTime now = System.DateTime.Now;
                        foreach (FileInfo deleteFile in files)
                        {
                            // Comparing yyyyMMdd values as integers compares calendar days. Every
                            // file last written before today is deleted, even one written a minute
                            // before midnight, while today's files stay.
                            if (Int32.Parse(now.ToString("yyyyMMdd")) >
                                Int32.Parse(deleteFile.LastWriteTime.ToString("yyyyMMdd")))
                            {
                                deleteFile.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteLine(string.Format("### MSLib::SOLRALIXDebug  LogEnoughTimer() - " + e.Message), "NULL", "NULL", Level._2);
                // Same slowdown as the retention timer: after a failure this check runs every 12
                // hours.
                enoughTimer.Change(ENOUGH_PERIOD, 12 * 60 * 60 * 1000);
            }

        }

        //容量は２GB前なら
        private static bool IsEnoughSpace()
        {
            // The first two characters of MSInfoManager.Path, such as "C:", name the drive; each
            // root is compared case-insensitively.
            string drive = MSInfoManager.Path.Substring(0, 2);
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo driveInfo in drives)
            {
                string str = driveInfo.RootDirectory.Name.Substring(0, 2);
                if (drive.ToLower() == str.ToLower())
                {
                    long freeSpace = driveInfo.AvailableFreeSpace;
                    // Integer division gives whole GiB: 2.9 GiB free becomes 2, which is not above
                    // 2, so at least 3 GiB are needed to report enough space.
                    if (freeSpace / 1024 / 1024 / 1024 > 2)
                        return true;
                    else
                        return false;

                }
            }

            // If no drive matches, space counts as insufficient, which lets the cleanup proceed.
            return false;

        }

    }



}
