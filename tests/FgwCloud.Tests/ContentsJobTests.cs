/*
 * Contents tests share one base class: its static constructor registers a paid account and takes
 * one token, and each test's constructor clears the common, user and group-configuration folders
 * and then seeds the server again. Seed builds group lists, per-group file lists, a store list, an
 * installer list, icons, thumbnails and one AES-encrypted package on the server. Run passes OK to
 * every message box, and it runs pending finalizers both before and after FgwCloud, so files are
 * not deleted while a test reads them. Tests check exit codes, the message-box texts and the files
 * written under the common folder. The error class checks that failed package downloads leave the
 * target folder empty, and that /INIT with automatic updates turned off makes no contents-info
 * call.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FgcManagerX;
using Ionic.Zip;
using Xunit;

namespace FgwCloud.Tests
{
    /// <summary>
    /// Contents refresh and downloads (/INIT, /OPEN, /DL /STORE:, /DL /LAYT, /ALLDOWNLOAD) against
    /// the server stand-in seeded with public contents. The common folders sit under
    /// CommonDocuments, which Mono gives as "" (so at the filesystem root), and each test starts
    /// and ends without them.
    /// </summary>
    public abstract class ContentsTestBase : IDisposable
    {
        protected const string Mail = "contents@example.jp";
        /// <summary>
        /// The token is taken once per process and shared by every test in both derived classes.
        /// </summary>
        protected static readonly string Token;
        protected static readonly string Common = FGCFgwDirectoryUtil.FGWCOMMON;

        static ContentsTestBase()
        {
            Fgw.Server.AddAccount(Mail, "pw", paid: true);
            Token = Fgw.Server.IssueToken(Mail);
        }

        // The layout tests put their own group list on the shared server: seed again each test.
        protected ContentsTestBase() { Dispose(); Seed(); }

        public void Dispose()
        {
            // Finalizers left by earlier runs run here, before the folders go, and not later in
            // the middle of this test's run.
            Fgw.Collect();
            // Nothing left by earlier runs (of this process or an earlier one): the common and
            // user folders and the group configuration files.
            foreach (string dir in new[] { Common, FGCFgwDirectoryUtil.FGWUSER, FGCFgwDirectoryUtil.GetFgwSpecialFolder(13, 30, false), FGCFgwDirectoryUtil.GetFgwSpecialFolder(15, 30, false) })
            {
                FGCDirectoryIOUtil.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs with no form callback, so only message boxes are answered.
        /// </summary>
        protected static int Run(params string[] args) { return Run(null, args); }

        /// <summary>
        /// act receives each visible form that is not a message box, on every 100 ms poll while the
        /// run lasts.
        /// </summary>
        protected static int Run(Action<Form> act, params string[] args)
        {
            // Fgw.Run finalizes what earlier runs left before it starts; this run's leftovers go
            // before the test reads the files.
            string memory;
            // The memory text is not used, because contents jobs are checked through their files
            // and exit code.
            try { return Fgw.Run(out memory, act, DialogResult.OK, args); }
            finally { Fgw.Collect(); }
        }

        static byte[] Utf8(string s) { return Encoding.UTF8.GetBytes(s); }

        /// <summary>
        /// Both name and icon take the icon file name, and id is always "1". sub is placed inside
        /// the element, which is how Spring nests in Season.
        /// </summary>
        static string Group(string type, string path, string list, string icon, string sub = "")
        {
            return "<Group id=\"1\" name=\"" + icon + "\" order=\"0\" type=\"" + type + "\" readPriority=\"0\" icon=\"" + icon + "\" path=\"" + path + "\" fileListName=\"" + list + "\">" + sub + "</Group>";
        }

        /// <summary>
        /// attribute is a whole element placed before the items, for example a GroupListAttribute;
        /// both dates are fixed.
        /// </summary>
        static string List(string root, string attribute, string items)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><" + root + " formatVersion=\"1.0\" createDate=\"2024-01-01 00:00:00:000\" updateDate=\"2024-01-01 00:00:00:000\">"
                + attribute + items + "</" + root + ">";
        }

        static string Item(string element, int order, string file)
        {
            // id and order both take the order value.
            return "<" + element + " id=\"" + order + "\" order=\"" + order + "\" fileName=\"" + file + "\" updateDate=\"2024-01-01 00:00:00:000\" />";
        }

        // Group lists of the three kinds: system groups, a ranking, a store and a download group;
        // the system lists, their files, the store list, the download list, thumbnails, icons and
        // one download package made as FGCZipConvertUtil reads it with the account's password.
        static void Seed()
        {
            var s = Fgw.Server;
            // Each row holds the list type, the path macro and the item element prefix; "sillust",
            // for example, gives groups under %SYSTEM_ILLUSTS% whose lists are SImageList files of
            // SImage items.
            string[][] kinds = { new[] { "slayout", "%SYSTEM_LAYOUTS%", "SLayout" }, new[] { "sbackground", "%SYSTEM_BACKGROUNDS%", "SImage" }, new[] { "sillust", "%SYSTEM_ILLUSTS%", "SImage" } };
            foreach (string[] k in kinds)
            {
                // Every kind gets a Season group with a nested Spring group. Only slayout also
                // gets a ranking group with no file list, a store group and an installer group.
                string groups = Group("system", k[1] + "\\Season", k[0] + "_season.xml", k[0] + "1.ico",
                        Group("system", k[1] + "\\Season\\Spring", k[0] + "_spring.xml", k[0] + "2.ico"))
                    + (k[0] == "slayout" ? Group("ranking", "%SYSTEM_LAYOUTS%\\Ranking", "", "slayout3.ico")
                        + Group("store", "%SYSTEM_CONTENTSTORE%\\ContentStore01", "StoreList_store01.xml", "slayout4.ico")
                        + Group("installer", "%SYSTEM_DOWNLOADLAYOUTS%\\Download", "InstallerList_layout.xml", "slayout5.ico") : "");
                // groupCount is 5 for slayout (season, spring, ranking, store and installer) and 2
                // for the others.
                s.AddGroupList(k[0], Utf8(List("GroupList", "<GroupListAttribute type=\"" + k[0] + "\" groupCount=\"" + (k[0] == "slayout" ? 5 : 2) + "\" platform=\"windows\" productVersion=\"30\" productEdition=\"1\" />", groups)));
                // All five icons are stored for every kind, although only slayout's groups name 3
                // to 5.
                foreach (string icon in new[] { "1", "2", "3", "4", "5" }) s.AddPublicFile("icon", k[0] + icon + ".ico", new byte[] { 1 });
                foreach (string g in new[] { "season", "spring" })
                {
                    // The items are written with order 1 first. The index /OPEN writes still lists
                    // season1.dat (order 0) before season2.dat.
                    s.AddPublicList(k[0] + "list", k[0] + "_" + g + ".xml", Utf8(List(k[2] + "List", "", Item(k[2], 1, g + "2.dat") + Item(k[2], 0, g + "1.dat"))));
                    // Each file's content is kind, group and number, such as "sillustseason2",
                    // which the tests read back.
                    s.AddPublicFile(k[0], g + "1.dat", Utf8(k[0] + g + "1"));
                    s.AddPublicFile(k[0], g + "2.dat", Utf8(k[0] + g + "2"));
                }
            }
            s.AddStoreFile(1, "list", "StoreList_store01.xml", Utf8(List("StoreList", "<StoreListAttribute storeId=\"01\" />",
                "<Store id=\"1\" order=\"0\" thumbnailFileName=\"store1.png\" name=\"店\" linkURL=\"http://127.0.0.1/shop\" />")));
            s.AddStoreFile(1, "thumb", "store1.png", Utf8("store thumbnail"));
            // The installer list names one package, pkg1.zip, with thumbnail pkg1.png and
            // isDownload 0.
            s.AddPublicList("dlclayoutlist", "InstallerList_layout.xml", Utf8(List("InstallerList", "<InstallerListAttribute type=\"layout\" platform=\"windows\" productVersion=\"30\" productEdition=\"1\" />",
                "<Installer id=\"1\" order=\"0\" fileName=\"pkg1.zip\" thumbnailFileName=\"pkg1.png\" name=\"年賀\" isDownload=\"0\" updateDate=\"2024-01-01 00:00:00:000\" />")));
            s.AddPublicFile("dlclayout-thumb", "pkg1.png", Utf8("package thumbnail"));

            // A package is a plain archive (no PInfo2 header) that opens with PInfo1 + the
            // account's password, its names in Shift_JIS, as FGCZipConvertUtil.ZipToFile reads it.
            using (var zip = new ZipFile(Encoding.GetEncoding(932)))
            using (var ms = new MemoryStream())
            {
                // Kept from clearing the temp folder, which its finalizer would do during a later run.
                var process = new FGCProcess(false, 30);
                process.SetClearTempDirectory(false);
                zip.Password = process.GetPInfo1() + s.GetAccount(Mail).ZipPassword;
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                // The single entry holds Package, which the download test compares with the
                // unpacked pkg1.exe.
                zip.AddEntry("pkg1.exe", Package);
                zip.Save(ms);
                s.AddPublicFile("dlclayout", "pkg1.zip", ms.ToArray());
            }
        }

        protected static readonly byte[] Package = Utf8("MZ installer of the package");

        /// <summary>
        /// FgwCloud builds its paths with '\\'; these helpers turn them into '/' before reading
        /// from the filesystem.
        /// </summary>
        protected static string Read(string path) { return File.ReadAllText(path.Replace('\\', '/')); }
        protected static string[] Lines(string path) { return File.ReadAllLines(path.Replace('\\', '/')); }
        protected static bool Exists(string path) { return File.Exists(path.Replace('\\', '/')); }
    }

    public class ContentsJobTests : ContentsTestBase
    {
        [Fact]
        public void InitFetchesGroupListsWritesGinfoAndIcons()
        {
            Assert.Equal(0, Run("/INIT", "/TOKEN:" + Token));
            Assert.Empty(Fgw.Boxes);
            // Group lists and .ginfo files go under Downloads\30\GroupInfoList, and group icons go
            // under System\30\FgwData\Icon.
            string lists = Common + "\\Downloads\\30\\GroupInfoList\\", icons = Common + "\\System\\30\\FgwData\\Icon\\";
            Assert.Contains("type=\"ranking\"", Read(lists + "GroupList_windows_30_01_slayout.xml"));
            // Group2's line holds the icon, then the quoted path with each backslash doubled, then
            // the icon again.
            Assert.Contains("Group2=\"slayout2.ico\",\"%SYSTEM_LAYOUTS%\\\\Season\\\\Spring\",slayout2.ico", Read(lists + "SLayout.ginfo"));
            Assert.Contains("[GroupAttributesIllust]", Read(lists + "SIllust.ginfo"));
            Assert.True(Exists(icons + "sbackground2.ico"));
        }

        [Fact]
        public void OpenSystemGroupDownloadsListIndexAndFilesAndRankingOrdersTheIndex()
        {
            Assert.Equal(0, Run("/OPEN", "/GROUP:%SYSTEM_ILLUSTS%\\Season", "/TOKEN:" + Token));
            string season = Common + "\\System\\30\\FgwData\\SIllust\\Season\\";
            // Both lines start with 0, and the files follow the order attribute, not the order in
            // the list.
            Assert.Equal(new[] { "0,season1.dat", "0,season2.dat" }, Lines(season + "FgwStdI.idx"));
            Assert.Equal("sillustseason2", Read(season + "season2.dat"));
            Assert.Contains("season1.dat", Read(Common + "\\Downloads\\30\\FileList\\sillust_season.xml"));

            // The ranking puts spring2.dat before season1.dat. The ranking group has no file list
            // of its own, so its index follows this order, and spring2.dat is fetched from the
            // Spring group's files.
            Fgw.Server.SetRanking("layoutprintcount", "spring2.dat", "season1.dat");
            Assert.Equal(0, Run("/OPEN", "/GROUP:%SYSTEM_LAYOUTS%\\Ranking", "/TOKEN:" + Token));
            string ranking = Common + "\\System\\30\\FgwData\\SLayout\\Ranking\\";
            Assert.Equal(new[] { "0,spring2.dat", "0,season1.dat" }, Lines(ranking + "FgwStdL.idx"));
            Assert.Equal("slayoutspring2", Read(ranking + "spring2.dat"));
            Assert.Empty(Fgw.Boxes);
        }

        [Fact]
        public void StoreDownloadFetchesStoreListAndThumbnails()
        {
            // The store download is given no /TOKEN: switch and still succeeds.
            Assert.Equal(0, Run("/DL", "/STORE:ContentStore01", "/FLT", "/FNAME:FgcInfoList_Store01.ginfo"));
            Assert.Equal("store thumbnail", Read(Common + "\\Downloads\\30\\Thumbnail\\ContentStore01\\Layout\\store1.png"));
            Assert.Contains("店", Read(Common + "\\Downloads\\30\\FileList\\StoreList_store01.xml"));
            // Each store item line holds the name, the link and the thumbnail file name.
            Assert.Contains("Item1=\"店\",\"http://127.0.0.1/shop\",\"store1.png\"", Read(Common + "\\Downloads\\30\\FileList\\FgcInfoList_Store01.ginfo"));
            Assert.Empty(Fgw.Boxes);
        }

        [Fact]
        public void DownloadContentsListFetchesListAndThumbnails()
        {
            Assert.Equal(0, Run("/DL", "/LAYT", "/FLT", "/FNAME:FgcFileList_Layout.ginfo", "/TOKEN:" + Token));
            Assert.Equal("package thumbnail", Read(Common + "\\Downloads\\30\\Thumbnail\\ContentDownload\\Layout\\pkg1.png"));
            // The fields are name, package file, an empty field, thumbnail, and isDownload (0).
            Assert.Contains("Item1=\"年賀\",\"pkg1.zip\",\"\",\"pkg1.png\",0", Read(Common + "\\Downloads\\30\\FileList\\FgcFileList_Layout.ginfo"));
            Assert.Empty(Fgw.Boxes);
        }

        [Fact]
        public void DownloadPackageUnpacksItIntoTheFolder()
        {
            string dest = Path.Combine(Fgw.Root, "dest");
            Directory.CreateDirectory(dest);
            // The package opens only with the token's account password, so pkg1.exe appears in
            // dest only if the account was resolved.
            Assert.Equal(0, Run("/DL", "/LAYT", "/FNAME:pkg1.zip", "/DIR:" + dest, "/TOKEN:" + Token));
            Assert.Equal(Package, File.ReadAllBytes(Path.Combine(dest, "pkg1.exe")));

            // "/UP" inside the folder's path is part of a value, not the upload switch.
            string updates = Path.Combine(Fgw.Root, "UPDATES");
            Directory.CreateDirectory(updates);
            Assert.Equal(0, Run("/DL", "/LAYT", "/FNAME:pkg1.zip", "/DIR:" + updates, "/TOKEN:" + Token));
            Assert.Equal(Package, File.ReadAllBytes(Path.Combine(updates, "pkg1.exe")));
        }

        [Fact]
        public void AllDownloadFetchesTheCheckedSystemGroups()
        {
            // /INIT runs first so the group lists that the all-download dialog reads are in place.
            Assert.Equal(0, Run("/INIT", "/TOKEN:" + Token));
            bool clicked = false;
            Assert.Equal(0, Run(f =>
            {
                var dlg = f as DownloadAllContents;
                // act is called on every poll while the dialog stays open; clicked makes the
                // checkbox change and the click happen once.
                if (dlg == null || clicked) return;
                clicked = true;
                ((CheckBox)dlg.Controls["checkBackground"]).Checked = false;
                ((Button)dlg.Controls["DownLoad"]).PerformClick();
            }, "/ALLDOWNLOAD", "/TOKEN:" + Token));
            // The completion notice is the only message box.
            Assert.Equal(new[] { "ダウンロードが完了しました。" }, Fgw.Boxes);
            Assert.Equal("slayoutspring1", Read(Common + "\\System\\30\\FgwData\\SLayout\\Season\\Spring\\spring1.dat"));
            Assert.Equal("sillustseason2", Read(Common + "\\System\\30\\FgwData\\SIllust\\Season\\season2.dat"));
            // With the background box cleared, no background folder is made.
            Assert.False(Directory.Exists((Common + "\\System\\30\\FgwData\\SBackgr").Replace('\\', '/')));
        }
    }

    public class ContentsErrorTests : ContentsTestBase
    {
        [Theory]
        [InlineData("refused", "pkg1.zip", 2)]   // the token refused (401)
        [InlineData(null, "missing.zip", 102)]   // no such file on the server (404)
        public void PackageDownloadFailsWithTheServersAnswer(string token, string package, int expected)
        {
            string dest = Path.Combine(Fgw.Root, "dest-" + expected);
            Directory.CreateDirectory(dest);
            // A token the server never issued gives 2, and a package missing from the server gives
            // 102.
            Assert.Equal(expected, Run("/DL", "/LAYT", "/FNAME:" + package, "/DIR:" + dest, "/TOKEN:" + (token ?? Token)));
            // A failed download leaves no file in the target folder and shows exactly one box.
            Assert.Empty(Directory.GetFiles(dest));
            Assert.Single(Fgw.Boxes);
        }

        [Fact]
        public void InitDoesNothingWithAutoUpdateOff()
        {
            string name = FgwCloudProductInfo.FGCProductInfoUtil.FGW_AUTOCONTENTSUPDATE_REGVALUENAME;
            // The registry is shared by the whole run, so the value is set back to 1 in finally.
            FGCRegistryUtil.SetRegValueInt("Environment", name, 30, 0);
            try
            {
                int calls = Fgw.Server.Calls.Count;
                Assert.Equal(0, Run("/INIT", "/TOKEN:" + Token));
                // Skip(calls) limits the check to the calls this run made.
                Assert.DoesNotContain("fggetcontentinfo", Fgw.Server.Calls.Skip(calls));
                Assert.False(Exists(Common + "\\Downloads\\30\\GroupInfoList\\SLayout.ginfo"));
            }
            finally { FGCRegistryUtil.SetRegValueInt("Environment", name, 30, 1); }
        }
    }
}
