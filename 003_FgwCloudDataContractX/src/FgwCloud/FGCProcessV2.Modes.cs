/*
 * Handles each operation mode that a caller can ask this process to carry out. Most public
 * FGCMode* methods first check connectivity with IsOnLine and the server API version with
 * ApiVersionCheck. They then hand the work to the FGCApi*, Run* or ContentsGroupOpen helpers and
 * return an int status, where FGCParamInfo.FGC_NOERROR means success and 102, 103 and 106 mark
 * failures. The encode, decode and subscription modes pass their result back through a named
 * shared-memory block, and only after confirming that the caller already holds the named mutex.
 * Values under the registry key "Environment" carry state between runs, such as the expiry-notice
 * flag, the last authenticated user ID and the subscription limit date.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.MemoryMappedFiles;
using System.Security.Cryptography;
using System.Security;
using System.Threading;


namespace FgwCloud
{
    /**
     * 実処理をするクラス
     */
    public partial class FGCProcessV2
    {
        // IDの暗号化・復号に利用するキー
        private const string ID_ENCODE_KEY = "YOUR_ID_ENCODE_KEY";

        //Limit日数の入っているレジストリを取得して計算を行う
        public void CloudLimitCheck()
        {
            // 期間満了が近づいていることを知らせるか？
            if (0 == (int)FGCProductInfoUtilV2.GetRegValueInt("Environment", "FgcLimitNotification", false, 0))
            {
                //レジストリ内容が無い場合は処理を抜ける
                DateTime LimitDate = DateTime.ParseExact(FGCProductInfoUtilV2.GetRegValueString("Environment", "LimitDate_Cloudservice", false, "00010101"), "yyyyMMdd", null);
                // The default "00010101" parses to DateTime.MinValue, so a missing
                // LimitDate_Cloudservice value ends the check without asking the server for the
                // time.
                if (LimitDate == DateTime.MinValue) return;
                //サーバーから現在の日付を取得
                DateTime dtNow = FGCApiGetTime();

                //TimeSpanでどのくらい離れているのか測る
                TimeSpan span = LimitDate - dtNow;

                // 期間満了を過ぎている場合
                if (span.Days < 0)
                {
                    //span.Daysを絶対値にする
                    TimeSpan span2 = dtNow - LimitDate;

                    // Past the limit, so span is negative and span2 holds the positive distance;
                    // for a limit 3.5 days ago span2.Days is 3 and the message reads "3 日前".
                    MessageBox.Show("お使いのクラウドサービスは " + span2.Days.ToString() + " 日前にご利用期間満了となりました。\r\n"
                                    + "ご利用期間満了から6ヶ月間は保存したファイルの取得ができますが、ファイルの更新はできません。\r\n"
                                    + "利用を継続されない場合はこの期間にファイルのバックアップを行ってください。\r\n"
                                    + "ご利用期間満了から6ヶ月を経過するとクラウド上のファイルは削除されますので、ご注意ください。",
                                    "筆ぐるめクラウドツール",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                    //通知済みフラグを入れる
                    FGCProductInfoUtilV2.SetRegValueInt("Environment", "FgcLimitNotification", 1);
                    // Setting FgcLimitNotification to 1 makes the guard at the top of this method
                    // skip every later call, so each of the three notices is shown at most once.
                    return;
                }

                // 本日の場合
                if (span.Days == 0)
                {
                    // TimeSpan.Days truncates toward zero, so any gap shorter than 24 hours on
                    // either side of the limit's midnight gives 0 and lands in this branch.
                    MessageBox.Show("お使いのクラウドサービスは本日でご利用期間満了となります。\r\n"
                                    + "ご利用期間満了から6ヶ月間は保存したファイルの取得ができますが、ファイルの更新はできなくなります。\r\n"
                                    + "利用を継続されない場合はこの期間にファイルのバックアップを行ってください。\r\n"
                                    + "ご利用期間満了から6ヶ月を経過するとクラウド上のファイルは削除されますので、ご注意ください。",
                                    "筆ぐるめクラウドツール",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                    //通知済みフラグを入れる
                    FGCProductInfoUtilV2.SetRegValueInt("Environment", "FgcLimitNotification", 1);
                    // Same one-time flag as the expired case; returning here keeps the 90-day
                    // branch from also firing.
                    return;
                }

                // 残り90日を切っている場合
                if (span.Days <= 90)
                {
                    // Only reached for 1 to 90 days left, for example "あと 30 日". With more than 90
                    // days left no message appears and the flag stays 0, so the check runs again
                    // on the next call.
                    MessageBox.Show("お使いのクラウドサービスはあと " + span.Days.ToString() + " 日でご利用期間満了となります。\r\n"
                                    + "ご利用期間満了から6ヶ月間は保存したファイルの取得ができますが、ファイルの更新はできなくなります。\r\n"
                                    + "利用を継続されない場合はこの期間にファイルのバックアップを行ってください。\r\n"
                                    + "ご利用期間満了から6ヶ月を経過するとクラウド上のファイルは削除されますので、ご注意ください。",
                                    "筆ぐるめクラウドツール",
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);

                    //通知済みフラグを入れる
                    FGCProductInfoUtilV2.SetRegValueInt("Environment", "FgcLimitNotification", 1);
                }
                // Reached after the 90-day notice or when more than 90 days remain.
                return;
            }
            // Reached when the notification flag is already nonzero, so nothing is read from the
            // server.
            return;
        }

        /*****************************************************
         * 指定されたモードでファイルの操作を行います。
         *****************************************************/
        // 設定メニュー - ユーザーのキャッシュを削除する
        public int FGCModeClear()
        {
            // Asks for confirmation first; answering No skips every deletion but still returns 0.
            string strMsg = "クラウド機能のキャッシュファイルと同期用のキャッシュファイルを削除します。\r\nよろしいですか？";
            // The temp FgwCloud folder is passed true and the shared and user download folders are
            // passed false, matching the note that only unsynchronised cache is removed from the
            // shared folder.
            if (DialogResult.Yes == MessageBox.Show(strMsg, "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                // FgwCloud用テンポラリキャッシュフォルダの削除
                DeleteCache(Path.GetTempPath() + "FgwCloud", true);

                // 筆ぐるめ共通フォルダのキャッシュのうち、サーバーと同期していないキャッシュのみを消す
                DeleteCache(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\ContentDownload", false);
                // The file list and thumbnail caches in the shared downloads folder are cleared
                // the same way as ContentDownload.
                DeleteCache(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\FileList", false);
                // Group info files are handled separately below, because they are deleted one by
                // one rather than through DeleteCache.
                DeleteCache(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\Thumbnail", false);

                // 筆ぐるめ ユーザフォルダのファイルを消す
                DeleteCache(FGCProductInfoUtilV2.FGWUSER_DOWNLOADS, false);

                // グループ情報ファイル、ファイルを消す
                string strGroupFilter = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST + "\\" + GetGroupFileName("slayout");
                // The layout, background and illustration group info files are each removed only
                // if present.
                if (File.Exists(strGroupFilter))
                {
                    // A file that IsFileLocked reports as locked is left in place with no message,
                    // so the clear can finish with some group lists still on disk.
                    if (!IsFileLocked(strGroupFilter))
                    {
                        // Deleting this copy makes the next FGCModeInit run copy in a fresh list
                        // from the temp folder.
                        File.Delete(strGroupFilter);
                    }
                }
                // Same exists-then-unlocked-then-delete sequence, for the background group list.
                strGroupFilter = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST + "\\" + GetGroupFileName("sbackground");
                // A missing file is skipped silently.
                if (File.Exists(strGroupFilter))
                {
                    // A locked background list is left as it is.
                    if (!IsFileLocked(strGroupFilter))
                    {
                        // Deletes the background group list.
                        File.Delete(strGroupFilter);
                    }
                }
                // Same sequence for the illustration group list.
                strGroupFilter = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST + "\\" + GetGroupFileName("sillust");
                // A missing file is skipped silently.
                if (File.Exists(strGroupFilter))
                {
                    // A locked illustration list is left as it is.
                    if (!IsFileLocked(strGroupFilter))
                    {
                        // Deletes the illustration group list.
                        File.Delete(strGroupFilter);
                    }
                }
            }
            // The result is 0 whether the user confirmed or declined.
            return (0);
        }

        // デコードモード
        public int FGCModeDecode(ref FGCParamInfo fgcInfo)
        {
            // HTML 等に記述されていたIDが空なら、失敗
            if (0 == fgcInfo.strId.Length)
            {
                // An empty ID gives 102 before any mutex or shared memory is touched.
                return (102);
            }

            // Decodes with the same key that FGCModeEncode, FGCModeAuth and
            // FGCModeSubscriptionInfo use to encode, so values from those modes round-trip here.
            string strDecId = FGCStringUtil.Decode(fgcInfo.strId, ID_ENCODE_KEY);

            // mutexが解放されているかを調べる
            Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);

            // WaitOne(0) returns at once. Success means no one else held the mutex, which here
            // means the caller is not waiting to read; a name that did not exist before is also
            // created unowned and succeeds. Either way the mutex is released and 103 is returned
            // without writing.
            if (mtx.WaitOne(0, false))
            {
                // mutexが解放されているので処理を抜ける
                mtx.ReleaseMutex();
                // 103 tells the caller that the shared-memory handshake was not ready.
                return (103);
            }

            // mutexが獲得された状態の場合
            // 共有メモリにデータを書き込む
            using (MemoryMappedViewStream mmvs = MemoryMappedFile.OpenExisting(fgcInfo.strShmName).CreateViewStream())
            {
                // OpenExisting requires the caller to have already created the mapping named
                // strShmName; it is not caught here. StreamWriter(Stream) writes UTF-8 without a
                // byte-order mark.
                using (StreamWriter w = new StreamWriter(mmvs))
                {
                    // Only the text itself is written, with no length prefix or terminator, so the
                    // reader must know where it ends. Disposing the writer flushes it and closes
                    // the view stream.
                    w.Write(strDecId);
                }
            }
            // 0 means the decoded ID is now in shared memory.
            return (0);
        }

        // エンコードモード
        public int FGCModeEncode(ref FGCParamInfo fgcInfo)
        {
            // HTML 等に記述されたIDが空なら、失敗
            if (0 == fgcInfo.strId.Length)
            {
                // Same empty-ID rule and 102 code as decode mode.
                return (102);
            }

            // Produces the encoded form that FGCModeAuth also stores in the registry as
            // CloudUserID.
            string strEncId = FGCStringUtil.Encode(fgcInfo.strId, ID_ENCODE_KEY);

            // mutexが解放されているかを調べる
            Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);

            // Same handshake as FGCModeDecode: getting the mutex means the caller does not hold
            // it, so nothing is written.
            if (mtx.WaitOne(0, false))
            {
                // mutexが解放されているので処理を抜ける
                mtx.ReleaseMutex();
                // Nothing was written to shared memory on this path.
                return (103);
            }

            // mutexが獲得された状態の場合
            // 共有メモリにデータを書き込む
            using (MemoryMappedViewStream mmvs = MemoryMappedFile.OpenExisting(fgcInfo.strShmName).CreateViewStream())
            {
                // Same UTF-8 writer as decode mode; FGCModeSubscriptionInfo writes Shift_JIS
                // instead.
                using (StreamWriter w = new StreamWriter(mmvs))
                {
                    // Writes the encoded ID with no terminator.
                    w.Write(strEncId);
                }
            }
            // Success; the encoded ID is in shared memory.
            return (0);
        }

        // 認証モード
        public int FGCModeAuth(ref FGCParamInfo fgcInfo)
        {
            // 106 is the offline code; unlike the address and layout modes, authentication reports
            // being offline as an error.
            if (!IsOnLine(true, ""))
            {
                // Nothing else runs when offline, including the registry and cache checks.
                return (106);
            }

            // The stored previous ID is in encoded form, so the new ID is encoded before comparing
            // and the plain ID is never compared directly.
            string strPrevUserId = FGCProductInfoUtilV2.GetRegValueString("Environment", "CloudUserID", false, "");
            // Same key as FGCModeEncode, so this matches what that mode would return for the same
            // ID.
            string strCurrentUserId = FGCStringUtil.Encode(fgcInfo.strId, ID_ENCODE_KEY);

            // Replaced by each API call below, so the value returned is from the last call made.
            int nRet = FGCParamInfo.FGC_NOERROR;

            // Set only after the user agrees; the cache is not cleared until authentication has
            // succeeded.
            bool bDeleteCache = false;
            // 前回のIDと指定IDが異なる場合はキャッシュファイルを削除するかを聞いておく
            if ((strPrevUserId.Length > 0) && (strCurrentUserId != strPrevUserId))
            {
                // Asked only when an earlier ID exists and differs; a first login with an empty
                // CloudUserID skips the prompt.
                string strMsg = "前回に筆ぐるめクラウドサービスへログインしたIDと異なります。\r\n";
                // Explains that logging in with a different ID requires deleting the cache files.
                strMsg += "前回と異なるIDでのログインを続行するには、筆ぐるめクラウドサービスのキャッシュファイルを削除する必要があります。\r\n";
                // The question the Yes and No buttons answer.
                strMsg += "続行しますか？";
                // A blank line and a notice heading set the warning apart from the question.
                strMsg += "\r\n\r\n【ご注意ください】\r\n";
                // Warns that downloaded address and layout files will be removed.
                strMsg += "キャッシュファイルを削除するとサーバーからローカルPCへダウンロードした住所録ファイルやレイアウトファイルが削除されます。\r\n";
                // Tells the user to choose No to back up first.
                strMsg += "ファイルをバックアップする場合は「いいえ」を選択し、ファイルをバックアップしてください。\r\n";

                // The choice is shown before any server call, so declining costs no network
                // traffic.
                DialogResult d = MessageBox.Show(strMsg, "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                // Only Yes proceeds with the new ID.
                if (d == DialogResult.Yes)
                {
                    // Only marks the cache for deletion; the deletion waits for successful
                    // authentication.
                    bDeleteCache = true;
                }
                else
                {
                    // Declining returns 1 without authenticating or changing the registry, so the
                    // previous user's cache and ID stay intact.
                    return (1);
                }
            }

            // Authentication comes before the registry update, so a failed login keeps the earlier
            // CloudUserID and cache.
            nRet = FGCApiAuth(ref fgcInfo);
            // Any non-success code from authentication stops the sequence here.
            if (nRet != FGCParamInfo.FGC_NOERROR)
            {
                // Returned unchanged to the caller.
                return (nRet);
            }

            // 今回認証したIDを記録しておく
            if (strCurrentUserId != strPrevUserId)
            {
                // Written for a first login (empty previous value) or a changed ID; an unchanged
                // ID is not rewritten.
                FGCProductInfoUtilV2.SetRegValueString("Environment", "CloudUserID", strCurrentUserId);
            }

            // IDが異なる場合は前回のユーザ用のキャッシュを削除する
            if (bDeleteCache)
            {
                // Runs only after the new ID is recorded, so the cache belongs to the previous
                // user when removed.
                UserCacheClear();
            }

            // サービスが申し込まれているか確認をする
            nRet = FGCApiCheckavAilable(ref fgcInfo);
            // A failed service check is returned, and the version check below is skipped.
            if (nRet != FGCParamInfo.FGC_NOERROR)
            {
                // Returned unchanged.
                return (nRet);
            }

            // バージョンチェック
            nRet = FGCApiCheckVersion(ref fgcInfo);

            // The version check result becomes the result of the whole mode.
            return (nRet);
        }

        //初期化
        public int FGCModeInit(ref FGCParamInfo fgcInfo)
        {
            // Offline gives 106, the same as authentication.
            if (!IsOnLine(true, ""))
            {
                // No download or folder work happens when offline.
                return (106);
            }

            // Stays FGC_NOERROR unless a batch of icon downloads fails.
            int nRet = FGCParamInfo.FGC_NOERROR;
            // The registry value named by FGW_AUTOCONTENTSUPDATE_REGVALUENAME defaults to 1; only
            // an explicit 0 turns off the group list and icon refresh, and still reports success.
            if (0 == FGCProductInfoUtilV2.GetRegValueInt("Environment", FGCProductInfoUtilV2.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, false, 1))
            {
                // Success is reported even though nothing was refreshed.
                return (nRet);
            }

            // バージョンが古い場合は処理しない
            if (!ApiVersionCheck())
            {
                // An old API version also ends the refresh quietly with success.
                return (nRet);
            }

            // Reused first for the three group-list downloads and then for the icon batches, so it
            // is cleared after the group download.
            List<FGCParamInfo> fgcParamInfoList = new List<FGCParamInfo>();

            // サーバー上にあるグループリストのXMLを作業用フォルダにダウンロードする
            FGCParamInfo fgcInfoGroup = new FGCParamInfo();
            // Background group list request.
            FGCParamInfo fgcInfoGroup2 = new FGCParamInfo();
            // Illustration group list request.
            FGCParamInfo fgcInfoGroup3 = new FGCParamInfo();

            // Target folder for the copies that the host application reads; it is created if
            // missing.
            string strGroupInfoDir = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST;
            // Directory.CreateDirectory also succeeds when the folder exists, so this check only
            // skips a redundant call.
            if (!Directory.Exists(strGroupInfoDir))
            {
                // Must exist before the File.Copy calls below.
                Directory.CreateDirectory(strGroupInfoDir);
            }

            // レイアウトのグループ一覧ファイルの一時ダウンロードパスである「SLayout.ginfo」
            fgcInfoGroup.strToken = fgcInfo.strToken;
            // "slayout" selects the layout group list both on the server and in GetGroupFileName.
            fgcInfoGroup.strFileType = "slayout";
            // Downloads go to TEMPDIR first; the copies in the group info folder are replaced only
            // afterwards.
            fgcInfoGroup.strDirectory = TEMPDIR;
            // The same name is reused for the copy in the group info folder.
            fgcInfoGroup.strFileName = GetGroupFileName(fgcInfoGroup.strFileType);
            // The path is built by joining TEMPDIR and the name with a backslash.
            fgcInfoGroup.strFilePath = fgcInfoGroup.strDirectory + "\\" + fgcInfoGroup.strFileName;
            // A copy left from an earlier run supplies the time of the last sync.
            if (File.Exists(fgcInfoGroup.strFilePath))
            {
                // 更新日をチェックするためにダウロード前の情報を保持
                FGCXmlGroupListReader reader = new FGCXmlGroupListReader();
                // Reads the earlier temp copy, not the one in the group info folder.
                reader.readFile(fgcInfoGroup.strFilePath);
                // updateDate uses a colon before the milliseconds ("yyyy-MM-dd HH:mm:ss:fff"); any
                // other format makes ParseExact throw, and nothing in this method catches it. The
                // parsed time goes to the downloader as dtSyncTime.
                fgcInfoGroup.dtSyncTime = DateTime.ParseExact(reader.ofcmGroupList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
            }

            // 背景のグループ一覧ファイルの一時ダウンロードパスである「SBackgr.ginfo」
            fgcInfoGroup2.strToken = fgcInfo.strToken;
            // "sbackground" is the background group list type.
            fgcInfoGroup2.strFileType = "sbackground";
            // Also staged in TEMPDIR.
            fgcInfoGroup2.strDirectory = TEMPDIR;
            // Same name for the temp file and the copy.
            fgcInfoGroup2.strFileName = GetGroupFileName(fgcInfoGroup2.strFileType);
            // Temp path of the background list.
            fgcInfoGroup2.strFilePath = fgcInfoGroup2.strDirectory + "\\" + fgcInfoGroup2.strFileName;
            // An earlier copy supplies the sync time.
            if (File.Exists(fgcInfoGroup2.strFilePath))
            {
                // 更新日をチェックするためにダウロード前の情報を保持
                FGCXmlGroupListReader reader = new FGCXmlGroupListReader();
                // Same reader as the layout case.
                reader.readFile(fgcInfoGroup2.strFilePath);
                // Same timestamp format and exception behaviour as the layout list.
                fgcInfoGroup2.dtSyncTime = DateTime.ParseExact(reader.ofcmGroupList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
            }

            // 素材のグループ一覧ファイルの一時ダウンロードパスである「SIllust.ginfo」
            fgcInfoGroup3.strToken = fgcInfo.strToken;
            // "sillust" is the illustration group list type.
            fgcInfoGroup3.strFileType = "sillust";
            // Also staged in TEMPDIR.
            fgcInfoGroup3.strDirectory = TEMPDIR;
            // Same name for the temp file and the copy.
            fgcInfoGroup3.strFileName = GetGroupFileName(fgcInfoGroup3.strFileType);
            // Temp path of the illustration list.
            fgcInfoGroup3.strFilePath = fgcInfoGroup3.strDirectory + "\\" + fgcInfoGroup3.strFileName;
            // An earlier copy supplies the sync time.
            if (File.Exists(fgcInfoGroup3.strFilePath))
            {
                // 更新日をチェックするためにダウロード前の情報を保持
                FGCXmlGroupListReader reader = new FGCXmlGroupListReader();
                // Same reader as the other two lists.
                reader.readFile(fgcInfoGroup3.strFilePath);
                // Same timestamp format as above.
                fgcInfoGroup3.dtSyncTime = DateTime.ParseExact(reader.ofcmGroupList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
            }

            // 上記3つのグループ情報のxmlをダウンロードする
            fgcParamInfoList.Add(fgcInfoGroup);
            // List order is layout, background, illustration.
            fgcParamInfoList.Add(fgcInfoGroup2);
            // All three requests go out in one AsyncDownloadFile call.
            fgcParamInfoList.Add(fgcInfoGroup3);
            // The return value is not checked; the copy steps below test whether each temp file
            // exists instead.
            AsyncDownloadFile(fgcParamInfoList.ToArray(), 2);
            // Empties the list so the icon batching below starts from zero entries.
            fgcParamInfoList.Clear();

            // テンポラリフォルダにダウンロードしたグループ情報xmlを筆ぐるめ本体が利用するフォルダへコピーする
            string strFilePath = strGroupInfoDir + "\\" + fgcInfoGroup.strFileName;
            // Copies only when the temp file exists.
            if (File.Exists(fgcInfoGroup.strFilePath))
            {
                // File.Copy without the overwrite flag throws if the target exists, so the old
                // copy is deleted first.
                if (File.Exists(strFilePath))
                {
                    // Removes the previous copy so File.Copy can succeed.
                    File.Delete(strFilePath);
                }
                // The temp file stays in TEMPDIR and becomes the sync-time source on the next run.
                File.Copy(fgcInfoGroup.strFilePath, strFilePath);
            }

            // Same delete-then-copy for the background list.
            strFilePath = strGroupInfoDir + "\\" + fgcInfoGroup2.strFileName;
            // Skipped when no temp file exists.
            if (File.Exists(fgcInfoGroup2.strFilePath))
            {
                // The target must be absent for File.Copy.
                if (File.Exists(strFilePath))
                {
                    // Removes the old background copy.
                    File.Delete(strFilePath);
                }
                // Copies the new background list.
                File.Copy(fgcInfoGroup2.strFilePath, strFilePath);
            }
            
            // Same delete-then-copy for the illustration list.
            strFilePath = strGroupInfoDir + "\\" + fgcInfoGroup3.strFileName;
            // Skipped when no temp file exists.
            if (File.Exists(fgcInfoGroup3.strFilePath))
            {
                // The target must be absent for File.Copy.
                if (File.Exists(strFilePath))
                {
                    // Removes the old illustration copy.
                    File.Delete(strFilePath);
                }
                // Copies the new illustration list.
                File.Copy(fgcInfoGroup3.strFilePath, strFilePath);
            }

            // 保存したXMLを読む
            FGCXmlGroupListReader reader1 = new FGCXmlGroupListReader();
            // One reader per group list.
            FGCXmlGroupListReader reader2 = new FGCXmlGroupListReader();
            // Reader for the illustration list.
            FGCXmlGroupListReader reader3 = new FGCXmlGroupListReader();
            // All three are read from the TEMPDIR copies.
            reader1.readFile(fgcInfoGroup.strFilePath);
            // Reads the background list.
            reader2.readFile(fgcInfoGroup2.strFilePath);
            // Reads the illustration list.
            reader3.readFile(fgcInfoGroup3.strFilePath);
            // 筆ぐるめ本体が利用するgroupinfo.xmlにあるs3プレフィックスをブランクにして書きなおす
            FgcXmlAnalyzer.ConvertOldVersionGroupList(reader1.ofcmGroupList, strGroupInfoDir + "\\SLayout.ginfo", true);
            // Writes the converted lists to the fixed names SLayout.ginfo, SBackgr.ginfo and
            // SIllust.ginfo in the group info folder.
            FgcXmlAnalyzer.ConvertOldVersionGroupList(reader2.ofcmGroupList, strGroupInfoDir + "\\SBackgr.ginfo", true);
            // Illustration list converted last.
            FgcXmlAnalyzer.ConvertOldVersionGroupList(reader3.ofcmGroupList, strGroupInfoDir + "\\SIllust.ginfo", true);

            // レイアウト、素材、背景のグループアイコンの表示用キャッシュファイルのファイル名をリストにして取得する
            List<string> lstIcon = FgcXmlAnalyzer.GetDownLoadIconNameLists(reader1.ofcmGroupList);
            // Icon names from all three lists are combined into one list.
            lstIcon.AddRange(FgcXmlAnalyzer.GetDownLoadIconNameLists(reader2.ofcmGroupList));
            // Duplicates across the lists are removed next.
            lstIcon.AddRange(FgcXmlAnalyzer.GetDownLoadIconNameLists(reader3.ofcmGroupList));
            // Keeps each name once, in order of first appearance. For example
            // ["a.png","b.png","a.png"] becomes ["a.png","b.png"].
            List<string> lstDLIcon = new List<string>();
            // Contains is a linear search, so this step grows with the square of the icon count.
            foreach (string ms in lstIcon)
            {
                // 値を調べる
                if (lstDLIcon.Contains(ms))
                {
                    // リストに登録済みの場合は処理しない
                    continue;
                }
                // 値をリストに保存
                lstDLIcon.Add(ms);
            }

            // アイコンの保存先フォルダが無い場合は作成する
            if (!Directory.Exists(FGCProductInfoUtilV2.FGWCOMMON_SYSTEM_ICONS))
            {
                // Icons are saved straight into this folder, so it must exist first.
                Directory.CreateDirectory(FGCProductInfoUtilV2.FGWCOMMON_SYSTEM_ICONS);
            }

            // 上記で取得したアイコン名を元にサーバーからキャッシュファイルをダウンロードする
            foreach (string ms in lstDLIcon)
            {
                // 値から情報を取得する
                FGCParamInfo fgcParamInfoItem = new FGCParamInfo();
                // Each icon request reuses the caller's token.
                fgcParamInfoItem.strToken = fgcInfo.strToken;
                // "icon" is the server-side type for group icons.
                fgcParamInfoItem.strFileType = "icon";
                // Target folder for every icon.
                fgcParamInfoItem.strDirectory = (string)FGCProductInfoUtilV2.FGWCOMMON_SYSTEM_ICONS;
                // GetFileName keeps only the last path segment of each name from the XML, so every
                // icon lands directly in the icons folder.
                fgcParamInfoItem.strFileName = Path.GetFileName(ms);
                // Full local save path.
                fgcParamInfoItem.strFilePath = fgcParamInfoItem.strDirectory + "\\" + fgcParamInfoItem.strFileName;
                // Collected into batches rather than fetched one at a time.
                fgcParamInfoList.Add(fgcParamInfoItem);

                // データが10個溜まったら処理する
                if (10 == fgcParamInfoList.Count)
                {
                    // Sent in batches of 10. For 23 icons that is 10 and 10 here, then the
                    // remaining 3 after the loop.
                    nRet = AsyncDownloadFile(fgcParamInfoList.ToArray(), 3);
                    // Emptied before the result is checked, so the next batch starts clean.
                    fgcParamInfoList.RemoveRange(0, fgcParamInfoList.Count);	// 配列を空にする
                    // A failed batch ends the mode at once, and later batches are not attempted.
                    if (nRet != FGCParamInfo.FGC_NOERROR)
                    {
                        // Earlier batches stay on disk.
                        return (nRet);
                    }
                }
            }

            // 残りが1個以上あった場合は処理をする
            if (0 < fgcParamInfoList.Count)
            {
                // Sends the final partial batch of fewer than 10.
                nRet = AsyncDownloadFile(fgcParamInfoList.ToArray(), 3);
                // Emptied after the last batch.
                fgcParamInfoList.RemoveRange(0, fgcParamInfoList.Count);
                // Same early return on failure.
                if (nRet != FGCParamInfo.FGC_NOERROR)
                {
                    // Returns the last batch's error.
                    return (nRet);
                }
            }

            // FGC_NOERROR unless a batch failed.
            return (nRet);
        }

        //住所録　初期化処理
        public int FGCModeAddrInit(ref FGCParamInfo fgcInfo)
        {
            // Offline gives 106.
            if (!IsOnLine(true, ""))
            {
                // No conversion or limit check runs when offline.
                return (106);
            }

            // Declared outside the try so the finally block can read strDirectory and strFilePath
            // to decide whether to delete the temp file.
            FGCParamInfo fgcInfoTemp = new FGCParamInfo();

            // A one-time conversion runs while OldversionCloudAddressConvert is 0. It sits outside
            // the try, so its exceptions are not caught by this method.
            if (FGCProductInfoUtilV2.GetRegValueInt("Environment", "OldversionCloudAddressConvert", false, 0) == 0) OldCloudConvert(fgcInfo);

            // Any exception below is shown in a dialog and turned into 102.
            try
            {
                //Limit日数の計算を行う
                CloudLimitCheck();

                //バージョンが古い場合は処理をしない
                if (!ApiVersionCheck()) return (0);

                // Holds the result of each API call.
                int nRet = 0;
                // The same name is used for the temp copy and for the copy in the user file list
                // folder.
                string strFileName = GetAddressFileListName();
                // 筆ぐるめ ユーザフォルダに住所録のファイルリストが存在したら、日時を保持しておく
                string strDestFilePath = FGCProductInfoUtilV2.FGWUSER_FILELIST + "\\" + strFileName;
                // 作業用のファイルリストフォルダ、レコードファイル日リストフォルダが無い場合は作っておく
                if (!Directory.Exists(FGCProductInfoUtilV2.FGWUSER_FILELIST)) Directory.CreateDirectory(FGCProductInfoUtilV2.FGWUSER_FILELIST);
                // Both user folders are created even though only the file list folder is written
                // in this method.
                if (!Directory.Exists(FGCProductInfoUtilV2.FGWUSER_RECORDLIST)) Directory.CreateDirectory(FGCProductInfoUtilV2.FGWUSER_RECORDLIST);

                // 住所録ファイルリストのダウンロード
                fgcInfoTemp.strDirectory = TEMPDIR;
                // The name is shared with strDestFilePath.
                fgcInfoTemp.strFileName = strFileName;
                // The temp path; the finally block removes it on every exit unless it has been
                // re-pointed below.
                fgcInfoTemp.strFilePath = TEMPDIR + strFileName;
                // Uses the caller's token.
                fgcInfoTemp.strToken = fgcInfo.strToken;
                // "addresslist" is the server type for the address list.
                fgcInfoTemp.strFileType = "addresslist";
                // The existing copy in the user folder, not any temp file, provides the last sync
                // time.
                if (File.Exists(strDestFilePath))
                {
                    // 更新日をチェックするためにダウロード前の情報を保持
                    FGCXmlAddressListReader reader = new FGCXmlAddressListReader();
                    // The current user-folder copy is read for its updateDate.
                    reader.readFile(strDestFilePath);
                    // Same timestamp format as the group lists; a mismatch throws and yields 102
                    // through the catch.
                    fgcInfoTemp.dtSyncTime = DateTime.ParseExact(reader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                }
                // Downloads the address list into TEMPDIR.
                nRet = FGCApiDownloadFileList(ref fgcInfoTemp);
                // A failed download returns its code.
                if (nRet != FGCParamInfo.FGC_NOERROR)
                {
                    // The finally block still removes any partial temp file.
                    return (nRet);
                }
                // Moves the temp file into the user folder by delete, copy and delete.
                if (File.Exists(fgcInfoTemp.strFilePath))
                {
                    // The target must be absent for File.Copy.
                    if (File.Exists(strDestFilePath))
                    {
                        // Removes the previous copy.
                        File.Delete(strDestFilePath);
                    }
                    // テンポラリのファイルリストを本体側のフォルダへコピーする
                    File.Copy(fgcInfoTemp.strFilePath, strDestFilePath);
                    // テンポラリファイルリストを消す
                    File.Delete(fgcInfoTemp.strFilePath);
                }

                // ダウンロードしたXMLを解析して、一件も登録されていない場合は住所録が一つもない状態なので、初期レコード追加作業をする
                FGCXmlAddressListReader readerAddr = new FGCXmlAddressListReader();
                // Reads whichever list is now in the user folder, whether just downloaded or left
                // from before.
                readerAddr.readFile(strDestFilePath);
                // 旧バージョン用のファイルリスト情報を整える
                FgcXmlAnalyzer.ConvertOldVersionAddressFileList(readerAddr.ofcmAddressList, FGCProductInfoUtilV2.FGWUSER_FILELIST_OLD + "\\FgcFileList_Address.ginfo");
                // An empty address list with createDate equal to DateTime.MinValue ("0001-01-01
                // 00:00:00:000") counts as never initialised. An empty list with a real createDate
                // is left alone.
                if (0 == readerAddr.ofcmAddressList.Address.Count)
                {
                    // 作成日が未設定の場合のみ初期化する
                    if (DateTime.ParseExact(readerAddr.ofcmAddressList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == DateTime.MinValue)
                    {
                        //取得した住所録にレコードを0で作成したXMLに上書き、アップロードを行いファイルを作成する
                        DateTime dtNow = FGCApiGetTime();
                        // Both timestamps come from server time, so the sync time sent below
                        // matches what is written to the file.
                        readerAddr.ofcmAddressList.createDate = dtNow.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        // Same value as createDate.
                        readerAddr.ofcmAddressList.updateDate = dtNow.ToString("yyyy-MM-dd HH:mm:ss:fff");

                        // 既存のファイルの上に上書きしてしまう
                        readerAddr.writeFile(strDestFilePath);

                        // 保存したファイルをサーバーにアップロードする（サーバーに初期レコードが入った住所録のレコード情報を入れる）
                        fgcInfoTemp.strDirectory = FGCProductInfoUtilV2.FGWUSER_FILELIST;
                        // Re-points the request at the user-folder copy. Because strDirectory now
                        // equals FGWUSER_FILELIST, the finally block does not delete that file.
                        fgcInfoTemp.strFileName = strFileName;
                        // The upload source is the file just rewritten.
                        fgcInfoTemp.strFilePath = strDestFilePath;
                        // Same token.
                        fgcInfoTemp.strToken = fgcInfo.strToken;
                        // Same type as the download.
                        fgcInfoTemp.strFileType = "addresslist";
                        // Parsed back from the string just formatted, so it matches the file's own
                        // updateDate.
                        fgcInfoTemp.dtSyncTime = DateTime.ParseExact(readerAddr.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                        // Uploads the initialised list.
                        nRet = FGCApiUpdateFileList(ref fgcInfoTemp);
                        // A failed upload returns its code.
                        if (nRet != FGCParamInfo.FGC_NOERROR)
                        {
                            // The local file has already been rewritten at this point.
                            return (nRet);
                        }
                    }
                }

                // Reached when the list had records, had a create date, or was initialised and
                // uploaded.
                return (FGCParamInfo.FGC_NOERROR);
            }
            catch (Exception err)
            {
                // エラーの場合は、ダイアログでエラーメッセージを表示する
                MessageBox.Show(err.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // 102 covers every exception, including parse failures and file errors.
                return (102);
            }
            finally
            {
                // テンポラリファイルリストを消す
                if (fgcInfoTemp.strDirectory != FGCProductInfoUtilV2.FGWUSER_FILELIST && File.Exists(fgcInfoTemp.strFilePath)) File.Delete(fgcInfoTemp.strFilePath);
            }
        }

        //住所録のダウンロードメイン処理
        public int FGCModeAddrDownload(ref FGCParamInfo fgcInfo)
        {
            // Offline is reported as success here, unlike authentication and init, which return
            // 106.
            if (!IsOnLine(true, ""))
            {
                // The caller sees success and nothing is downloaded.
                return (FGCParamInfo.FGC_NOERROR);
            }
            //バージョンが古い場合は処理をしない
            if (!ApiVersionCheck()) return (0);

            // 住所録のパスワードを内部に保存する
            strAddrP = fgcInfo.strAddrPass;

            // Its return value is not used; the mode returns FGC_NOERROR either way.
            RunCloudAddressOpen(ref fgcInfo);

            // Always success once the online and version checks pass.
            return (FGCParamInfo.FGC_NOERROR);
        }

        /// <summary>
        /// Offline or an old API version gives success without work; otherwise returns
        /// RunDownloadAddressRestore's result.
        /// </summary>
        public int FGCModeAddrDownloads(ref FGCParamInfo fgcInfo)
        {
            // Offline is treated as success.
            if (!IsOnLine(true, ""))
            {
                // Nothing is restored.
                return (FGCParamInfo.FGC_NOERROR);
            }
            //バージョンが古い場合は処理をしない
            if (!ApiVersionCheck()) return (0);

            // Returns the restore's own code.
            return (RunDownloadAddressRestore(ref fgcInfo));
        }

        /// <summary>
        /// Saves the address password into strAddrP before running the update, the same as
        /// FGCModeAddrDownload.
        /// </summary>
        public int FGCModeAddrUpload(ref FGCParamInfo fgcInfo)
        {
            // Offline is treated as success.
            if (!IsOnLine(true, ""))
            {
                // Nothing is uploaded.
                return (FGCParamInfo.FGC_NOERROR);
            }
            //バージョンが古い場合は処理をしない
            if (!ApiVersionCheck()) return (0);

            // Must be set before RunCloudAddressUpdate runs.
            strAddrP = fgcInfo.strAddrPass;

            // Returns the update's own code.
            return (RunCloudAddressUpdate(ref fgcInfo));
        }

        /// <summary>
        /// Same online and version guards, then hands the delete to RunCloudAddressDelete.
        /// </summary>
        public int FGCModeAddrDelete(ref FGCParamInfo fgcInfo)
        {
            // Offline is treated as success.
            if (!IsOnLine(true, ""))
            {
                // Nothing is deleted.
                return (FGCParamInfo.FGC_NOERROR);
            }
            //バージョンが古い場合は処理をしない
            if (!ApiVersionCheck()) return (0);

            // Returns the delete's own code.
            return (RunCloudAddressDelete(ref fgcInfo));
        }

        /// <summary>
        /// Only calls IsOnLine and ignores its result; this mode downloads nothing and always
        /// returns FGC_NOERROR.
        /// </summary>
        public int FGCModeLytDownload(ref FGCParamInfo fgcInfo)
        {
            // The result is not used.
            IsOnLine(true, "");
            // Always success.
            return (FGCParamInfo.FGC_NOERROR);
        }

        /// <summary>
        /// Same guards as the address modes, then runs the layout group helper in update mode.
        /// </summary>
        public int FGCModeLytUpload(ref FGCParamInfo fgcInfo)
        {
            // Offline is treated as success.
            if (!IsOnLine(true, ""))
            {
                // Nothing is uploaded.
                return (FGCParamInfo.FGC_NOERROR);
            }
            //バージョンが古い場合は処理をしない
            if (!ApiVersionCheck()) return (0);

            // Update mode with true as the last argument; FGCModeLytDelete passes false.
            return (RunCloudLayoutGroup(ref fgcInfo, (int)FGCProcessV2.RUNMODE_LAYOUT_UPDATE, true));
        }

        /// <summary>
        /// Same guards, then runs the layout group helper in delete mode.
        /// </summary>
        public int FGCModeLytDelete(ref FGCParamInfo fgcInfo)
        {
            // Offline is treated as success.
            if (!IsOnLine(true, ""))
            {
                // Nothing is deleted.
                return (FGCParamInfo.FGC_NOERROR);
            }
            //バージョンが古い場合は処理をしない
            if(!ApiVersionCheck())return (0);

            // Delete mode with false as the last argument.
            return (RunCloudLayoutGroup(ref fgcInfo, (int)FGCProcessV2.RUNMODE_LAYOUT_DELETE, false));
        }

        /// <summary>
        /// Sends usage information only when online, when EnableRankingCooperate is not 0 and when
        /// a file name is given; every skip returns success.
        /// </summary>
        public int FGCModePrintInfoSend(ref FGCParamInfo fgcInfo)
        {
            // 通信エラーの場合は処理を抜ける
            if (!IsOnLine(false, ""))
            {
                // Being offline is not reported as an error here.
                return (FGCParamInfo.FGC_NOERROR);
            }

            // ランキング協力を行わない場合は処理を抜ける
            if (FGCProductInfoUtilV2.GetRegValueInt("Environment", "EnableRankingCooperate", false, 1) == 0)
            {
                // EnableRankingCooperate defaults to 1, so only an explicit 0 opts out.
                return (FGCParamInfo.FGC_NOERROR);
            }

            // An empty file name means there is nothing to report.
            if (0 >= fgcInfo.strFileName.Length)
            {
                // Skipped without an error.
                return (FGCParamInfo.FGC_NOERROR);
            }

            // Returns the send call's own code.
            return (FGCApiSendUseInfo(ref fgcInfo));
        }

        // スタンプハブ＆コンテンツ販売の認証無しで取得する
        public int FGCModeStoreDownload(ref FGCParamInfo fgcInfo)
        {
            // 通信NGの場合は処理しない
            if (!IsOnLine(false, ""))
            {
                // Offline gives 106.
                return (106);
            }

            // Same auto-update switch as FGCModeInit; 0 means success without downloading.
            if ((int)FGCProductInfoUtilV2.GetRegValueInt("Environment", FGCProductInfoUtilV2.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, false, 1) == 0) return (FGCParamInfo.FGC_NOERROR);

            // バージョンが古い場合は処理しない
            if (!ApiVersionCheck()) return (0);

            // Filled in by GetStoreGroupInfo.
            FgcGroupInfo group = new FgcGroupInfo();

            // ストアのレイアウトサムネイルが格納されているフォルダパスを作る
            string folderPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\Thumbnail\\" + fgcInfo.strStoreId + "\\Layout";
            // strStoreId comes from the caller and is joined into the path. A value such as
            // "..\\x" resolves to a folder outside Thumbnail, so IsPathInFolder fails and 102 is
            // returned before any folder is created.
            if (!IsPathInFolder(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\Thumbnail", folderPath)) return (102);
            // Created only after the path check passes.
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);

            // group情報を作る
            if (!GetStoreGroupInfo(fgcInfo.strStoreId, ref group)) return (0);

            // グループ情報のXMLを利用して一括ダウンロードを行う
            return (ContentsGroupOpen(ref fgcInfo, folderPath, group.strFileListName, 4, ""));
        }

        //スタンプハブ＆コンテンツ販売の素材DLで認証後の配置ディレクトリにすべてを落とす処理
        public int FGCModeContentsDownloadGroupUpdate(ref FGCParamInfo fgcInfo)
        {
            // 通信NGの場合は処理しない
            if (!IsOnLine(false, ""))
            {
                // Offline gives 106.
                return (106);
            }

            // Same auto-update switch.
            if ((int)FGCProductInfoUtilV2.GetRegValueInt("Environment", FGCProductInfoUtilV2.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, false, 1) == 0)
            {
                // Switch off means success without downloading.
                return (FGCParamInfo.FGC_NOERROR);
            }

            // バージョンが古い場合は処理しない
            if (!ApiVersionCheck()) return (0);

            // Filled in by GetContentsDownloadGroupInfo.
            FgcGroupInfo group = new FgcGroupInfo();

            // 素材のサムネイルが格納されているフォルダパスを作る
            string folderPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\Thumbnail\\ContentDownload";
            // A fixed folder with no caller input in the path, so no IsPathInFolder check is
            // needed.
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);

            // group情報を作る
            if (!GetContentsDownloadGroupInfo(fgcInfo.strFileType, fgcInfo.strToken, ref group))
            {
                // A failed group lookup is reported as success, not as an error.
                return (FGCParamInfo.FGC_NOERROR);
            }

            // グループ情報のXMLを利用して一括ダウンロードを行う
            return (ContentsGroupOpen(ref fgcInfo, folderPath, group.strFileListName, 5, ""));
        }

        // ハブや素材DLへ表示されている商品をダウンロードして展開する処理
        public int FGCModeContentsDownload(ref FGCParamInfo fgcInfo)
        {
            // 通信NGの場合は処理しない
            if (!IsOnLine(true, ""))
            {
                return (106);
            }

            if ((int)FGCProductInfoUtilV2.GetRegValueInt("Environment", FGCProductInfoUtilV2.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, false, 1) == 0) return (FGCParamInfo.FGC_NOERROR);

            // バージョンが古い場合は処理しない
            if (!ApiVersionCheck()) return (0);

            // Returned unchanged unless the download fails.
            int nRet = FGCParamInfo.FGC_NOERROR;
            // A separate request object, so the caller's strDirectory stays the final extraction
            // target.
            FGCParamInfo paramInfo = new FGCParamInfo();
            // Every downloaded archive is staged in ContentDownload first.
            paramInfo.strDirectory = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\ContentDownload";
            // Only the file name is taken from the caller.
            paramInfo.strFileName = fgcInfo.strFileName;                 // 受け取ってきた時はファイル名が入っているので、フォルダ名だけいれる
            // The staging path inside ContentDownload.
            paramInfo.strFilePath = paramInfo.strDirectory + "\\" + paramInfo.strFileName;      // FGWCOMMON_DOWNLOADS\ContentDownload\ファイル名

            // Selects the server-side folder.
            paramInfo.strFileType = fgcInfo.strFileType;                   // サーバー上での保存先のフォルダを指定する
            // Uses the caller's token.
            paramInfo.strToken = fgcInfo.strToken;

            // ファイル名がそれぞれのフォルダの外を指していないことを確認する
            if (!IsPathInFolder(paramInfo.strDirectory, paramInfo.strFilePath)
                || !IsPathInFolder(fgcInfo.strDirectory, fgcInfo.strDirectory + "\\" + paramInfo.strFileName))
            {
                // Both the staging path and the final copy path must resolve inside their folders.
                // A name such as "..\\a.zip" fails both checks and gives 102 before anything is
                // downloaded.
                return (102);
            }

            // Created only after the path checks pass.
            if (!Directory.Exists(paramInfo.strDirectory)) Directory.CreateDirectory(paramInfo.strDirectory);

            // ファイルのダウンロードをおこなう
            nRet = FGCApiDownloadBinaryFile(ref paramInfo, false);
            // A failed download stops before anything is copied.
            if (nRet != FGCParamInfo.FGC_NOERROR)
            {
                // Returns the download's code.
                return (nRet);
            }

            // ダウンロードしたファイルをexeに変える
            string strDownloadSrcFile = fgcInfo.strDirectory + "\\" + paramInfo.strFileName;

            // The caller's name and path are changed to the .exe form (for example "pack.zip"
            // becomes "pack.exe"). The copied source file keeps the original name.
            fgcInfo.strFileName = Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".exe";
            // The .exe path is written back to the caller.
            fgcInfo.strFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
            // The target must be absent for File.Copy.
            if (File.Exists(strDownloadSrcFile))
            {
                // Removes an earlier copy with the same name.
                File.Delete(strDownloadSrcFile);
            }
            // ダウンロードした素材を指定のフォルダにコピーする
            File.Copy(paramInfo.strFilePath, strDownloadSrcFile);
            // これを指定のフォルダに展開する
            if (!FGCZipConvertUtil.ZipToFile(fgcInfo, strDownloadSrcFile, GetPInfo1(), GetPInfo3(fgcInfo.strFileType, fgcInfo.strToken), ".exe", false, 932, false, ""))
            {
                // A failed extraction gives 102; the downloaded and copied files remain.
                return (102);
            }

            // FGC_NOERROR when the download and extraction both succeed.
            return (nRet);
        }

        // 指定されたパスがフォルダの中にあるかを調べる
        private static bool IsPathInFolder(string folderPath, string path)
        {
            // The trailing backslash makes the prefix test match whole folder names. Without it,
            // C:\a would match C:\ab\file. GetFullPath also resolves any ".." segments.
            string fullFolder = Path.GetFullPath(folderPath + "\\");
            // Resolves the candidate path the same way.
            string fullPath = Path.GetFullPath(path);
            // The length test rejects the folder itself, and the comparison ignores case. For
            // example C:\a\x passes for folder C:\a, while C:\a\..\b does not.
            return fullPath.Length > fullFolder.Length && fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        // 筆ぐるめ本体の配置コンテンツ機能からグループを開く場合
        public int FGCModeContentsGroupOpen(ref FGCParamInfo fgcInfo)
        {
            // バージョンが古い場合は処理しない
            if (!ApiVersionCheck()) return (0);

            // 筆ぐるめ共通フォルダ以下のgroupinfolistフォルダが無い場合は作成する
            if (!Directory.Exists(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST))
            {
                // The group list files for the host application live here, so it must exist.
                Directory.CreateDirectory(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST);
            }

            // Filled in by GetGroupInfo.
            FgcGroupInfo group = new FgcGroupInfo();

            // groupinfoのパス区切りを整える
            fgcInfo.strGroupInfo = fgcInfo.strGroupInfo.Replace("\\\\", "\\");

            // グループコードを取り出してグループ情報を取得する
            string strGroupCode = fgcInfo.strGroupInfo.Substring(0, fgcInfo.strGroupInfo.LastIndexOf("%")+1);
            // The group code is everything up to and including the last "%"; "ABC%rest" gives
            // "ABC%". With no "%", LastIndexOf returns -1 and the code becomes the empty string. A
            // failed lookup returns 0.
            if (!GetGroupInfo(strGroupCode, fgcInfo, ref group)) return (0);

            // Group type 2 ignores the auto-update switch; every other type obeys it.
            if (group.nGroupType != 2)
            {
                // Same auto-update registry value as the other modes.
                if (FGCProductInfoUtilV2.GetRegValueInt("Environment", FGCProductInfoUtilV2.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, false, 1) == 0)
                {
                    // Switch off means no download.
                    return (0);
                }
            }

            // The target folder comes from strGroupInfo through GetFgwSpecialFolder, and the
            // group's type and list type are passed on unchanged.
            return (ContentsGroupOpen(ref fgcInfo, FGCProductInfoUtilV2.GetFgwSpecialFolder(fgcInfo.strGroupInfo), group.strFileListName, group.nGroupType, group.strListType));
        }

        // ネットで印刷
        public int FGCModeNetPrint(ref FGCParamInfo fgcInfo)
        {
            // Stays FGC_NOERROR for every nApi other than 50.
            int nRet = FGCParamInfo.FGC_NOERROR;

            // Only 50 triggers any work.
            int nApi = fgcInfo.nApi;
            // The completed-print case.
            if (nApi == 50)
            {
                // 『ネットで印刷』で印刷が完了してきた場合

                // EメールアドレスをIDに変換する
                NetPrintDlg dlg = new NetPrintDlg();
                // The dialog collects the e-mail address.
                dlg.StartPosition = FormStartPosition.CenterScreen;
                // Blocks until the user closes the dialog.
                dlg.ShowDialog();
                // Cancelling returns success without registering anything.
                if (dlg.DialogResult != DialogResult.OK)
                {
                    // Nothing is sent to the server.
                    return (FGCParamInfo.FGC_NOERROR);
                }
                // The wait indicator is shown before the server calls.
                dlg.ShowWaitDlg(true);
                // Lets the window paint before the blocking calls below.
                Application.DoEvents();

                // The address is stored on fgcInfo and also copied for padding.
                fgcInfo.strEmail = dlg.strEMail;
                // Padded below; fgcInfo.strEmail keeps the unpadded address.
                string email = fgcInfo.strEmail;

                // メールアドレスを固定の記号で255文字まで埋めてからSHA1の文字列にする
                int c;
                // Picks the padding symbol cyclically.
                int nSymbol = 0;
                // Pads to exactly 255 characters with "%", "#", "$" repeating. A 4-character
                // address gets 251 symbols starting "%#$%#$". Addresses of 255 or more characters
                // are left unchanged.
                for (c = (int)email.Length; c < 255; c++)
                {
                    // nSymbol modulo 3 selects the next symbol.
                    switch (nSymbol % 3)
                    {
                        // First symbol of each cycle.
                        case 0:
                            {
                                // Appends "%".
                                email += "%";    // ここはNGシンボルではないからつかう
                                // Ends this case.
                                break;
                            }
                        // Second symbol of each cycle.
                        case 1:
                            {
                                // Appends "#".
                                email += "#";
                                // Ends this case.
                                break;
                            }
                        // Third symbol of each cycle.
                        case 2:
                            {
                                // Appends "$".
                                email += "$";
                                // Ends this case.
                                break;
                            }
                    }
                    // Moves on to the next symbol in the cycle.
                    nSymbol++;
                }

                // SHA-1でハッシュ値を計算
                byte[] bEmail = System.Text.Encoding.UTF8.GetBytes(email);
                // The hash is taken over the UTF-8 bytes of the padded string.
                SHA1CryptoServiceProvider SHA1_CSP = new SHA1CryptoServiceProvider();
                // SHA-1 gives 20 bytes.
                Byte[] result_sha1 = SHA1_CSP.ComputeHash(bEmail);
                // Releases the provider's resources.
                SHA1_CSP.Clear();

                // 16進数の文字列に変換
                System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                // Each byte becomes two lowercase hex digits, giving a 40-character identifier.
                foreach (byte b in result_sha1)
                {
                    // "x2" means lowercase with zero padding.
                    sb1.Append(b.ToString("x2"));
                }

                // 画像のダウンロード前にユーザＩＤを作る必要がある、ここはその処理部分
                fgcInfo.strUserIdentifer = sb1.ToString();

                // The file name uses server time, not the local clock.
                DateTime dt = FGCApiGetTime();
                // 14 digits plus ".jpg".
                fgcInfo.strFileName = dt.ToString("yyyyMMddHHmmss") + ".jpg";

                // Registers the file using the identifier and the name.
                nRet = FGCApiFileRegistration(ref fgcInfo);

                // The dialog is closed whatever code registration returned.
                dlg.ShowWaitDlg(false);
                // Closes the dialog.
                dlg.Close();
                // Releases the dialog.
                dlg.Dispose();
            }
            // Returns the registration code, or success when nApi is not 50.
            return (nRet);
        }

        /// <summary>
        /// Validates a serial with the server, writes the verdict to shared memory, and records the
        /// serial and limit date in the registry.
        /// </summary>
        public int FGCModeSubscriptionInfo(ref FGCParamInfo fgcInfo)
        {
            // このモードで認証は行なわないので、認証チェックはしない

            int nRet = FGCParamInfo.FGC_NOERROR;

            // The serial is encrypted with KEY and IV before it is sent.
            string strRapSerial = FGCStringUtil.Encode2(fgcInfo.strSerial, FGCProductInfoUtilV2.KEY, FGCProductInfoUtilV2.IV);
            // Defaults to NG.
            string strMsg = "SUBSCRIPTION_NG";
            // Kept because fgcInfo.strSerial is overwritten below; the registry stores this
            // unencrypted value, encoded with ID_ENCODE_KEY.
            string strOrgSerial = fgcInfo.strSerial;
            // Stays empty for a valid serial.
            string strErrInfo = "";

            // アプリケーションパスワードをサーバーにアクセスするためのユーザーネームに設定する
            fgcInfo.strPw = FGCProductInfoUtilV2.KEY;
            // 暗号化したシリアルをサーバーにアクセスするためのパスワードとして送信する
            fgcInfo.strSerial = strRapSerial;

            // Nothing below runs if the API call fails, so shared memory is not written and the
            // API's error code is returned.
            nRet = FGCApiGetSubscriptionInfo(ref fgcInfo);
            // Only a successful API call produces a verdict.
            if (nRet == FGCParamInfo.FGC_NOERROR)
            {
                // Valid only when the status is 0 and a limit date came back.
                if (fgcInfo.nSubscriptionStatus == 0 && fgcInfo.dtSubscriptionLimitDate != DateTime.MinValue)
                {
                    // .Date drops the time of day, so a limit equal to today still counts as
                    // valid. DateTime.MaxValue passes any comparison.
                    DateTime dtNow = FGCApiGetTime().Date;
                    // A limit of today or later passes.
                    if (fgcInfo.dtSubscriptionLimitDate >= dtNow)
                    {
                        // The only path to OK.
                        strMsg = "SUBSCRIPTION_OK";
                    }
                    else
                    {
                        // Expired.
                        strMsg = "SUBSCRIPTION_NG";

                        // Tells the user the one-year edition has expired.
                        strErrInfo = "「筆ぐるめ 1年版」の有効期限が切れています";
                    }
                }
                else
                {
                    // Nonzero status or no limit date.
                    strMsg = "SUBSCRIPTION_NG";
                    // Tells the user the serial is invalid or does not exist.
                    strErrInfo = "入力されたシリアル番号は無効または存在しません";
                }

                // mutexが解放されているかを調べる
                Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);

                // Same handshake as FGCModeDecode, but with a dialog. The registry writes below
                // are also skipped on this path.
                if (mtx.WaitOne(0, false))
                {
                    // mutexが解放されているので処理を抜ける
                    mtx.ReleaseMutex();
                    // Tells the user the result could not be handed over.
                    MessageBox.Show("シリアルの確認結果を受け渡す準備ができていません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // 103 is the same not-ready code as encode and decode.
                    return (103);
                }

                // mutexが獲得された状態の場合
                // 共有メモリにデータを書き込む

                // 返却データを組み立てる
                // SUBSCRIPTION_OK or SUBSCRIPTION_NG
                // 有効期限　YYYYMMDD			fgcInfo.dtSubscriptionLimitDateから出力
                // 補足情報

                string strReturn = strMsg + ":" + fgcInfo.dtSubscriptionLimitDate.ToString("yyyyMMdd") + ":" + strErrInfo + " ( " + fgcInfo.nSubscriptionStatus.ToString() + " )";

                // The reply has the form "SUBSCRIPTION_OK:<yyyyMMdd>: ( 0 )", with any error text
                // placed after the second colon and the raw status in the parentheses.
                using (MemoryMappedViewStream mmvs = MemoryMappedFile.OpenExisting(fgcInfo.strShmName).CreateViewStream())
                {
                    // Written as Shift_JIS, unlike the default UTF-8 of encode and decode, because
                    // the error text is Japanese.
                    using (StreamWriter w = new StreamWriter(mmvs, Encoding.GetEncoding("shift_jis")))
                    {
                        // Written with no terminator.
                        w.Write(strReturn);
                    }
                }

                // シリアル番号が有効だった場合
                if (strMsg == "SUBSCRIPTION_OK")
                {
                    //ついでにアプリケーション用シリアルもレジストリに突っ込み
                    FGCProductInfoUtilV2.SetRegValueString("Environment", "SubscriptionInfo", FGCStringUtil.Encode(strOrgSerial, ID_ENCODE_KEY));
                }

                // シリアルの期限日を今いるアプリケーションに指示する
                if (fgcInfo.dtSubscriptionLimitDate != DateTime.MinValue)
                {
                    // 永続利用権だったら その旨を設定するだけ
                    if (fgcInfo.dtSubscriptionLimitDate == DateTime.MaxValue)
                    {
                        // DateTime.MaxValue is stored as "--------" and means no expiry.
                        FGCProductInfoUtilV2.SetRegValueString("Environment", "LimitDate_Subscription", "--------");
                    }
                    else
                    {
                        // Any other limit is stored as yyyyMMdd, even when the verdict was NG
                        // because the serial expired.
                        FGCProductInfoUtilV2.SetRegValueString("Environment", "LimitDate_Subscription", fgcInfo.dtSubscriptionLimitDate.ToString("yyyyMMdd"));
                    }
                }
            }
            // An NG verdict still returns FGC_NOERROR; the verdict only reaches the caller through
            // shared memory.
            return (nRet);
        }
    }
}
