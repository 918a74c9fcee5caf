// Stand-in for the part of the suite's main program that starts FgwCloud.exe: it writes the
// installer's registry values and what the installed main program sets up for the user, creates
// the named shared memory (/MEM:) and holds the mutex (/MUTEX:) while FgwCloud runs, then reads
// the answer from the memory. Mono sees named memory and mutexes only inside one process, so
// FgwCloud's entry point runs in this process, with the mutex held on another thread. In resident
// mode (/RESIDENT:START) it is also the caller that hands FgwCloud its commands through the
// command memory under the command mutex.
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.InteropServices;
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
        /// the edition, and the server addresses under each version the start reads (23.0 for the V1 commands), encoded
        /// with the code's own FGCStringUtil.Encode and the key its reading code uses.
        /// </summary>
        public static void WriteInstallerValues(string installedFile, string serverUrl, string netPrintUrl, string iv)
        {
            SetMachineValue(30, "", "Path", Path.GetDirectoryName(installedFile) + "\\");
            SetMachineValue(30, "", "ExeFileName", Path.GetFileName(installedFile));
            SetMachineValue(30, "Setup", "EditionCode", 1);
            foreach (var entry in new[] { Tuple.Create(30, "YOUR_DECODE_KEY"), Tuple.Create(23, "X9JVfhLdlyVnL76X"), Tuple.Create(25, "X9JVfhLdlyVnL76X"), Tuple.Create(24, "X9JVfhLdlyVnL76X") })
            {
                SetMachineValue(entry.Item1, "Environment", "FgcServerURL", FGCStringUtil.Encode(serverUrl, entry.Item2));
                SetMachineValue(entry.Item1, "Environment", "FgcServerURL_NetPrint", FGCStringUtil.Encode(netPrintUrl, entry.Item2));
                SetMachineValue(entry.Item1, "Environment", "FgcSubScriptionCheckCryptIv", FGCStringUtil.Encode(iv, entry.Item2));
            }
            WriteUserSetup();
        }

        /// <summary>
        /// What the installed main program has for the user before FgwCloud runs: the user's product key (whose
        /// UniqueCode FgwCloud fills in), the version-30 local application-data folder, and, when none is there, the
        /// group configuration UAddres.ginfo naming the cloud address-book group.
        /// </summary>
        public static void WriteUserSetup()
        {
            Registry.CurrentUser.CreateSubKey(FGCCommonProductInfo.FGC_COMMON_REGKEY_FGW_HKCU + FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGW).Close();
            Directory.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(15, 30, false));
            string groups = FGCFgwDirectoryUtil.GetFgwSpecialFolder(13, 30, false);
            if (File.Exists(groups + "\\UAddres.ginfo")) return;
            Directory.CreateDirectory(groups);
            File.WriteAllText(groups + "\\UAddres.ginfo",
                "[AddrGroupAttributes]\r\nCount=1\r\nGroup1=\"cloud\",\"%USER_CLOUDADDRESSBOOKS%\\FgcGroup06\"\r\n", new UTF8Encoding(true));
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
                    memoryText = ReadText(memory, Array.Exists(args, a => a.StartsWith("/SUBSCRIPTIONINFO")) ? Encoding.GetEncoding("shift_jis") : Encoding.UTF8);
                    memory.Dispose();
                }
            }
        }

        /// <summary>
        /// The caller of FgwCloud's resident mode: creates the command memory and the command mutex (owned by this
        /// thread), runs FgwCloud's entry point on another thread (this process's command line must hold
        /// /RESIDENT:START), hands the mutex over, then for each line of commands writes it into the memory; the text
        /// the command left in its own /MEM: goes to answers. /RESIDENT:END ends the loop and is sent at the end of
        /// the input too. A command without /MEM: is given one second to be taken.
        /// Mono's mutex is not fair: the resident loop takes it back at once after each command, so the caller
        /// never waits for it again; it blanks the command memory once a command has answered (an empty command does
        /// nothing) and gives a repeat still running a second before the command's own memory goes.
        /// </summary>
        public static int RunResident(TextReader commands, TextWriter answers)
        {
            Assembly fgwCloud = typeof(FGCMain).Assembly;
            using (MemoryMappedFile memory = MemoryMappedFile.CreateNew(FGCCommonProductInfo.FGC_FGWR_COMMON_MEMORY_NAME, MemorySize))
            using (var commandMutex = new Mutex(true, FGCCommonProductInfo.FGC_FGWR_MUTEX_NAME))
            {
                var resident = new Thread(() => fgwCloud.EntryPoint.Invoke(null, null));
                resident.SetApartmentState(ApartmentState.STA);
                resident.Start();
                Action<string> write = command =>
                {
                    using (var stream = memory.CreateViewStream())
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(command + "\0");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                };
                bool owned = true;
                while (true)
                {
                    string command = commands.ReadLine() ?? "/RESIDENT:END";
                    bool end = command.Contains("/RESIDENT:END");
                    string text;
                    Run(command.Split(' '), a =>
                    {
                        write(command);
                        if (owned) { commandMutex.ReleaseMutex(); owned = false; }
                        string memName = Switch(a, "/MEM:");
                        DateTime until = DateTime.Now.AddSeconds(memName == null ? 1 : 60);
                        while (DateTime.Now < until && resident.IsAlive && (memName == null || ReadText(memName) == ""))
                        {
                            Thread.Sleep(20);
                        }
                        if (!end) { write(""); Thread.Sleep(1000); }
                        return 0;
                    }, out text);
                    if (end) break;
                    answers.WriteLine("memory: " + text);
                    answers.Flush();
                }
                bool ended = resident.Join(60000);
                answers.WriteLine(ended ? "resident mode ended" : "resident mode did not end");
                answers.Flush();
                return ended ? 0 : 1;
            }
        }

        [DllImport("libc")]
        private static extern void _exit(int status);

        private static string ReadText(string memName)
        {
            using (var memory = MemoryMappedFile.OpenExisting(memName))
            {
                return ReadText(memory, Encoding.UTF8);
            }
        }

        /// <summary>The memory's text up to the first NUL.</summary>
        private static string ReadText(MemoryMappedFile memory, Encoding encoding)
        {
            using (var stream = memory.CreateViewStream())
            {
                var bytes = new byte[MemorySize];
                stream.Read(bytes, 0, bytes.Length);
                return encoding.GetString(bytes).Split('\0')[0];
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
        /// With /RESIDENT:START it is the resident-mode caller: one FgwCloud command a line on standard input.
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
            if (Array.Exists(args, a => a.Contains("/RESIDENT:START")))
            {
                int resident = RunResident(Console.In, Console.Out);
                // FgwCloud's FGCProcess restores the cursor in its finalizer, which blocks Mono's
                // shutdown once the resident UI thread has gone: leave without running finalizers.
                if (Type.GetType("Mono.Runtime") != null) _exit(resident);
                return resident;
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
