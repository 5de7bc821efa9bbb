/*
 * Tests how NetworkSetting reads ipconfig-style text and which netsh command lines it issues. Each
 * test first calls NicInfo, which replaces Bin/Service/nicInfo.bat under Root with a shell script
 * that prints a fixed listing, so every NetworkSetting call in that test parses exactly that text.
 * The read tests check lookups by adapter description and interface name. The set tests compare
 * the lines logged to the file named by NETSH_LOG.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using MSLib.Control.Network;
using Xunit;

namespace MSLib.Tests
{
    public class NetworkTests : RootTest
    {
        /// <summary>
        /// Description of the second adapter in the listing; the listing and the lookups share it,
        /// so the two always match.
        /// </summary>
        private const string Realtek = "Realtek PCIe GbE Family Controller";

        /// <summary>
        /// Two adapter blocks with CRLF endings. The second block has two IPv4/mask pairs and a DNS
        /// list whose second server sits on an unlabelled, indented continuation line, so the parse
        /// must take the first pair and still pick up that continuation.
        /// </summary>
        private const string IpConfig =
            "\r\nWindows IP Configuration\r\n\r\n" +
            "   Host Name . . . . . . . . . . . . : SERVER\r\n\r\n" +
            "Ethernet adapter Local Area Connection:\r\n\r\n" +
            "   Description . . . . . . . . . . . : Intel(R) PRO/1000 MT Network Connection\r\n" +
            "   Physical Address. . . . . . . . . : 00-15-5D-01-02-03\r\n" +
            "   IPv4 Address. . . . . . . . . . . : 192.0.2.5(Preferred) \r\n" +
            "   Subnet Mask . . . . . . . . . . . : 255.255.255.0\r\n" +
            "   Default Gateway . . . . . . . . . : 192.0.2.1\r\n" +
            "   DNS Servers . . . . . . . . . . . : 192.0.2.2\r\n" +
            "   NetBIOS over Tcpip. . . . . . . . : Enabled\r\n\r\n" +
            "Ethernet adapter Ethernet 2:\r\n\r\n" +
            "   Description . . . . . . . . . . . : " + Realtek + "\r\n" +
            "   Physical Address. . . . . . . . . : 00-1A-2B-3C-4D-5E\r\n" +
            "   IPv4 Address. . . . . . . . . . . : 198.51.100.20(Preferred) \r\n" +
            "   Subnet Mask . . . . . . . . . . . : 255.255.0.0\r\n" +
            "   IPv4 Address. . . . . . . . . . . : 198.51.100.21(Preferred) \r\n" +
            "   Subnet Mask . . . . . . . . . . . : 255.255.255.0\r\n" +
            "   Default Gateway . . . . . . . . . : 198.51.100.1\r\n" +
            "   DNS Servers . . . . . . . . . . . : 198.51.100.2\r\n" +
            "                                       198.51.100.3\r\n" +
            "   NetBIOS over Tcpip. . . . . . . . : Enabled\r\n";

        /// <summary>
        /// nicInfo.bat, as a script that prints the given text.
        /// </summary>
        private static void NicInfo(string output)
        {
            Directory.CreateDirectory(Root + "Bin/Service");
            File.WriteAllText(Root + "Bin/Service/ipconfig.txt", output);
            // The script prints the file with cat rather than echoing the text, so CRLFs and
            // parentheses reach the parser unchanged; the single quotes keep a Root containing
            // spaces as one path.
            File.WriteAllText(Root + "Bin/Service/nicInfo.bat", "#!/bin/sh\ncat '" + Root + "Bin/Service/ipconfig.txt'\n");
            // The script cannot be started without the execute bit, and WaitForExit makes sure the
            // mode is set before the test calls NetworkSetting.
            Process.Start("chmod", "+x " + Root + "Bin/Service/nicInfo.bat").WaitForExit();
        }

        [Fact]
        public void NetworkInfoIsReadForADescription()
        {
            NicInfo(IpConfig);
            string mac = "", ip = "", mask = "", gateway = "", dns1 = "", dns2 = "";
            Assert.True(NetworkSetting.GetNetworkInfoByNICDesc(Realtek, ref mac, ref ip, ref mask, ref gateway, ref dns1, ref dns2));
            Assert.Equal("00-1A-2B-3C-4D-5E", mac);
            Assert.Equal("198.51.100.20", ip);
            Assert.Equal("255.255.0.0", mask);
            Assert.Equal("198.51.100.1", gateway);
            Assert.Equal("198.51.100.2", dns1);
            Assert.Equal("198.51.100.3", dns2);

            // The text is only the start of the Intel adapter's description, so a partial
            // description still matches. The same ref variables are reused: dns2 coming back empty
            // shows that values left over from the previous adapter are overwritten.
            Assert.True(NetworkSetting.GetNetworkInfoByNICDesc("Intel(R) PRO/1000", ref mac, ref ip, ref mask, ref gateway, ref dns1, ref dns2));
            Assert.Equal("192.0.2.5", ip);
            Assert.Equal("192.0.2.2", dns1);
            Assert.Equal("", dns2);
        }

        [Fact]
        public void OutputWithoutTheHeaderGivesFalse()
        {
            // Without the "Windows IP Configuration" header the result is false, even though an
            // adapter line is present.
            NicInfo("Ethernet adapter Ethernet 2:\r\n");
            string mac = "", ip = "", mask = "", gateway = "", dns1 = "", dns2 = "";
            Assert.False(NetworkSetting.GetNetworkInfoByNICDesc(Realtek, ref mac, ref ip, ref mask, ref gateway, ref dns1, ref dns2));
        }

        [Fact]
        public void InterfaceNameIsFoundForADescription()
        {
            NicInfo(IpConfig);
            // The interface name is the text between "Ethernet adapter " and the colon; an unknown
            // description gives an empty string rather than null.
            Assert.Equal("Ethernet 2", NetworkSetting.GetInterfaceName(Realtek));
            Assert.Equal("Local Area Connection", NetworkSetting.GetInterfaceName("Intel(R) PRO/1000"));
            Assert.Equal("", NetworkSetting.GetInterfaceName("No Such Adapter"));
        }

        [Fact]
        public void SetNetworkInfoRunsNetshForAddressAndDns()
        {
            NicInfo(IpConfig);
            string log = Env("NETSH_LOG");
            // The log is deleted first, so the file read afterwards holds only the lines from this
            // call.
            File.Delete(log);
            // The DNS argument is a comma-and-space separated list: the first server goes through
            // "set dns ... static" and each later one through "add dns", always against the quoted
            // interface name resolved from the description.
            Assert.True(NetworkSetting.SetNetworkInfo(Realtek, "198.51.100.50", "255.255.255.0", "198.51.100.1", "198.51.100.2, 198.51.100.3"));

            string[] expected = {
                "interface ip set address \"Ethernet 2\" static 198.51.100.50 255.255.255.0 198.51.100.1",
                "interface ip set dns \"Ethernet 2\" static 198.51.100.2",
                "interface ip add dns \"Ethernet 2\" 198.51.100.3" };
            // each netsh call is done before the next starts, and all before the method returns
            Assert.Equal(expected, File.ReadAllLines(log));
        }

        [Fact]
        public void SetNetworkInfoRefusesEmptyOrUnsafeInput()
        {
            NicInfo(IpConfig);
            string log = Env("NETSH_LOG");
            File.Delete(log);
            // In order: empty IP, empty DNS, IP with a space, mask with a quote, gateway with '&',
            // and an unknown adapter; each must return false.
            Assert.False(NetworkSetting.SetNetworkInfo(Realtek, "", "255.255.255.0", "198.51.100.1", "198.51.100.2"));
            Assert.False(NetworkSetting.SetNetworkInfo(Realtek, "198.51.100.50", "255.255.255.0", "198.51.100.1", ""));
            Assert.False(NetworkSetting.SetNetworkInfo(Realtek, "198.51.100.50 x", "255.255.255.0", "198.51.100.1", "198.51.100.2"));
            Assert.False(NetworkSetting.SetNetworkInfo(Realtek, "198.51.100.50", "255.255.255.0\"", "198.51.100.1", "198.51.100.2"));
            Assert.False(NetworkSetting.SetNetworkInfo(Realtek, "198.51.100.50", "255.255.255.0", "198.51.100.1 &", "198.51.100.2"));
            Assert.False(NetworkSetting.SetNetworkInfo("No Such Adapter", "198.51.100.50", "255.255.255.0", "198.51.100.1", "198.51.100.2"));
            // Gives any netsh process that might have been started time to write its line before
            // the test checks that no log exists.
            Thread.Sleep(300);
            Assert.False(File.Exists(log));
        }
    }
}
