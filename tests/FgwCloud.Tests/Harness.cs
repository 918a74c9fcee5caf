using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FgcManagerX;
using FgwCloudServer;
using FgwMainProgram;
using Xunit;

// FgwCloud keeps its server address in static fields read once, and the registry, the folders
// and the display are shared: one server for the whole run, no two tests at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FgwCloud.Tests
{
    /// <summary>
    /// One cloud-server stand-in and one private registry (HKLM under MONO_REGISTRY_PATH, HKCU and
    /// the user folders under a temporary HOME) for the test process, with the installer's values
    /// pointing FgwCloud at the stand-in; Run starts FgwCloud as the main-program stand-in does.
    /// </summary>
    internal static class Fgw
    {
        public const string Iv = "0123456789abcdef";
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "fgwcloud-" + Guid.NewGuid().ToString("N"));
        public static readonly CloudServer Server;
        /// <summary>Texts of the message boxes shown during the last Run.</summary>
        public static readonly List<string> Boxes = new List<string>();

        static Fgw()
        {
            Directory.CreateDirectory(Path.Combine(Root, "home"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            Server = new CloudServer(0, Iv);
            Server.Start();
            MainProgram.WriteInstallerValues(ExePath, Server.BaseUrl, Server.BaseUrl, Iv);
        }

        public static string ExePath
        {
            // CodeBase, not Location: the test host may run a shadow copy.
            get { return new Uri(typeof(FGCMain).Assembly.CodeBase).LocalPath; }
        }

        /// <summary>
        /// Runs FgwCloud with args (memory and mutex made and held for /MEM: and /MUTEX:) on the
        /// shared UI thread. Message boxes are recorded in Boxes and answered with answer (Yes by
        /// default), or with what answer gives for their text; each other open form goes to act.
        /// Fails after 60 s, closing what is open.
        /// </summary>
        public static int Run(out string memory, Action<Form> act, DialogResult answer, params string[] args)
        {
            return Run(out memory, act, text => answer, args);
        }

        public static int Run(out string memory, Action<Form> act, Func<string, DialogResult> answer, params string[] args)
        {
            Collect();
            Boxes.Clear();
            string text = null;
            int code = OnUi(() => MainProgram.Run(args, a => new FGCMain().Run(new FGCManager(a)), out text), act, answer);
            memory = text;
            return code;
        }

        public static int Run(params string[] args)
        {
            string memory;
            return Run(out memory, null, DialogResult.Yes, args);
        }

        // Under Mono a later UI thread may find its web calls never completing once the first has
        // ended, so every run shares one STA thread that lives on.
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        private static readonly Thread Ui = StartUi();

        private static Thread StartUi()
        {
            // Each run starts without the WinForms synchronization context that an earlier run's
            // form or message box left on this thread (as in a fresh process): with it, the
            // program's blocking waits on async downloads would wait for this very thread.
            var thread = new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) { SynchronizationContext.SetSynchronizationContext(null); a(); } });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        internal static T OnUi<T>(Func<T> body, Action<Form> act, DialogResult answer)
        {
            return OnUi(body, act, text => answer);
        }

        private static T OnUi<T>(Func<T> body, Action<Form> act, Func<string, DialogResult> answer)
        {
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            Work.Add(() => { try { result = body(); } catch (Exception e) { error = e; } done.Set(); });
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!done.Wait(100))
            {
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray(); }
                catch (InvalidOperationException) { continue; }
                if (DateTime.Now > until)
                {
                    foreach (Form f in forms) f.BeginInvoke((Action)f.Close);
                    done.Wait(5000);
                    Assert.Fail("FgwCloud did not finish");
                }
                foreach (Form f in forms)
                {
                    try
                    {
                        f.BeginInvoke((Action)(() =>
                        {
                            if (f.IsDisposed || !f.Visible) return;
                            if (f.GetType().Name == "MessageBoxForm")
                            {
                                FieldInfo field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                string text = field == null ? f.Text : (string)field.GetValue(f);
                                lock (Boxes) Boxes.Add(text);
                                f.DialogResult = answer(text);
                            }
                            else if (act != null) act(f);
                        }));
                    }
                    catch (InvalidOperationException) { }
                }
            }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>
        /// Runs FgwCloud as a caller that made the memory but holds no mutex: the memory named by
        /// /MEM: is made, /MUTEX: is left to nobody. Boxes are recorded and answered with Yes.
        /// </summary>
        public static int RunWithoutMutexHolder(out string memory, params string[] args)
        {
            Boxes.Clear();
            string text = null;
            string[] memoryOnly = args.Where(a => !a.StartsWith("/MUTEX:")).ToArray();
            int code = OnUi(() => MainProgram.Run(memoryOnly, a => new FGCMain().Run(new FGCManager(args)), out text), null, DialogResult.Yes);
            memory = text;
            return code;
        }

        /// <summary>
        /// Finalizes, on the UI thread, what earlier runs left. An FGCProcess deletes the files
        /// under %TEMP%FgwCloud when it is finalized (one run per process in the product), and
        /// Mono may find a stale reference to it on the waiting UI thread's stack and finalize it
        /// during a later run.
        /// </summary>
        public static void Collect()
        {
            OnUi(() => { GC.Collect(); GC.WaitForPendingFinalizers(); return 0; }, null, DialogResult.OK);
        }
    }
}
