using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

// The screens share static settings and one display: no two tests at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelviTo.Tests
{
    /// <summary>
    /// stubs/CloudDrive/cloud_drive.py (sign-in service and drive API stand-in) on a free port,
    /// storing into Root/store; Root is deleted on Dispose.
    /// </summary>
    internal sealed class CloudDrive : IDisposable
    {
        private readonly Process _process;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "pelvito-" + Guid.NewGuid().ToString("N"));
        public readonly string Store;
        public readonly string Token;
        public readonly string Base;

        public CloudDrive(bool deny = false)
        {
            Store = Path.Combine(Root, "store");
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            string script = Path.Combine(dir, "stubs", "CloudDrive", "cloud_drive.py");
            _process = Process.Start(new ProcessStartInfo("python3",
                "\"" + script + "\" --port 0 --store \"" + Store + "\"" + (deny ? " --deny" : ""))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginErrorReadLine();
            Task<string> head = Task.Run(() => _process.StandardOutput.ReadLine() + " " + _process.StandardOutput.ReadLine());
            Assert.True(head.Wait(10000), "stand-in did not start");
            string[] words = head.Result.Split(' ');
            Base = "http://127.0.0.1:" + words[1];
            Token = words[3];
        }

        /// <summary>Points the program's settings at this stand-in.</summary>
        public CloudDrive Use()
        {
            SDSettings.RequestUrl = Base + "/v1.0/";
            SDSettings.AuthorizeUrl = Base + "/oauth2/v2.0/authorize";
            SDSettings.RedirectUrl = Base + "/oauth2/nativeclient";
            return this;
        }

        /// <summary>The one folder in the drive root (the backup folder), or null.</summary>
        public string Folder { get { return Directory.GetDirectories(Store).SingleOrDefault(); } }

        public string Dir(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        public void Dispose()
        {
            try { _process.Kill(); } catch (InvalidOperationException) { }
            _process.WaitForExit(5000);
            Directory.Delete(Root, true);
        }
    }

    internal static class Screen
    {
        /// <summary>
        /// Runs PelviTo.exe's Main with args on an STA thread and returns its exit code. Every
        /// message box gets Yes (an OK box closes as well); each other open form is passed to
        /// act on its own thread every 100 ms. Fails after 60 s, closing what is open.
        /// </summary>
        public static int Main(Action<Form> act, params string[] args)
        {
            return Run(() => (int)typeof(SDUploader).Assembly.EntryPoint.Invoke(null, new object[] { args }), act);
        }

        // Under Mono, once the first UI thread of the process has ended, the WebClient calls of a
        // later run never complete (seen here), so every run shares one STA thread that lives on.
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        private static readonly Thread Ui = StartUi();

        private static Thread StartUi()
        {
            Thread thread = new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        public static T Run<T>(Func<T> body, Action<Form> act)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            Work.Add(() => { try { result = body(); } catch (Exception e) { error = e; } done.Set(); });
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!done.Wait(100))
            {
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                if (DateTime.Now > until)
                {
                    // Close what is left so the shared thread is free for the next test.
                    foreach (Form f in forms.Where(x => x.Visible))
                        f.BeginInvoke((Action)f.Close);
                    done.Wait(5000);
                    Assert.True(false, "the program did not finish");
                }
                foreach (Form f in forms.Where(x => x.Visible))
                {
                    try
                    {
                        f.BeginInvoke((Action)(() =>
                        {
                            if (f.IsDisposed || !f.Visible) return;
                            if (f.GetType().Name == "MessageBoxForm") f.DialogResult = DialogResult.Yes;
                            else if (act != null) act(f);
                        }));
                    }
                    catch (InvalidOperationException) { }
                }
            }
            if (error != null) throw error;
            return result;
        }
    }
}
