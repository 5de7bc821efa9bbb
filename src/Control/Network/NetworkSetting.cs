/*
 * Reads and changes a Windows network adapter's IPv4 settings by running external commands. For
 * reading, it runs the nicInfo.bat script under MSInfoManager.Path, normalizes the text output and
 * walks it line by line. GetNetworkInfoByNICDesc collects values from the section whose lines
 * contain a given description. GetInterfaceName maps a description to the adapter name in the
 * nearest "Ethernet adapter" header above it. SetNetworkInfo resolves that name first, then runs
 * netsh.exe up to three times: static address, then primary DNS, then an optional secondary DNS.
 * Each call starts its own processes, and nothing is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using MSLib.MSInfo;

namespace MSLib.Control.Network
{
    public static class NetworkSetting
    {
        /// <summary>
        /// Description を指定して GetIpAddress を取得する
        /// </summary>
        /// <param name="nic_desc"></param>
        /// <param name="source_mac"></param>
        /// <param name="ip_address"></param>
        /// <param name="subnet_mask"></param>
        /// <param name="gateway"></param>
        /// <param name="dns1"></param>
        /// <param name="dns2"></param>
        /// <returns></returns>
        public static bool GetNetworkInfoByNICDesc(string nic_desc, ref string source_mac, ref string ip_address, ref string subnet_mask, ref string gateway, ref string dns1, ref string dns2)
        {
            // Any exception makes the method return false, and the ref arguments keep whatever was
            // already assigned. This includes output without the "Windows IP Configuration"
            // marker, where IndexOf gives -1 and Substring(-1) throws.
            try
            {
                // Only the first IPv4 address found is taken, together with a Subnet Mask on the
                // line right after it; later IPv4 lines are ignored.
                bool bFoundIp = false;

                ProcessStartInfo psi = new ProcessStartInfo();

                psi.FileName = MSInfoManager.Path + @"Bin\Service\nicInfo.bat";

                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;
                // The exit code of the script is never checked; only its text output is used.
                using (Process process = Process.Start(psi))
                using (StreamReader sr = process.StandardOutput) // テキスト出力リダイレクト先ストリーム
                {
                    // プロセスの標準出力を最後まで読み、終了を待つ
                    string ipinfo = sr.ReadToEnd();

                    int stpos = ipinfo.IndexOf("Windows IP Configuration");
                    // Everything before the marker is dropped, so any banner text printed earlier
                    // by the script cannot match the label tests below.
                    ipinfo = ipinfo.Substring(stpos);

                    ipinfo = ipinfo.Replace("\r\n", "\n");
                    ipinfo = ipinfo.Replace(". :", " ");
                    ipinfo = ipinfo.Replace(". ", "");

                    string[] info = ipinfo.Split('\n');
                    for (int i = 0; i < info.Length; i++)
                    {
                        // A plain substring test starts the section at the first line containing
                        // nic_desc, whatever label that line carries. After the inner loop stops
                        // at a header, the outer loop keeps scanning and can match again.
                        if (info[i].Contains(nic_desc))
                        {
                            i++;
                            for (; i < info.Length; i++)
                            {
                                // The next adapter header ends the section, so values printed for
                                // other Ethernet adapters are not read into the ref arguments.
                                if (info[i].Contains("Ethernet adapter"))
                                {
                                    break;
                                }
                                else if (info[i].Contains("Description"))
                                {
                                    continue;
                                }
                                else if (info[i].Contains("Physical Address"))
                                {
                                    // Removing the label and every space leaves only the value,
                                    // e.g. the hardware address as printed, hyphens included.
                                    source_mac = info[i].Replace("Physical Address", "").Replace(" ", "");
                                }
                                else if (info[i].Contains("IPv4 Address"))
                                {
                                    if (!bFoundIp)
                                    {
                                        bFoundIp = true;
                                        ip_address = info[i].Replace("IPv4 Address", "").Replace("(Preferred)", "").Replace(" ", "");
                                        // The mask is looked for only on the very next line; the
                                        // index moves past that line whether or not it holds the
                                        // mask.
                                        i++;
                                        if (info[i].Contains("Subnet Mask"))
                                        {
                                            subnet_mask = info[i].Replace("Subnet Mask", "").Replace(" ", "");
                                        }
                                    }
                                }
                                else if (info[i].Contains("Default Gateway"))
                                {
                                    gateway = info[i].Replace("Default Gateway", "").Replace(" ", "");
                                }
                                else if (info[i].Contains("DNS Servers"))
                                {
                                    // Only the first DNS server appears on the labelled line; a
                                    // second one, if printed, stands alone on the following line.
                                    dns1 = info[i].Replace("DNS Servers", "").Replace(" ", "");
                                    try
                                    {
                                        // The following line is consumed and kept as dns2 only if
                                        // it parses as an Int64 once its dots are removed. Any
                                        // other text, such as a new label or an IPv6 address with
                                        // colons, throws and leaves dns2 empty.
                                        i++;
                                        dns2 = info[i].Replace(" ", "");
                                        Convert.ToInt64(dns2.Replace(".", ""));
                                    }
                                    catch
                                    {
                                        dns2 = "";
                                    }
                                }
                            }
                        }
                    }

                }

                // True means the output was read and scanned, not that nic_desc was found; with no
                // match the ref arguments are left unchanged.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// SetIpAddress
        /// </summary>
        /// <param name="source_des"></param>
        /// <param name="ip_address"></param>
        /// <param name="subnet_mask"></param>
        /// <param name="gateway"></param>
        /// <param name="dns"></param>
        /// <returns></returns>
        public static bool SetNetworkInfo(string source_des, string ip_address, string subnet_mask, string gateway, string dns)
        {
            // Every argument must be non-empty; an empty one returns false before any command
            // runs.
            if (source_des == string.Empty) return false;
            if (ip_address == string.Empty) return false;
            if (subnet_mask == string.Empty) return false;
            if (gateway == string.Empty) return false;
            if (dns == string.Empty) return false;

            Debug.WriteLine("SetNetworkInfo Start");

            try
            {
                // The description is turned into the adapter name netsh expects, and an empty
                // result means no adapter matched. The name is wrapped in double quotes below, so
                // a name containing one is refused.
                string source = GetInterfaceName(source_des);
                if (source == string.Empty || source.IndexOf('"') >= 0) return false;
                // These values go unquoted into the netsh argument string, so each must contain no
                // whitespace or double quote to stay a single argument.
                if (!IsSafeArgument(ip_address) || !IsSafeArgument(subnet_mask) || !IsSafeArgument(gateway)) return false;

                ProcessStartInfo psi = new ProcessStartInfo();

                // netsh.exe is taken from the system directory rather than looked up through PATH.
                psi.FileName = Environment.SystemDirectory + @"\netsh.exe";

                // IPアドレス, マスク, ゲートウェイ
                psi.Arguments = string.Format("interface ip set address \"{0}\" static {1} {2} {3}", source, ip_address, subnet_mask, gateway);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;

                using (Process p = Process.Start(psi))
                using (StreamReader sr = p.StandardOutput) // テキスト出力リダイレクト先ストリーム
                {
                    // プロセスの標準出力を最後まで読み、終了を待つ
                    sr.ReadToEnd();
                }

                // DNS
                string[] dnsServers = dns.Replace(" ", "").Split(',');
                if (!IsSafeArgument(dnsServers[0])) return false;
                // The same ProcessStartInfo is reused with new Arguments; each earlier run's
                // output has been read to the end before the next start.
                psi.Arguments = string.Format("interface ip set dns \"{0}\" static {1}", source, dnsServers[0]);

                // セカンダリDNSの設定を行う
                using (Process p = Process.Start(psi)) p.StandardOutput.ReadToEnd();
                // Only the second entry is added as a secondary server; any further
                // comma-separated entries are ignored.
                if (dnsServers.Length >= 2)
                {
                    if (!IsSafeArgument(dnsServers[1])) return false;
                    psi.Arguments = string.Format("interface ip add dns \"{0}\" {1}", source, dnsServers[1]);
                    using (Process p = Process.Start(psi)) p.StandardOutput.ReadToEnd();
                }

                // netsh exit codes and output are not inspected, so true means every command was
                // started and its output read.
                return true;
            }
            catch (Exception e)
            {
                // Failures such as netsh not starting go only to the debug output; the caller just
                // sees false.
                Debug.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// コマンド引数として安全な値か確認する
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool IsSafeArgument(string value)
        {
            return value == null || (value.IndexOf('"') < 0 && !value.Any(char.IsWhiteSpace));
        }

        /// <summary>
        /// GetInterfaceName
        /// </summary>
        /// <param name="nic_desc"></param>
        /// <returns></returns>
        public static string GetInterfaceName(string nic_desc)
        {
            // Returns an empty string when no Description line matches or when anything throws,
            // for example when the output lacks the "Windows IP Configuration" marker.
            try
            {
                string interface_name = "";

                ProcessStartInfo psi = new ProcessStartInfo();

                psi.FileName = MSInfoManager.Path + @"Bin\Service\nicInfo.bat";

                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.CreateNoWindow = true;
                using (Process process = Process.Start(psi))
                using (StreamReader sr = process.StandardOutput) // テキスト出力リダイレクト先ストリーム
                {
                    // プロセスの標準出力を最後まで読み、終了を待つ
                    string ipinfo = sr.ReadToEnd();

                    // Same normalization as in GetNetworkInfoByNICDesc, so both methods see the
                    // output in identical form.
                    int stpos = ipinfo.IndexOf("Windows IP Configuration");
                    ipinfo = ipinfo.Substring(stpos);

                    ipinfo = ipinfo.Replace("\r\n", "\n");
                    ipinfo = ipinfo.Replace(". :", " ");
                    ipinfo = ipinfo.Replace(". ", "");

                    string[] info = ipinfo.Split('\n');

                    for (int i = 0; i < info.Length; i++)
                    {
                        // The first header starts the scan, and the inner loop then runs to the
                        // end of the output, so the outer loop effectively makes a single pass.
                        if (info[i].Contains("Ethernet adapter"))
                        {
                            interface_name = info[i];
                            i++;
                            for (; i < info.Length; i++)
                            {
                                if (info[i].Contains("Ethernet adapter"))
                                {
                                    // Each new header replaces the remembered one, so a matching
                                    // Description is always paired with the nearest header above
                                    // it.
                                    interface_name = info[i];
                                    continue;
                                }
                                else if (info[i].Contains("Description"))
                                {
                                    if (info[i].Contains(nic_desc))
                                    {
                                        // The header line ends in a colon. Dropping the last
                                        // character and the prefix turns "Ethernet adapter Local
                                        // Area Connection:" into "Local Area Connection".
                                        return interface_name.Remove(interface_name.Length - 1).Replace("Ethernet adapter ","");
                                    }
                                }
                            }
                        }
                    }
                }
                return "";
            }
            catch
            {
                return "";
            }
        }
    }
}
