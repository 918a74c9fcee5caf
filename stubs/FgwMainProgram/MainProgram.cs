// Stand-in for the part of the suite's main program that starts FgwCloud.exe: it writes the
// installer's registry values, creates the named shared memory (/MEM:) and holds the mutex
// (/MUTEX:) while FgwCloud runs, then reads the answer from the memory. Mono sees named memory
// and mutexes only inside one process, so FgwCloud's entry point runs in this process, with the
// mutex held on another thread.
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Text;
using System.Threading;
using FgwCloud;
using Microsoft.Win32;

namespace FgwMainProgram
{
    public static class MainProgram
    {
        public const int MemorySize = 4096;

        /// <summary>
        /// The values every start of FgwCloud reads: the installed program (Path + ExeFileName),
        /// the edition, and the server addresses under each version the start reads, encoded
        /// with the code's own FGCStringUtil.Encode and the key its reading code uses.
        /// </summary>
        public static void WriteInstallerValues(string installedFile, string serverUrl, string netPrintUrl, string iv)
        {
            SetMachineValue(30, "", "Path", Path.GetDirectoryName(installedFile) + "\\");
            SetMachineValue(30, "", "ExeFileName", Path.GetFileName(installedFile));
            SetMachineValue(30, "Setup", "EditionCode", 1);
            foreach (var entry in new[] { Tuple.Create(30, "YOUR_DECODE_KEY"), Tuple.Create(25, "X9JVfhLdlyVnL76X"), Tuple.Create(24, "X9JVfhLdlyVnL76X") })
            {
                SetMachineValue(entry.Item1, "Environment", "FgcServerURL", FGCStringUtil.Encode(serverUrl, entry.Item2));
                SetMachineValue(entry.Item1, "Environment", "FgcServerURL_NetPrint", FGCStringUtil.Encode(netPrintUrl, entry.Item2));
                SetMachineValue(entry.Item1, "Environment", "FgcSubScriptionCheckCryptIv", FGCStringUtil.Encode(iv, entry.Item2));
            }
        }

        /// <summary>Writes an HKLM value where FGCRegistryUtil reads it (DWORD for an int).</summary>
        public static void SetMachineValue(int version, string keyName, string valueName, object value)
        {
            string path = (Environment.Is64BitOperatingSystem ? FGCCommonProductInfo.FGC_COMMON_REGKEY_FGW_HKLM_64 : FGCCommonProductInfo.FGC_COMMON_REGKEY_FGW_HKLM_32)
                + FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGW + "\\" + version + ".0\\" + keyName;
            using (var key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(valueName, value);
            }
        }

        /// <summary>
        /// Creates the memory and holds the mutex named in args while run(args) goes, and gives
        /// back run's result and the text FgwCloud left in the memory (up to the first NUL): UTF-8,
        /// or Shift_JIS for /SUBSCRIPTIONINFO, whose answer FgwCloud writes in Shift_JIS.
        /// </summary>
        public static int Run(string[] args, Func<string[], int> run, out string memoryText)
        {
            string memName = Switch(args, "/MEM:"), mutexName = Switch(args, "/MUTEX:");
            MemoryMappedFile memory = memName == null ? null : MemoryMappedFile.CreateNew(memName, MemorySize);
            var held = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);
            Thread holder = null;
            if (mutexName != null)
            {
                holder = new Thread(() =>
                {
                    using (var mutex = new Mutex(true, mutexName))
                    {
                        held.Set();
                        done.WaitOne();
                        mutex.ReleaseMutex();
                    }
                });
                holder.Start();
                held.WaitOne();
            }
            try
            {
                return run(args);
            }
            finally
            {
                done.Set();
                if (holder != null) holder.Join();
                memoryText = null;
                if (memory != null)
                {
                    using (var stream = memory.CreateViewStream())
                    {
                        var bytes = new byte[MemorySize];
                        stream.Read(bytes, 0, bytes.Length);
                        Encoding encoding = Array.Exists(args, a => a.StartsWith("/SUBSCRIPTIONINFO")) ? Encoding.GetEncoding("shift_jis") : Encoding.UTF8;
                        memoryText = encoding.GetString(bytes).Split('\0')[0];
                    }
                    memory.Dispose();
                }
            }
        }

        private static string Switch(string[] args, string name)
        {
            foreach (string arg in args)
            {
                if (arg.StartsWith(name)) return arg.Substring(name.Length).Trim('"');
            }
            return null;
        }

        /// <summary>
        /// FgwMainProgram.exe takes FgwCloud's own command line; FGW_SERVER_URL,
        /// FGW_NETPRINT_URL and FGW_IV (16 characters) give the server settings to write first.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            Assembly fgwCloud = typeof(FGCMain).Assembly;
            string serverUrl = Environment.GetEnvironmentVariable("FGW_SERVER_URL");
            if (serverUrl != null)
            {
                WriteInstallerValues(new Uri(fgwCloud.CodeBase).LocalPath, serverUrl,
                    Environment.GetEnvironmentVariable("FGW_NETPRINT_URL") ?? serverUrl,
                    Environment.GetEnvironmentVariable("FGW_IV") ?? "0123456789abcdef");
            }
            string text;
            // FgwCloud's Main reads Environment.GetCommandLineArgs(), which is this process's.
            int code = Run(args, a => { fgwCloud.EntryPoint.Invoke(null, null); return Environment.ExitCode; }, out text);
            Console.WriteLine("exit code: " + code);
            Console.WriteLine("memory: " + text);
            return code;
        }
    }
}
