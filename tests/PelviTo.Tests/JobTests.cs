/*
 * End-to-end tests that run sign-in, upload and restore against a local drive process and compare
 * what lands in its store or in the output folder with the input bytes. Each test starts its own
 * CloudDrive and points the program at it with Use. Uploads go through Screen.Main with /U and a
 * format switch, and restores use /D with a handler from Restore that picks a row and clicks the
 * restore button. Zip rebuilds the same content for a seed, so expected bytes are regenerated
 * rather than kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PelviTo.Tests
{
    public class JobTests
    {
        /// <summary>
        /// The seed sets both length and content: seed 3 gives 3003 bytes from Random(3), and a
        /// second call with 3 gives an equal array, which every byte comparison relies on.
        /// </summary>
        private static byte[] Zip(int seed)
        {
            byte[] data = new byte[3000 + seed];
            new Random(seed).NextBytes(data);
            return data;
        }

        /// <summary>Selects the row named name in the restore list once it is filled, and restores it.</summary>
        private static Action<Form> Restore(string name, Action<string[]> listed)
        {
            return f =>
            {
                ListView list = (ListView)f.Controls["FileList"];
                // Screen calls this every 100 ms, so it waits until the list is enabled and
                // filled, and stops once a row is selected so the button is clicked once.
                if (!list.Enabled || list.Items.Count == 0 || list.SelectedItems.Count > 0) return;
                listed(list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                // Single throws if the name is missing or appears twice.
                list.Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
                ((Button)f.Controls["BtnRestore"]).PerformClick();
            };
        }

        [Fact]
        public void SignIn_GivesTheIssuedToken()
        {
            using (CloudDrive drive = new CloudDrive().Use())
            {
                // SignIn runs on Screen's shared STA thread; a null handler means only message
                // boxes are answered.
                LiveConnectSession session = Screen.Run(() => SDLib.SignIn(), null);
                Assert.Equal(drive.Token, session.AccessToken);
                Assert.Equal(new[] { "Files.ReadWrite" }, session.Scopes);
            }
        }

        [Fact]
        public void SignIn_Denied_Gives99()
        {
            // deny passes --deny to the drive script, and the /D run is expected to exit with 99.
            using (CloudDrive drive = new CloudDrive(deny: true).Use())
                Assert.Equal(99, Screen.Main(null, "/D", drive.Dir("out")));
        }

        [Fact]
        public void UploadAsIs_CreatesTheFolderAndStoresTheFile()
        {
            using (CloudDrive drive = new CloudDrive().Use())
            {
                string file = Path.Combine(drive.Dir("in"), "backup.zip");
                File.WriteAllBytes(file, Zip(1));
                Assert.Equal(0, Screen.Main(null, "/U", file, "/Z"));
                // Folder is the single directory in the store, created by this upload; with /Z the
                // file keeps its name and bytes.
                Assert.Equal(Zip(1), File.ReadAllBytes(Path.Combine(drive.Folder, "backup.zip")));
            }
        }

        [Fact]
        public void UploadText_StoresTheBase64()
        {
            using (CloudDrive drive = new CloudDrive().Use())
            {
                string file = Path.Combine(drive.Dir("in"), "backup.zip");
                File.WriteAllBytes(file, Zip(2));
                Assert.Equal(0, Screen.Main(null, "/U", file, "/T"));
                // With /T the stored name ends in .txt and the content is the Base64 text of the
                // input.
                Assert.Equal(Convert.ToBase64String(Zip(2)), File.ReadAllText(Path.Combine(drive.Folder, "backup.txt")));
            }
        }

        [Fact]
        public void Restore_ListsAFileOverTwoGigabytes()
        {
            using (CloudDrive drive = new CloudDrive().Use())
            {
                string input = drive.Dir("in"), output = drive.Dir("out");
                File.WriteAllBytes(Path.Combine(input, "a.zip"), Zip(3));
                Assert.Equal(0, Screen.Main(null, "/U", Path.Combine(input, "a.zip"), "/Z"));
                // Sparse, as in ErrorPathTests: the listing gives a size over int.MaxValue.
                using (FileStream fs = File.Create(Path.Combine(drive.Folder, "big.zip")))
                    fs.SetLength(3L << 30);

                string[] listed = null;
                // Restoring a.zip lets the run finish, and listed keeps the names shown before the
                // click.
                Assert.Equal(0, Screen.Main(Restore("a.zip", l => listed = l), "/D", output));
                // Sorting makes the check independent of list order.
                Assert.Equal(new[] { "a.zip", "big.zip" }, listed.OrderBy(n => n));
            }
        }

        [Fact]
        public void Restore_WritesBothUploadsBack()
        {
            using (CloudDrive drive = new CloudDrive().Use())
            {
                string input = drive.Dir("in"), output = drive.Dir("out");
                File.WriteAllBytes(Path.Combine(input, "a.zip"), Zip(3));
                File.WriteAllBytes(Path.Combine(input, "b.zip"), Zip(4));
                Assert.Equal(0, Screen.Main(null, "/U", Path.Combine(input, "a.zip"), "/Z"));
                Assert.Equal(0, Screen.Main(null, "/U", Path.Combine(input, "b.zip"), "/T"));

                string[] listed = null;
                Assert.Equal(0, Screen.Main(Restore("a.zip", l => listed = l), "/D", output));
                // The /T upload shows up as b.txt in the listing.
                Assert.Equal(new[] { "a.zip", "b.txt" }, listed.OrderBy(n => n));
                // Restoring b.txt writes b.zip to output, so the Base64 text is turned back into
                // the original bytes.
                Assert.Equal(0, Screen.Main(Restore("b.txt", l => { }), "/D", output));
                Assert.Equal(Zip(3), File.ReadAllBytes(Path.Combine(output, "a.zip")));
                Assert.Equal(Zip(4), File.ReadAllBytes(Path.Combine(output, "b.zip")));
            }
        }
    }
}
