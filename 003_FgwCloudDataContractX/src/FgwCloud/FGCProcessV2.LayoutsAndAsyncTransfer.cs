/*
 * Synchronizes the user's cloud layout list with the server and runs batches of downloads and
 * uploads in parallel. RunCloudLayoutGroup first fetches the server copy of the layout list. It
 * waits until server time is past the list's update time, then locks the list on the server and
 * adds, updates or removes one layout entry. It then calls SyncCloudLayoutGroup, stamps the finish
 * time, rewrites the local list, unlocks and uploads the list. The async pairs start one task per
 * FGCParamInfo, choose an API call by nMode, and count failures in the shared
 * nAsyncDownloadErrorCount or nAsyncUploadErrorCount field; each blocking wrapper resets that
 * field before starting the run and checks it afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using OutputFileCollect.Model;

namespace FgwCloud
{
    public partial class FGCProcessV2
    {
        /// <summary>
        /// Runs one locked update of the cloud layout list for the layout named by
        /// fgcInfo.strFileName; nMode selects update (stamp the entry) or delete (remove it) and
        /// bNoDownload is passed through to SyncCloudLayoutGroup. Returns 0 on success and also
        /// when the user declines a retry or the list is locked by someone else, 5 when a new
        /// layout would exceed the entry limit, and otherwise the first nonzero API result or
        /// API_CONNECT_ERROR.
        /// </summary>
        public int RunCloudLayoutGroup(ref FGCParamInfo fgcInfo, Int32 nMode, Boolean bNoDownload=false)
        {
            //戻り値初期化
            Int32 nResult = 0;

            // True only while this call holds the server lock; the finally block reads it to
            // release the lock on early returns and exceptions.
            Boolean bLockSuccess = false;

            // Lock request data; it is created before the try so the finally block can pass it to
            // the unlock call.
            FGCParamInfo fgcFileListInfo  = new FGCParamInfo();
            FGCParamInfo fgcDLFileListInfo  = new FGCParamInfo();
            // Declared outside the try so the finally block can delete the temporary list copy
            // under TEMPDIR.
            String strFileListFile = "";

            try
            {
                String strLocalListFilePath;
                String strLocalGroupFolderPath;

                Boolean bLocalListFileExists;

                Boolean bDeleteFlag;

                // The group is always FgcGroup001 under %USER_CLOUDLAYOUTS%, and because fgcInfo
                // is passed by ref the caller sees this value too.
                fgcInfo.strGroupInfo = "%USER_CLOUDLAYOUTS%\\" + "FgcGroup001";
                FgcGroupInfo fgcGroupInfo = new FgcGroupInfo();
                GetGroupInfo("%USER_CLOUDLAYOUTS%", fgcInfo, ref fgcGroupInfo);
                strFileListFile = fgcGroupInfo.strFileListName;
                strLocalListFilePath = FGCProductInfoUtilV2.FGWUSER_FILELIST + "\\" + strFileListFile;
                strLocalGroupFolderPath = 
                    FGCProductInfoUtilV2.GetFgwSpecialFolder(fgcGroupInfo.strGroupPath);

                // Recorded before the download, so the copy below seeds the local list only when
                // none existed at the start of this call.
                bLocalListFileExists = File.Exists(strLocalListFilePath);

                //リストファイル取得
                fgcDLFileListInfo.strDirectory = TEMPDIR;
                fgcDLFileListInfo.strFileName = strFileListFile;
                fgcDLFileListInfo.strFilePath = TEMPDIR + strFileListFile;
                fgcDLFileListInfo.strToken = fgcInfo.strToken;
                fgcDLFileListInfo.strFileType = "layoutlist";
                // With a local list, its updateDate is sent as the sync time; the text must match
                // "yyyy-MM-dd HH:mm:ss:fff" exactly (colon before the milliseconds), or ParseExact
                // throws and the catch below returns API_CONNECT_ERROR.
                if (bLocalListFileExists)
                {
                    FGCXmlLayoutListReader col = new FGCXmlLayoutListReader();
                    col.readFile(strLocalListFilePath);
                    fgcDLFileListInfo.dtSyncTime = 
                        DateTime.ParseExact(col.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                }

                // Downloads into TEMPDIR + strFileListFile; the same path is deleted both near the
                // end and in the finally block.
                nResult = FGCApiDownloadFileList(ref fgcDLFileListInfo);
                if (nResult != 0)
                {
                    return nResult;
                }

                // An existing local list is never overwritten here; the downloaded copy is only
                // read and compared below.
                if (File.Exists(fgcDLFileListInfo.strFilePath) && !bLocalListFileExists)
                {
                    File.Copy(fgcDLFileListInfo.strFilePath, strLocalListFilePath);
                }

                // Working copy that receives all edits in this call and is written back to
                // strLocalListFilePath at the end.
                FGCXmlLayoutListReader fgcOfcmWork = new FGCXmlLayoutListReader();
                fgcOfcmWork.readFile(strLocalListFilePath);

                // Server time is the reference for every timestamp written below;
                // DateTime.MinValue signals that the time could not be read.
                DateTime fgcToday = FGCApiGetTime();
                //時刻取得できなければ処理中止
                if (fgcToday == DateTime.MinValue)
                {
                    return FGCCLOUD_ERROR_CODE.Constant.API_CONNECT_ERROR;
                }

                // Prefers the downloaded list and falls back to the local list when no file was
                // downloaded, so the timestamp check below still has a list to test.
                FGCXmlLayoutListReader fgcDLList = new FGCXmlLayoutListReader();
                if (File.Exists(fgcDLFileListInfo.strFilePath))
                {
                    fgcDLList.readFile(fgcDLFileListInfo.strFilePath);
                }
                else
                {
                    fgcDLList.readFile(strLocalListFilePath);
                }

                //ダウンロードしたリストとローカルリスト比較
                while (true)
                {
                    // Each pass needs the list's updateDate to be strictly earlier than server
                    // time. For example, a list stamped 10:00:00:500 against a server time of
                    // 10:00:00:400 sleeps, rereads the time and checks again, up to
                    // FGC_COMMON_GET_TIME_RETRY_COUNT times.
                    for (Int32 i = 0; i < FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
                    {
                        if (DateTime.ParseExact(fgcDLList.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(fgcToday) < 0)
                        {
                            //ダウンロードしたリストがローカルリストだったらチェックアウトに失敗している
                            break;
                        }
                        // The list date is not reloaded; only fgcToday advances between retries.
                        System.Threading.Thread.Sleep(FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                        fgcToday = FGCApiGetTime();
                        //時刻取得できなければ処理中止
                        if (fgcToday == DateTime.MinValue)
                        {
                            return FGCCLOUD_ERROR_CODE.Constant.API_CONNECT_ERROR;
                        }
                    }
                    //リトライを繰り返しても取得できない
                    if (DateTime.ParseExact(fgcDLList.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(fgcToday) >= 0)
                    {
                        // Yes restarts the whole retry loop with fresh server reads, and No ends
                        // the call with 0, the same code as success.
                        String msg = "クラウドレイアウトの更新ができませんでした。\r\n" +
                                    "再度実行しますか？";
                        if (DialogResult.Yes == MessageBox.Show(msg, 
                            "筆ぐるめクラウドツール", 
                            MessageBoxButtons.YesNo, 
                            MessageBoxIcon.Warning))
                        {
                            //はい
                            continue;
                        }
                        else {
                            //いいえ
                            return 0;
                        }
                    }
                    // Reached once the list date is earlier than fgcToday; right after the loop
                    // the working list's updateDate becomes fgcToday.
                    break;
                }
                //更新日を更新
                fgcOfcmWork.ofcmLayoutList.updateDate = fgcToday.ToString("yyyy-MM-dd HH:mm:ss:fff");

                //fgwからnewからGOした時に既に、クラウドが更新されていた場合を考慮
                //ダウンロードしたリストにレイアウトが一つも登録されていない場合確認する。
                if (File.Exists(fgcDLFileListInfo.strFilePath))
                {
                    // Reads the downloaded list again, separately from fgcDLList, to test whether
                    // the server holds an empty list.
                    FGCXmlLayoutListReader fgcDLFileListInfo2 = new FGCXmlLayoutListReader();
                    fgcDLFileListInfo2.readFile(fgcDLFileListInfo.strFilePath);
                    if (fgcDLFileListInfo2.ofcmLayoutList.Layout.Count == 0)
                    {
                        // A createDate equal to DateTime.MinValue parses from "0001-01-01
                        // 00:00:00:000". Only when both the server and local lists carry it are
                        // the local create and update dates set to fgcToday.
                        if (DateTime.ParseExact(fgcDLFileListInfo2.ofcmLayoutList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == DateTime.MinValue)
                        {
                            if(DateTime.ParseExact(fgcOfcmWork.ofcmLayoutList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == DateTime.MinValue)
                            {
                                fgcOfcmWork.ofcmLayoutList.createDate = fgcToday.ToString("yyyy-MM-dd HH:mm:ss:fff");
                                //作成日が無い場合は、createDateを更新する
                                fgcOfcmWork.ofcmLayoutList.updateDate = fgcToday.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            }
                            //ローカルに書き込む
                            fgcOfcmWork.writeFile(strLocalListFilePath);

                            //処理制御ファイルをアップロードしておく
                            FGCParamInfo fgcDLFileListInfo3 = new FGCParamInfo();
                            // Uploads the local list right away, stamped with fgcToday, before the
                            // lock is taken below.
                            fgcDLFileListInfo3.strDirectory = FGCProductInfoUtilV2.FGWUSER_FILELIST;
                            fgcDLFileListInfo3.strFileName = strFileListFile;
                            fgcDLFileListInfo3.strFilePath = strLocalListFilePath;
                            fgcDLFileListInfo3.strToken = fgcInfo.strToken;
                            fgcDLFileListInfo3.strFileType = "layoutlist";
                            fgcDLFileListInfo3.dtSyncTime = fgcToday;
                            nResult = FGCApiUpdateFileList(ref fgcDLFileListInfo3);
                            if (nResult != 0)
                            {
                                return nResult;
                            }
                        }
                    }
                }

                //処理制御ファイルをロック
                fgcFileListInfo.strToken = fgcInfo.strToken;
                // The lock targets the list file by name and type, and the request time is the
                // server time read above.
                fgcFileListInfo.strFileType = "layoutlist";
                fgcFileListInfo.strFileName = strFileListFile;
                fgcFileListInfo.fgcLckVal.dtLockReqTime = fgcToday;
                nResult = FGCApiLockFile(ref fgcFileListInfo, fgcFileListInfo.strFileType);
                if (nResult != 0)
                {
                    return nResult;
                }

                // When the lock is refused, its age is the request time minus the holder's
                // response time. For example, a request at 10:05:00 against a response at 10:00:00
                // gives 300 seconds; with nTimeOut 60 the lock is forcibly released and requested
                // again.
                if (!fgcFileListInfo.fgcLckVal.bLockSuccess)
                {
                    //アップロード日時とロック日時コミット
                    if ((fgcFileListInfo.fgcLckVal.dtLockReqTime - fgcFileListInfo.fgcLckVal.dtLockResTime).TotalSeconds > fgcFileListInfo.fgcLckVal.nTimeOut)
                    {
                        //強制解除
                        fgcFileListInfo.fgcLckVal.bForciblyUnLock = true;
                        // The unlock result is not checked; only the second lock call's result
                        // decides whether processing continues.
                        FGCApiUnLockFile(ref fgcFileListInfo, fgcFileListInfo.strFileType);
                        nResult = FGCApiLockFile(ref fgcFileListInfo, fgcFileListInfo.strFileType);
                        if (nResult != 0)
                        {
                            return nResult;
                        }
                    }
                    else
                    {
                        MessageBox.Show("ファイルがロックされています。\r\n" +
                                        "しばらく待ってから再度実行してください。",
                                        "筆ぐるめクラウドツール",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                        // A live lock held elsewhere ends the call with 0 after the message, and
                        // nothing has been changed.
                        return 0;
                    }
                }

                // From here until the unlock near the end, any return or exception releases the
                // lock in the finally block.
                bLockSuccess = true;

                //削除フラグ
                bDeleteFlag = false;
                if (nMode == RUNMODE_LAYOUT_DELETE)
                {
                    bDeleteFlag = true;
                }

                Layout fgcLayout = new Layout();
                // The lookup key is the layout's base name plus the server extension. An entry
                // whose fileName is empty means the layout is not yet in the list, which the
                // update branch tests next.
                fgcLayout = FgcXmlAnalyzer.GetLayoutFromFileName(
                    fgcOfcmWork.ofcmLayoutList,
                    System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + FGCProductInfoUtilV2.FGCLOUD_LAYOUTFILE_EXT_SERVER);

                //アップロードの場合
                if (nMode == RUNMODE_LAYOUT_UPDATE)
                {
                    // A new entry is refused when the list already holds 20 or more layouts;
                    // existing entries are updated regardless of the count.
                    if ("" == fgcLayout.fileName)
                    {
                        //ファイル数上限
                        if (fgcLayout.fileName == "" && fgcOfcmWork.ofcmLayoutList.Layout.Count >= 20)
                        {
                            // OK opens a save dialog and copies the group-folder file to the
                            // chosen path, replacing any file already there.
                            var msg =
                                "ファイルのアップロード数が上限に達しているため、" + fgcInfo.strFileName + "をクラウドにアップロードできません。\r\n" +
                                "ファイルを他のフォルダーへ保存してください。\r\n" +
                                "「キャンセル」を選択すると" + fgcInfo.strFileName + "を削除して終了します。";
                            if (DialogResult.OK == MessageBox.Show(msg,
                                             "筆ぐるめクラウドツール",
                                             MessageBoxButtons.OKCancel,
                                             MessageBoxIcon.Question))
                            {
                                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                                saveFileDialog1.FileName = fgcInfo.strFileName;
                                saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                                saveFileDialog1.Filter =
                                    "筆ぐるめレイアウトファイル(*.fgl)|*.fgl";
                                saveFileDialog1.FilterIndex = 1;
                                saveFileDialog1.Title = "保存先を選択してください。";
                                saveFileDialog1.RestoreDirectory = true;

                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    if (File.Exists(saveFileDialog1.FileName))
                                    {
                                        File.Delete(saveFileDialog1.FileName);
                                    }
                                    File.Copy(strLocalGroupFolderPath + "\\" + fgcInfo.strFileName, saveFileDialog1.FileName);
                                }
                            }
                            // Returns 5 whether the user saved, cancelled the dialog or chose
                            // Cancel; the lock is released by the finally block.
                            return 5;
                        }
                        else
                        {
                            // A new entry gets fgcToday as both its create and update date, plus
                            // its server-side file name.
                            fgcLayout.createDate = fgcToday.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            fgcLayout.updateDate = fgcToday.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            //ファイル名設定
                            fgcLayout.fileName = System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + FGCProductInfoUtilV2.FGCLOUD_LAYOUTFILE_EXT_SERVER;
                        }
                    }
                    // Both new and existing entries are stamped with the sync start time before
                    // the list is updated and synchronized.
                    fgcLayout.serverSyncStartDate = fgcToday.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    fgcLayout.updateDate= fgcToday.ToString("yyyy-MM-dd HH:mm:ss:fff");
                }

                //ファイルリスト更新
                FgcXmlAnalyzer.UpdateLayoutFileList(fgcLayout, ref fgcOfcmWork, bDeleteFlag);

                // Passed by ref to SyncCloudLayoutGroup, which can change it; a false value skips
                // the final list upload below. The sync also receives the working list by ref, so
                // its edits reach the file written below.
                Boolean bUpdateFlag = true;

                //ファイルダウンロードアップロード同期
                nResult = SyncCloudLayoutGroup(fgcDLFileListInfo, strFileListFile, strLocalGroupFolderPath, strLocalListFilePath, ref fgcInfo, ref fgcOfcmWork, ref bUpdateFlag, bNoDownload);
				if (nResult != 0)
				{
					return nResult;
				}

                //時刻取得
                DateTime serverSyncFinishDate = FGCApiGetTime();
                // The finish time must be strictly later than fgcToday. A failed time read returns
                // DateTime.MinValue, which never passes this test, so it leads to the fallback
                // below rather than an error.
                for (Int32 i = 0; i < FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
                {
                    //更新後時刻がアップロード前時刻より過去ならスリープしてリトライ
                    if (serverSyncFinishDate.CompareTo(fgcToday) > 0)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_INTERVAL);

                    serverSyncFinishDate = FGCApiGetTime();
                }
                //リストファイルの時刻以下ならリストファイルの時刻＋1秒を処理終了時刻とする
                if (serverSyncFinishDate.CompareTo(fgcToday) <= 0)
                {
                    // The fallback is the working list's updateDate plus one second. That date is
                    // fgcToday unless the sync changed it, so a list stamped T with a server time
                    // still at or before T finishes at T plus 1 second.
                    serverSyncFinishDate = DateTime.ParseExact(fgcOfcmWork.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).AddSeconds(1);
                }

                //処理終了時刻
                if (nMode == RUNMODE_LAYOUT_UPDATE)
                {
                    // The finish date is written only when the entry is still in the list after
                    // the sync; the list is then rebuilt from fgcLayout.
                    foreach (Layout layout in fgcOfcmWork.ofcmLayoutList.Layout)
                    {
                        if (layout.fileName.Equals(fgcLayout.fileName))
                        {
                            fgcLayout.serverSyncFinishDate = serverSyncFinishDate.ToString("yyyy-MM-dd HH:mm:ss:fff");
                            //ファイルリスト更新
                            FgcXmlAnalyzer.UpdateLayoutFileList(fgcLayout, ref fgcOfcmWork, bDeleteFlag);
                            break;
                        }
                    }
                }

                //前のファイルを削除し、リストを更新する
                if (File.Exists(strLocalListFilePath))
                {
                    // The old local list is removed before the working copy is written in its
                    // place.
                    File.Delete(strLocalListFilePath);
                }
                fgcOfcmWork.writeFile(strLocalListFilePath);
                // Removes the downloaded temporary list; the finally block checks for the same
                // path again.
                File.Delete(fgcDLFileListInfo.strFilePath);

                //処理制御ファイルをアンロック
                nResult = FGCApiUnLockFile(ref fgcFileListInfo, fgcFileListInfo.strFileType);
                if (nResult != 0)
                {
                    return nResult;
                }
                // Cleared after a successful unlock so that the finally block does not unlock a
                // second time.
                bLockSuccess = false;

                // The final upload reuses fgcDLFileListInfo, now pointed at the local list, and
                // stamps it with serverSyncFinishDate.
                if (bUpdateFlag)
                {

                    //最後にアップロード日時、処理制御ファイルをアップロード
                    fgcDLFileListInfo.strDirectory = Path.GetDirectoryName(strLocalListFilePath);
                    fgcDLFileListInfo.strFileName = Path.GetFileName(strLocalListFilePath);
                    fgcDLFileListInfo.strFilePath = strLocalListFilePath;
                    fgcDLFileListInfo.strToken = fgcInfo.strToken;
                    fgcDLFileListInfo.strFileType = "layoutlist";
                    fgcDLFileListInfo.dtSyncTime = serverSyncFinishDate;
                    nResult = FGCApiUpdateFileList(ref fgcDLFileListInfo);
                    if (nResult != 0)
                    {
                        return nResult;
                    }
                }

                return nResult;
            }
            catch (Exception ex)
            {
                // Any exception, including date-format and file errors, is shown to the user and
                // then reported as API_CONNECT_ERROR.
                MessageBox.Show(ex.Message,
                "筆ぐるめクラウドツール",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
                return FGCCLOUD_ERROR_CODE.Constant.API_CONNECT_ERROR;
            }
            finally
            {
                // The return value of this unlock is ignored, so a lock that cannot be released
                // here does not change the method's result.
                if (bLockSuccess)
                {
                    //ロックされていたらひとまず強制アンロック
                    FGCApiUnLockFile(ref fgcFileListInfo, fgcFileListInfo.strFileType);
                }

                // Runs on every exit path, so no downloaded list copy is left in TEMPDIR.
                if (File.Exists(TEMPDIR + strFileListFile))
                {
                    File.Delete(TEMPDIR + strFileListFile);
                }

            }
        }

		//ファイル非同期ダウンロード実行
		public int AsyncDownloadFile(FGCParamInfo[] fgcInfo, Int32 nMode)
		{
			nAsyncDownloadErrorCount = 0;
			// Wait allows ten seconds per file; for example, 3 files get 30000 ms. On timeout,
			// tasks still running are not cancelled, but the call returns an error.
			if (!AsyncDownloadFileRun(fgcInfo, nMode).Wait((fgcInfo.Length * 10) * 1000))
			{
				// Timeout and counted failures both map to the same connection error code.
				return FGCCLOUD_ERROR_CODE.Constant.API_CONNECT_ERROR;
			}
			if (nAsyncDownloadErrorCount > 0)
			{
				return FGCCLOUD_ERROR_CODE.Constant.API_CONNECT_ERROR;
			}

			return 0;
		}
		
		/// <summary>
		/// Starts one Task.Run per array entry and awaits them together; each task increments
		/// nAsyncDownloadErrorCount once when its API call returns nonzero. With an empty array,
		/// the returned task is already complete.
		/// </summary>
		public async System.Threading.Tasks.Task AsyncDownloadFileRun(FGCParamInfo[] fgcInfo, Int32 nMode)
		{
			try
			{
				//タスクをまとめる
				System.Collections.Generic.List<System.Threading.Tasks.Task> tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();
				//タスクを追加していく
				for (int i = 0; i < fgcInfo.Length; i++)
				{


					// Each lambda needs its own copy of the index; capturing i directly would let
					// the tasks read the final value fgcInfo.Length and index past the array.
					int nNum = i;

					System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
					{
						int nResult;

						// The ref calls below update this local variable, and the later steps of
						// the same case read the updated fields from it.
						FGCParamInfo fgcDownLoadFileInfo =  fgcInfo[nNum];

						switch(nMode)
						{
						// Mode 1 downloads list files, mode 2 fetches content info, mode 3
						// downloads record files with the true flag, and modes 4 to 6 download
						// plain files, layouts and store files.
						case 1:
							// リストファイルダウンロード
							nResult = FGCApiDownloadFileList(ref fgcDownLoadFileInfo);
							if (nResult != 0)
							{
								nAsyncDownloadErrorCount++;
								return;
							}
							break;
						case 2:
							//ファイル情報情報取得
							nResult = FGCApiGetContentsInfo(ref fgcDownLoadFileInfo);
							if (nResult != 0)
							{
								nAsyncDownloadErrorCount++;
								return;
							}
							break;
						case 3:
							//レコードファイルDL
							nResult = FGCApiDownloadBinaryFile(ref fgcDownLoadFileInfo, true);
							if (nResult != 0)
							{
								nAsyncDownloadErrorCount++;
								return;
							}
							break;
						case 4:
							//ファイルダウンロード
							nResult = FGCApiDownloadBinaryFile(ref fgcDownLoadFileInfo, false);
							if (nResult != 0)
							{
								nAsyncDownloadErrorCount++;
								return;
							}
							//暗号化
							if (FGCProductInfoUtilV2.ISENCRYPTION == FGCProductInfoUtilV2.FGCLOUD_FLAG_ON)
							{
								//zipファイル用の設定をしておく
								String strLastFilePath = fgcDownLoadFileInfo.strFilePath;
								// With encryption on, the downloaded file is treated as an
								// archive. Its target becomes the same base name with the local
								// record extension in the same directory, and the archive path is
								// kept in strLastFilePath as the source.
								fgcDownLoadFileInfo.strFileName = Path.GetFileNameWithoutExtension(fgcDownLoadFileInfo.strFileName) + FGCProductInfoUtilV2.FGCLOUD_RECORDFILE_EXT_LOCAL;
								fgcDownLoadFileInfo.strFilePath = fgcDownLoadFileInfo.strDirectory + "\\" + fgcDownLoadFileInfo.strFileName;
								// The 65001 argument is the UTF-8 code page number.
								FGCZipConvertUtil.ZipToFile(fgcDownLoadFileInfo, strLastFilePath, GetPInfo1(), GetPInfo3("userfile", fgcDownLoadFileInfo.strToken), FGCProductInfoUtilV2.FGCLOUD_RECORDFILE_EXT_LOCAL,true, 65001,false,"");
							}
							break;
						// With encryption on, the archive is first downloaded into a TEMPDIR
						// subfolder named after the file's base name, so files with different base
						// names do not share a work folder.
						case 5:
							//暗号化
							if (FGCProductInfoUtilV2.ISENCRYPTION == FGCProductInfoUtilV2.FGCLOUD_FLAG_ON)
							{
								//zip暗号化済み→zipを解凍して取り出す
								FGCParamInfo fgcWorkDownLoadFileInfo = new FGCParamInfo();
								fgcWorkDownLoadFileInfo.strDirectory = TEMPDIR + Path.GetFileNameWithoutExtension(fgcDownLoadFileInfo.strFileName);
								if (!Directory.Exists(fgcWorkDownLoadFileInfo.strDirectory))
								{
									Directory.CreateDirectory(fgcWorkDownLoadFileInfo.strDirectory);
								}
								fgcWorkDownLoadFileInfo.strFileName = fgcDownLoadFileInfo.strFileName;
								fgcWorkDownLoadFileInfo.strFilePath = fgcWorkDownLoadFileInfo.strDirectory + "\\" + fgcWorkDownLoadFileInfo.strFileName;
								fgcWorkDownLoadFileInfo.strFileType = fgcDownLoadFileInfo.strFileType;
								fgcWorkDownLoadFileInfo.strToken = fgcDownLoadFileInfo.strToken;

								// The work copy gets its own FGCParamInfo, so the caller's entry
								// keeps its original directory for the extracted result.
								nResult = FGCApiDownloadBinaryFile(ref fgcWorkDownLoadFileInfo, false);
								if (nResult != 0)
								{
									nAsyncDownloadErrorCount++;
									return;
								}

								//zipファイル用の設定をしておく
								fgcDownLoadFileInfo.strFileName = Path.GetFileNameWithoutExtension(fgcDownLoadFileInfo.strFileName) + FGCProductInfoUtilV2.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
								// The extracted layout takes the base name plus the local layout
								// extension and is written to the entry's original directory.
								fgcDownLoadFileInfo.strFilePath = fgcDownLoadFileInfo.strDirectory + "\\" + fgcDownLoadFileInfo.strFileName;
								FGCZipConvertUtil.ZipToFile(fgcDownLoadFileInfo, fgcWorkDownLoadFileInfo.strFilePath, GetPInfo1(), GetPInfo3("userfile", fgcDownLoadFileInfo.strToken),FGCProductInfoUtilV2.FGCLOUD_LAYOUTFILE_EXT_LOCAL, true, 65001, false,"");
								if (Directory.Exists(fgcWorkDownLoadFileInfo.strDirectory))
								{
									Directory.Delete(fgcWorkDownLoadFileInfo.strDirectory);
								}
							}
							else
							{
								// Without encryption, the file is downloaded directly to the
								// entry's own path.
								nResult = FGCApiDownloadBinaryFile(ref fgcDownLoadFileInfo, false);
								if (nResult != 0)
								{
									nAsyncDownloadErrorCount++;
									return;
								}
							}
							break;
                        case 6:
                            // A failed store-file download raises the error count.
                            if (FGCApiDownloadStoreFile(ref fgcDownLoadFileInfo) != 0)
                            {
                                nAsyncDownloadErrorCount++;
                                return;
                            }
                            break;
                        // Unknown modes start tasks that do nothing and count no error.
                        default:
                            break;
						}
					});
					// Each task begins running as soon as Task.Run returns, before the loop ends.
					tasks.Add(task);
				}
            
				//実行してすべてのタスクが終わるのを待つ
				await System.Threading.Tasks.Task.WhenAll(tasks);
			}
			catch(System.AggregateException)
			{

			}
		}

		//ファイル非同期アップロード実行
		public int AsyncUploadFile(FGCParamInfo[] fgcInfo, Int32 nMode)
		{
			// Reset before starting the tasks, because they increment it as they fail.
			nAsyncUploadErrorCount = 0;
			// Waits up to ten seconds per file, for example 20000 ms for two files. The result is
			// 0 unless a task counted a failure.
			AsyncUploadFileRun(fgcInfo, nMode).Wait((fgcInfo.Length * 10) * 1000);
			if (nAsyncUploadErrorCount > 0)
			{
				return FGCCLOUD_ERROR_CODE.Constant.API_CONNECT_ERROR;
			}

			return 0;
		}
		
		/// <summary>
		/// Uploads in parallel, one task per entry: mode 1 uploads list files, mode 2 record files
		/// and mode 3 layout files, and other modes do nothing.
		/// </summary>
		public async System.Threading.Tasks.Task AsyncUploadFileRun(FGCParamInfo[] fgcInfo, Int32 nMode)
		{
			try
			{
				//タスクをまとめる
				System.Collections.Generic.List<System.Threading.Tasks.Task> tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();
				//タスクを追加していく
				for (int i = 0; i < fgcInfo.Length; i++)
				{
					// A per-iteration copy of the index, for the same reason as in the download
					// loop.
					int nNum = i;
					tasks.Add(System.Threading.Tasks.Task.Run(() =>
					{
						// Renames and path changes below apply to this local variable before it is
						// passed by ref to the upload call.
						FGCParamInfo fgcUpLoadFileInfo =  fgcInfo[nNum];


						switch(nMode)
						{
						case 1:
							//リストアップロード
							if (FGCApiUpdateFileList(ref fgcUpLoadFileInfo) != 0)
							{
								nAsyncUploadErrorCount++;
								return;
							}
							break;
						case 2:
							//本体
							//zipファイル用の設定をしておく
							fgcUpLoadFileInfo.strFileName = Path.GetFileNameWithoutExtension(Path.GetFileName(fgcUpLoadFileInfo.strFilePath)) + FGCProductInfoUtilV2.FGCLOUD_RECORDFILE_EXT_LOCAL;
							// The upload path keeps its directory but takes the base name plus the
							// local record extension; for example, a path ending in a.tmp becomes
							// a followed by that extension in the same folder.
							fgcUpLoadFileInfo.strFilePath = Path.GetDirectoryName(fgcUpLoadFileInfo.strFilePath) + "\\" + fgcUpLoadFileInfo.strFileName;
							//暗号化
							if (FGCProductInfoUtilV2.ISENCRYPTION == FGCProductInfoUtilV2.FGCLOUD_FLAG_ON)
							{
								// The archive is written under the entry's existing strDirectory,
								// and the returned path is used for the upload. If no file exists
								// at that path, the task counts a failure and skips the upload.
								fgcUpLoadFileInfo.strFilePath = FGCZipConvertUtil.FileToZip(fgcUpLoadFileInfo, fgcUpLoadFileInfo.strDirectory + "\\",GetPInfo1(), FGCPInfo2Util.CreatePInfo2(), GetPInfo3("userfile", fgcUpLoadFileInfo.strToken), false, 65001, false);
								if (!File.Exists(fgcUpLoadFileInfo.strFilePath))
								{
									nAsyncUploadErrorCount++;
									return;
								}
								// Name and directory are taken from the archive path so that the
								// upload sends the archive rather than the source file.
								fgcUpLoadFileInfo.strFileName = Path.GetFileName(fgcUpLoadFileInfo.strFilePath);
								fgcUpLoadFileInfo.strDirectory = Path.GetDirectoryName(fgcUpLoadFileInfo.strFilePath);
							}
							// Upload failures for record and layout files, like zip failures,
							// increment the error count.
							if (FGCApiUploadBinaryFile(ref fgcUpLoadFileInfo) != 0)
							{
								nAsyncUploadErrorCount++;
								return;
							}
							break;
						case 3:
							//レイアウト
							//zipファイル用の設定をしておく
							fgcUpLoadFileInfo.strFileName = Path.GetFileNameWithoutExtension(Path.GetFileName(fgcUpLoadFileInfo.strFilePath)) + FGCProductInfoUtilV2.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
							// Layouts follow the same renaming as record files but use the local
							// layout extension.
							fgcUpLoadFileInfo.strFilePath = Path.GetDirectoryName(fgcUpLoadFileInfo.strFilePath) + "\\" + fgcUpLoadFileInfo.strFileName;
							//暗号化
							if (FGCProductInfoUtilV2.ISENCRYPTION == FGCProductInfoUtilV2.FGCLOUD_FLAG_ON)
							{
								// Unlike record files, layout archives are written under TEMPDIR.
								fgcUpLoadFileInfo.strFilePath = FGCZipConvertUtil.FileToZip(fgcUpLoadFileInfo, TEMPDIR, GetPInfo1(), FGCPInfo2Util.CreatePInfo2(), GetPInfo3("userfile", fgcUpLoadFileInfo.strToken), false, 65001, false);
								if (!File.Exists(fgcUpLoadFileInfo.strFilePath))
								{
									nAsyncUploadErrorCount++;
									return;
								}
								fgcUpLoadFileInfo.strFileName = Path.GetFileName(fgcUpLoadFileInfo.strFilePath);
								fgcUpLoadFileInfo.strDirectory = Path.GetDirectoryName(fgcUpLoadFileInfo.strFilePath);
							}
							if (FGCApiUploadBinaryFile(ref fgcUpLoadFileInfo) != 0)
							{
								nAsyncUploadErrorCount++;
								return;
							}
							break;
						default:
							break;
						}
					}));
				}
            
				//実行してすべてのタスクが終わるのを待つ
				await System.Threading.Tasks.Task.WhenAll(tasks);
			}
			catch(System.AggregateException)
			{

			}
		}

        
    }

}
