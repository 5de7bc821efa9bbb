/*
 * Prepares a root folder and runs the library's start-up steps against it, printing each result.
 * It points MSInfoManager and ClientInfoManager at the root, lays out the helper script and SQLite
 * databases, and initializes the ini and fills it from an install file. It then logs a line,
 * checks a TCP port and the service ports, and reads the first IPv4 interface's settings. Given an
 * SMTP host and port, it also sends a test mail. Both managers' Path must be set before anything
 * else touches them, because every later step resolves its files from it.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using MSLib.Control.DB;
using MSLib.Control.Network;
using MSLib.Diagnostics;
using MSLib.Diagnostics.SOLRALIX;
using MSLib.MSInfo;
using MSLib.Network.Mail;
using MSLib.Units;

/// <summary>
/// MSLib as a service uses it at start, against a root folder of its own.
/// Usage: mono Example.exe ROOT [SMTP_HOST SMTP_PORT]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Only one or three arguments are accepted; exit code 2 marks a usage error and 0 a
        // completed run.
        if (args.Length != 1 && args.Length != 3)
        {
            Console.WriteLine("usage: Example.exe ROOT [SMTP_HOST SMTP_PORT]");
            return 2;
        }
        // Makes the root absolute with exactly one trailing slash, because later paths append
        // names such as "Bin/Service" directly; "data//" becomes "<full path>/data/".
        string root = Path.GetFullPath(args[0]).TrimEnd('/') + "/";
        Directory.CreateDirectory(root);
        MSInfoManager.Path = root;
        ClientInfoManager.Path = root;
        LayOutStandIns(root);

        MSInfoManager.Initialize();
        Console.WriteLine("MSInfoManager.Initialize: " + MSInfoManager.MSInfoPath + " exists: " + File.Exists(MSInfoManager.MSInfoPath));

        // SetInstallConfig reads MasterPort as hexadecimal, so 1199 lands in the ini as 4505
        // (0x1199), and the install file is deleted once copied, as the tests show.
        File.WriteAllText(MSInfoManager.InstallPath, "[Install]\r\nModel=RS-16\r\nLanguage=English\r\nMasterPort=1199\r\n");
        MSInfoManager.SetInstallConfig();
        string masterPort = MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "MasterPort");
        Console.WriteLine("MSInfoManager.SetInstallConfig: Model " + MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "Model") + ", MasterPort " + masterPort);

        SOLRALIXDebug.WriteLine("Example started", "Example", "Main");
        Console.WriteLine("SOLRALIXDebug.WriteLine: logged under " + root + "Log/Repository");

        // With three arguments the SMTP port is also the port CheckTcp probes; otherwise the
        // MasterPort read back is parsed, and int.Parse throws if the ini holds no number.
        int port = args.Length == 3 ? int.Parse(args[2]) : int.Parse(masterPort);
        Console.WriteLine("PortCheck.CheckTcp(" + port + "): " + PortCheck.CheckTcp(port));

        Console.WriteLine("PortCheck.CheckServicePort: " + PortCheck.CheckServicePort());

        // Takes the first non-loopback adapter with an IPv4 unicast address; First throws
        // InvalidOperationException when there is none.
        NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork));
        // The ref outputs start empty, so they print as blanks if the lookup fails.
        string mac = "", ip = "", mask = "", gateway = "", dns1 = "", dns2 = "";
        bool read = NetworkSetting.GetNetworkInfoByNICDesc(nic.Description, ref mac, ref ip, ref mask, ref gateway, ref dns1, ref dns2);
        Console.WriteLine(string.Format("NetworkSetting.GetNetworkInfoByNICDesc({0}): {1} mac {2} ip {3} mask {4} gateway {5} dns {6} {7}", nic.Description, read, mac, ip, mask, gateway, dns1, dns2));

        if (args.Length == 3)
        {
            // Only server, port, sender, subject and one receiver are set; the rest keeps the
            // Email constructor defaults, and passing true sends a test mail stamped with the
            // sending time.
            Email mail = new Email();
            mail.m_strSenderServer = args[1];
            mail.m_nSMTPPort = port;
            mail.m_strSenderAddr = "recorder@example.com";
            mail.m_strSubject = "Recording Server mail test";
            mail.m_lstReceiver.Add(new EmailReceiver() { m_strAddress = "admin@example.com" });
            Console.WriteLine("MailSender.SendMail (test mail): " + MailSender.SendMail(mail, true));
        }
        return 0;
    }

    /// <summary>
    /// What Windows has and this machine has not: nicInfo.bat's stand-in, and the master and
    /// storage databases made from the shipped schema on SQLite.
    /// </summary>
    private static void LayOutStandIns(string root)
    {
        // The script and schema come from the executable's folder, not from the root.
        string here = AppDomain.CurrentDomain.BaseDirectory;
        Directory.CreateDirectory(root + "Bin/Service");
        File.Copy(Path.Combine(here, "stubs/nicInfo.bat"), root + "Bin/Service/nicInfo.bat", true);

        // Every later OLEDBAdapter connection uses the SQLite provider; GetFactory throws if no
        // factory is registered under that name.
        OLEDBAdapter.ProviderName = "Mono.Data.Sqlite";
        DbProviderFactory factory = DbProviderFactories.GetFactory(OLEDBAdapter.ProviderName);
        string schema = File.ReadAllText(Path.Combine(here, "Schema.sql"));
        Directory.CreateDirectory(root + "system");
        foreach (string db in new[] { "MS_MASTER", "MS_STORAGE" })
        {
            // Each run starts from a fresh database file; File.Delete does nothing when the file
            // is absent.
            File.Delete(root + "system/" + db + ".mdb");
            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = "Data Source=" + root + "system/" + db + ".mdb";
                conn.Open();
                DbCommand cmd = conn.CreateCommand();
                // The whole schema runs as one command text.
                cmd.CommandText = schema;
                cmd.ExecuteNonQuery();
                // Only the master database gets a NetworkInfo row; the storage one stays empty for
                // CheckServicePort to fill from it.
                if (db == "MS_MASTER")
                {
                    cmd.CommandText = "INSERT INTO NetworkInfo (MasterControlPort, StorageControlPort) VALUES (4505, 4520)";
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
