/*
 * Covers net print, notices, the pop-up page, resident mode and the V1 commands, against the
 * shared test server or, for notices, a local HttpListener. Picture writes random bytes seeded by
 * the size, so the same size always gives the same file. NetPrintDialog drives the input screen
 * through the form callback. The resident-mode test starts the main program in a separate mono
 * process and talks to it over standard input and output. The error class checks that oversize
 * files and Cancel both stop net print with 101 without registering anything, and that a lock held
 * by another client returns the server's status.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FgwCloudServer;
using FgwMainProgram;
using Xunit;

namespace FgwCloud.Tests
{
    /// <summary>Net print, notices, the pop-up page, resident mode and the V1 commands.</summary>
    public class ServiceJobTests
    {
        internal const string Mail = "service@example.jp";

        internal static string Picture(int size)
        {
            // The file has a .jpg name but holds random bytes, not an image.
            string path = Path.Combine(Fgw.Root, "photo" + size + ".jpg");
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // In NetPrintDlg's input screen: fills the mail address twice and presses OK, or presses Cancel.
        internal static void NetPrintDialog(Form f, bool ok)
        {
            var boxes = f.Controls.OfType<TextBox>().Where(t => t.Visible).ToArray();
            // The callback sees every open form; only the input screen has exactly two visible
            // text boxes.
            if (boxes.Length != 2) return;
            foreach (var t in boxes) t.Text = Mail;
            // With ok true this clicks the first button that is not Cancel; with ok false it
            // clicks the Cancel button.
            f.Controls.OfType<Button>().First(b => (b.DialogResult == DialogResult.Cancel) != ok).PerformClick();
        }

        [Fact]
        public void NetPrintRegistersThePictureUnderTheServerTime()
        {
            string picture = Picture(4096), memory;
            // The count taken before the run lets Skip(before) select only this run's
            // registration.
            int before = Fgw.Server.NetPrints.Count;
            Form dlg = null;
            // Mono cannot open a URL: Process.Start(access_url) throws, after the registration, and the
            // wait screen is left open.
            Assert.Throws<Win32Exception>(() => Fgw.Run(out memory, f => { dlg = f; NetPrintDialog(f, true); }, DialogResult.OK,
                "/NETPRINT", "/SERVICETYPE:NETPRINT", "/FILE:" + picture));
            // dlg is the last form given to the callback, the wait screen that stays open; it is
            // disposed here.
            dlg.Dispose();
            ReceivedRequest sent = Fgw.Server.NetPrints.Skip(before).Single();
            Assert.Equal(File.ReadAllBytes(picture), sent.File);
            // The registered name is 14 digits followed by .jpg.
            Assert.Matches(new Regex(@"^\d{14}\.jpg$"), sent.FileName);
            Assert.Equal(Mail, sent.Params["email"]);
            // The parameter name is spelled as the server receives it; its value is 40 lowercase
            // hex digits.
            Assert.Matches("^[0-9a-f]{40}$", sent.Params["userIdentifer"]);
        }

        [Fact]
        public void ChkInfoTellsWhetherThereIsANotice()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Binding port 0 and stopping the listener yields a port that the HttpListener can
            // take.
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (var notices = new HttpListener())
            {
                notices.Prefixes.Add(url);
                notices.Start();
                new Thread(() =>
                {
                    while (true)
                    {
                        HttpListenerContext c;
                        try { c = notices.GetContext(); } catch (Exception) { return; }
                        byte[] body = Encoding.UTF8.GetBytes("メンテナンスのお知らせ");
                        // Only /notice.txt answers 200 with a body; any other path gets 404.
                        c.Response.StatusCode = c.Request.Url.AbsolutePath == "/notice.txt" ? 200 : 404;
                        if (c.Response.StatusCode == 200) c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                // /CHKINFO exits 1 when the notice exists and 0 when the server answers 404.
                Assert.Equal(1, Fgw.Run("/CHKINFO", "/URL:" + url + "notice.txt"));
                Assert.Equal(0, Fgw.Run("/CHKINFO", "/URL:" + url + "none.txt"));
            }
        }

        [Fact]
        public void PopUpReturnsTheStateOfItsCheckBox()
        {
            // No WebView2 here: the page control calls user32's BeginPaint on its first paint. Mono then
            // shows a red cross instead and, with no handler for the UI exception, ends the dialog
            // (exit 0). The handler stands for the Continue of the exception dialog Windows shows.
            ThreadExceptionEventHandler handler = (s, e) => { };
            Application.ThreadException += handler;
            try
            {
                string memory;
                bool? shown = null;
                Action<Form> close = f =>
                {
                    if (!(f is PopUpDlg)) return;
                    CheckBox check = f.Controls.OfType<CheckBox>().Single();
                    // shown records whether the checkbox is visible; /NOCHK hides it.
                    shown = check.Visible;
                    if (check.Visible) check.Checked = false;
                    f.Controls.OfType<Button>().Single().PerformClick();
                };
                string url = "/URL:" + Fgw.Server.BaseUrl + "notice.html";
                // With the checkbox shown and cleared, the run returns 1. With /NOCHK the checkbox
                // is hidden and the run returns 0.
                Assert.Equal(1, Fgw.Run(out memory, close, DialogResult.OK, "/POPUPURL", url));
                Assert.True(shown);
                Assert.Equal(0, Fgw.Run(out memory, close, DialogResult.OK, "/POPUPURL", "/NOCHK", url));
                Assert.False(shown);
            }
            finally
            {
                Application.ThreadException -= handler;
            }
        }

        [Fact]
        public void ResidentModeRunsEachCommandUntilTheEndCommand()
        {
            // Resident mode has to be enabled in the machine registry for version 30 before the
            // process starts.
            MainProgram.SetMachineValue(30, "Environment", "FgcEnableResidentMode", 1);
            // Named memory and mutexes are process-local on Mono: the main-program stand-in plays the
            // caller in the process whose command line holds /RESIDENT:START.
            var start = new ProcessStartInfo("mono", "\"" + new Uri(typeof(MainProgram).Assembly.CodeBase).LocalPath + "\" /RESIDENT:START")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // The child process takes the server address from this variable.
            start.EnvironmentVariables["FGW_SERVER_URL"] = Fgw.Server.BaseUrl;
            using (Process caller = Process.Start(start))
            {
                // Reads one output line from the child and fails if none arrives within 60 s.
                Func<string> answer = () =>
                {
                    var line = caller.StandardOutput.ReadLineAsync();
                    Assert.True(line.Wait(60000), "no answer from the resident caller");
                    return line.Result;
                };
                try
                {
                    caller.StandardInput.WriteLine("/ENCODE /VALUE:resident@example.jp /MEM:res1 /MUTEX:resmtx1");
                    // The child prints "memory: " and then the memory text; the prefix is cut off
                    // to get the encoded value.
                    string encoded = answer().Substring("memory: ".Length);
                    caller.StandardInput.WriteLine("/DECODE /VALUE:" + encoded + " /MEM:res2 /MUTEX:resmtx2");
                    Assert.Equal("memory: resident@example.jp", answer());
                    caller.StandardInput.WriteLine("/RESIDENT:END");
                    // /RESIDENT:END ends the command loop; the child prints this line and then
                    // exits with 0.
                    Assert.Equal("resident mode ended", answer());
                    Assert.True(caller.WaitForExit(30000));
                    Assert.Equal(0, caller.ExitCode);
                }
                finally
                {
                    // Kills the child if an assertion failed, so it does not outlive the test.
                    if (!caller.HasExited) caller.Kill();
                }
            }
        }

        [Fact]
        public void V1CommandsRunAgainstTheV1Api()
        {
            const string v1Mail = "v1@example.jp";
            Fgw.Server.AddAccount(v1Mail, "pw", paid: true);
            string token = "/TOKEN:" + Fgw.Server.IssueToken(v1Mail);
            int times = Fgw.Server.Calls.Count(c => c == "fggettime");
            Assert.Equal(0, Fgw.Run("/V:1.0", "/TIME"));
            // the clock check of the X manager and of the V1 manager, then /TIME's own call
            Assert.Equal(times + 3, Fgw.Server.Calls.Count(c => c == "fggettime"));
            Assert.Equal(0, Fgw.Run("/V:1.0", "/LOCK", "/ADDR", "/FNAME:book.fga", token));
            // The server records the lock under the account, the kind "Address" and the file name;
            // the /U switch releases it.
            Assert.True(Fgw.Server.IsLocked(v1Mail, "Address", "book.fga"));
            Assert.Equal(0, Fgw.Run("/V:1.0", "/LOCK", "/U", "/ADDR", "/FNAME:book.fga", token));
            Assert.False(Fgw.Server.IsLocked(v1Mail, "Address", "book.fga"));
            Assert.Empty(Fgw.Boxes);
        }
    }

    /// <summary>Error paths of net print and of the V1 lock.</summary>
    public class ServiceJobErrorTests
    {
        [Fact]
        public void NetPrintStopsWith101ForABigPictureOrCancel()
        {
            string memory;
            int before = Fgw.Server.NetPrints.Count;
            // 2 × 1024 × 1024 + 1 = 2,097,153 bytes, one byte over the limit; the single box names
            // the file-size limit.
            Assert.Equal(101, Fgw.Run(out memory, null, DialogResult.OK, "/NETPRINT", "/SERVICETYPE:NETPRINT", "/FILE:" + ServiceJobTests.Picture(2 * 1024 * 1024 + 1)));
            Assert.Contains("ファイルサイズの上限", Fgw.Boxes.Single());
            Assert.Equal(101, Fgw.Run(out memory, f => ServiceJobTests.NetPrintDialog(f, false), DialogResult.OK,
                "/NETPRINT", "/SERVICETYPE:NETPRINT", "/FILE:" + ServiceJobTests.Picture(1024)));
            // Neither the oversize file nor the cancelled run registered a print.
            Assert.Equal(before, Fgw.Server.NetPrints.Count);
        }

        [Fact]
        public void V1LockHeldByAnotherClientReturnsTheServerStatus()
        {
            const string mail = "v1held@example.jp";
            Fgw.Server.AddAccount(mail, "pw", paid: true);
            Fgw.Server.HoldLock(mail, "Address", "held.fga", DateTime.Now);
            // The lock is already held on the server, so /LOCK exits with 6 and shows one box.
            Assert.Equal(6, Fgw.Run("/V:1.0", "/LOCK", "/ADDR", "/FNAME:held.fga", "/TOKEN:" + Fgw.Server.IssueToken(mail)));
            Assert.Single(Fgw.Boxes);
        }
    }
}
