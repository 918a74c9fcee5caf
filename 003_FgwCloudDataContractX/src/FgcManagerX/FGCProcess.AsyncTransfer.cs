/*
 * Runs batches of cloud file downloads and uploads in parallel, one thread-pool task per array
 * item, with the mode picking the API call and, when ISENCRYPTION is 1, the archive conversion
 * done around it. A failed item does not throw; it adds to nAsyncDownloadErrorCount or
 * nAsyncUploadErrorCount, which are read once the batch ends. AsyncUploadFile clears the upload
 * counter, waits on AsyncUploadFileRun with a time limit, and turns a timeout or any counted
 * failure into 102. UniqueCodeGet reads a per-user identifier from the registry, creating and
 * storing one on first use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FgwCloud;

namespace FgcManagerX
{
    ///-----------------------------------------------------------------------
    /// <summary>
    ///FGC ダウンロード、アップロード、ファイル管理、認証機能関連API処理モジュールファイル
    /// </summary>
    ///-----------------------------------------------------------------------
    public partial class FGCProcess
    {
        /// <summary>
        /// 指定したリストデータの複数ファイルダウンロード処理（非同期）
        /// </summary>
        /// <param name="fgcInfo">FGCEntity 構造体配列データ</param>
        ///<param name="nMode">ダウンロードファイルモード （１：外部レイアウト一覧、2：外部レイアウト詳細、3：外部レイアウト、4：ｻｰﾊﾞｰ原稿、5：ｻｰﾊﾞｰﾚｲｱｳﾄ、6：ｽﾄｱ）</param>
        public async Task AsyncDownloadFileRun(FGCParamInfo[] fgcInfo, int nMode)
        {
            try
            {

                // Holds one task per item so the whole batch can be awaited together.
                var tasks = new List<Task>();

                for (var nCnt = 0; nCnt < fgcInfo.Length; nCnt++)
                {
                    // The loop variable is copied so each lambda keeps its own index. If a task
                    // read nCnt after the loop had moved on, it could get the wrong item or the
                    // index fgcInfo.Length.
                    var nNum = nCnt;
                    // Every item starts at once on the thread pool, so items finish in no set
                    // order.
                    var task = Task.Run(() =>
                    {
                        FGCParamInfo fgcInfoR = fgcInfo[nNum];
                        switch (nMode)
                        {
                            case 1:
                                // Each mode counts a nonzero API result as one failure and goes on
                                // with the other items.
                                if (FGCApiDownloadFileList(ref fgcInfoR) != 0) nAsyncDownloadErrorCount++;
                                break;
                            case 2:
                                if (FGCApiGetContentsInfo(ref fgcInfoR) != 0) nAsyncDownloadErrorCount++;
                                break;
                            case 3:
                                if (FGCApiDownloadBinaryFile(ref fgcInfoR, true) != 0) nAsyncDownloadErrorCount++;
                                break;
                            case 4:
                                if (FGCApiDownloadBinaryFile(ref fgcInfoR, false) != 0)
                                {
                                    nAsyncDownloadErrorCount++;
                                    break;
                                }

                                // When encryption is on, the file just downloaded is an archive at
                                // strFilePath. It is turned into a local file in strDirectory
                                // named after the base name plus the local record extension, so
                                // "a.zip" becomes "a" followed by FGCLOUD_RECORDFILE_EXT_LOCAL.
                                if (pdtContainer.ISENCRYPTION == 1)
                                {
                                    // The archive path is saved before strFileName and strFilePath
                                    // are overwritten, because ZipToFile needs it as its source.
                                    string strZipPath = fgcInfoR.strFilePath;
                                    fgcInfoR.strFileName = Path.GetFileNameWithoutExtension(fgcInfoR.strFileName) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL;
                                    fgcInfoR.strFilePath = fgcInfoR.strDirectory + "\\" + fgcInfoR.strFileName;

                                    FGCZipConvertUtil.ZipToFile(fgcInfoR, strZipPath, GetPInfo1(), GetPInfo3("userfile", fgcInfoR.strToken), pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL, true, 65001, false, "");

                                }
                                break;

                            case 5:
                                // With encryption, the layout is first downloaded into a separate
                                // folder under TEMPDIR, then converted into the item's own
                                // directory.
                                if (pdtContainer.ISENCRYPTION == 1)
                                {
                                    FGCParamInfo fgcLayoutFileInfo = new FGCParamInfo();
                                    // TEMPDIR is joined straight to the base name with no
                                    // separator, so the folder path is TEMPDIR's text followed by
                                    // the name without its extension.
                                    fgcLayoutFileInfo.strDirectory = TEMPDIR + Path.GetFileNameWithoutExtension(fgcInfoR.strFileName);
                                    if (Directory.Exists(fgcLayoutFileInfo.strDirectory) == false) FGCDirectoryIOUtil.CreateDirectory(fgcLayoutFileInfo.strDirectory);
                                    fgcLayoutFileInfo.strFileName = fgcInfoR.strFileName;
                                    fgcLayoutFileInfo.strFilePath = fgcLayoutFileInfo.strDirectory + "\\" + fgcLayoutFileInfo.strFileName;
                                    // Only directory, name, path, type and token are copied into
                                    // the temporary descriptor. The download uses these in place
                                    // of the original item's location.
                                    fgcLayoutFileInfo.strFileType = fgcInfoR.strFileType;
                                    fgcLayoutFileInfo.strToken = fgcInfoR.strToken;

                                    if (FGCApiDownloadBinaryFile(ref fgcLayoutFileInfo, false) != 0)
                                    {
                                        nAsyncDownloadErrorCount++;
                                        break;
                                    }

                                    // The converted output takes the item's base name with the
                                    // local layout extension, inside the item's original
                                    // strDirectory.
                                    fgcInfoR.strFileName = Path.GetFileNameWithoutExtension(fgcInfoR.strFileName) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
                                    fgcInfoR.strFilePath = fgcInfoR.strDirectory + "\\" + fgcInfoR.strFileName;

                                    FGCZipConvertUtil.ZipToFile(fgcInfoR, fgcLayoutFileInfo.strFilePath, GetPInfo1(), GetPInfo3("userfile", fgcInfoR.strToken), pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL, true, 65001, false, "");

                                    // The whole temporary folder is removed recursively once the
                                    // conversion has run.
                                    if (Directory.Exists(fgcLayoutFileInfo.strDirectory)) FGCDirectoryIOUtil.Delete(fgcLayoutFileInfo.strDirectory, true);

                                }
                                else
                                if (FGCApiDownloadBinaryFile(ref fgcInfoR, false) != 0) nAsyncDownloadErrorCount++;
                                break;
                            case 6:
                                // Store files use their own API call and never go through the
                                // encryption step.
                                if (FGCApiDownloadStoreFile(ref fgcInfoR) != 0) nAsyncDownloadErrorCount++;
                                break;
                        }

                    });

                    tasks.Add(task);
                }

                // The method returns only once every item has been handled; an item's failure
                // shows only through the error counter. The caller blocks on this task, so the
                // rest must not wait for the calling (dialog) thread.
                await Task.WhenAll(tasks).ConfigureAwait(false);

            }
            catch (AggregateException e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        ///指定したリストデータの複数ファイルアップロード処理
        /// </summary>
        /// <param name="fgcInfo">FGCEntity 構造体配列データ</param>
        ///<param name="nMode">ダウンロードファイルモード （２：アップ原稿）</param>
        /// <returns>処理戻り値　（0:正常、102:API処理失敗）</returns>
    public int AsyncUploadFile(FGCParamInfo[] fgcInfo, int nMode)
        {
            switch (nMode)
            {
                case 2:
                case 3:
                    // For modes 2 and 3, and only when the array is not empty, GetPInfo3 runs once
                    // with the first item's token on the calling thread before any task starts.
                    // Its return value is not used here.
                    if (fgcInfo.Length > 0) GetPInfo3("userfile", fgcInfo[0].strToken);

                    break;
            }


            // Reset before the run, because the upload tasks only ever increment this shared
            // counter.
            nAsyncUploadErrorCount = 0;

            // Wait allows 60 seconds per item, for example 5 items give 300000 ms; if that time
            // runs out, the tasks keep running and the call fails. An empty array gives a zero
            // timeout.
            if (!AsyncUploadFileRun(fgcInfo, nMode).Wait(fgcInfo.Length * 60000)) return 102;

            // The run finished in time, but one or more items failed, so the whole batch is
            // reported as failed.
            if (nAsyncUploadErrorCount > 0) return 102;


            return 0;
        }


        /// <summary>
        /// 指定したリストデータの複数ファイルアップロード処理（非同期）
        /// </summary>
        /// <param name="fgcInfo">FGCEntity 構造体配列データ</param>
        ///<param name="nMode">ダウンロードファイルモード （２：アップ原稿）</param>
        public async Task AsyncUploadFileRun(FGCParamInfo[] fgcInfo, int nMode)
        {
            try
            {

                var tasks = new List<Task>();

                for (var nCnt = 0; nCnt < fgcInfo.Length; nCnt++)
                {
                    var nNum = nCnt;
                    var task = Task.Run(() =>
                    {
                        // From here on the code works on fgcInfoR. Its changed name, path and
                        // directory fields are what the upload call receives.
                        FGCParamInfo fgcInfoR = fgcInfo[nNum];
                        switch (nMode)
                        {
                            case 1: //外部レイアウトファイルリストアップロード
                                if (FGCApiUpdateFileList(ref fgcInfoR) != 0) nAsyncUploadErrorCount++;
                                break;

                            case 2:
                                // The name sent is rebuilt from strFilePath with the local record
                                // extension. For example, "C:\d\rec.txt" gives strFileName "rec"
                                // plus FGCLOUD_RECORDFILE_EXT_LOCAL and a path in "C:\d".
                                fgcInfoR.strFileName = Path.GetFileNameWithoutExtension(Path.GetFileName(fgcInfoR.strFilePath)) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL;
                                fgcInfoR.strFilePath = Path.GetDirectoryName(fgcInfoR.strFilePath) + "\\" + fgcInfoR.strFileName;

                                if (pdtContainer.ISENCRYPTION == 1)
                                {
                                    // The archive is written into the item's strDirectory, and the
                                    // returned path replaces strFilePath.
                                    fgcInfoR.strFilePath = FGCZipConvertUtil.FileToZip(fgcInfoR, fgcInfoR.strDirectory + "\\", GetPInfo1(), FGCPInfo2Util.CreatePInfo2(), GetPInfo3("userfile", fgcInfoR.strToken), false, 65001, false);
                                    // If the archive file does not exist, the item counts as
                                    // failed and the lambda returns at once, so no upload is
                                    // tried.
                                    if (File.Exists(fgcInfoR.strFilePath) == false)
                                    {
                                        nAsyncUploadErrorCount++;
                                        return;
                                    }

                                    // The name and directory are taken again from the archive path
                                    // so that the upload sends the archive, not the source file.
                                    fgcInfoR.strFileName = Path.GetFileName(fgcInfoR.strFilePath);
                                    fgcInfoR.strDirectory = Path.GetDirectoryName(fgcInfoR.strFilePath);
                                }
                                if (FGCApiUploadBinaryFile(ref fgcInfoR) != 0) nAsyncUploadErrorCount++;
                                break;

                            case 3: //外部レイアウトアップロード

                                // Same renaming as mode 2, but using the local layout extension.
                                fgcInfoR.strFileName = Path.GetFileNameWithoutExtension(Path.GetFileName(fgcInfoR.strFilePath)) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
                                fgcInfoR.strFilePath = Path.GetDirectoryName(fgcInfoR.strFilePath) + "\\" + fgcInfoR.strFileName;

                                if (pdtContainer.ISENCRYPTION == 1)
                                {
                                    // Unlike mode 2, the layout archive is written into TEMPDIR,
                                    // not the item's directory.
                                    fgcInfoR.strFilePath = FGCZipConvertUtil.FileToZip(fgcInfoR, TEMPDIR, GetPInfo1(), FGCPInfo2Util.CreatePInfo2(), GetPInfo3("userfile", fgcInfoR.strToken), false, 65001, false);
                                    if (File.Exists(fgcInfoR.strFilePath) == false)
                                    {
                                        nAsyncUploadErrorCount++;
                                        return;
                                    }

                                    fgcInfoR.strFileName = Path.GetFileName(fgcInfoR.strFilePath);
                                    fgcInfoR.strDirectory = Path.GetDirectoryName(fgcInfoR.strFilePath);
                                }
                                //外部レイアウトアップロード
                                if (FGCApiUploadBinaryFile(ref fgcInfoR) != 0) nAsyncUploadErrorCount++;
                                break;
                        }

                    });

                    tasks.Add(task);
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);

            }
            catch (AggregateException e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        ///ユニークコード取得
        /// </summary>
        /// <returns>取得したユニークコードの文字列</returns>
        public string UniqueCodeGet()
        {
            string result = "";
            //レジストリから
            Microsoft.Win32.RegistryKey regSet = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\\\Calderen\\筆ぐるめ", true);
            // The stored value is cast to string, so a value of any other type under this name
            // throws here.
            result = (string)regSet.GetValue("UniqueCode");

            //ユニークコードがなかったら、新規作成して書込み
            if (result == null || result == "")
            {
                // The new code is a GUID in "D" form (36 characters: 32 hex digits with hyphens)
                // in upper case. Once it is stored, later calls return the same value.
                result = System.Guid.NewGuid().ToString("D").ToUpper();
                regSet.SetValue("UniqueCode", result);
            }
            // The key is closed before returning in both the read path and the create path.
            regSet.Close();

            return result;

        }

    }
}
