/*
 * Managed mirrors of Win32 structures for platform calls: time-zone records built from SYSTEMTIME,
 * and the LUID records that describe one token privilege. Field order, types and sizes must match
 * the native layout, so no field may be added, removed or reordered.
 */
using System;
using System.Runtime.InteropServices;

namespace MSLib.Control.Timezone
{
    // Win32 SYSTEMTIME
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        /// <summary>
        /// Eight 16-bit fields, 16 bytes in all, in native order.
        /// </summary>
        public short wYear;
        public short wMonth;
        public short wDayOfWeek;
        public short wDay;
        public short wHour;
        public short wMinute;
        public short wSecond;
        public short wMilliseconds;
    }

    // Win32 TIME_ZONE_INFORMATION
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TimeZoneInformation
    {
        public int bias;
        /// <summary>
        /// Marshalled inline as a 32-character UTF-16 buffer, because the struct declares
        /// CharSet.Unicode.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string standardName;
        public SYSTEMTIME standardDate;
        public int standardBias;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string daylightName;
        public SYSTEMTIME daylightDate;
        public int daylightBias;
    }

    // Win32 DYNAMIC_TIME_ZONE_INFORMATION
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DYNAMIC_TIME_ZONE_INFORMATION
    {
        public int Bias;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;
        public SYSTEMTIME StandardDate;
        public int StandardBias;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;
        public SYSTEMTIME DaylightDate;
        public int DaylightBias;
        /// <summary>
        /// An inline 128-character buffer rather than a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string TimeZoneKeyName;
        /// <summary>
        /// U1 makes the bool a single byte; default bool marshalling uses 4 bytes and would shift
        /// the struct size.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool DynamicDaylightTimeDisabled;
    }

    // Win32 LUID
    [StructLayout(LayoutKind.Sequential)]
    public struct LUID
    {
        /// <summary>
        /// The 64-bit identifier split into an unsigned low half and a signed high half.
        /// </summary>
        public UInt32 LowPart;
        public Int32 HighPart;
    }

    // Win32 LUID_AND_ATTRIBUTES
    [StructLayout(LayoutKind.Sequential)]
    public struct LUID_AND_ATTRIBUTES
    {
        public LUID Luid;
        public UInt32 Attributes;
    }

    // Win32 TOKEN_PRIVILEGES with room for one privilege
    [StructLayout(LayoutKind.Sequential)]
    public struct TOKEN_PRIVILEGE
    {
        /// <summary>
        /// Room for exactly one entry follows the count, so the count passed must not exceed 1.
        /// </summary>
        public UInt32 PrivilegeCount;
        public LUID_AND_ATTRIBUTES Privilege;
    }
}
