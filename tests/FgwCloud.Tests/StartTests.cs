using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;
using FgwCloud;

namespace FgwCloud.Tests
{
    /// <summary>
    /// Starts FgwCloud.exe as the main program does, with the registry values the installer
    /// writes. Mono keeps the registry in files; MONO_REGISTRY_PATH moves HKLM into a temp folder,
    /// for this process (set before its first registry use) and for the child it starts.
    /// </summary>
    public class StartTests
    {
        private static readonly string RegistryRoot = Path.Combine(Path.GetTempPath(), "FgwCloudTests_" + Guid.NewGuid().ToString("N"));

        static StartTests()
        {
            Directory.CreateDirectory(RegistryRoot);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryRoot);
        }

        private static string ExePath
        {
            // CodeBase, not Location: the test host may run a shadow copy.
            get { return new Uri(typeof(FGCParamInfo).Assembly.CodeBase).LocalPath; }
        }

        /// <summary>
        /// The values every start reads: the installed program (Path + ExeFileName must name an
        /// existing file), the edition, and the server settings of versions 30, 24 and 25, here
        /// the test's own local addresses, stored encoded as the product-info classes read them.
        /// </summary>
        private static void WriteInstallerValues()
        {
            string strBase = (Environment.Is64BitOperatingSystem ? FGCCommonProductInfo.FGC_COMMON_REGKEY_FGW_HKLM_64 : FGCCommonProductInfo.FGC_COMMON_REGKEY_FGW_HKLM_32) + FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGW + "\\";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(strBase + "30.0"))
            {
                key.SetValue("Path", Path.GetDirectoryName(ExePath) + Path.DirectorySeparatorChar);
                key.SetValue("ExeFileName", Path.GetFileName(ExePath));
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(strBase + @"30.0\Setup"))
            {
                key.SetValue("EditionCode", 1, RegistryValueKind.DWord);
            }
            foreach (var entry in new[] { Tuple.Create(30, "YOUR_DECODE_KEY"), Tuple.Create(24, "X9JVfhLdlyVnL76X"), Tuple.Create(25, "X9JVfhLdlyVnL76X") })
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(strBase + entry.Item1 + @".0\Environment"))
                {
                    key.SetValue("FgcServerURL", FGCStringUtil.Encode("http://127.0.0.1:9/fgcloud/", entry.Item2));
                    key.SetValue("FgcServerURL_NetPrint", FGCStringUtil.Encode("http://127.0.0.1:9/netprint/", entry.Item2));
                    key.SetValue("FgcSubScriptionCheckCryptIv", FGCStringUtil.Encode("0123456789abcdef", entry.Item2));
                }
            }
        }

        private static int RunExe(string strArgs)
        {
            bool bMono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo psi = new ProcessStartInfo(bMono ? "mono" : ExePath, bMono ? "\"" + ExePath + "\" " + strArgs : strArgs);
            psi.UseShellExecute = false;
            psi.WorkingDirectory = Path.GetDirectoryName(ExePath);
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryRoot;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(psi))
            {
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("FgwCloud.exe did not exit within 60 s");
                }
                return process.ExitCode;
            }
        }

        [Fact]
        public void StartWithoutModeSwitchRunsNothingAndExitsZero()
        {
            WriteInstallerValues();

            Assert.Equal(0, RunExe(""));
        }
    }
}
