/*
 * Changes the Windows time zone and daylight-saving settings of the machine. The two time-zone
 * setters look up a .NET TimeZoneInfo by id, turn its base offset and the adjustment rule that
 * covers the current moment into the Win32 time-zone structure, and pass it to kernel32. The
 * dynamic setter wraps its call in EnablePrivilege and DisablePrivilege for SeTimeZonePrivilege.
 * Those two open the process token and switch that single privilege on or off. SetDaylight and
 * SetDynamicDaylight do not use the API; they write daylight flags under the HKLM
 * TimeZoneInformation registry key.
 */
using System;
using System.Runtime.InteropServices;

namespace MSLib.Control.Timezone
{
    public static class TimezoneSetting
    {
        /// <summary>
        /// Access rights for OpenProcessToken. The privilege helpers below combine
        /// TOKEN_ADJUST_PRIVILEGES and TOKEN_QUERY, which gives 0x28.
        /// </summary>
        public static int TOKEN_ASSIGN_PRIMARY = 0x00000001;
        public static int TOKEN_DUPLICATE = 0x00000002;
        public static int TOKEN_IMPERSONATE = 0x00000004;
        public static int TOKEN_QUERY = 0x00000008;
        public static int TOKEN_QUERY_SOURCE = 0x00000010;
        public static int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        public static int TOKEN_ADJUST_GROUPS = 0x00000040;
        public static int TOKEN_ADJUST_DEFAULT = 0x00000080;
        /// <summary>
        /// Attribute flags for a privilege entry. Only SE_PRIVILEGE_ENABLED is used below, to
        /// switch a privilege on.
        /// </summary>
        public static UInt32 SE_PRIVILEGE_ENABLED_BY_DEFAULT = 0x00000001;
        public static UInt32 SE_PRIVILEGE_ENABLED = 0x00000002;
        public static UInt32 SE_PRIVILEGE_REMOVED = 0x00000004;
        public static UInt32 SE_PRIVILEGE_USED_FOR_ACCESS = 0x80000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetTimeZoneInformation(ref TimeZoneInformation lpTimeZoneInformation);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern Int32 GetTimeZoneInformation(out TimeZoneInformation lpTimeZoneInformation);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern Int32 GetDynamicTimeZoneInformation(out DYNAMIC_TIME_ZONE_INFORMATION lpTimeZoneInformation);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetDynamicTimeZoneInformation(ref DYNAMIC_TIME_ZONE_INFORMATION lpTimeZoneInformation);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int32 OpenProcessToken(Int32 ProcessHandle, Int32 DesiredAccess, ref Int32 tokenhandle);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int32 GetCurrentProcess();
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int32 LookupPrivilegeValue(
            string lpsystemname,
            string lpname,
            [MarshalAs(UnmanagedType.Struct)] ref LUID lpLuid);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern Int32 AdjustTokenPrivileges(
            Int32 tokenhandle,
            Int32 disableprivs,
            [MarshalAs(UnmanagedType.Struct)] ref TOKEN_PRIVILEGE Newstate,
            Int32 bufferlength,
            Int32 PreviousState,
            Int32 Returnlength);

        /// <summary>
        /// Turns automatic daylight adjustment on by deleting DisableAutoDaylightTimeSet; the false
        /// argument stops an exception when that value is absent. Turns it off by writing 1 to that
        /// value. If the key cannot be opened, it returns without changing anything.
        /// </summary>
        public static void SetDaylight(bool set)
        {
            Microsoft.Win32.RegistryKey regkey;
            regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\TimeZoneInformation", true);
            if (regkey == null)
                return;
            if (set)
            {
                regkey.DeleteValue("DisableAutoDaylightTimeSet", false);
            }
            else
            {
                regkey.SetValue("DisableAutoDaylightTimeSet", 1);
            }
            regkey.Close();
        }

        /// <summary>
        /// Writes DynamicDaylightTimeDisabled as a DWORD: 1 disables dynamic daylight rules and 0
        /// allows them. A missing key makes it return silently.
        /// </summary>
        public static void SetDynamicDaylight(bool IsDisableDaylight)
        {
            Microsoft.Win32.RegistryKey regkey;
            regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\TimeZoneInformation", true);
            if (regkey == null)
                return;
            if (IsDisableDaylight)
            {
                regkey.SetValue("DynamicDaylightTimeDisabled", 1);
            }
            else
            {
                regkey.SetValue("DynamicDaylightTimeDisabled", 0);
            }
            regkey.Close();
        }
        /// <summary>
        /// Applies the system time zone with the given id through SetDynamicTimeZoneInformation,
        /// which, unlike SetTimeZoneInformation, also takes the zone's key name.
        /// FindSystemTimeZoneById throws for an unknown id. When IsDisableDaylight is true, no
        /// adjustment rule is read and the daylight fields keep their initial values.
        /// </summary>
        public static void SetDynamicTimeZoneInfoByTime(string timeZoneId, bool IsDisableDaylight)
        {
            EnablePrivilege("SeTimeZonePrivilege");

            System.TimeZoneInfo tz = System.TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);

            DYNAMIC_TIME_ZONE_INFORMATION tzi = new DYNAMIC_TIME_ZONE_INFORMATION();
            // Windows stores the bias as UTC minus local time, in minutes, which is the negation
            // of BaseUtcOffset. For UTC+09:00 the offset is 540 minutes, so Bias becomes -540.
            tzi.Bias = (int)(tz.BaseUtcOffset.TotalMinutes * -1);
            tzi.StandardName = tz.StandardName;
            tzi.DaylightName = tz.DaylightName;
            tzi.TimeZoneKeyName = tz.Id;
            tzi.DynamicDaylightTimeDisabled = IsDisableDaylight;
            if (!IsDisableDaylight)
            {
                System.TimeZoneInfo.AdjustmentRule[] rule = tz.GetAdjustmentRules();
                // There is no break, so if several rules span the current moment, the last one in
                // the array supplies the values. If none does, the daylight fields stay as
                // initialized.
                foreach (System.TimeZoneInfo.AdjustmentRule r in rule)
                {
                    if (r.DateStart.Ticks < DateTime.Now.Ticks && r.DateEnd.Ticks > DateTime.Now.Ticks)
                    {
                        // DaylightDelta is also negated, so a one-hour shift of 60 minutes becomes
                        // DaylightBias -60. wDay takes the transition's week of the month, from 1
                        // to 5, where 5 means the last. That is how Windows reads wDay in its
                        // recurring-date form.
                        tzi.DaylightBias = (int)(r.DaylightDelta.TotalMinutes * -1);
                        tzi.DaylightDate.wHour = (short)r.DaylightTransitionStart.TimeOfDay.Hour;
                        tzi.DaylightDate.wDay = (short)r.DaylightTransitionStart.Week;
                        tzi.DaylightDate.wMonth = (short)r.DaylightTransitionStart.Month;

                        // The end of daylight time is the start of standard time, so
                        // DaylightTransitionEnd fills StandardDate.
                        tzi.StandardDate.wHour = (short)r.DaylightTransitionEnd.TimeOfDay.Hour;
                        tzi.StandardDate.wDay = (short)r.DaylightTransitionEnd.Week;
                        tzi.StandardDate.wMonth = (short)r.DaylightTransitionEnd.Month;
                    }
                }
            }

            // Succeeds only while SeTimeZonePrivilege is enabled in the process token, which is
            // why EnablePrivilege runs before this call and DisablePrivilege after it. The result
            // goes only to Debug.WriteLine, which writes in debug builds only.
            bool IsSuccess = SetDynamicTimeZoneInformation(ref tzi);
            System.Diagnostics.Debug.WriteLine(IsSuccess.ToString());

            DisablePrivilege("SeTimeZonePrivilege");
        }
        
        /// <summary>
        /// Does the same conversion as the dynamic variant but through SetTimeZoneInformation,
        /// which carries no key name. It does not enable SeTimeZonePrivilege itself, so the caller
        /// must enable it first, for example with EnablePrivilege.
        /// </summary>
        public static void SetTimeZoneInfoByTimeZoneId(string timeZoneId)
        {
            System.TimeZoneInfo tz = System.TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);

            TimeZoneInformation tzi = new TimeZoneInformation();
            tzi.bias = (int)(tz.BaseUtcOffset.TotalMinutes * -1);
            tzi.standardName = tz.StandardName;
            tzi.daylightName = tz.DaylightName;

            System.TimeZoneInfo.AdjustmentRule[] rule = tz.GetAdjustmentRules();
            foreach (System.TimeZoneInfo.AdjustmentRule r in rule)
            {
                if (r.DateStart.Ticks < DateTime.Now.Ticks && r.DateEnd.Ticks > DateTime.Now.Ticks)
                {
                    tzi.daylightBias = (int)(r.DaylightDelta.TotalMinutes * -1);
                    tzi.daylightDate.wHour = (short)r.DaylightTransitionStart.TimeOfDay.Hour;
                    tzi.daylightDate.wDay = (short)r.DaylightTransitionStart.Week;
                    tzi.daylightDate.wMonth = (short)r.DaylightTransitionStart.Month;

                    tzi.standardDate.wHour = (short)r.DaylightTransitionEnd.TimeOfDay.Hour;
                    tzi.standardDate.wDay = (short)r.DaylightTransitionEnd.Week;
                    tzi.standardDate.wMonth = (short)r.DaylightTransitionEnd.Month;

                    // Stops at the first rule whose date range contains now, unlike the dynamic
                    // variant.
                    break;
                }
            }

            bool IsSuccess = SetTimeZoneInformation(ref tzi);
            System.Diagnostics.Debug.WriteLine(IsSuccess.ToString());
        }

        /// <summary>
        /// Opens the current process token and looks up the privilege's LUID by name on the local
        /// machine (null system name). It then enables that single privilege with
        /// AdjustTokenPrivileges, passing 0 for the previous-state arguments so nothing is returned
        /// there. The native return values are not inspected, so true means only that no exception
        /// was thrown.
        /// </summary>
        public static bool EnablePrivilege(string privilege)
        {
            try
            {
                Int32 tokenhandle = 0;
                TOKEN_PRIVILEGE TP = new TOKEN_PRIVILEGE();
                LUID luid = new LUID();

                //// get the process token
                OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref tokenhandle);

                // get the LUID for the privilege
                LookupPrivilegeValue(null, privilege, ref luid);

                // one privilege to set    
                TP.PrivilegeCount = 1;
                TP.Privilege.Attributes = SE_PRIVILEGE_ENABLED;
                TP.Privilege.Luid = luid;

                ////enable the privilege
                AdjustTokenPrivileges(tokenhandle, 0, ref TP, 1024, 0, 0);
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps as EnablePrivilege but never sets Attributes, leaving whatever
        /// new TOKEN_PRIVILEGE gave it; AdjustTokenPrivileges treats attributes of zero as disable.
        /// As in EnablePrivilege, true means only that no exception escaped.
        /// </summary>
        public static bool DisablePrivilege(string privilege)
        {
            try
            {
                Int32 tokenhandle = 0;
                TOKEN_PRIVILEGE TP = new TOKEN_PRIVILEGE();
                LUID luid = new LUID();

                //// get the process token
                OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref tokenhandle);

                // get the LUID for the privilege
                LookupPrivilegeValue(null, privilege, ref luid);

                // one privilege to set    
                TP.PrivilegeCount = 1;
                TP.Privilege.Luid = luid;

                // disable the privilege
                AdjustTokenPrivileges(tokenhandle, 0, ref TP, 1024, 0, 0);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
