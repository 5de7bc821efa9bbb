/*
 * Tests TimezoneSetting against the registry and against a Win32 layer that records the last
 * system time zone set in the file named by WIN32_STUB_TIMEZONE_FILE, one key=value pair per line.
 * SetAndRead deletes that file, runs one setter and parses what was written. It returns null when
 * nothing was written, which the privilege test uses to detect a refused set. Expected values come
 * from TimeZoneInfo for the same IANA id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using MSLib.Control.Timezone;
using Xunit;

namespace MSLib.Tests
{
    public class TimezoneTests : RootTest
    {
        private const string KeyPath = @"SYSTEM\CurrentControlSet\Control\TimeZoneInformation";

        /// <summary>
        /// What the Win32 stand-in holds as the system time zone, after one set.
        /// </summary>
        private static Dictionary<string, string> SetAndRead(Action set)
        {
            string file = Env("WIN32_STUB_TIMEZONE_FILE");
            File.Delete(file);
            set();
            if (!File.Exists(file))
                return null;
            // Each line is split at its first '=', so a value may itself contain '='.
            return File.ReadAllLines(file).ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
        }

        private static string Date(TimeZoneInfo.TransitionTime t)
        {
            // Builds the eight-field date the setter writes, with month, week and hour in fields
            // two, four and five and every other field zero. For example, a transition in March,
            // week 2, at 02:00 gives "0,3,0,2,2,0,0,0".
            return string.Format("0,{0},0,{1},{2},0,0,0", t.Month, t.Week, t.TimeOfDay.Hour);
        }

        [Fact]
        public void DaylightValuesAreWrittenToTheRegistry()
        {
            // After this delete, SetDaylight must not recreate the missing key, which the next
            // assertion checks.
            Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
            TimezoneSetting.SetDaylight(false);
            Assert.Null(Registry.LocalMachine.OpenSubKey(KeyPath));

            Registry.LocalMachine.CreateSubKey(KeyPath).Close();
            TimezoneSetting.SetDaylight(false);
            // Passing false writes DisableAutoDaylightTimeSet as 1, while passing true removes the
            // value entirely instead of writing 0.
            Assert.Equal(1, Registry.LocalMachine.OpenSubKey(KeyPath).GetValue("DisableAutoDaylightTimeSet"));
            TimezoneSetting.SetDaylight(true);
            Assert.Null(Registry.LocalMachine.OpenSubKey(KeyPath).GetValue("DisableAutoDaylightTimeSet"));

            // DynamicDaylightTimeDisabled is written explicitly both ways: 1 for true and 0 for
            // false.
            TimezoneSetting.SetDynamicDaylight(true);
            Assert.Equal(1, Registry.LocalMachine.OpenSubKey(KeyPath).GetValue("DynamicDaylightTimeDisabled"));
            TimezoneSetting.SetDynamicDaylight(false);
            Assert.Equal(0, Registry.LocalMachine.OpenSubKey(KeyPath).GetValue("DynamicDaylightTimeDisabled"));
        }

        [Fact]
        public void DynamicTimeZoneIsSetWithBiasNamesAndKeyName()
        {
            TimeZoneInfo tz = TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo");
            var state = SetAndRead(() => TimezoneSetting.SetDynamicTimeZoneInfoByTime("Asia/Tokyo", false));
            // Bias is minus the UTC offset in minutes: Tokyo is +9 hours, so 9 × 60 gives -540.
            Assert.Equal("-540", state["Bias"]);
            Assert.Equal(tz.StandardName, state["StandardName"]);
            Assert.Equal(tz.DaylightName, state["DaylightName"]);
            Assert.Equal("Asia/Tokyo", state["TimeZoneKeyName"]);
            Assert.Equal("0", state["DynamicDaylightTimeDisabled"]);
        }

        [Fact]
        public void DaylightFieldsComeFromTodaysRuleUnlessDisabled()
        {
            TimeZoneInfo tz = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
            // The rule in force right now; if several span today, Last takes the latest in the
            // list.
            TimeZoneInfo.AdjustmentRule rule = tz.GetAdjustmentRules().Last(r => r.DateStart < DateTime.Now && r.DateEnd > DateTime.Now);

            var state = SetAndRead(() => TimezoneSetting.SetDynamicTimeZoneInfoByTime("America/New_York", false));
            // New York is 5 hours behind UTC, so the bias is 300, and a 60-minute daylight delta
            // gives a DaylightBias of -60.
            Assert.Equal("300", state["Bias"]);
            Assert.Equal((-(int)rule.DaylightDelta.TotalMinutes).ToString(), state["DaylightBias"]);
            Assert.Equal(Date(rule.DaylightTransitionStart), state["DaylightDate"]);
            Assert.Equal(Date(rule.DaylightTransitionEnd), state["StandardDate"]);

            // With daylight disabled, the bias and both transition dates are zeroed and the flag
            // is written as 1.
            state = SetAndRead(() => TimezoneSetting.SetDynamicTimeZoneInfoByTime("America/New_York", true));
            Assert.Equal("1", state["DynamicDaylightTimeDisabled"]);
            Assert.Equal("0", state["DaylightBias"]);
            Assert.Equal("0,0,0,0,0,0,0,0", state["DaylightDate"]);
            Assert.Equal("0,0,0,0,0,0,0,0", state["StandardDate"]);
        }

        [Fact]
        public void TimeZoneByIdIsSetOnlyWithThePrivilegeEnabled()
        {
            // SetDynamicTimeZoneInfoByTime disables the privilege when it is done
            SetAndRead(() => TimezoneSetting.SetDynamicTimeZoneInfoByTime("Asia/Tokyo", false));
            // Without the privilege the setter writes nothing, so SetAndRead returns null.
            Assert.Null(SetAndRead(() => TimezoneSetting.SetTimeZoneInfoByTimeZoneId("America/New_York")));

            Assert.True(TimezoneSetting.EnablePrivilege("SeTimeZonePrivilege"));
            try
            {
                var state = SetAndRead(() => TimezoneSetting.SetTimeZoneInfoByTimeZoneId("America/New_York"));
                Assert.Equal("300", state["Bias"]);
                Assert.Equal(TimeZoneInfo.FindSystemTimeZoneById("America/New_York").StandardName, state["StandardName"]);
                // The by-id setter leaves TimeZoneKeyName empty, unlike the dynamic setter.
                Assert.Equal("", state["TimeZoneKeyName"]);
            }
            finally
            {
                // Runs in finally so the privilege is always turned off again, which the first
                // step of this test depends on.
                Assert.True(TimezoneSetting.DisablePrivilege("SeTimeZonePrivilege"));
            }
        }
    }
}
