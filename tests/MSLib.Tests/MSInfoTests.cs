/*
 * Tests MSInfoManager and ClientInfoManager against ini files under the shared root. It covers
 * what Initialize writes on an empty or partial config and how SetInstallConfig moves install
 * values in. It also covers the read, write and check helpers and the life of the client ini.
 * Several tests delete the Config folder first so that Initialize starts from a known state.
 */
using System;
using System.IO;
using System.Linq;
using MSLib.MSInfo;
using Xunit;

namespace MSLib.Tests
{
    public class MSInfoTests : RootTest
    {
        /// <summary>
        /// The same key as DEF_NETWORK.XNS_REG_LONG_PATH; the section headers in xns.reg are built
        /// from it.
        /// </summary>
        private const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\XNS";

        [Fact]
        public void InitializeOnAnEmptyRootMakesTheDefaultsAndXnsReg()
        {
            Directory.Delete(Root + "Config", true);
            MSInfoManager.Initialize();

            Assert.Equal("4505", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "MasterPort"));
            Assert.Equal("MS_MASTER", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "DBVersion"));
            Assert.Equal("MS_STORAGE", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "SSDBVersion"));
            Assert.Equal("default", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "Language"));
            // The download folder is derived from the root, not fixed.
            Assert.Equal(Root + "Download", MSInfoManager.IniReadValue(MSInfoManager.UpdateSession, "DownloadFolder"));
            Assert.Equal("N", MSInfoManager.IniReadValue(MSInfoManager.WatchDogSession, "HA"));

            // xns.reg is a text registry export whose first line is the editor header.
            string[] reg = File.ReadAllLines(MSInfoManager.XnsPath);
            Assert.Equal("Windows Registry Editor Version 5.00", reg[0]);
            foreach (var id in new[] { Tuple.Create(5, "device_ipcam.dll"), Tuple.Create(8, "device_ssnp.dll"), Tuple.Create(9, "device_ipcam2.dll"), Tuple.Create(14, "device_onvif.dll"), Tuple.Create(15, "device_sunapi.dll") })
            {
                // If a header is missing, IndexOf gives -1 and reg[0] is compared, so the
                // assertion still fails.
                int at = Array.IndexOf(reg, "[" + Key + @"\Device ID\" + id.Item1 + "]");
                Assert.Equal("\"SPPath\"=\"" + id.Item2 + "\"", reg[at + 1]);
            }
            // the device ID in hex, and the SUNAPI value for the SUNAPI model alone
            Assert.Equal("\"Device ID\"=dword:e", VendorLines(reg, "ONVIF")[1]);
            Assert.Contains("\"SUNAPI\"=dword:1", VendorLines(reg, "SUNAPI"));
            Assert.Equal("\"Device ID\"=dword:8", VendorLines(reg, "SNC-1300")[1]);
            Assert.Equal("\"Device ID\"=dword:5", VendorLines(reg, "SNV-3080")[1]);
            // The SUNAPI value appears only once in the whole file.
            Assert.Single(reg, line => line.StartsWith("\"SUNAPI\""));
        }

        private static string[] VendorLines(string[] reg, string name)
        {
            // Returns the lines after the named vendor's header up to the next header, or an empty
            // array if the header is absent.
            return reg.SkipWhile(line => line != "[" + Key + @"\Vendor\Quavilor\" + name + "]").Skip(1).TakeWhile(line => !line.StartsWith("[")).ToArray();
        }

        [Fact]
        public void InitializeFillsMissingKeysAndKeepsHeldValues()
        {
            Directory.Delete(Root + "Config", true);
            Directory.CreateDirectory(Root + "Config");
            // A partial file: MasterPort is held, and Model is present but empty.
            File.WriteAllText(MSInfoManager.MSInfoPath, "[Common]\r\nMasterPort=4600\r\nModel=\r\n");
            MSInfoManager.Initialize();

            // Held values survive and absent keys get defaults; Language ends up English here, not
            // the "default" written on an empty root.
            Assert.Equal("4600", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "MasterPort"));
            Assert.Equal("English", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "Language"));
            Assert.Equal("MS_MASTER", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "DBVersion"));
            Assert.Equal("Y", MSInfoManager.IniReadValue(MSInfoManager.UpdateSession, "AutoRun"));
        }

        [Fact]
        public void SetInstallConfigCopiesInstallIniAndDeletesIt()
        {
            // Language is given alongside OSLanguage and wins; MasterPort is read as hexadecimal,
            // so 1199 becomes 4505 (0x1199).
            File.WriteAllText(MSInfoManager.InstallPath, "[Install]\r\nModel=RS-16\r\nLanguage=Korean\r\nOSLanguage=Japanese\r\nMasterPort=1199\r\n");
            MSInfoManager.SetInstallConfig();

            Assert.Equal("RS-16", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "Model"));
            Assert.Equal("Korean", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "Language"));
            Assert.Equal("4505", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "MasterPort"));
            // The install file is removed once its values are copied.
            Assert.False(File.Exists(MSInfoManager.InstallPath));
        }

        [Fact]
        public void SetInstallConfigFallsBackToOSLanguageAndKeepsInstallIniOnBadHex()
        {
            File.WriteAllText(MSInfoManager.InstallPath, "[Install]\r\nOSLanguage=Japanese\r\nMasterPort=zz\r\n");
            // "zz" is not hexadecimal, so the call throws FormatException.
            Assert.Throws<FormatException>(() => MSInfoManager.SetInstallConfig());

            // Language was written before the port failed, and the install file remains because
            // deletion comes last.
            Assert.Equal("Japanese", MSInfoManager.IniReadValue(MSInfoManager.CommonSession, "Language"));
            Assert.True(File.Exists(MSInfoManager.InstallPath));
            File.Delete(MSInfoManager.InstallPath);
        }

        [Fact]
        public void IniValuesAreReadWrittenAndChecked()
        {
            string other = Root + @"Config\Other.ini";
            File.Delete(other);
            // The optional last argument picks another ini file, which a write creates if missing.
            MSInfoManager.IniWriteValue("Sec", "Name", "value", other);
            Assert.Equal("value", MSInfoManager.IniReadValue("Sec", "Name", other));
            // A missing key reads as an empty string.
            Assert.Equal("", MSInfoManager.IniReadValue("Sec", "Missing", other));

            MSInfoManager.IniWriteValue("Check", "Held", "mine");
            MSInfoManager.IniWriteValue("Check", "Empty", "");
            // IniCheckValue writes the default only when the key is absent or empty, and keeps a
            // held value.
            MSInfoManager.IniCheckValue("Check", "Held", "default");
            MSInfoManager.IniCheckValue("Check", "Empty", "default");
            MSInfoManager.IniCheckValue("Check", "New", "default");
            Assert.Equal("mine", MSInfoManager.IniReadValue("Check", "Held"));
            Assert.Equal("default", MSInfoManager.IniReadValue("Check", "Empty"));
            Assert.Equal("default", MSInfoManager.IniReadValue("Check", "New"));

            Assert.Equal(1.5, MSInfoManager.ToDouble("1.5"));
            // Text that can't be parsed yields 0 instead of throwing.
            Assert.Equal(0, MSInfoManager.ToDouble("abc"));
        }

        [Fact]
        public void ClientInfoIsWrittenReadAndRemoved()
        {
            ClientInfoManager.RemoveFile();
            Assert.False(ClientInfoManager.IsExist());

            ClientInfoManager.IniWriteValue(ClientInfoManager.MediaGatewaySession, "Port", "4510");
            Assert.True(ClientInfoManager.IsExist());
            Assert.Equal("4510", ClientInfoManager.IniReadValue(ClientInfoManager.MediaGatewaySession, "Port"));

            Assert.True(ClientInfoManager.RemoveFile());
            Assert.False(ClientInfoManager.IsExist());
            // RemoveFile returns true even when there is no file to remove.
            Assert.True(ClientInfoManager.RemoveFile());
        }
    }
}
