/*
 * Hosts the uploader for tests: it makes a temporary folder holding a small PNG, starts a Python
 * script as the local service on the port named in this process's config, and runs the program's
 * entry point on its own STA thread. Tests reach the window only through Ui and Get, which marshal
 * onto that thread, and click with BeginInvoke so that a modal box cannot block them. Dispose runs
 * last: it closes every form until the thread ends, then kills the service and deletes the folder.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FacebookUploader.Tests
{
    /// <summary>
    /// Starts the stand-in Graph service (stubs/GraphService) and runs FacebookUploader's Main on a UI thread.
    /// </summary>
    sealed class UploaderApp : IDisposable
    {
        /// <summary>
        /// A Guid in "N" format gives each instance its own folder, so runs never share a store.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "fbup-" + Guid.NewGuid().ToString("N"));
        public readonly string ImagePath;
        readonly Process server;
        readonly Thread ui;
        public MainForm Form;

        public UploaderApp(string imageName = "card.png", string appToken = "TOKEN", double delay = 0)
        {
            Directory.CreateDirectory(Dir);
            // The bitmap below is always saved as card.png, so any other imageName leads to a
            // missing file.
            ImagePath = Path.Combine(Dir, imageName);
            using (var bitmap = new Bitmap(32, 20))
            {
                bitmap.SetPixel(3, 4, Color.Red);
                bitmap.Save(Path.Combine(Dir, "card.png"), ImageFormat.Png);
            }
            var script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/GraphService/graph_service.py"));
            // The port of the program's setting, read from this (the hosting) process's config.
            var port = new Uri(ConfigurationManager.AppSettings["FacebookGraphUrl"]).Port;
            // The service accepts only TOKEN, so any other appToken passed to the program gets its
            // requests refused; delay is handed to the script unchanged.
            server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --token TOKEN --store \"{2}\" --delay {3}", script, port, Path.Combine(Dir, "store"), delay))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            var args = new[] { "Card", "png", ImagePath, appToken };
            // Exited reports when this thread, and so the call to Main, has finished.
            ui = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { args }));
            // WinForms controls and modal dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            try
            {
                // The script's first output line must begin with PORT before the program starts,
                // so its requests do not race the service's startup.
                Assert.StartsWith("PORT", server.StandardOutput.ReadLine());
                ui.Start();
                // Ready once Load has filled the privacy choices.
                Until(() => (Form = Application.OpenForms.OfType<MainForm>().FirstOrDefault()) != null && Form.IsHandleCreated
                    && Ui(() => Get<ComboBox>("privacySettingComboBox").Items.Count > 0));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public T Get<T>(string name) where T : Control
        {
            return (T)Form.Controls[name];
        }

        public T Ui<T>(Func<T> f)
        {
            // Form.Invoke runs f on the UI thread and waits for it, so control state is always
            // read on the thread that owns it.
            return (T)Form.Invoke(f);
        }

        public void Ui(Action f)
        {
            Form.Invoke(f);
        }

        /// <summary>Clicks without waiting: the click may open a modal message box.</summary>
        public void Click(string name)
        {
            Form.BeginInvoke(new Action(() => Get<Button>(name).PerformClick()));
        }

        public string Log
        {
            get { return Ui(() => Get<TextBox>("logTextBox").Text); }
        }

        /// <summary>Waits for a message box, runs whileOpen, answers the box and returns its text.</summary>
        public string AnswerBox(Action whileOpen = null)
        {
            Form box = null;
            // Any visible open form other than MainForm is taken to be the message box.
            Until(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is MainForm) && f.Visible)) != null);
            if (whileOpen != null)
            {
                whileOpen();
            }
            // The box's text is read by reflection from its non-public msgbox_text field.
            var text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            // Setting DialogResult on the UI thread closes the modal box, and the code that showed
            // it carries on.
            box.Invoke(new Action(() => box.DialogResult = DialogResult.OK));
            return text;
        }

        public bool Exited(int milliseconds = 10000)
        {
            return ui.Join(milliseconds);
        }

        public static void Until(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is polled every 50 ms, and the test fails once the time limit has
                // passed.
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            try
            {
                // Answer leftover boxes, cancel a pending upload and close until the UI thread ends.
                if (ui.IsAlive && Form != null)
                {
                    Click("cancelButton");
                }
                // There are up to 50 rounds of 200 ms waits, about 10 seconds in all, and each
                // round asks every open form to close again.
                for (var i = 0; i < 50 && ui.IsAlive && !ui.Join(200); i++)
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.BeginInvoke(new Action(form.Close));
                    }
                }
            }
            finally
            {
                server.Kill();
                server.WaitForExit(5000);
                Directory.Delete(Dir, true);
            }
        }
    }
}
