/*
 * Reports which local ports are in use by reading the machine's TCP connection, TCP listener and
 * UDP listener tables through IPGlobalProperties, and refreshes stored network settings from
 * database files. The check methods build a fresh port list on every call and then test
 * membership, so each answer reflects the tables at that moment. The show method logs the same
 * tables with their addresses. The service-port routine reads network info from one database file,
 * records the master port in the settings file, then writes that info into a second database file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net;
using MSLib.Control;
using MSLib.Units;
using MSLib.Control.DB;
using MSLib.MSInfo;


namespace MSLib.Diagnostics.SOLRALIX
{
    public static class PortCheck
    {
        /// <summary>
        /// A port counts as used if any open connection or any listener holds it locally; remote
        /// ports are never looked at, so a port used only as the far end of a connection gives
        /// false.
        /// </summary>
        public static bool CheckTcp(int port)
        {
            return GetTcpPort().Contains(port);
        }
        public static bool CheckUdp(int port)
        {
            return GetUdpPort().Contains(port);
        }

        /// <summary>
        /// Connection local ports are added first, then listener ports, with one entry per
        /// connection or listener, so duplicates are normal: a listener on 80 with two accepted
        /// connections yields 80 three times.
        /// </summary>
        public static List<int> GetTcpPort()
        {
            List<int> result = new List<int>();
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = properties.GetActiveTcpConnections();
            IPEndPoint[] tcpActiveArray = properties.GetActiveTcpListeners();

            foreach (var conn in tcpConnInfoArray)
            {
                result.Add(conn.LocalEndPoint.Port);
            }
            foreach (var conn in tcpActiveArray)
            {
                result.Add(conn.Port);
            }
            return result;
        }
        /// <summary>
        /// UDP has no connection table, so only the listener table is read.
        /// </summary>
        public static List<int> GetUdpPort()
        {
            List<int> result = new List<int>();
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] udpActiveArray = properties.GetActiveUdpListeners();
            foreach (var conn in udpActiveArray)
            {
                result.Add(conn.Port);
            }
            return result;
        }


        public static void ShowPortCheck()
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = properties.GetActiveTcpConnections();
            IPEndPoint[] tcpActiveArray = properties.GetActiveTcpListeners();
            IPEndPoint[] udpActiveArray = properties.GetActiveUdpListeners();
            // Each table is logged as a count line followed by one address : port line per entry.
            SOLRALIXDebug.WriteLine("tcpConnInfoArray " + tcpConnInfoArray.Length.ToString(), "NULL", "NULL", Level._2);
            foreach (var conn in tcpConnInfoArray)
            {
                string temp = string.Format("{0} : {1}", conn.LocalEndPoint.Address, conn.LocalEndPoint.Port.ToString());
                SOLRALIXDebug.WriteLine(temp, "NULL", "NULL", Level._2);
            }

            SOLRALIXDebug.WriteLine("tcpActiveArray " + tcpActiveArray.Length.ToString(), "NULL", "NULL", Level._2);
            foreach (var conn in tcpActiveArray)
            {
                string temp = string.Format("{0} : {1}", conn.Address, conn.Port.ToString());
                SOLRALIXDebug.WriteLine(temp, "NULL", "NULL", Level._2);
            }

            SOLRALIXDebug.WriteLine("udpActiveArray " + udpActiveArray.Length.ToString(), "NULL", "NULL", Level._2);
            foreach (var conn in udpActiveArray)
            {
                string temp = string.Format("{0} : {1}", conn.Address, conn.Port.ToString());
                SOLRALIXDebug.WriteLine(temp, "NULL", "NULL", Level._2);
            }
        }

        public static bool CheckServicePort()
        {
            try
            {
                //AVS NetWork DB Read
                OLEDBAdapter sql = new OLEDBAdapter();
                string dbPath = MSInfoManager.Path;
                string dbVersion = MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "DBVersion");
                string dbFilePath = dbPath + @"system\" + dbVersion + ".mdb";
                // The adapter is pointed at a file built from the install path and the DBVersion
                // setting, e.g. version V1 gives <Path>system\V1.mdb.
                sql.CreateDBWithFullPath(dbFilePath);

                NetworkInfo avsNetworkInfo = new NetworkInfo();
                sql.SelectMasterNetworkInfo(ref avsNetworkInfo);

                sql.SelectStorageNetworkInfo(ref avsNetworkInfo);
                
                MSInfoManager.IniWriteValue(MSInfoManager.CommonSession, "MasterPort", avsNetworkInfo.m_nMasterControlPort.ToString());

                dbFilePath = "";
                dbVersion = MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSDBVersion");
                dbFilePath = dbPath + @"system\" + dbVersion + ".mdb";
                // Re-pointing the same adapter at the file named by SSDBVersion has to come after
                // both selects, because the avsNetworkInfo filled from the first file is what gets
                // written here.
                sql.CreateDBWithFullPath(dbFilePath);

                sql.UpdateStorageNetworkInfo(avsNetworkInfo);
            }
            catch
            {
                // Any exception, including one from the settings write, yields false; steps
                // already done, such as the MasterPort entry, stay as written.
                return false;
            }

            return true;
        }
    }
}
