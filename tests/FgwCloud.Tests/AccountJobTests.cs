/*
 * Checks FgwCloud's account jobs by running its start through Fgw.Run against Fgw.Server. Each
 * test then reads the text the run returns, the values it wrote under the user's Environment
 * registry area, or what the server received. Run insists on a 0 exit and returns the out text,
 * and UserValue reads a registry string for Version. Tests change shared server and registry
 * state, so the update check puts its changes back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FgwCloudServer;
using Microsoft.Win32;
using Xunit;

namespace FgwCloud.Tests
{
    /// <summary>Sign-in, account queries, usage record, cache clear, update check and support package, each through FgwCloud's start.</summary>
    public class AccountJobTests
    {
        private const int Version = 30;

        private static string Run(params string[] args)
        {
            string memory;
            // No dialog handler is given, and every message box is answered Yes.
            Assert.Equal(0, Fgw.Run(out memory, null, DialogResult.Yes, args));
            return memory;
        }

        private static string UserValue(string name)
        {
            return FGCRegistryUtil.GetRegValueString("Environment", name, Version, false, "");
        }

        [Fact]
        public void AuthPutsTheTokenInTheMemoryAndTheServiceDatesInTheRegistry()
        {
            Fgw.Server.AddAccount("auth@job.example", "secret", true);
            string token = Run("/AUTH", "/ID:auth@job.example", "/PW:secret", "/MEM:authmem", "/MUTEX:authmtx");
            Assert.Matches("^[0-9A-Za-z]{32}$", token);
            // Both service dates in the registry must equal the account's CloudLimit in yyyyMMdd
            // form.
            string limit = Fgw.Server.GetAccount("auth@job.example").CloudLimit.ToString("yyyyMMdd");
            Assert.Equal(limit, UserValue("LimitDate_Cloudservice"));
            Assert.Equal(limit, UserValue("LimitDate_Contentsdownload"));
        }

        [Fact]
        public void SubscriptionInfoReportsARegisteredSerialAsValidWithItsDate()
        {
            DateTime limit = DateTime.Today.AddYears(1);
            Fgw.Server.AddSubscription("SERIAL-OK-0001", limit);
            string text = Run("/SUBSCRIPTIONINFO", "/SERIAL:SERIAL-OK-0001", "/MEM:submem", "/MUTEX:submtx");
            Assert.StartsWith("SUBSCRIPTION_OK:" + limit.ToString("yyyyMMdd") + ":", text);
            Assert.Equal(limit.ToString("yyyyMMdd"), UserValue("LimitDate_Subscription"));
        }

        [Fact]
        public void RegistStatusGivesTheThreeFlagsTheServerHolds()
        {
            CloudAccount account = Fgw.Server.AddAccount("regist@job.example", "secret");
            account.UserRegist = true;
            account.CloudEnable = true;
            // ProductRegist is left as AddAccount made it, so it comes back as 0 between the two
            // flags set to 1.
            Assert.Equal("USERREGIST:1,PRODUCTREGIST:0,CLOUDENABLE:1",
                Run("/REGISTSTATUS", "/ID:regist@job.example", "/MEM:regmem", "/MUTEX:regmtx"));
        }

        [Fact]
        public void PrintSendsTheUsageRecordWithTheUniqueCode()
        {
            // The UniqueCode is written into the product's HKCU key first, because the usage
            // record must carry it.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FGCCommonProductInfo.FGC_COMMON_REGKEY_FGW_HKCU + FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGW))
            {
                key.SetValue("UniqueCode", "UNIQUE-CODE-0001");
            }
            // Counting first and then taking Single() of the new entries proves that this run sent
            // exactly one record.
            int before = Fgw.Server.UseInfos.Count;
            Run("/PRINT", "/FNAME:card.fgl", "/COUNT:3", "/OUTPUTTYPE:1", "/DEVICENAME:printer");
            ReceivedRequest record = Fgw.Server.UseInfos.Skip(before).Single();
            Assert.Equal("UNIQUE-CODE-0001", record.Params["uniquecode"]);
            Assert.Equal("card.fgl", record.Params["filename"]);
            Assert.Equal("3", record.Params["sheetcount"]);
        }

        [Fact]
        public void ClearRemovesTheCaches()
        {
            string[] caches =
            {
                FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_COMMONDATA, Version, true) + "\\FileList",
                FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_TEMP, Version, true),
            };
            foreach (string dir in caches)
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(dir + "\\cached.xml", "<x/>");
            }
            Run("/CLEAR");
            // The run must have shown a message box that mentions the cache files.
            Assert.Contains(Fgw.Boxes, b => b.Contains("キャッシュファイル"));
            Assert.All(caches, dir => Assert.False(File.Exists(dir + "\\cached.xml")));
        }

        [Fact]
        public void ChkUpdateReportsAnUpdateWhenTheServerApiIsNewer()
        {
            Fgw.Server.ApiVersion = "3.5";
            try
            {
                // With the server reporting 3.5, /CHKUPDATE returns 1 instead of 0.
                Assert.Equal(1, Fgw.Run("/CHKUPDATE"));
            }
            finally
            {
                // The server and the stored LatestApiVersion both go back to 3.0, so later tests
                // see no newer version.
                Fgw.Server.ApiVersion = "3.0";
                FGCRegistryUtil.SetRegValueString("Environment", "LatestApiVersion", Version, "3.0");
            }
        }

        [Fact]
        public void SupportToolSendsTheInventoryPackage()
        {
            int before = Fgw.Server.Configurations.Count;
            Run("/SUPPORTTOOL");
            ReceivedRequest package = Fgw.Server.Configurations.Skip(before).Single();
            Assert.Contains("VerificationPackage", package.JsonText);
            System.Version os = Environment.OSVersion.Version;
            // The package must carry the OS version as major.minor in a "#Text" JSON value.
            Assert.Contains("\"#Text\":\"" + os.Major + "." + os.Minor + "\"", package.JsonText);
        }
    }
}
