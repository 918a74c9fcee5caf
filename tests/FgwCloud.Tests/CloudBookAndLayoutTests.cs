/*
 * xUnit tests that drive FgwCloud end to end: each test builds a paid account and an empty local
 * user folder through Cloud.Fresh, writes books or layouts on disk, runs the program with
 * command-line switches through Fgw.Run, and then checks the server state through Fgw.Server and
 * the files on disk. Dialogs are handled by a callback that gets each form, and message boxes by a
 * fixed answer or a function of their text. Cloud.Fresh must run before Cloud.Book or
 * Cloud.Layout, because it deletes and recreates the user folder those helpers write into. Each
 * test uses its own mail address, so server data from one test is never seen by another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FgcManagerX;
using FgwMainProgram;
using Xunit;

namespace FgwCloud.Tests
{
    /// <summary>Setup and runs shared by the cloud address-book and layout tests.</summary>
    internal static class Cloud
    {
        /// <summary>
        /// The list file names both tests and the server use; LayoutList also appears in the group
        /// entry that Fresh writes, so /OPEN of that group reads the same list.
        /// </summary>
        public const string AddressList = "FileList_addresslist.xml", LayoutList = "FileList_layoutlist.xml";
        /// <summary>
        /// Used as both createDate and updateDate in every XML list the tests build, so those lists
        /// differ only in their entries.
        /// </summary>
        public const string Stamp = "2024-01-01 09:00:00:000";

        /// <summary>The cloud address-book group folder (as the group configuration file names it).</summary>
        public static string Books { get { return FGCFgwDirectoryUtil.FGWUSER + "\\Database\\FgcGroup06"; } }

        /// <summary>The cloud layout group folder.</summary>
        public static string Layouts { get { return FGCFgwDirectoryUtil.FGWUSER + "\\ULayout\\FgcGroup006"; } }

        /// <summary>
        /// A new paid account and its token, and a machine with no local cloud files: the main
        /// program's folders and group configuration file, and the layout group list on the
        /// server (the local copy is removed, so it is fetched again).
        /// </summary>
        public static string Fresh(string mail)
        {
            // The account is created paid, which the upload tests depend on to get past the
            // account check before any limit is reached.
            Fgw.Server.AddAccount(mail, "pw", paid: true);
            // Runs before the folders are created below, since NewMachine deletes the whole user
            // folder that Books and Layouts live in.
            NewMachine();
            // Both flags are set to 1 so ordinary runs skip that conversion step;
            // OldLayoutKeptUnderANumberSkipsANumberedFileOnDisk resets the layout flag to 0 to
            // take that path.
            FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudAddressConvert", 30, 1);
            FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudLayoutConvert", 30, 1);
            // The group id 6 and path %USER_CLOUDLAYOUTS%\FgcGroup006 match the Layouts folder and
            // the /GROUP argument the layout tests pass to /OPEN.
            Fgw.Server.AddGroupList("slayout", Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<GroupList formatVersion=\"1.0\" createDate=\"" + Stamp + "\" updateDate=\"" + Stamp + "\">\n"
                + "  <Group id=\"6\" name=\"cloud\" order=\"1\" type=\"cloud\" readPriority=\"0\" icon=\"\" path=\"%USER_CLOUDLAYOUTS%\\FgcGroup006\" fileListName=\"" + LayoutList + "\" />\n</GroupList>\n"));
            File.Delete(FGCFgwDirectoryUtil.GetFgwSpecialFolder(1, 30, true) + "\\GroupList_windows_30_01_slayout.xml");
            Directory.CreateDirectory(Books);
            Directory.CreateDirectory(Layouts);
            return Fgw.Server.IssueToken(mail);
        }

        /// <summary>No local cloud books, layouts or lists (as on another PC); what the main-program stand-in sets up for the user.</summary>
        public static void NewMachine()
        {
            // Both folders are deleted recursively, so nothing from an earlier test or run is left
            // before the user setup is written again.
            foreach (string dir in new[] { FGCFgwDirectoryUtil.FGWUSER, FGCFgwDirectoryUtil.GetFgwSpecialFolder(15, 30, false) })
            {
                FGCDirectoryIOUtil.Delete(dir, true);
            }
            MainProgram.WriteUserSetup();
        }

        /// <summary>
        /// Runs FgwCloud; dialogs go to act, message boxes are answered with answer.
        /// </summary>
        public static int Run(Action<Form> act, DialogResult answer, params string[] args)
        {
            // The memory output is not needed by these tests and is dropped.
            string memory;
            return Fgw.Run(out memory, act, answer, args);
        }

        /// <summary>Runs FgwCloud and expects 0.</summary>
        public static void Ok(params string[] args)
        {
            // With a null callback no dialog is handled, and every message box is answered OK.
            int rc = Run(null, DialogResult.OK, args);
            // The failure message carries the exit code and every box text shown, so a failed run
            // shows why it stopped.
            Assert.True(rc == 0, "exit " + rc + "; boxes: " + string.Join(" | ", Fgw.Boxes));
        }

        /// <summary>Writes a book in the stand-in converter's format; records are (id, name, yyyyMMddHHmmss) triples.</summary>
        public static string Book(string name, string password, params object[] records)
        {
            var sb = new StringBuilder("FGA-STANDIN 1\nPASSWORD=" + password + "\n");
            // LastUpdateDate comes from the clock, so two writes of the same book differ in this
            // line; tests compare only REC lines through Records for that reason.
            sb.Append("INFO={\"SysInfo\":{\"AddressBookName\":\"" + name + "\",\"CreateDate\":\"20240101090000\",\"LastUpdateDate\":\"" + DateTime.Now.AddMinutes(-5).ToString("yyyyMMddHHmmss") + "\",\"DispIconID\":2}}\n");
            // Records are read three at a time and a trailing partial group is ignored; for
            // example 7 arguments give two records and the seventh value is dropped.
            for (int i = 0; i + 2 < records.Length; i += 3)
                sb.Append("REC " + records[i] + " {\"ID\":" + records[i] + ",\"Name\":\"" + records[i + 1] + "\",\"RecCreateDate\":\"20240101090000\",\"RecLastUpdateDate\":\"" + records[i + 2] + "\"}\n");
            // A second call with the same name overwrites the file, which is how the upload test
            // changes a book in place.
            string path = Books + "\\" + name + ".fga";
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        /// <summary>The record lines of a book.</summary>
        public static string[] Records(string path) { return File.ReadAllLines(path).Where(l => l.StartsWith("REC ")).ToArray(); }

        /// <summary>
        /// Writes a layout file named exactly as given into the cloud layout folder and returns its
        /// bytes; the appended Guid makes every call's content unique, so a byte comparison proves
        /// which write came back.
        /// </summary>
        public static byte[] Layout(string name)
        {
            byte[] data = Encoding.UTF8.GetBytes("layout " + name + " " + Guid.NewGuid());
            File.WriteAllBytes(Layouts + "\\" + name, data);
            return data;
        }

        /// <summary>
        /// A null array gives null rather than throwing, so a missing server list can still reach
        /// an assertion.
        /// </summary>
        public static string Text(byte[] data) { return data == null ? null : Encoding.UTF8.GetString(data); }
    }

    /// <summary>Cloud address books (/INIT /ADDR; /UP, /DL, /DEL with /ADDR) through the converter stand-ins.</summary>
    public class CloudAddressBookTests
    {
        [Fact]
        public void InitStampsTheEmptyListAndStoresIt()
        {
            // /INIT alone, on a fresh account, must create the address list on the server.
            Cloud.Ok("/INIT", "/ADDR", "/TOKEN:" + Cloud.Fresh("addr-init@example.jp"));
            string list = Cloud.Text(Fgw.Server.GetUserList("addr-init@example.jp", "addresslist", Cloud.AddressList));
            Assert.NotNull(list);
            // The list must not carry the year-one text of an unset DateTime, so the stamps
            // written by /INIT are real ones.
            Assert.DoesNotContain("0001-01-01", list);
            // Besides the server copy, the list must also be kept in the local address special
            // folder.
            Assert.True(File.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_ADDRESS, 30) + "\\" + Cloud.AddressList));
        }

        [Fact]
        public void UploadSendsTheNewBookThenOnlyTheChangedRecord()
        {
            const string mail = "addr-up@example.jp";
            string token = Cloud.Fresh(mail);
            Cloud.Book("friends", "", 1, "Aoki", "20240101090000", 2, "Baba", "20240101090000");
            Cloud.Ok("/UP", "/ADDR", "/FNAME:friends.fga", "/TOKEN:" + token);
            // Two records give two record files, and the record list names the second one.
            Assert.Contains("recordFileName=\"friends_00002.zip\"", Cloud.Text(Fgw.Server.GetUserList(mail, "recordlist", "RecordList_friends.xml")));
            byte[] first = Fgw.Server.GetUserFile(mail, "record", "friends_00001.zip"), second = Fgw.Server.GetUserFile(mail, "record", "friends_00002.zip");
            Assert.NotNull(first);
            Assert.NotNull(second);

            // Each upload is zipped with a fresh key, so a record sent again would differ on the server.
            Cloud.Book("friends", "", 1, "Aoki", "20240101090000", 2, "Baba Jr.", DateTime.Now.AddMinutes(-1).ToString("yyyyMMddHHmmss"));
            Cloud.Ok("/UP", "/ADDR", "/FNAME:friends.fga", "/TOKEN:" + token);
            // Byte-equal means record 1 was not sent again; NotEqual for record 2 shows it was
            // zipped again with a new key.
            Assert.Equal(first, Fgw.Server.GetUserFile(mail, "record", "friends_00001.zip"));
            Assert.NotEqual(second, Fgw.Server.GetUserFile(mail, "record", "friends_00002.zip"));
        }

        [Fact]
        public void DownloadRebuildsTheRemovedBookFromTheServer()
        {
            string token = Cloud.Fresh("addr-dl@example.jp");
            // Only REC lines are kept for comparison, because the INFO line is rewritten with the
            // current time on each write.
            string[] uploaded = Cloud.Records(Cloud.Book("family", "", 3, "Chiba", "20240101090000", 4, "Doi", "20240101090000"));
            Cloud.Ok("/UP", "/ADDR", "/FNAME:family.fga", "/TOKEN:" + token);
            // With the local file gone, the later /DL can only rebuild it from the server records.
            File.Delete(Cloud.Books + "\\family.fga");
            Cloud.Ok("/DL", "/ADDR", "/FNAME:family.fga", "/TOKEN:" + token);
            Assert.Equal(uploaded, Cloud.Records(Cloud.Books + "\\family.fga"));
        }

        [Fact]
        public void RestoreWritesTheChosenBooksIntoTheFolder()
        {
            string token = Cloud.Fresh("addr-restore@example.jp");
            string[] uploaded = Cloud.Records(Cloud.Book("work", "", 5, "Endo", "20240101090000"));
            Cloud.Book("club", "", 6, "Fujii", "20240101090000");
            Cloud.Ok("/UP", "/ADDR", "/FNAME:work.fga", "/TOKEN:" + token);
            Cloud.Ok("/UP", "/ADDR", "/FNAME:club.fga", "/TOKEN:" + token);
            // Deletes the local books after both uploads, so the restore can only come from the
            // server.
            Cloud.NewMachine();
            string dir = Path.Combine(Fgw.Root, "restore");
            Directory.CreateDirectory(dir);
            // A file already named work.fga in the target folder forces the restore to pick
            // another name.
            File.WriteAllText(Path.Combine(dir, "work.fga"), "kept");

            int offered = 0;
            Assert.Equal(0, Cloud.Run(f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().FirstOrDefault();
                // The callback is called for every form shown; it acts only on a RestoreDlg whose
                // list has items and leaves other forms to the run.
                if (!(f is RestoreDlg) || list.Items.Count == 0) return;
                offered = list.Items.Count;
                // Only the entry starting with work is checked, so club is offered but not
                // restored.
                for (int i = 0; i < list.Items.Count; i++) list.SetItemChecked(i, list.Items[i].ToString().StartsWith("work"));
                f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }, DialogResult.OK, "/DL", "/ADDR", "/DIR:" + dir, "/TOKEN:" + token));
            // Both uploaded books must be offered, even though one is left unchecked.
            Assert.Equal(2, offered);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(dir, "work.fga")));
            // The existing file is kept and the restored book goes to work_01.fga instead, with
            // the same records that were uploaded.
            Assert.Equal(uploaded, Cloud.Records(Path.Combine(dir, "work_01.fga")));
            Assert.False(File.Exists(Path.Combine(dir, "club.fga")));
        }

        [Fact]
        public void DeleteTakesTheBookOutOfTheListAndItsRecordListOffTheServer()
        {
            const string mail = "addr-del@example.jp";
            string token = Cloud.Fresh(mail);
            Cloud.Book("old", "", 7, "Goto", "20240101090000");
            Cloud.Ok("/UP", "/ADDR", "/FNAME:old.fga", "/TOKEN:" + token);
            // The upload has to have listed the book first, so the later absence is caused by
            // /DEL.
            Assert.Contains("fileName=\"old.fga\"", Cloud.Text(Fgw.Server.GetUserList(mail, "addresslist", Cloud.AddressList)));
            Cloud.Ok("/DEL", "/ADDR", "/FNAME:old.fga", "/TOKEN:" + token);
            Assert.DoesNotContain("old.fga", Cloud.Text(Fgw.Server.GetUserList(mail, "addresslist", Cloud.AddressList)));
            // Besides the list entry, the book's record list file itself must be gone from the
            // server.
            Assert.Null(Fgw.Server.GetUserList(mail, "recordlist", "RecordList_old.xml"));
        }
    }

    /// <summary>Cloud layouts: /UP /LYT, the download through /OPEN of the cloud layout group, /DEL /LYT.</summary>
    public class CloudLayoutTests
    {
        [Fact]
        public void UploadedLayoutComesBackThroughTheGroupAndDeleteRemovesIt()
        {
            const string mail = "lyt@example.jp";
            string token = Cloud.Fresh(mail);
            byte[] layout = Cloud.Layout("card.fgl");
            Cloud.Ok("/UP", "/LYT", "/FNAME:card.fgl", "/TOKEN:" + token);
            // A layout named card.fgl is stored on the server as card.zip.
            Assert.NotNull(Fgw.Server.GetUserFile(mail, "layout", "card.zip"));

            // Removing the local copy means the next check can only pass if /OPEN of the group
            // downloads it again.
            File.Delete(Cloud.Layouts + "\\card.fgl");
            Cloud.Ok("/OPEN", "/GROUP:%USER_CLOUDLAYOUTS%\\FgcGroup006", "/TOKEN:" + token);
            // Byte equality holds only for this upload, since each Cloud.Layout call writes a
            // unique Guid.
            Assert.Equal(layout, File.ReadAllBytes(Cloud.Layouts + "\\card.fgl"));

            Cloud.Ok("/DEL", "/LYT", "/FNAME:card.fgl", "/TOKEN:" + token);
            Assert.Null(Fgw.Server.GetUserFile(mail, "layout", "card.zip"));
            // Delete must take the entry out of the layout list as well as removing the zip.
            Assert.DoesNotContain("card.zip", Cloud.Text(Fgw.Server.GetUserList(mail, "layoutlist", Cloud.LayoutList)));
        }

        [Fact]
        public void OldLayoutKeptUnderANumberSkipsANumberedFileOnDisk()
        {
            const string mail = "lyt-old@example.jp";
            string token = Cloud.Fresh(mail);
            Cloud.Layout("card.fgl");
            Cloud.Ok("/UP", "/LYT", "/FNAME:card.fgl", "/TOKEN:" + token);
            // A local card_0000.fgl already exists, so a layout kept under a number can't use
            // 0000.
            byte[] numbered = Cloud.Layout("card_0000.fgl");
            // Fresh set this flag to 1; setting 0 makes the next /OPEN go through the path the
            // comment below describes.
            FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudLayoutConvert", 30, 0);
            string memory;
            // migrate: Yes; overwrite card.fgl: No, keep it under a number
            Fgw.Run(out memory, f =>
            {
                CheckedListBox list = f.Controls.OfType<CheckedListBox>().FirstOrDefault();
                if (!(f is RestoreDlg) || list.Items.Count == 0) return;
                // Every entry the restore dialog offers is checked, unlike the address restore
                // test that picks one.
                for (int i = 0; i < list.Items.Count; i++) list.SetItemChecked(i, true);
                f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }, text => text.StartsWith("同名のファイル") ? DialogResult.No : DialogResult.Yes,
                "/OPEN", "/GROUP:%USER_CLOUDLAYOUTS%\\FgcGroup006", "/TOKEN:" + token);
            // The existing numbered file must keep its own bytes, and the kept layout must go to
            // the next free number, 0001.
            Assert.Equal(numbered, File.ReadAllBytes(Cloud.Layouts + "\\card_0000.fgl"));
            Assert.True(File.Exists(Cloud.Layouts + "\\card_0001.fgl"), string.Join(" | ", Fgw.Boxes));
        }
    }

    /// <summary>Where the cloud jobs refuse: a list locked by another client, the upload limits, a wrong book password.</summary>
    public class CloudRefusalTests
    {
        /// <summary>A server list (root, child element) of n entries with the given attributes.</summary>
        private static byte[] List(string root, string child, int n, Func<int, string> attributes)
        {
            // Builds a list with entries numbered 1 to n for both id and order; the callback adds
            // each entry's own attributes, such as its file name.
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<" + root + " formatVersion=\"1.0\" createDate=\"" + Cloud.Stamp + "\" updateDate=\"" + Cloud.Stamp + "\">\n");
            for (int i = 1; i <= n; i++)
                sb.Append("  <" + child + " id=\"" + i + "\" order=\"" + i + "\" " + attributes(i) + " createDate=\"" + Cloud.Stamp + "\" updateDate=\"" + Cloud.Stamp
                    + "\" serverSyncStartDate=\"" + Cloud.Stamp + "\" serverSyncFinishDate=\"" + Cloud.Stamp + "\" createPlatform=\"windows\" createVersion=\"30\" />\n");
            return Encoding.UTF8.GetBytes(sb.Append("</" + root + ">\n").ToString());
        }

        [Fact]
        public void ListLockedByAnotherClientShowsTheLockedMessageAndChangesNothing()
        {
            const string mail = "lock@example.jp";
            string token = Cloud.Fresh(mail);
            // /INIT first, so a list exists on the server to lock and to snapshot.
            Cloud.Ok("/INIT", "/ADDR", "/TOKEN:" + token);
            byte[] list = Fgw.Server.GetUserList(mail, "addresslist", Cloud.AddressList);
            Cloud.Book("locked", "", 1, "Hara", "20240101090000");
            // The lock time is the current UTC clock shifted forward nine hours and backed off ten
            // seconds, so it lies just before that shifted now.
            Fgw.Server.HoldLock(mail, "addresslist", Cloud.AddressList, DateTime.UtcNow.AddHours(9).AddSeconds(-10));

            // The run still exits 0 through Ok; the refusal shows only as a box and as unchanged
            // server data.
            Cloud.Ok("/UP", "/ADDR", "/FNAME:locked.fga", "/TOKEN:" + token);
            Assert.Contains(Fgw.Boxes, b => b.StartsWith("ファイルがロックされています。"));
            // The list bytes must match the snapshot taken before the lock, so the upload changed
            // nothing.
            Assert.Equal(list, Fgw.Server.GetUserList(mail, "addresslist", Cloud.AddressList));
            Assert.Null(Fgw.Server.GetUserList(mail, "recordlist", "RecordList_locked.xml"));
        }

        [Fact]
        public void EleventhBookAndTwentyFirstLayoutAreRefusedWithTheLimitMessage()
        {
            const string mail = "limit@example.jp";
            string token = Cloud.Fresh(mail);
            // Ten books are already on the server, so the book uploaded next is the eleventh.
            Fgw.Server.PutUserList(mail, "addresslist", Cloud.AddressList, List("AddressList", "Address", 10, i =>
                "fileName=\"b" + i + ".fga\" recordListName=\"RecordList_b" + i + ".xml\" name=\"b" + i + "\" recordCount=\"0\" icon=\"0\""));
            // Twenty layouts are listed, so extra.fgl would be the twenty-first.
            Fgw.Server.PutUserList(mail, "layoutlist", Cloud.LayoutList, List("LayoutList", "Layout", 20, i => "fileName=\"l" + i + ".zip\""));
            Cloud.Book("eleventh", "", 1, "Ito", "20240101090000");
            Cloud.Layout("extra.fgl");

            // Cancel in the limit box: nothing is saved elsewhere.
            Assert.Equal(107, Cloud.Run(null, DialogResult.Cancel, "/UP", "/ADDR", "/FNAME:eleventh.fga", "/TOKEN:" + token));
            Assert.Contains(Fgw.Boxes, b => b.StartsWith("ファイルのアップロード数が上限に達しているため、eleventh.fga"));
            // No record list for the refused book may reach the server after Cancel.
            Assert.Null(Fgw.Server.GetUserList(mail, "recordlist", "RecordList_eleventh.xml"));

            // The same limit check applies to layouts, with the same exit code after Cancel.
            Assert.Equal(107, Cloud.Run(null, DialogResult.Cancel, "/UP", "/LYT", "/FNAME:extra.fgl", "/TOKEN:" + token));
            Assert.Contains(Fgw.Boxes, b => b.StartsWith("ファイルのアップロード数が上限に達しているため、extra.fgl"));
            Assert.Null(Fgw.Server.GetUserFile(mail, "layout", "extra.zip"));
        }

        [Fact]
        public void WrongBookPasswordIsAskedForAgainAndTheRightOneUploads()
        {
            const string mail = "addr-pw@example.jp";
            string token = Cloud.Fresh(mail);
            Cloud.Book("secret", "open sesame", 1, "Kato", "20240101090000");
            var asked = new List<Form>();
            Assert.Equal(0, Cloud.Run(f =>
            {
                // The callback may see the same dialog more than once; asked makes each new
                // PasswordEditDlg get exactly one answer.
                if (!(f is PasswordEditDlg) || asked.Contains(f)) return;
                asked.Add(f);
                // The first prompt gets a wrong password and the second the right one, so a
                // correct run asks exactly twice.
                f.Controls.OfType<TextBox>().Single().Text = asked.Count == 1 ? "wrong" : "open sesame";
                f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }, DialogResult.OK, "/UP", "/ADDR", "/FNAME:secret.fga", "/TOKEN:" + token));
            Assert.Equal(2, asked.Count);
            // The wrong-password box must appear between the two prompts.
            Assert.Contains("パスワードが間違っています。", Fgw.Boxes);
            // The upload must still finish after the right password, storing the book's single
            // record.
            Assert.NotNull(Fgw.Server.GetUserFile(mail, "record", "secret_00001.zip"));
        }

        [Fact]
        public void RecordExportAsksAgainAfterAWrongBookPasswordAndThenWritesTheRecord()
        {
            Cloud.Fresh("addr-export@example.jp");
            string book = Cloud.Book("export", "open sesame", 1, "Kato", "20240101090000");
            string dir = Directory.CreateDirectory(Path.Combine(Fgw.Root, "export")).FullName;
            // The export runs directly on FGCProcess, without the FgwCloud command line used by
            // the other tests.
            var process = new FGCProcess(false, 30);
            process.SetClearTempDirectory(false);
            var asked = new List<Form>();
            // Fgw.OnUi runs the export with the form callback, so the password dialogs it raises
            // reach the handler below.
            List<string> files = Fgw.OnUi(() => process.F2JExportFile(new List<string> { "1" }, dir, book), f =>
            {
                if (!(f is PasswordEditDlg) || asked.Contains(f)) return;
                asked.Add(f);
                // a third prompt means the right password did not help: stop there
                if (asked.Count > 2) { f.Controls.OfType<Button>().Single(b => b.Text != "OK").PerformClick(); return; }
                f.Controls.OfType<TextBox>().Single().Text = asked.Count == 1 ? "wrong" : "open sesame";
                f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }, DialogResult.OK);
            // Exactly two prompts: one wrong, one right, and no third one that would be cancelled
            // above.
            Assert.Equal(2, asked.Count);
            // Record 1 of the book must be written as export_00001.json in the target folder.
            Assert.Contains(files, f => Path.GetFileName(f) == "export_00001.json");
        }
    }
}
