using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FgcManagerX;
using Xunit;

namespace FgwCloud.Tests
{
    /// <summary>Cloud address books (/INIT /ADDR, /UP, /DL, /DEL with /ADDR) against the stand-ins.</summary>
    public class CloudAddressBookTests
    {
        private const string ListName = "FileList_addresslist.xml";

        /// <summary>The cloud address-book group folder (the group configuration file's path).</summary>
        private static string Group { get { return FGCFgwDirectoryUtil.FGWUSER + "\\Database\\FgcGroup06"; } }

        /// <summary>A new paid account with a token, and a machine with no local cloud files.</summary>
        private static string Fresh(string mail)
        {
            Fgw.Server.AddAccount(mail, "pw", paid: true);
            NewMachine();
            return Fgw.Server.IssueToken(mail);
        }

        /// <summary>
        /// No local cloud files (as on another PC), the main program's folders, and its group
        /// configuration file naming the cloud address-book group.
        /// </summary>
        private static void NewMachine()
        {
            foreach (string dir in new[] { FGCFgwDirectoryUtil.FGWUSER, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Calderen" })
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
            FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudAddressConvert", 30, 1);
            Directory.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(15, 30, false));
            string ini = FGCFgwDirectoryUtil.GetFgwSpecialFolder(13, 30, false);
            Directory.CreateDirectory(ini);
            File.WriteAllText(ini + "\\UAddres.ginfo", "[AddrGroupAttributes]\r\nCount=1\r\nGroup1=\"cloud\",\"%USER_CLOUDADDRESSBOOKS%\\FgcGroup06\"\r\n", new UTF8Encoding(true));
        }

        /// <summary>
        /// Runs FgwCloud. An FGCProcess left from an earlier run deletes the whole FgwCloud temp
        /// folder when it is finalized (one run per process in the product), so that happens first.
        /// </summary>
        private static int Run(params string[] args) { return Run(null, args); }

        private static int Run(Action<Form> act, params string[] args)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            string memory;
            return Fgw.Run(out memory, act, DialogResult.OK, args);
        }

        /// <summary>Writes a book in the stand-in converter's text format; records are (id, name, yyyyMMddHHmmss).</summary>
        private static string Book(string name, string password, params object[] records)
        {
            var sb = new StringBuilder("FGA-STANDIN 1\nPASSWORD=" + password + "\n");
            sb.Append("INFO={\"SysInfo\":{\"AddressBookName\":\"" + name + "\",\"CreateDate\":\"20240101090000\",\"LastUpdateDate\":\"" + DateTime.Now.AddMinutes(-5).ToString("yyyyMMddHHmmss") + "\",\"DispIconID\":2}}\n");
            for (int i = 0; i + 2 < records.Length; i += 3)
                sb.Append("REC " + records[i] + " {\"ID\":" + records[i] + ",\"Name\":\"" + records[i + 1] + "\",\"RecCreateDate\":\"20240101090000\",\"RecLastUpdateDate\":\"" + records[i + 2] + "\"}\n");
            Directory.CreateDirectory(Group);
            string path = Group + "\\" + name + ".fga";
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        /// <summary>The REC lines of a book.</summary>
        private static string[] Records(string path)
        {
            return File.ReadAllLines(path).Where(l => l.StartsWith("REC ")).ToArray();
        }

        private static string Text(byte[] data) { return data == null ? null : Encoding.UTF8.GetString(data); }

        private static string Diag(int rc) { return rc + " boxes: " + string.Join(" | ", Fgw.Boxes) + " calls: " + string.Join(",", Fgw.Server.Calls); }

        [Fact]
        public void InitAddrStampsTheEmptyListAndStoresIt()
        {
            string token = Fresh("addr-init@example.jp");
            Assert.Equal(0, Run("/INIT", "/ADDR", "/TOKEN:" + token));
            string list = Text(Fgw.Server.GetUserList("addr-init@example.jp", "addresslist", ListName));
            Assert.NotNull(list);
            Assert.DoesNotContain("0001-01-01", list);
        }

        [Fact]
        public void UploadSendsTheNewBookThenOnlyTheChangedRecord()
        {
            const string mail = "addr-up@example.jp";
            string token = Fresh(mail);
            Book("friends", "", 1, "Aoki", "20240101090000", 2, "Baba", "20240101090000");
            Assert.Equal(0, Run("/UP", "/ADDR", "/FNAME:friends.fga", "/TOKEN:" + token));
            Assert.Contains("recordFileName=\"friends_00002.zip\"", Text(Fgw.Server.GetUserList(mail, "recordlist", "RecordList_friends.xml")));
            byte[] first = Fgw.Server.GetUserFile(mail, "record", "friends_00001.zip"), second = Fgw.Server.GetUserFile(mail, "record", "friends_00002.zip");
            Assert.NotNull(first);
            Assert.NotNull(second);

            // Every upload is zipped with a fresh key, so a record sent again would change on the server.
            Book("friends", "", 1, "Aoki", "20240101090000", 2, "Baba Jr.", DateTime.Now.AddMinutes(-1).ToString("yyyyMMddHHmmss"));
            Assert.Equal(0, Run("/UP", "/ADDR", "/FNAME:friends.fga", "/TOKEN:" + token));
            Assert.Equal(first, Fgw.Server.GetUserFile(mail, "record", "friends_00001.zip"));
            Assert.NotEqual(second, Fgw.Server.GetUserFile(mail, "record", "friends_00002.zip"));
        }

        [Fact]
        public void DownloadRebuildsTheBookFromTheServer()
        {
            string token = Fresh("addr-dl@example.jp");
            string[] uploaded = Records(Book("family", "", 3, "Chiba", "20240101090000", 4, "Doi", "20240101090000"));
            Assert.Equal(0, Run("/UP", "/ADDR", "/FNAME:family.fga", "/TOKEN:" + token));
            File.Delete(Group + "\\family.fga");
            int rc = Run("/DL", "/ADDR", "/FNAME:family.fga", "/TOKEN:" + token);
            Assert.True(File.Exists(Group + "\\family.fga"), Diag(rc));
            Assert.Equal(uploaded, Records(Group + "\\family.fga"));
        }

        [Fact]
        public void RestoreWritesTheChosenBooksIntoTheFolder()
        {
            string token = Fresh("addr-restore@example.jp");
            string[] uploaded = Records(Book("work", "", 5, "Endo", "20240101090000"));
            Book("club", "", 6, "Fujii", "20240101090000");
            Assert.Equal(0, Run("/UP", "/ADDR", "/FNAME:work.fga", "/TOKEN:" + token));
            Assert.Equal(0, Run("/UP", "/ADDR", "/FNAME:club.fga", "/TOKEN:" + token));
            string dir = Path.Combine(Fgw.Root, "restore");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "work.fga"), "kept");

            int offered = -1;
            int rc = Run(f =>
            {
                if (!(f is RestoreDlg)) return;
                var list = f.Controls.OfType<CheckedListBox>().Single();
                if (list.Items.Count == 0) return;
                offered = list.Items.Count;
                for (int i = 0; i < list.Items.Count; i++) list.SetItemChecked(i, list.Items[i].ToString().StartsWith("work"));
                f.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }, "/DL", "/ADDR", "/DIR:" + dir, "/TOKEN:" + token);
            Assert.True(rc == 0, Diag(rc));
            Assert.Equal(2, offered);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(dir, "work.fga")));
            Assert.Equal(uploaded, Records(Path.Combine(dir, "work_01.fga")));
            Assert.False(File.Exists(Path.Combine(dir, "club.fga")));
        }

        [Fact]
        public void DeleteTakesTheBookOutOfTheListAndItsRecordListOffTheServer()
        {
            const string mail = "addr-del@example.jp";
            string token = Fresh(mail);
            Book("old", "", 7, "Goto", "20240101090000");
            Assert.Equal(0, Run("/UP", "/ADDR", "/FNAME:old.fga", "/TOKEN:" + token));
            Assert.Contains("fileName=\"old.fga\"", Text(Fgw.Server.GetUserList(mail, "addresslist", ListName)));
            int rc = Run("/DEL", "/ADDR", "/FNAME:old.fga", "/TOKEN:" + token);
            Assert.True(rc == 0, Diag(rc));
            Assert.DoesNotContain("old.fga", Text(Fgw.Server.GetUserList(mail, "addresslist", ListName)));
            Assert.Null(Fgw.Server.GetUserList(mail, "recordlist", "RecordList_old.xml"));
        }
    }
}
