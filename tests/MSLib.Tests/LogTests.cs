/*
 * Tests SOLRALIXDebug's logging through the daily CSV file in the root's Log/Repository folder. It
 * covers the column layout, no lost or doubled lines under parallel writes, removal of old files
 * by a timer, and output to Debug listeners. ReadLog is the shared way to read the current file
 * back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MSLib.Diagnostics;
using Xunit;

namespace MSLib.Tests
{
    public class LogTests : RootTest
    {
        /// <summary>
        /// Today's CSV log of this process.
        /// </summary>
        public static string ReadLog()
        {
            // Single fails if the pattern matches no file or more than one; the pattern uses
            // today's local date.
            string file = Directory.GetFiles(Root + "Log/Repository", "*_" + DateTime.Now.ToString("yyyy-MM-dd") + ".csv").Single();
            // ReadWrite sharing lets the file be opened while the logger may still hold it for
            // writing.
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs))
            {
                return sr.ReadToEnd();
            }
        }

        [Fact]
        public void WriteLineLogsACsvRowWithItsColumnsInOrder()
        {
            string msg = "row " + Guid.NewGuid();
            SOLRALIXDebug.WriteLine(msg, "Svc", "Method", Level._5);

            string row = ReadLog().Split('\n').Single(line => line.Contains(msg));
            // Lines end in CRLF, split on LF and trimmed of CR here. The six tab-separated columns
            // are level, date, time, the dotted source, process ID, and the message wrapped as "
            // msg -End.".
            string[] cols = row.TrimEnd('\r').Split('\t');
            Assert.Equal(6, cols.Length);
            Assert.Equal("5", cols[0]);
            Assert.True(Math.Abs((DateTime.Parse(cols[1] + " " + cols[2]) - DateTime.Now).TotalMinutes) < 1);
            Assert.Equal("MS.Svc.Method", cols[3]);
            Assert.Equal(Process.GetCurrentProcess().Id.ToString(), cols[4]);
            Assert.Equal(" " + msg + " -End.", cols[5]);
        }

        [Fact]
        public void LinesLoggedFromManyThreadsAreEachWrittenOnce()
        {
            string tag = "thread " + Guid.NewGuid();
            System.Threading.Tasks.Parallel.For(0, 20000, i => SOLRALIXDebug.WriteLine(tag + " " + i));

            string[] rows = ReadLog().Split('\n').Where(line => line.Contains(tag)).ToArray();
            // Distinct catches duplicates and the plain count catches lost lines; both must come
            // to 20000.
            Assert.Equal(20000, rows.Distinct().Count());
            Assert.Equal(20000, rows.Length);
        }

        [Fact]
        public void OldLogFilesAreDeletedAndLoggingGoesOn()
        {
            SOLRALIXDebug.WriteLine("before the clean-up");
            string old = Root + "Log/Repository/RSServiceManager_old.csv";
            // One file dated 40 days back and one 3 days back; only the older one is expected to
            // go.
            File.WriteAllText(old, "");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-40));
            string recent = Root + "Log/Repository/RSServiceManager_recent.csv";
            File.WriteAllText(recent, "");
            File.SetLastWriteTime(recent, DateTime.Now.AddDays(-3));

            // the clean-up timer runs every 20 seconds
            for (int i = 0; i < 250 && File.Exists(old); i++)
                System.Threading.Thread.Sleep(100);
            // Up to 250 waits of 100 ms make 25 seconds, enough for one 20-second timer tick.
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            File.Delete(recent);

            string msg = "after the clean-up " + Guid.NewGuid();
            // Logging after the deletion must still reach today's file.
            SOLRALIXDebug.WriteLine(msg);
            Assert.Contains(msg, ReadLog());
        }

        [Fact]
        public void WriteDebugLineGoesToTheDebugListeners()
        {
            StringWriter sw = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(sw);
            Debug.Listeners.Add(listener);
            try
            {
                // Without an explicit level the line is tagged 2, as the pattern expects.
                SOLRALIXDebug.WriteDebugLine("to the debugger", "Svc", "Method");
            }
            finally
            {
                // Removed in finally so the listener collects no output from later tests.
                Debug.Listeners.Remove(listener);
            }
            Assert.Matches(@"^\[\d+\]\[.+\]\[2\]\[MS\.Svc\.Method\] to the debugger -End\.", sw.ToString());
        }
    }
}
