/*
 * Checks that Screen.Main returns a distinct negative code for each failure path: -7 for a restore
 * with no backup folder, -1 for an oversized upload, -5 for a missing file and -2 for a refused
 * token. Each test builds its CloudDrive with Use inside a using block, and each upload test also
 * asserts that the drive's Folder stays null.
 */
using System.IO;
using Xunit;

namespace PelviTo.Tests
{
    public class ErrorPathTests
    {
        [Fact]
        public void Restore_WithoutBackupFolder_GivesMinus7()
        {
            using (CloudDrive drive = new CloudDrive().Use())
                Assert.Equal(-7, Screen.Main(null, "/D", drive.Dir("out")));
        }

        [Fact]
        public void Upload_OverSizeLimit_GivesMinus1()
        {
            using (CloudDrive drive = new CloudDrive().Use())
            {
                // One byte over 60 MiB; SetLength leaves the file sparse, nothing is written.
                string file = Path.Combine(drive.Dir("in"), "big.zip");
                using (FileStream fs = File.Create(file))
                    fs.SetLength(62914560 + 1);
                Assert.Equal(-1, Screen.Main(null, "/U", file, "/Z"));
                Assert.Null(drive.Folder);
            }
        }

        [Fact]
        public void Upload_MissingFile_GivesMinus5()
        {
            using (CloudDrive drive = new CloudDrive().Use())
            {
                // Nothing is ever written to missing.zip in the "in" folder, so the file cannot be
                // found.
                Assert.Equal(-5, Screen.Main(null, "/U", Path.Combine(drive.Dir("in"), "missing.zip"), "/Z"));
                Assert.Null(drive.Folder);
            }
        }

        [Fact]
        public void Upload_DriveRefusesToken_GivesMinus2()
        {
            using (CloudDrive signIn = new CloudDrive().Use())
            using (CloudDrive other = new CloudDrive())
            {
                // Signed in at one stand-in, the drive of another one does not know the token.
                SDSettings.RequestUrl = other.Base + "/v1.0/";
                string file = Path.Combine(signIn.Dir("in"), "backup.zip");
                File.WriteAllBytes(file, new byte[10]);
                Assert.Equal(-2, Screen.Main(null, "/U", file, "/Z"));
                Assert.Null(other.Folder);
            }
        }
    }
}
