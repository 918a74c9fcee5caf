/*
 * Runs the cloud side of address book files: opening fetches a book unless the local copy is
 * judged newer, updating uploads a local book and records it in the shared address file list, and
 * deleting marks a book as removed in that list and removes its record list in the cloud. Update
 * and delete follow the same sequence: refresh the list from the server into TEMPDIR and the
 * app-data folder, get a server time later than the list's updateDate, lock the list on the
 * server, merge the old, downloaded and edited lists, sync, stamp a finish time, unlock, then
 * upload the merged list. Each method returns 0 on success or cancel and otherwise a nonzero code,
 * adds exception messages to lstResMessages, and clears temporary files in finally.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FgwCloud;

namespace FgcManagerX
{
    public partial class FGCProcess
    {
        #region Cloud Address　
        /**
         * クラウド住所録オープン処理
         */
        public int RunCloudAddressOpen(ref FGCParamInfo fgcInfo)
        {
            // Opens the cloud address book named by fgcInfo.strFileName. If the wizard group
            // folder already holds a copy that the file list shows as current, nothing is fetched;
            // otherwise CloudAddressDownload is called with the group folder and temp folder.
            // Returns 0 when done, when the group lookup fails or when the local copy wins, the
            // download code when fetching the file list fails, and COMMON_EXCEPTION_OCCURRED on
            // any caught exception.
            int ret = 0;

            // The temp folder is TEMPDIR plus the file name up to its last dot, e.g.
            // "Family.v2.fga" gives TEMPDIR + "Family.v2". This runs before the try, so a name
            // with no dot makes Substring throw to the caller instead of returning a result code.
            string tempDir = TEMPDIR + fgcInfo.strFileName.Substring(0, fgcInfo.strFileName.LastIndexOf('.'));
            // Stays empty until an export succeeds, so the finally block only deletes a real
            // export file.
            string tempFilePath = "";
            try
            {
                //一次保存フォルダを新規作成
                if( !Directory.Exists( tempDir ) )
                {
                    // Created here and removed together with its files in finally on every exit
                    // from the try.
                    FGCDirectoryIOUtil.CreateDirectory(tempDir);
                }

                //ウィザードファイルグループ情報を取得
                FgcGroupInfo wizGroupInfo = new FgcGroupInfo();
                // The group supplies the local folder holding address book files; when it can't be
                // resolved the method returns 0 without doing anything.
                if (!GetAddressGroupInfo("%USER_CLOUDADDRESSBOOKS%", fgcInfo, ref wizGroupInfo))
                {
                    return ret;
                }
                // Local copy of the requested book inside the group folder; whether it exists
                // decides if the date comparison below runs at all.
                string tempAddressFilePath = wizGroupInfo.strGroupPath + "\\" + fgcInfo.strFileName;

                // ローカルの最新ファイルリストを取得
                string strLocalFileListPath = FGCFgwDirectoryUtil.GetFgwSpecialFolder(
                    (int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_APPDATA_FGW, pdtContainer.PRODUCT_VERSION_FGW, true)
                    + "\\" + GetAddressFileListName();

                FGCXmlAddressListReader cvtAddressListReader;
                // The file list is only downloaded when the app-data folder has none; an existing
                // local list is used as it is for both the date check and the download.
                if (!System.IO.File.Exists(strLocalFileListPath))
                {
                    // A separate param set keeps the caller's fgcInfo unchanged; the list is
                    // downloaded straight to the app-data path.
                    FGCParamInfo fgcTmpInfo = new FGCParamInfo();
                    fgcTmpInfo.strToken = fgcInfo.strToken;
                    fgcTmpInfo.strDirectory = Path.GetDirectoryName(strLocalFileListPath);
                    fgcTmpInfo.strFileName = Path.GetFileName(strLocalFileListPath);
                    fgcTmpInfo.strFilePath = fgcTmpInfo.strDirectory + "\\" + fgcTmpInfo.strFileName;
                    fgcTmpInfo.strFileType = "addresslist";

                    // A nonzero code aborts the open; the finally block still removes the temp
                    // folder.
                    ret = FGCApiDownloadFileList(ref fgcTmpInfo);
                    if (ret != 0)
                    {
                        return ret;
                    }
                }
                cvtAddressListReader = new FGCXmlAddressListReader();
                // The parsed list (ofcmAddressList) is what both the date comparison and
                // CloudAddressDownload work from.
                cvtAddressListReader.readFile(strLocalFileListPath);

                //ローカルが新しい場合は、クラウドダウンロードを行わない
                if (System.IO.File.Exists(tempAddressFilePath))
                {
                    //ローカルの住所録ファイルをtempFilePathにエクスポート
                    tempFilePath = F2JExportAddressInfo(tempAddressFilePath, tempDir);
                    // An export that produced no file returns 0 without fetching, so a local book
                    // that can't be exported is left untouched.
                    if (!System.IO.File.Exists(tempFilePath))
                    {
                        return 0;
                    }
                    //ウィザード変換ファイルの作成日時を取得
                    System.Runtime.Serialization.Json.DataContractJsonSerializer cvtJsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(FgwDBDataContractSqlite.FGCCloudCvtAddressInfo));
                    FgwDBDataContractSqlite.FGCCloudCvtAddressInfo cvtAddressInfo = new FgwDBDataContractSqlite.FGCCloudCvtAddressInfo();
                    // The serializer reads the raw BaseStream, so the StreamReader's encoding
                    // isn't applied to the JSON itself.
                    System.Text.Encoding enc = new System.Text.UTF8Encoding(false);
                    System.IO.StreamReader cvtStreamReader = new System.IO.StreamReader(tempFilePath, enc);
                    cvtAddressInfo = (FgwDBDataContractSqlite.FGCCloudCvtAddressInfo)cvtJsonSerializer.ReadObject(cvtStreamReader.BaseStream);
                    // LastUpdateDate must be exactly in yyyyMMddHHmmss form, e.g. a time part of
                    // 153045 for 15:30:45; any other shape throws FormatException, which ends in
                    // COMMON_EXCEPTION_OCCURRED. The null provider means the current culture.
                    DateTime cvtCreateDate = System.DateTime.ParseExact(cvtAddressInfo.SysInfo.LastUpdateDate, "yyyyMMddHHmmss", null);
                    cvtStreamReader.Close();

                    // Deleted as soon as its date is read; the finally check then finds nothing at
                    // this path.
                    FGCFileIOUtil.Delete(tempFilePath);

                    // ローカルのクラウドファイルの必要部分と、filelistの更新日時を比較する。
                    if (FgcXmlAnalyzer.IsLocalAddressNew(cvtAddressListReader.ofcmAddressList, tempAddressFilePath, cvtCreateDate))
                    {
                        //ローカルファイルの方が新しい。
                        ret = 0;
                        return ret;
                    }
                }

                // Reached when there is no local copy or the list entry is newer; the method
                // returns 0 after this call unless it throws.
                CloudAddressDownload(cvtAddressListReader, fgcInfo.strFileName, fgcInfo.strToken, wizGroupInfo.strGroupPath, tempDir);
            }
            catch (Exception e)
            {
                // Exception text is collected for the caller in lstResMessages; the numeric result
                // only signals that something failed.
                lstResMessages.Add(e.Message);
                ret = (int)(FGCResultCode.COMMON_EXCEPTION_OCCURRED);
                return ret;
            }
            finally
            {
                //一次ファイルを削除
                if (System.IO.File.Exists(tempFilePath))
                {
                    // Covers exits where the export exists but the early Delete was never reached,
                    // such as a throw while deserializing or parsing its date.
                    FGCFileIOUtil.Delete(tempFilePath);
                }
                // 一次保存フォルダが存在したら削除
                if (System.IO.Directory.Exists(tempDir))
                {
                    // cvtファイルなどの削除
                    string[] files = System.IO.Directory.GetFiles(tempDir);
                    foreach (string file in files)
                    {
                        // Attributes are set to Normal first so read-only files can be deleted,
                        // then the folder itself is removed recursively.
                        System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                        FGCFileIOUtil.Delete(file);
                    }
                    FGCDirectoryIOUtil.Delete(tempDir, true);
                }
            }

            // Success path; every earlier exit returns from inside the try or the catch.
            return 0;
        }

        /**
         * クラウド住所録更新処理
         * 
         */
        public int RunCloudAddressUpdate(ref FGCParamInfo fgcInfo)
        {
            // Uploads fgcInfo.strFileName from the group folder and records it in the shared
            // address file list while holding a server lock on that list. The order matters: the
            // list is refreshed and a server time newer than its updateDate is found before
            // locking, records are synced under the lock, and the merged list is uploaded only
            // after unlocking, with a finish time later than the start time.
            int ret = 0;
            // True only between a successful lock and the explicit unlock; finally releases the
            // lock while it is set, so early returns and exceptions don't leave the list locked.
            bool bLocked = false;
            // Set when the list has no entry matching the file name; it enables the upload limit
            // check and record-list creation below.
            bool bInsertFlg = false; // 追加データか更新データかのフラグ
            // Used twice: first to download the list into TEMPDIR, then to upload the local list
            // at the end.
            FGCParamInfo fgcFileListInfo = new FGCParamInfo();
            FGCParamInfo fgcLockInfo = new FGCParamInfo();
            // Empty until the lock is held, so the finally cleanup skips it for exits before that
            // point.
            string tempDir = "";
            string strWizFileListName = GetAddressFileListName();

            try
            {
                string strLocalFileListPath = "";
                string tempWizAddrFilePath = "";
                bool bLocalFileListExists = false;

                // ウィザードファイルグループ情報を取得
                FgcGroupInfo wizGroupInfo = new FgcGroupInfo();
                if (!GetAddressGroupInfo("%USER_CLOUDADDRESSBOOKS%", fgcInfo, ref wizGroupInfo))
                {
                    return ret;
                }

                // ローカルにある最新のファイルリストを取得
                strLocalFileListPath = FGCFgwDirectoryUtil.GetFgwSpecialFolder(
                    (int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_APPDATA_FGW, pdtContainer.PRODUCT_VERSION_FGW, true)
                    + "\\" + strWizFileListName;
                tempWizAddrFilePath = wizGroupInfo.strGroupPath + "\\" + fgcInfo.strFileName;
                // Recorded before the download, since the branch below may create or replace this
                // file.
                bLocalFileListExists = System.IO.File.Exists(strLocalFileListPath);
                fgcFileListInfo.strDirectory = TEMPDIR;
                fgcFileListInfo.strFileName = strWizFileListName;
                fgcFileListInfo.strFilePath = TEMPDIR + strWizFileListName;
                fgcFileListInfo.strToken = fgcInfo.strToken;
                fgcFileListInfo.strFileType = "addresslist";
                if (bLocalFileListExists)
                {
                	// ローカルファイルリストの更新日時を同期時刻として設定する
                	FGCXmlAddressListReader tmpAddressListReader = new FGCXmlAddressListReader();
                	tmpAddressListReader.readFile(strLocalFileListPath);
                	// The local list's updateDate, in yyyy-MM-dd HH:mm:ss:fff form (a time part
                	// such as 09:15:30:250), is sent as dtSyncTime with the download request; with
                	// no local list dtSyncTime isn't set here.
                	fgcFileListInfo.dtSyncTime = System.DateTime.ParseExact(tmpAddressListReader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                }
                // Downloads to TEMPDIR plus the list name; a nonzero result returns before any
                // lock is taken.
                ret = FGCApiDownloadFileList(ref fgcFileListInfo);
                if (ret != 0)
                {
                    return ret;
                }
                //ファイルが取れなかった場合　ローカルのファイルリストを使う
                if (File.Exists(fgcFileListInfo.strFilePath))
                {
                    if (bLocalFileListExists)
                    {
                        // Normal attributes first so a read-only local list can be deleted before
                        // the copy lands in its place.
                        File.SetAttributes(strLocalFileListPath, FileAttributes.Normal);
                        FGCFileIOUtil.Delete(strLocalFileListPath);
                    }
                    // ソートした後のファイルを残すため Move を止める
                    FGCFileIOUtil.Copy(fgcFileListInfo.strFilePath, strLocalFileListPath, false);
                }
                else
                {
                    FGCFileIOUtil.Copy(strLocalFileListPath, fgcFileListInfo.strFilePath, false);
                }
                //同期時間取得
                DateTime syncTime = FGCApiGetTime();
                if (syncTime == default(DateTime))
                {
                    ret = (int)(FGCResultCode.COMMON_EXCEPTION_OCCURRED);
                    return ret;
                }

                //同期時間または、アドレスファイルのupdate日時の確実化のリトライ
                FGCXmlAddressListReader tmpFileReader = new FGCXmlAddressListReader();
                // Reads whichever list is current; the retry loop below compares only this
                // reader's updateDate, which is not re-read inside the loop.
                if (File.Exists(fgcFileListInfo.strFilePath))
                {
                    tmpFileReader.readFile(fgcFileListInfo.strFilePath);
                }
                else
                {
                    tmpFileReader.readFile(strLocalFileListPath);
                }
                // Needs updateDate strictly earlier than syncTime: each pass of the inner loop
                // sleeps FGC_COMMON_GET_TIME_RETRY_INTERVAL and refetches the server time, up to
                // FGC_COMMON_GET_TIME_RETRY_COUNT tries. E.g. updateDate 10:00:00:500 with
                // syncTime 10:00:00:200 forces a wait, and a later syncTime of 10:00:01:000
                // passes.
                while (true)
                {
                    for (int ii = 0; ii < FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_COUNT; ii++)
                    {
                        // Checked before sleeping, so a syncTime that is already later exits at
                        // once with no delay.
                        if (System.DateTime.ParseExact(tmpFileReader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(syncTime) < 0)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep( FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_INTERVAL );
                        syncTime = FGCApiGetTime();
                        if (syncTime == default(DateTime))
                        {
                            ret = (int)(FGCResultCode.COMMON_EXCEPTION_OCCURRED);
                            return ret;
                        }
                    }
                    // After the tries the comparison is repeated; if the time is still not later,
                    // Yes runs another round of tries and No returns 0 with nothing changed.
                    if (System.DateTime.ParseExact(tmpFileReader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(syncTime) >= 0)
                    {
                        DialogResult retYesNo = MessageBox.Show("クラウド住所録の更新ができませんでした。\r\n再度実行しますか？", "筆ぐるめクラウドツール", MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation);
                        if (DialogResult.Yes == retYesNo)
                        {
                            //もう一度
                            continue;
                        }
                        else
                        {
                            //キャンセル
                            ret = 0;
                            return ret;
                        }
                    }
                    else
                    {
                        //OK
                        break;
                    }
                }

                //ファイルリスト確認
                FGCXmlAddressListReader tmpReader = new FGCXmlAddressListReader();
                // Reads the app-data list, which now matches the downloaded one when a download
                // happened; this reader becomes addrListReader below and collects this book's
                // edits.
                tmpReader.readFile(strLocalFileListPath);

                // An empty address list whose createDate parses to DateTime.MinValue counts as
                // never created; createDate must still match the format or ParseExact throws.
                if ( tmpReader.ofcmAddressList.Address.Count == 0 )
                {
                    // まだファイルを一度も作成していない場合は作成日時を設置
                    if( default(DateTime) == System.DateTime.ParseExact(tmpReader.ofcmAddressList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) )
                    {
                        // Both dates are stamped with syncTime, written locally and uploaded with
                        // that time, all before the lock is requested.
                        tmpReader.ofcmAddressList.createDate = syncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        tmpReader.ofcmAddressList.updateDate = syncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        tmpReader.writeFile(strLocalFileListPath);
                        // サーバーへファイルリストを更新する
                        FGCParamInfo fgcFileListInfo2 = new FGCParamInfo();
                        fgcFileListInfo2.strDirectory = Path.GetDirectoryName(strLocalFileListPath);
                        fgcFileListInfo2.strFileName = strWizFileListName;
                        fgcFileListInfo2.strFilePath = strLocalFileListPath ;
                        fgcFileListInfo2.strToken = fgcInfo.strToken;
                        fgcFileListInfo2.strFileType = "addresslist";
                        fgcFileListInfo2.dtSyncTime = syncTime;
                        ret = FGCApiUpdateFileList(ref fgcFileListInfo2);
                        if (ret != 0)
                        {
                            return ret;
                        }
                    }
                }

                // 更新対象ファイルのロック取得（クラウドも含め）
                fgcLockInfo.strToken = fgcInfo.strToken;
                fgcLockInfo.strFileType = "addresslist";
                fgcLockInfo.strFileName = strWizFileListName;
                // The request time is syncTime; after the call the result fields bLockSuccess,
                // dtLockResTime and nTimeOut are read from fgcLckVal.
                fgcLockInfo.fgcLckVal.dtLockReqTime = syncTime;

                ret = FGCApiLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                if (ret != 0)
                {
                    return ret;
                }
                if (fgcLockInfo.fgcLckVal.bLockSuccess == false)
                {
                    // A refused lock is broken only when the request time is more than nTimeOut
                    // seconds after dtLockResTime, e.g. 300 s apart with nTimeOut 60; then a
                    // forced unlock is sent and the lock requested again. Otherwise the user is
                    // told the file is locked and the method returns 0.
                    if ((fgcLockInfo.fgcLckVal.dtLockReqTime - fgcLockInfo.fgcLckVal.dtLockResTime).TotalSeconds > fgcLockInfo.fgcLckVal.nTimeOut)
                    {
                        // ロック解除リクエストを出しロック解除　再度ロックにいく
                        fgcLockInfo.fgcLckVal.bForciblyUnLock = true;
                        // The unlock result is not checked; the second lock attempt decides
                        // whether to go on.
                        FGCApiUnLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                        //再度ロック取得
                        ret = FGCApiLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                        // Both ret and bLockSuccess are checked after the second attempt.
                        if (ret != 0)
                        {
                            return ret;
                        }
                        if (fgcLockInfo.fgcLckVal.bLockSuccess == false)
                        {
                            MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            // ret is 0 here, since a nonzero result returned just above.
                            return ret;
                        }
                    }
                    else
                    {
                        MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        ret = 0;
                        return ret;
                    }
                }

                // From here on every exit, including exceptions, releases the lock in finally.
                bLocked = true; //一旦ロックが取得できたのでtrueにする

                // Same folder naming as the open path, e.g. "Family.fga" gives TEMPDIR + "Family";
                // export and sync files go here.
                tempDir = TEMPDIR + System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName);
                if (!Directory.Exists(tempDir))
                {
                    FGCDirectoryIOUtil.CreateDirectory(tempDir);
                }

                FGCXmlAddressListReader addrListReader = new FGCXmlAddressListReader();
                // addrListReader now refers to the same object as tmpReader, so edits through
                // either are shared.
                addrListReader = tmpReader;

                // 最新のアドレスファイルListからデータベース保存対象の型へ変換
                OutputFileCollect.Model.Address addrListData = new OutputFileCollect.Model.Address();
                // Looks up this book's entry in the list; its fields are overwritten below from
                // the exported JSON.
                addrListData = FgcXmlAnalyzer.GetAddressFromFileName(addrListReader.ofcmAddressList, fgcInfo.strFileName, pdtContainer.PRODUCT_VERSION_FGW);
                // Compared case-insensitively, so "FAMILY.FGA" and "family.fga" count as the same
                // entry; an empty name or a mismatch marks a new book.
                if ("" == addrListData.fileName || addrListData.fileName.ToLower() != fgcInfo.strFileName.ToLower())
                {
                    // ファイルリストに住所録情報が存在しない場合は新規パターン
                    bInsertFlg = true;
                }

                //新規の住所録追加時は上限数でアップロードを止める
                if (bInsertFlg && (addrListReader.ofcmAddressList.Address.Count >= pdtContainer.FGCLOUD_UPLOADLIMIT_ADDRESS))
                {
                    //エラーメッセージを出して終了
                    string message = "ファイルのアップロード数が上限に達しているため、" + fgcInfo.strFileName +
                                        "をクラウドにアップロードできません。\r\nファイルを他のフォルダーへ保存してください。\r\n" +
                                        "「キャンセル」を選択すると" + fgcInfo.strFileName + "を削除して終了します。";
                    // OK offers a save dialog so the book can be kept elsewhere; whichever button
                    // is chosen, the method then returns COMMON_UPLOADLIMIT_ADDRESSLIST.
                    if (DialogResult.OK == MessageBox.Show(message,
                                                        "筆ぐるめクラウドツール",
                                                        MessageBoxButtons.OKCancel,
                                                        MessageBoxIcon.Question))
                    {
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.FileName = fgcInfo.strFileName;//デフォルトのファイル名
                        sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);//初期表示フォルダ
                        sfd.Filter = "筆ぐるめ住所録ファイル(*.fga)|*.fga";//ファイルで表示される形式を指定
                        sfd.FilterIndex = 1;//上の初期表示を選択させるにはこれを指定
                        sfd.Title = "保存先を選択してください。";
                        sfd.RestoreDirectory = true;
                        // An existing file at the chosen path is deleted first, then the
                        // group-folder copy is copied there.
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                           if (File.Exists(sfd.FileName))
                           {
                               FGCFileIOUtil.Delete(sfd.FileName);
                           }
                           FGCFileIOUtil.Copy(tempWizAddrFilePath, sfd.FileName, false);
                        }
                    }

                    ret = (int)FGCResultCode.COMMON_UPLOADLIMIT_ADDRESSLIST;
                    return ret;
                }

                //新規の場合は、レコードリストをクラウド、ローカルに作成する
                if (bInsertFlg)
                {
                    // A new book gets its record list before its entry is added: it is downloaded
                    // to TEMPDIR, stamped, tagged with the book's file name, uploaded, and copied
                    // to the documents folder.
                    FGCParamInfo fgcRecordInfo = new FGCParamInfo();
                    //クラウドへレコードリストを作る
                    fgcRecordInfo.strDirectory = TEMPDIR;
                    fgcRecordInfo.strToken = fgcInfo.strToken;
                    fgcRecordInfo.strFileType = "recordlist";

                    //中身を作ってクラウドにアップロードしたら消す
                    fgcRecordInfo.strFileName = GetAddressRecordListName(tmpReader, fgcInfo.strFileName, true);
                    fgcRecordInfo.strFilePath = TEMPDIR + fgcRecordInfo.strFileName;

                    //レコードリストダウンロード
                    ret = FGCApiDownloadFileList(ref fgcRecordInfo);
                    if (ret != 0)
                    {
                        return ret;
                    }

                    //レコードリストリーダー作成
                    FGCXmlRecordListReader recordReader = new FGCXmlRecordListReader();
                    // Reads whatever the download left at strFilePath; its creation and update
                    // dates are then overwritten with syncTime.
                    recordReader.readFile(fgcRecordInfo.strFilePath);

                    //作成時間 更新時間関連
                    recordReader.ofcmRecordList.createDate = syncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    recordReader.ofcmRecordList.updateDate = syncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");

                    //baseAddrFileName作成
                    if (recordReader.ofcmRecordList.RecordListAttribute == null)
                    {
                        recordReader.ofcmRecordList.RecordListAttribute = new System.Collections.Generic.List<OutputFileCollect.Model.RecordListAttribute>();
                    }
                    if (recordReader.ofcmRecordList.RecordListAttribute.Count == 0)
                    {
                        // レコードリストに属性が存在しない場合は新規に追加
                        OutputFileCollect.Model.RecordListAttribute tmpAddresslist = new OutputFileCollect.Model.RecordListAttribute();
                        tmpAddresslist.baseAddrFileName = fgcInfo.strFileName;
                        recordReader.ofcmRecordList.RecordListAttribute.Add(tmpAddresslist);
                    }
                    else
                    {
                        recordReader.ofcmRecordList.RecordListAttribute[0].baseAddrFileName = fgcInfo.strFileName;
                    }

                    // レコードリストを書き込む
                    recordReader.writeFile(fgcRecordInfo.strFilePath);

                    //クラウドへアップロード
                    fgcRecordInfo.dtSyncTime = syncTime;
                    // Uploaded with syncTime as its sync time; a failure returns its code and
                    // finally unlocks.
                    ret = FGCApiUpdateFileList(ref fgcRecordInfo);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    // An existing copy in the documents folder is deleted first, so the uploaded
                    // version replaces it.
                    if (System.IO.File.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(
                        (int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_DOCUMENT_FGW, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + fgcRecordInfo.strFileName))
                    {
                        FGCFileIOUtil.Delete(FGCFgwDirectoryUtil.GetFgwSpecialFolder(
                        (int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_DOCUMENT_FGW, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + fgcRecordInfo.strFileName);
                    }

                    //ローカルへコピー
                    FGCFileIOUtil.Copy(fgcRecordInfo.strFilePath, FGCFgwDirectoryUtil.GetFgwSpecialFolder(
                        (int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_DOCUMENT_FGW, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + fgcRecordInfo.strFileName, false);

                    // 一時フォルダに作られたレコードリストは消す
                    FGCFileIOUtil.Delete(fgcRecordInfo.strFilePath);
                }

                //住所録をJsonに変換
                {
                    string tempFilePath;
                    // Exports the group-folder book to JSON in tempDir; the entry's metadata is
                    // taken from its SysInfo.
                    tempFilePath = F2JExportAddressInfo(tempWizAddrFilePath, tempDir);
                    //エクスポートに失敗した場合は、クラウドUPをしない。
                    if (!System.IO.File.Exists(tempFilePath))
                    {
                        ret = 0;
                        return ret;
                    }
                    System.Runtime.Serialization.Json.DataContractJsonSerializer cvtJsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(FgwDBDataContractSqlite.FGCCloudCvtAddressInfo));
                    FgwDBDataContractSqlite.FGCCloudCvtAddressInfo cvtAddressInfo = new FgwDBDataContractSqlite.FGCCloudCvtAddressInfo();
                    System.Text.Encoding enc = new System.Text.UTF8Encoding(false);
                    System.IO.StreamReader cvtStreamReader = new System.IO.StreamReader(tempFilePath, enc);
                    cvtAddressInfo = (FgwDBDataContractSqlite.FGCCloudCvtAddressInfo)cvtJsonSerializer.ReadObject(cvtStreamReader.BaseStream);
                    cvtStreamReader.Close();

                    //アドレスのリストの住所録名を更新	
                    addrListData.createDate = System.DateTime.ParseExact(cvtAddressInfo.SysInfo.CreateDate, "yyyyMMddHHmmss", null).ToString("yyyy-MM-dd HH:mm:ss:fff");
                    addrListData.createVersion = pdtContainer.PRODUCT_VERSION_FGW;
                    addrListData.createPlatform = "windows";
                    addrListData.fileName = fgcInfo.strFileName;
                    addrListData.icon = cvtAddressInfo.SysInfo.DispIconID;
                    addrListData.name = cvtAddressInfo.SysInfo.AddressBookName;
                    addrListData.recordCount = cvtAddressInfo.SysInfo.RecordCount;
                    addrListData.recordListName = GetAddressRecordListName(addrListReader, fgcInfo.strFileName, true);
                    // serverSyncStartDate is syncTime, the same time sent with the lock request.
                    addrListData.serverSyncStartDate = syncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    addrListData.updateDate = System.DateTime.ParseExact(cvtAddressInfo.SysInfo.LastUpdateDate, "yyyyMMddHHmmss", null).ToString("yyyy-MM-dd HH:mm:ss:fff");
                    // false marks this as an add or update rather than a deletion; the edits land
                    // in addrListReader, which is tmpReader.
                    FgcXmlAnalyzer.UpdateAddressFileList(addrListData, ref addrListReader, false);
                }

                FGCXmlAddressListReader oldAddressListReader = new FGCXmlAddressListReader();
                FGCXmlAddressListReader newAddressListReader = new FGCXmlAddressListReader();
                FGCXmlAddressListReader mixedAddressListReader = new FGCXmlAddressListReader();
                // old and mixed both start from the app-data list and new from the TEMPDIR list;
                // CompareAddressFileList takes the edited list with those two and writes its
                // result into mixed by ref.
                oldAddressListReader.readFile(strLocalFileListPath);
                newAddressListReader.readFile(fgcFileListInfo.strFilePath);
                mixedAddressListReader.readFile(strLocalFileListPath);

                FgcXmlAnalyzer.CompareAddressFileList(addrListReader.ofcmAddressList, newAddressListReader.ofcmAddressList, oldAddressListReader.ofcmAddressList, ref mixedAddressListReader);

                //サーバー更新用のoriginalFileListの updateDate更新
                mixedAddressListReader.ofcmAddressList.updateDate = syncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");

                //Cloudと同期を行う
                ret = SyncCloudRecord(mixedAddressListReader, addrListData.fileName,
                                        fgcInfo.strToken, wizGroupInfo.strGroupPath, tempDir, syncTime, bInsertFlg);
                // On failure the merged list still replaces the local list and the downloaded copy
                // is removed before the error is returned; the lock is released in finally.
                if (ret != 0)
                {
                    //ローカルのファイルリストをMixedで上書きする
                    FGCFileIOUtil.Delete(strLocalFileListPath);
                    mixedAddressListReader.writeFile(strLocalFileListPath);
                    FGCFileIOUtil.Delete(fgcFileListInfo.strFilePath);
                    return ret;
                }

                //住所録の再アップロード日付を更新
                // ◆ syncTimeを再取得して、ロック開始時間と比較する
                DateTime newSyncTime = FGCApiGetTime();
                for (int ii = 0; ii < FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_COUNT; ii++)
                {
                    if (newSyncTime.CompareTo(syncTime) > 0)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                    syncTime = FGCApiGetTime();
                }
                // If newSyncTime is not later than syncTime, the finish time becomes the merged
                // list's updateDate plus one second; since that updateDate was set from syncTime
                // before the sync, a syncTime of 10:00:00:000 yields 10:00:01:000.
                if (newSyncTime.CompareTo(syncTime) <= 0)
                {
                    // 1秒後
                    newSyncTime = System.DateTime.ParseExact(mixedAddressListReader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).AddSeconds(1.0);
                }
                // Stored on the entry as serverSyncFinishDate, then merged into mixed before it is
                // written over the local list.
                addrListData.serverSyncFinishDate = newSyncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");

                //サーバーアップロード終わりに最新のファイルリストに桂紀共リターンタイム
                FgcXmlAnalyzer.UpdateAddressFileList(addrListData, ref mixedAddressListReader, false);

                //サーバーへはインスタンスを直接上げるけど、ローカルにある元のファイルリストは置き換えるequal
                FGCFileIOUtil.Delete(strLocalFileListPath);
                mixedAddressListReader.writeFile(strLocalFileListPath);

                //getした結果は削除
                FGCFileIOUtil.Delete(fgcFileListInfo.strFilePath);

                //ロックを解除して
                ret = FGCApiUnLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                if (ret != 0)
                {
                    return ret;
                }
                bLocked = false;

                //最後にローカルのファイルリストを更新する形で、サーバーに保存する。
                fgcFileListInfo.strDirectory = wizGroupInfo.strGroupPath;
                fgcFileListInfo.strFileName = strWizFileListName;
                fgcFileListInfo.strFilePath = strLocalFileListPath;
                fgcFileListInfo.strToken = fgcInfo.strToken;
                fgcFileListInfo.strFileType = "addresslist";
                fgcFileListInfo.dtSyncTime = newSyncTime;
                // A failed final upload is returned to the caller.
                ret = FGCApiUpdateFileList(ref fgcFileListInfo);
                if (ret != 0)
                {
                    return ret;
                }

                // 一時保存フォルダが存在したら削除
                if (System.IO.Directory.Exists(tempDir))
                {
                    // cvtファイルなどの削除
                    string[] files = System.IO.Directory.GetFiles(tempDir);
                    foreach (string file in files)
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        FGCFileIOUtil.Delete(file);
                    }
                    FGCDirectoryIOUtil.Delete(tempDir, true);
                }

                //最新のファイルリストを変換してFgcFileList_Addressに保存する
                FgcXmlAnalyzer.ConvertOldVersionAddressFileList(mixedAddressListReader.ofcmAddressList,
                                                                FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_SHARED_FGW, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\FgcFileList_Address.ginfo",
                                                                pdtContainer.PRODUCT_VERSION_FGW);
            }
            catch (Exception e)
            {
                // Exception text goes to lstResMessages; the lock and temp files are handled by
                // finally.
                lstResMessages.Add(e.Message);
                ret = (int)(FGCResultCode.COMMON_EXCEPTION_OCCURRED);
                return ret;
            }
            finally
            {
                //ロックされていたら解除
                if (bLocked)
                {
                    // Result ignored: this release only matters on exits between locking and the
                    // explicit unlock.
                    FGCApiUnLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                }
                // Removes the TEMPDIR list on every exit, including the refused-lock and cancel
                // paths.
                if (System.IO.File.Exists(TEMPDIR + strWizFileListName))
                {
                    FGCFileIOUtil.Delete(TEMPDIR + strWizFileListName);
                }
                // 一時保存フォルダが存在したら削除
                if (System.IO.Directory.Exists(tempDir))
                {
                    // cvtファイルなどの削除
                    string[] files = System.IO.Directory.GetFiles(tempDir);
                    foreach (string file in files)
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                        FGCFileIOUtil.Delete(file);
                    }
                    FGCDirectoryIOUtil.Delete(tempDir, false);
                }
                
            }

            return 0;
        }
        
        /**
         * クラウド住所削除処理
         * 
         */
        public int RunCloudAddressDelete(ref FGCParamInfo fgcInfo)
        {
            // Marks fgcInfo.strFileName as deleted in the address file list and removes its record
            // list in the cloud, under the same refresh, time check and lock steps as the update.
            // It uses no temp folder or export; the entry comes from the local list, the deletion
            // is merged through CompareAddressFileList, and the list is uploaded after unlocking.
            int ret = 0;
            // Set once the lock is held; finally releases the lock while it is true.
            bool bLocked = false;
            FGCParamInfo fgcFileListInfo = new FGCParamInfo();
            FGCParamInfo fgcLockInfo = new FGCParamInfo();

            string strWizFileListName = GetAddressFileListName();
            
            try
            {
                string strLocalFileListPath = "";

                bool bLocalFileListExists = false;

                // ウィザードファイルグループ情報を取得
                FgcGroupInfo wizGroupInfo = new FgcGroupInfo();
                if (!GetAddressGroupInfo("%USER_CLOUDADDRESSBOOKS%", fgcInfo, ref wizGroupInfo))
                {
                    return ret;
                }

                // ローカルにある最新のファイルリストを取得
                fgcFileListInfo.strDirectory = TEMPDIR;
                fgcFileListInfo.strFileName = strWizFileListName;
                fgcFileListInfo.strFilePath = TEMPDIR + strWizFileListName;
                fgcFileListInfo.strToken = fgcInfo.strToken;
                fgcFileListInfo.strFileType = "addresslist";

                strLocalFileListPath = FGCFgwDirectoryUtil.GetFgwSpecialFolder(
                    (int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_APPDATA_FGW, pdtContainer.PRODUCT_VERSION_FGW, true)
                    + "\\" + strWizFileListName;
                // Recorded before the download so the branch below knows whether an old local list
                // must be deleted first.
                bLocalFileListExists = System.IO.File.Exists(strLocalFileListPath);

                // Downloads the list into TEMPDIR; a nonzero result returns before any lock is
                // taken.
                ret = FGCApiDownloadFileList(ref fgcFileListInfo);
                if (ret != 0)
                {
                    return ret;
                }
                //ファイルが取れなかった場合　ローカルのファイルリストを使う
                if (File.Exists(fgcFileListInfo.strFilePath))
                {
                    if (bLocalFileListExists)
                    {
                        FGCFileIOUtil.Delete(strLocalFileListPath);
                    }
                    FGCFileIOUtil.Copy(fgcFileListInfo.strFilePath, strLocalFileListPath, false);
                }
                else
                {
                    FGCFileIOUtil.Copy(strLocalFileListPath, fgcFileListInfo.strFilePath, false);
                }
                //同期時間取得
                DateTime syncTime = FGCApiGetTime();
                if (syncTime == default(DateTime))
                {
                     ret = (int)(FGCResultCode.COMMON_EXCEPTION_OCCURRED);
                    return ret;
                }

                //同期時間または、アドレスファイルのupdate日時の確実化のリトライ
                FGCXmlAddressListReader tmpFileReader = new FGCXmlAddressListReader();
                if (File.Exists(fgcFileListInfo.strFilePath))
                {
                    tmpFileReader.readFile(fgcFileListInfo.strFilePath);
                }
                else
                {
                    tmpFileReader.readFile(strLocalFileListPath);
                }
                // Same rule as the update: the list's updateDate must be strictly earlier than the
                // server time, with timed retries and a Yes/No prompt; No returns 0 with nothing
                // deleted.
                while (true)
                {
                    for (int ii = 0; ii < FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_COUNT; ii++)
                    {
                        if (System.DateTime.ParseExact(tmpFileReader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(syncTime) < 0)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                        syncTime = FGCApiGetTime();
                        if (syncTime == default(DateTime))
                        {
                            ret = (int)(FGCResultCode.COMMON_EXCEPTION_OCCURRED);
                            return ret;
                        }
                    }
                    if (System.DateTime.ParseExact(tmpFileReader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(syncTime) >= 0)
                    {
                        DialogResult retYesNo = MessageBox.Show("クラウド住所録の更新ができませんでした。\r\n再度実行しますか？", "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        if (DialogResult.Yes == retYesNo)
                        {
                            //もう一度
                            continue;
                        }
                        else
                        {
                            //キャンセル
                            ret = 0;
                            return ret;
                        }
                    }
                    else
                    {
                        //OK
                        break;
                    }
                }

                // 更新対象ファイルのロック取得（クラウドも含め）
                fgcLockInfo.strToken = fgcInfo.strToken;
                fgcLockInfo.strFileType = "addresslist";
                fgcLockInfo.strFileName = strWizFileListName;
                fgcLockInfo.fgcLckVal.dtLockReqTime = syncTime;

                ret = FGCApiLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                if (ret != 0)
                {
                    return ret;
                }
                // A refused lock is broken only after more than nTimeOut seconds between
                // dtLockResTime and dtLockReqTime; otherwise the user is told and 0 is returned.
                if (fgcLockInfo.fgcLckVal.bLockSuccess == false)
                {
                    if ((fgcLockInfo.fgcLckVal.dtLockReqTime - fgcLockInfo.fgcLckVal.dtLockResTime).TotalSeconds > fgcLockInfo.fgcLckVal.nTimeOut)
                    {
                        // ロック解除リクエストを出しロック解除　再度ロックにいく
                        fgcLockInfo.fgcLckVal.bForciblyUnLock = true;
                        FGCApiUnLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                        //再度ロック取得
                        ret = FGCApiLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                        if (ret != 0)
                        {
                            return ret;
                        }
                        if (fgcLockInfo.fgcLckVal.bLockSuccess == false)
                        {
                            MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return ret;
                        }
                    }
                    else
                    {
                        MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        ret = 0;
                        return ret;
                    }
                }

                bLocked = true; //一旦ロックが取得できたのでtrueにする

                FGCXmlAddressListReader newListReader = new FGCXmlAddressListReader();
                // Read after the lock, from the app-data list that now matches the downloaded one
                // when a download happened.
                newListReader.readFile(strLocalFileListPath);

                OutputFileCollect.Model.Address addrListData = new OutputFileCollect.Model.Address();
                addrListData = FgcXmlAnalyzer.GetAddressFromFileName(newListReader.ofcmAddressList, fgcInfo.strFileName, pdtContainer.PRODUCT_VERSION_FGW);

                //削除履歴を書き込む
                FgcXmlAnalyzer.UpdateAddressFileList(addrListData, ref newListReader, true);

                FGCXmlAddressListReader oldAddressListReader = new FGCXmlAddressListReader();
                FGCXmlAddressListReader newAddressListReader = new FGCXmlAddressListReader();
                FGCXmlAddressListReader mixedAddressListReader = new FGCXmlAddressListReader();
                oldAddressListReader.readFile(strLocalFileListPath);
                newAddressListReader.readFile(fgcFileListInfo.strFilePath);
                mixedAddressListReader.readFile(strLocalFileListPath);

                //削除したものを追記している
                FgcUserDataInstruction uerInstruct = new FgcUserDataInstruction();
                // The merge also returns instructions; strServerFileDelete[0] names the book whose
                // record list is removed in the cloud. A null result returns 0, with the lock
                // released in finally.
                uerInstruct = FgcXmlAnalyzer.CompareAddressFileList(newListReader.ofcmAddressList, newAddressListReader.ofcmAddressList, oldAddressListReader.ofcmAddressList, ref mixedAddressListReader);
                if (null == uerInstruct)
                {
                    return ret;
                }

                // サーバーへ送る元ファイルリストにシンクロナイズ日付を記入
                mixedAddressListReader.ofcmAddressList.updateDate = syncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");

                //Cloudからdeleteを行う
                //クラウドでレコードリストを変更して、
                ret = SyncCloudAddressDelete(GetAddressRecordListName(oldAddressListReader, uerInstruct.strServerFileDelete[0], false), fgcInfo.strToken);
                if (ret != 0)
                {
                    return ret;
                }

                // syncTimeを再取得して、ロック開始時間と比較する
                DateTime newSyncTime = FGCApiGetTime();
                for (int ii = 0; ii < FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_COUNT; ii++)
                {
                    if (newSyncTime.CompareTo(syncTime) > 0)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                    syncTime = FGCApiGetTime();
                }
                // The fallback finish time is the merged list's updateDate, set from syncTime
                // above, plus one second.
                if (newSyncTime.CompareTo(syncTime) <= 0)
                {
                    // 1秒後
                    newSyncTime = System.DateTime.ParseExact(mixedAddressListReader.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).AddSeconds(1.0);
                }
                addrListData.serverSyncFinishDate = newSyncTime.ToString("yyyy-MM-dd HH:mm:ss:fff");

                //サーバーアップロード終わりに最新のファイルリストに桂紀共リターンタイム
                FgcXmlAnalyzer.UpdateAddressFileList(addrListData, ref mixedAddressListReader, true);

                //サーバーへはインスタンスを直接上げるけど、ローカルにある元のファイルリストは置き換える
                FGCFileIOUtil.Delete(strLocalFileListPath);
                // The local list becomes the merged one before the upload, so both hold the same
                // content.
                mixedAddressListReader.writeFile(strLocalFileListPath);

                //getした結果は削除
                FGCFileIOUtil.Delete(fgcFileListInfo.strFilePath);

                //ロックを解除して
                ret = FGCApiUnLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                if (ret != 0)
                {
                    return ret;
                }
                bLocked = false;

                //最後にローカルのファイルリストを更新する形で、サーバーに保存する。
                fgcFileListInfo.strDirectory = Path.GetDirectoryName(strLocalFileListPath);
                fgcFileListInfo.strFileName = Path.GetFileName(strLocalFileListPath);
                fgcFileListInfo.strFilePath = strLocalFileListPath;
                fgcFileListInfo.strToken = fgcInfo.strToken;
                fgcFileListInfo.strFileType = "addresslist";
                fgcFileListInfo.dtSyncTime = newSyncTime;
                // The merged list is uploaded with newSyncTime; a failure returns its code and the
                // shared .ginfo file isn't refreshed.
                ret = FGCApiUpdateFileList(ref fgcFileListInfo);
                if (ret != 0)
                {
                    return ret;
                }

                //最新のファイルリストを変換してFgcFileList_Addressに保存する
                FgcXmlAnalyzer.ConvertOldVersionAddressFileList(mixedAddressListReader.ofcmAddressList,
                                                                FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_SHARED_FGW, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\FgcFileList_Address.ginfo",
                                                                pdtContainer.PRODUCT_VERSION_FGW);

            }
            catch (Exception e)
            {
                lstResMessages.Add(e.Message);
                ret = (int)(FGCResultCode.COMMON_EXCEPTION_OCCURRED);
                return ret;
            }
            finally
            {
                if (bLocked)
                {
                    FGCApiUnLockFile(ref fgcLockInfo, fgcLockInfo.strFileType);
                }
                // Removes the TEMPDIR list on every exit; this method creates no temp folder of
                // its own.
                if (System.IO.File.Exists(TEMPDIR + strWizFileListName))
                {
                    FGCFileIOUtil.Delete(TEMPDIR + strWizFileListName);
                }
            }

            return 0;
        }

        #endregion
    }
}
