/*
 * Keeps a user's address books in step with a cloud store: uploading or updating one book,
 * removing one book from the cloud list, and restoring chosen books into a local folder. The
 * update and delete methods follow the same order of steps. They download the server's
 * address-book list and mirror it with the local copy, then wait until server time passes the
 * list's updateDate, then take a server lock on the list. Next they change and compare the lists,
 * run the record-level sync, stamp a finish time and write the local list. Finally they unlock,
 * upload the list and refresh an old-format list file. A bLocked flag read in each finally block
 * releases the lock on any early exit taken after it is set, and any exception is shown in a
 * message box and returned as 102. The restore method downloads the list, lets the user pick books
 * in a dialog, downloads each book's record files in batches and rebuilds the book file in the
 * target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using Microsoft.Web.WebView2.WinForms;

namespace FgwCloud
{
    /// <summary>
    /// FGCProcessオブジェクトメソッドライブラリ
    /// </summary>
    public partial class FGCProcessV2
    {
        //↓↓↓↓↓クラウド住所録主処理メソッド↓↓↓↓↓

        #region クラウド住所録主処理メソッド
        /// <summary>
        /// クラウド住所録アップデート主処理メソッド
        /// </summary>
        /// <param name="fgcInfo">パラメータ格納用</param>
        /// <returns></returns>
        public int RunCloudAddressUpdate(ref FGCParamInfo fgcInfo)
        {
            // Result code returned to the caller: 0 on success and also on the paths where the
            // user declines to go on, a nonzero code from a failed API call otherwise.
            int nResult = 0;
            // Read by the finally block, so it must become true only once the lock is held and
            // false only once the unlock request has succeeded.
            bool bLocked = false;                       //ロック状態 false:ロック失敗 true:ロック成功
            // True when the book is not yet in the local list, which marks a first upload: this
            // turns on the 10-book limit check and the record-list creation, and is passed on to
            // SyncCloudRecord.
            bool bFileConflict = false;
            FGCParamInfo fparam = new FGCParamInfo();   //FGCParamInfo格納用
            FGCParamInfo fLock = new FGCParamInfo();    //ロック時のFGCParamInfo格納用
            // Folder of the group found by GetAddressGroupInfo; it holds the book file being
            // uploaded and is handed to SyncCloudRecord.
            string strDstFglPath = "";                  //仲介フォルダファイルリスト（bg-move格納）フルパス一時格納
            // Declared outside the try so the finally block can still remove this extraction
            // folder when the method leaves early or throws.
            string strServerFilePathFgc = "";           //サーバーファイルフルパス（fgc：クラウド形式ファイル）このファイルはクラウド→筆まめ書出ために必要となる
            string strFileListName = GetAddressFileListName();

            try
            {
                string strUserFilePath = "";                //ローカルファイルフルパス
                string strServerFilePath = "";              //サーバーファイルフルパス
                bool bLocalResultSet = false;               //ローカルファイルの有無
                FgcGroupInfo groupInfo = new FgcGroupInfo();     //グループ情報（必ずアップされるのはユーザーaddrbk”アドレス帳”なのでそれを略称略して使用

                //ローカルファイル確認処理
                if (!GetAddressGroupInfo("%USER_CLOUDADDRESSBOOKS%", fgcInfo, ref groupInfo)) { return nResult; }
                // The list lives in the user file-list folder, while the book itself is taken from
                // the group folder under the name given in fgcInfo.
                strUserFilePath = FGCProductInfoUtilV2.FGWUSER_FILELIST + @"\" + strFileListName; //ローカルファイルフルパス設定
                strDstFglPath = groupInfo.strGroupPath;//仲介フォルダフォルダフルパス
                strServerFilePath = strDstFglPath + @"\" + fgcInfo.strFileName;//サーバーファイルフルパス設定
                bLocalResultSet = File.Exists(strUserFilePath); //ローカルファイルの有無を取得

                //ダウンロード前に最新のリストが無いか確認
                //ダウンロードパラメータ設定
                fparam.strDirectory = TEMPDIR; //ダウンロード先設定
                fparam.strFileName = strFileListName;   //ファイル名
                fparam.strFilePath = TEMPDIR + strFileListName;//ダウンロード先フルパス
                fparam.strToken = fgcInfo.strToken; //トークン設定
                fparam.strFileType = "addresslist"; //ファイルタイプ設定
                if(bLocalResultSet)
                {
                    FGCXmlAddressListReader fgcXmlFileList = new FGCXmlAddressListReader();
                    fgcXmlFileList.readFile(strUserFilePath);
                    // When a local list exists, its updateDate is sent with the download request
                    // as dtSyncTime; a stamp not in the exact yyyy-MM-dd HH:mm:ss:fff form throws
                    // here and ends in the catch with 102.
                    fparam.dtSyncTime = System.DateTime.ParseExact(fgcXmlFileList.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                }
                //↓↓↓↓↓古いファイルリストをダウンロード↓↓↓↓↓
                nResult = FGCApiDownloadFileList(ref fparam);   //住所録ファイルリストをダウンロード
                if (nResult != 0) { return nResult; }
                // If the download left a file, the server list replaces the local one; if it
                // succeeded without a file, the local list is copied into the temp path, so both
                // paths hold the same list for the reads that follow.
                if (File.Exists(fparam.strFilePath))
                {
                    if (bLocalResultSet)
                    {
                        // The attribute reset lets a read-only local list be deleted.
                        File.SetAttributes(strUserFilePath, FileAttributes.Normal);
                        File.Delete(strUserFilePath);
                    }
                    File.Copy(fparam.strFilePath, strUserFilePath);
                }
                else
                {
                    File.Copy(strUserFilePath, fparam.strFilePath);
                }
                //サーバー時刻取得
                DateTime dtRunTime = FGCApiGetTime();   //処理前にサーバー時刻を取得
                // A DateTime of zero ticks from FGCApiGetTime is treated as a failed time request.
                if (dtRunTime == new DateTime(0)) { return 102; }


                FGCXmlAddressListReader fgcXmlFileListRun = new FGCXmlAddressListReader();

                if (File.Exists(fparam.strFilePath))
                {
                    fgcXmlFileListRun.readFile(fparam.strFilePath);
                }
                else
                {
                    fgcXmlFileListRun.readFile(strUserFilePath);
                }

                // Server time has to be later than the list's updateDate before work starts. For
                // example, with updateDate 12:00:00:500 and server time 12:00:00:200, the inner
                // loop sleeps and fetches the time again, up to the retry count. If the time still
                // does not pass, the user may retry, which restarts the inner loop with the same
                // list, or stop with 0.
                for (;;)
                {
                    for (int i = 0; i < FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
                    {
                        if (System.DateTime.ParseExact(fgcXmlFileListRun.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(dtRunTime) < 0) { break; }
                        System.Threading.Thread.Sleep(FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                        dtRunTime = FGCApiGetTime();    //処理前にサーバー時刻を取得
                        if (dtRunTime == new DateTime(0))
                        {
                            return 102;
                        }

                    }
                    if (System.DateTime.ParseExact(fgcXmlFileListRun.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(dtRunTime) >= 0)
                    {
                        if (DialogResult.Yes == MessageBox.Show("クラウド住所録の更新ができませんでした。\r\n再度実行しますか？", "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                        {
                            continue;
                        }
                        return 0;
                    }
                    break;
                }

                //再度リスト読込
                FGCXmlAddressListReader fgcAddressListRun = new FGCXmlAddressListReader();
                fgcAddressListRun.readFile(strUserFilePath);
                // An empty list whose createDate parses to the zero DateTime (0001-01-01
                // 00:00:00:000) counts as never initialised. Both of its stamps are set to the run
                // time and the list is uploaded before locking, so later steps see real dates.
                if (fgcAddressListRun.ofcmAddressList.Address.Count == 0)
                {
                    if (System.DateTime.ParseExact(fgcAddressListRun.ofcmAddressList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == new DateTime(0))
                    {
                        fgcAddressListRun.ofcmAddressList.createDate = dtRunTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        fgcAddressListRun.ofcmAddressList.updateDate = dtRunTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        fgcAddressListRun.writeFile(strUserFilePath);
                        FGCParamInfo uparam = new FGCParamInfo();    //FGCParamInfo格納用
                        uparam.strDirectory = @Path.GetDirectoryName(strUserFilePath);
                        uparam.strFileName = strFileListName;
                        uparam.strFilePath = strUserFilePath;
                        uparam.strToken = fgcInfo.strToken;
                        uparam.strFileType = "addresslist";
                        uparam.dtSyncTime = dtRunTime;
                        nResult = FGCApiUpdateFileList(ref uparam);
                        if (nResult != 0) { return nResult; }

                    }
                }

                //↓↓↓↓↓ロック処理↓↓↓↓↓
                fLock.strToken = fgcInfo.strToken;     //トークン設定
                fLock.strFileType = "addresslist";    //ファイルタイプ設定
                fLock.strFileName = strFileListName;    //ファイル名
                // The request time is kept in the lock structure so that, when the lock is
                // refused, it can be measured against the time returned with the refusal.
                fLock.fgcLckVal.dtLockReqTime = dtRunTime;
                nResult = FGCApiLockFile(ref fLock, fLock.strFileType); //ファイルリストロック要求
                if (nResult != 0) { return nResult; }                   //ロック失敗、ここで終了
                //既に誰かがロック中か
                if (!fLock.fgcLckVal.bLockSuccess)
                {
                    // A refused lock is only broken when it is older than its timeout. For
                    // example, a request at 12:00:30 against a returned time of 12:00:00 with
                    // nTimeOut 20 gives 30 > 20: the method unlocks by force and asks once more.
                    // If the second request is also refused, the method quietly returns 0.
                    if ((fLock.fgcLckVal.dtLockReqTime - fLock.fgcLckVal.dtLockResTime).TotalSeconds > fLock.fgcLckVal.nTimeOut)
                    {
                        fLock.fgcLckVal.bForciblyUnLock = true; //強制アンロック
                        FGCApiUnLockFile(ref fLock, fLock.strFileType);   //強制アンロックを行う
                        // The result of the second lock request is checked for an error code and
                        // for bLockSuccess.
                        nResult = FGCApiLockFile(ref fLock, fLock.strFileType);
                        if (nResult != 0) { return nResult; }
                        if (!fLock.fgcLckVal.bLockSuccess) { return 0; }
                    }
                    else
                    {
                        // A lock still within its timeout is left alone; the user is told to try
                        // later and the method ends with 0 without touching the lock.
                        MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return 0;
                    }
                }
                bLocked = true; //異常終了時はアンロックするようにtrueにする（正常終了時にはfalseにして正常終了扱いにする）
                //ロック処理終了

                //↓↓↓↓↓暗号解除用ﾃﾝﾎﾟﾗﾘﾃﾞｨﾚｸﾄﾘ作成↓↓↓↓↓
                strServerFilePathFgc = TEMPDIR + Path.GetFileNameWithoutExtension(fgcInfo.strFileName);

                //一時フォルダ存在確認
                if (!Directory.Exists((@strServerFilePathFgc)))
                {
                    Directory.CreateDirectory((@strServerFilePathFgc));
                }

                //更新対象住所録情報初期化
                OutputFileCollect.Model.Address tgtAddress = new OutputFileCollect.Model.Address();
                bFileConflict = false;

                //ローカルファイルに該当住所録情報の有無を確認し、設定
                tgtAddress = FgcXmlAnalyzer.GetAddressFromFileName(fgcAddressListRun.ofcmAddressList, fgcInfo.strFileName);
                //ローカルのファイルリスト（userレベル）に該当ファイルなければ、新規住所録と判断。
                if ("" == tgtAddress.fileName || tgtAddress.fileName.ToLower() != fgcInfo.strFileName.ToLower())
                {
                    bFileConflict = true;
                }
                //ファイル限界（10ファイル）に当てはまっている場合は例外
                if (bFileConflict && fgcAddressListRun.ofcmAddressList.Address.Count >= 10)
                {
                    string strMsg = "ファイルのアップロード数が上限に達しているため、" + fgcInfo.strFileName + "をクラウドにアップロードできません。";
                    strMsg += "\r\nファイルを他のフォルダーへ保存してください。";
                    strMsg += "\r\n「キャンセル」を選択すると" + fgcInfo.strFileName + "を削除して終了します。";
                    if (DialogResult.OK == MessageBox.Show(strMsg, "筆ぐるめクラウドツール", MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        //保存ダイアログウィンドウ表示
                        SaveFileDialog slFileDialog = new SaveFileDialog();
                        slFileDialog.FileName = fgcInfo.strFileName;
                        slFileDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        slFileDialog.Filter = "筆ぐるめ住所録ファイル(*.fga)|*.fga";
                        slFileDialog.FilterIndex = 1;
                        slFileDialog.Title = "保存先を選択してください。";
                        slFileDialog.RestoreDirectory = true;
                        if (slFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            if (File.Exists(slFileDialog.FileName))
                            {
                                File.Delete(slFileDialog.FileName);
                            }
                            File.Copy(strServerFilePath, slFileDialog.FileName);
                        }
                    }
                    return 5;
                }

                //初アップロードの際はレコードリストを作らないといけない
                if (bFileConflict)
                {
                    FGCParamInfo rparam = new FGCParamInfo();    //FGCParamInfo格納用
                    rparam.strDirectory = TEMPDIR; //ダウンロード先設定
                    rparam.strToken = fgcInfo.strToken;       //トークン設定
                    rparam.strFileType = "recordlist";     //ファイルタイプ設定
                    rparam.strFileName = GetAddressRecordListName(fgcAddressListRun, fgcInfo.strFileName, true);    //ファイル名
                    rparam.strFilePath = TEMPDIR + rparam.strFileName;//ダウンロード先フルパス
                    nResult = FGCApiDownloadFileList(ref rparam);   //レコードファイルリストをダウンロード
                    if (nResult != 0) { return nResult; }
                    FGCXmlRecordListReader recordList = new FGCXmlRecordListReader();
                    recordList.readFile(rparam.strFilePath);
                    recordList.ofcmRecordList.createDate = dtRunTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    recordList.ofcmRecordList.updateDate = dtRunTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                    if (recordList.ofcmRecordList.RecordListAttribute == null)
                    {
                        recordList.ofcmRecordList.RecordListAttribute = new List<OutputFileCollect.Model.RecordListAttribute>();
                    }
                    if (recordList.ofcmRecordList.RecordListAttribute.Count == 0)
                    {
                        OutputFileCollect.Model.RecordListAttribute rlAttribute = new OutputFileCollect.Model.RecordListAttribute();
                        rlAttribute.baseAddrFileName = fgcInfo.strFileName;
                        recordList.ofcmRecordList.RecordListAttribute.Add(rlAttribute);
                    }
                    else
                    {
                        recordList.ofcmRecordList.RecordListAttribute[0].baseAddrFileName = fgcInfo.strFileName;
                    }
                    //レコードリストは両方更新
                    recordList.writeFile(rparam.strFilePath);
                    rparam.dtSyncTime = dtRunTime;
                    nResult = FGCApiUpdateFileList(ref rparam);
                    if (nResult != 0) { return nResult; }
                    if (File.Exists(FGCProductInfoUtilV2.FGWUSER_RECORDLIST + @"\" + rparam.strFileName))
                    {
                        File.Delete(FGCProductInfoUtilV2.FGWUSER_RECORDLIST + @"\" + rparam.strFileName);
                    }
                    File.Copy(rparam.strFilePath, FGCProductInfoUtilV2.FGWUSER_RECORDLIST + @"\" + rparam.strFileName);
                    File.Delete(rparam.strFilePath);
                }
                //addrbk...fgaファイルを読み込み、fgcファイルと同様のデシリアライズ
                string strTargetFile = F2JExportAddressInfo(strServerFilePath, strServerFilePathFgc);
                if (!File.Exists(strTargetFile))
                {
                    //出力完了していなければ、エラーの方が正しそうだが・・・
                    return 0;
                }

                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(FGCCloudCvtAddressInfo));    //クラスをデシリアライズする
                FGCCloudCvtAddressInfo sCvtAdd = new FGCCloudCvtAddressInfo();  //FGWFileJsonクラスへの格納用
                // UTF-8 without a byte-order mark is used to read the exported JSON.
                Encoding encode = new UTF8Encoding(false);
                StreamReader reader = new StreamReader(@strTargetFile, encode);  //JSONファイルを開く。引数にEncode.UTF8.GetEncode()を追加すると、HP,スピードバギーなどの記載名称のファイルでの不具合が解消さえる。

                // The serializer reads the underlying stream directly, so the reader's encoding is
                // not used for this read.
                sCvtAdd = (FGCCloudCvtAddressInfo)deserializer.ReadObject(reader.BaseStream);    //FGWJsonを読み込む。
                reader.Close();//ファイルを閉じる

                //住所録登録
                tgtAddress.createDate = DateTime.ParseExact(sCvtAdd.SysInfo.CreateDate, "yyyyMMddHHmmss", null).ToString("yyyy-MM-dd HH:mm:ss:fff");
                tgtAddress.createVersion = 25;
                tgtAddress.createPlatform = "windows";
                tgtAddress.fileName = fgcInfo.strFileName;
                tgtAddress.icon = sCvtAdd.SysInfo.DispIconID;
                tgtAddress.name = sCvtAdd.SysInfo.AddressBookName;
                tgtAddress.recordCount = sCvtAdd.SysInfo.RecordCount;
                // The same name lookup as the record-list creation above (third argument true), so
                // the entry points at the record list made or reused for this book.
                tgtAddress.recordListName =  GetAddressRecordListName(fgcAddressListRun, fgcInfo.strFileName, true); ;
                // The start stamp is the server time checked against the list earlier, so it is
                // later than the list's previous updateDate.
                tgtAddress.serverSyncStartDate = dtRunTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                tgtAddress.updateDate = DateTime.ParseExact(sCvtAdd.SysInfo.LastUpdateDate, "yyyyMMddHHmmss", null).ToString("yyyy-MM-dd HH:mm:ss:fff");

                // Only the in-memory list changes here; the file on disk still holds the list as
                // downloaded.
                FgcXmlAnalyzer.UpdateAddressFileList(tgtAddress, ref fgcAddressListRun, false);

                //クラウド住所録との差分比較・ファイルリスト更新
                FGCXmlAddressListReader recordListNew = new FGCXmlAddressListReader();
                FGCXmlAddressListReader recordListServer = new FGCXmlAddressListReader();
                FGCXmlAddressListReader recordListLocal = new FGCXmlAddressListReader();
                recordListNew.readFile(strUserFilePath);
                recordListServer.readFile(fparam.strFilePath);
                recordListLocal.readFile(strUserFilePath);

                FgcXmlAnalyzer.CompareAddressFileList(fgcAddressListRun.ofcmAddressList, recordListServer.ofcmAddressList, recordListNew.ofcmAddressList, ref recordListLocal);


                recordListLocal.ofcmAddressList.updateDate = dtRunTime.ToString("yyyy-MM-dd HH:mm:ss:fff");

                // Record-level sync for this book; the new-book flag tells it whether this is a
                // first upload.
                nResult = SyncCloudRecord(recordListLocal,tgtAddress.fileName, fgcInfo.strToken, strDstFglPath, strServerFilePathFgc, dtRunTime, bFileConflict);
                if (nResult != 0)
                {
                    // On failure the merged list is still written locally and the temp server list
                    // removed before returning; the finally block then releases the lock.
                    File.Delete(strUserFilePath);
                    recordListLocal.writeFile(strUserFilePath);
                    File.Delete(fparam.strFilePath);
                    return nResult; //エラーでロック解除
                }

                //最終更新日時確認、なければ作成日時に1Sを足して、最終日時の更新を明確に行う
                var endTime = FGCApiGetTime();
                for (int i = 0; i < FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
                {
                    if (endTime.CompareTo(dtRunTime) > 0) { break; }
                    System.Threading.Thread.Sleep(FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                    endTime = FGCApiGetTime();
                }

                if (endTime.CompareTo(dtRunTime) <= 0)
                {
                    endTime = System.DateTime.ParseExact(recordListLocal.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).AddSeconds(1);
                }

                tgtAddress.serverSyncFinishDate = endTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                // The entry is updated again in the merged list so that it carries the finish
                // stamp before being written.
                FgcXmlAnalyzer.UpdateAddressFileList(tgtAddress, ref recordListLocal,false);

                // The local list is deleted and written again from the merged result, and the temp
                // server copy is no longer needed.
                File.Delete(strUserFilePath);
                recordListLocal.writeFile(strUserFilePath);

                File.Delete(fparam.strFilePath);

                //↓↓↓↓↓ロック解除↓↓↓↓↓
                nResult = FGCApiUnLockFile(ref fLock, fLock.strFileType);   //ファイルリストロック解除要求
                if (nResult != 0) { return nResult; }//ロック解除失敗、ここで終了
                // From here on an early return leaves the lock alone, since the unlock has already
                // succeeded.
                bLocked = false; //ロック解除が完了したので、以降のロック解除はない
                //ロック処理終了
                fparam.strDirectory = groupInfo.strGroupPath;
                fparam.strFileName = strFileListName;
                fparam.strFilePath = strUserFilePath;
                fparam.strToken = fgcInfo.strToken;
                fparam.strFileType = "addresslist";
                fparam.dtSyncTime = endTime;

                // A failed upload of the list ends the run with its result code.
                nResult = FGCApiUpdateFileList(ref fparam);
                if (nResult != 0) { return nResult; }
                // The extraction folder is emptied and removed on success; the same clean-up runs
                // again in finally for runs that end early.
                if (Directory.Exists(@strServerFilePathFgc))
                {
                    foreach (string files in Directory.GetFiles(@strServerFilePathFgc))
                    {
                        File.SetAttributes(files, FileAttributes.Normal);
                        File.Delete(files);     //古いローカルファイル削除
                    }
                    //一時フォルダ削除
                    Directory.Delete(@strServerFilePathFgc);
                }
                // The merged list is also written in the old list format to the old file-list
                // folder.
                FgcXmlAnalyzer.ConvertOldVersionAddressFileList(recordListLocal.ofcmAddressList, FGCProductInfoUtilV2.FGWUSER_FILELIST_OLD + @"\FgcFileList_Address.ginfo");
            }
            catch (Exception ex)
            {
                // Any exception, including a bad date format or a file error, is shown to the user
                // and reported as 102; the finally block still runs.
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            finally
            {
                //ロック解除（正常終了時はbLockedがfalseになっているので実行しない。
                if (bLocked)
                {
                    FGCApiUnLockFile(ref fLock, fLock.strFileType);   //ファイルリストロック解除要求
                }

                //ダウンロードファイル削除
                if (File.Exists(TEMPDIR + strFileListName))
                {
                    File.Delete(TEMPDIR + strFileListName);   //古いサーバーファイルリスト削除
                }
                //解凍フォルダ内も削除
                if (Directory.Exists(@strServerFilePathFgc))
                {
                    foreach (string files in Directory.GetFiles(@strServerFilePathFgc))
                    {
                        File.SetAttributes(files, FileAttributes.Normal);
                        File.Delete(files);     //古いローカルファイル削除
                    }
                    //一時フォルダ削除
                    Directory.Delete(@strServerFilePathFgc);
                }
            }

            //正常終了宣言
            return 0;
        }
        /// <summary>
        /// クラウド住所録削除主処理メソッド
        /// </summary>
        /// <param name="fgcInfo">パラメータ格納用</param>
        /// <returns>結果コード（0:成功、0以外失敗）</returns>
        public int RunCloudAddressDelete(ref FGCParamInfo fgcInfo)
        {
            // Same result-code scheme as the update method: 0 also when the user declines or when
            // there is nothing to delete.
            int nResult = 0;
            bool bLocked = false;                       //ロック状態 false:ロック失敗 true:ロック成功
            FGCParamInfo fLock = new FGCParamInfo();    //ロック時のFGCParamInfo格納用
            FGCParamInfo fparam = new FGCParamInfo();   //FGCParamInfo格納用
            string strFileListName = GetAddressFileListName();
            try
            {
                string strUserFilePath = "";                //ローカルファイルフルパス
                bool bLocalResultSet = false;               //ローカルファイルの有無
                FgcGroupInfo groupInfo = new FgcGroupInfo();     //グループ情報（必ずアップされるのはユーザーaddrbk”アドレス帳”なのでそれを略称略して使用


                //ローカルファイル確認処理
                if (!GetAddressGroupInfo("%USER_CLOUDADDRESSBOOKS%", fgcInfo, ref groupInfo)) { return nResult; }
                // Download and mirroring work as in the update method, except that the local list
                // is deleted without first clearing its attributes.
                fparam.strDirectory = TEMPDIR; //ダウンロード先設定
                fparam.strFileName = strFileListName;   //ファイル名
                fparam.strFilePath = TEMPDIR + strFileListName;//ダウンロード先フルパス
                fparam.strToken = fgcInfo.strToken; //トークン設定
                fparam.strFileType = "addresslist"; //ファイルタイプ設定
                strUserFilePath = FGCProductInfoUtilV2.FGWUSER_FILELIST + @"\" + strFileListName; //ローカルファイルフルパス設定
                bLocalResultSet = File.Exists(strUserFilePath); //ローカルファイルの有無を取得


                //サーバーからファイルリストをダウンロード
                //↓↓↓↓↓古いファイルリストをダウンロード↓↓↓↓↓
                nResult = FGCApiDownloadFileList(ref fparam);   //住所録ファイルリストをダウンロード
                if (nResult != 0) { return nResult; }
                if (File.Exists(fparam.strFilePath))
                {
                    if (bLocalResultSet)
                    {
                        File.Delete(strUserFilePath);
                    }
                    File.Copy(fparam.strFilePath, strUserFilePath);
                }
                else
                {
                    File.Copy(strUserFilePath, fparam.strFilePath);
                }


                //サーバー時刻取得
                DateTime dtRunTime = FGCApiGetTime();   //処理前にサーバー時刻を取得
                if (dtRunTime == new DateTime(0)) { return 102; }

                FGCXmlAddressListReader fgcXmlFileListRun = new FGCXmlAddressListReader();

                if (File.Exists(fparam.strFilePath))
                {
                    fgcXmlFileListRun.readFile(fparam.strFilePath);
                }
                else
                {
                    fgcXmlFileListRun.readFile(strUserFilePath);
                }

                // The same wait as in the update method: server time must pass the list's
                // updateDate before the lock is requested, with a retry prompt to the user if it
                // does not.
                for (;;)
                {
                    for (int i = 0; i < FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
                    {
                        if (System.DateTime.ParseExact(fgcXmlFileListRun.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(dtRunTime) < 0) { break; }
                        System.Threading.Thread.Sleep(FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                        dtRunTime = FGCApiGetTime();    //処理前にサーバー時刻を取得
                        if (dtRunTime == new DateTime(0))
                        {
                            return 102;
                        }

                    }
                    if (System.DateTime.ParseExact(fgcXmlFileListRun.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).CompareTo(dtRunTime) >= 0)
                    {
                        if (DialogResult.Yes == MessageBox.Show("クラウド住所録の更新ができませんでした。\r\n再度実行しますか？", "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                        {
                            continue;
                        }
                        return 0;
                    }
                    break;
                }

                //↓↓↓↓↓ロック処理↓↓↓↓↓
                fLock.strToken = fgcInfo.strToken;     //トークン設定
                fLock.strFileType = "addresslist";    //ファイルタイプ設定
                fLock.strFileName = strFileListName;    //ファイル名
                fLock.fgcLckVal.dtLockReqTime = dtRunTime;
                // Lock handling matches the update method: a refused lock older than its timeout
                // is broken by force and requested once more, and a newer one ends the method with
                // a message and 0.
                nResult = FGCApiLockFile(ref fLock, fLock.strFileType); //ファイルリストロック要求
                if (nResult != 0) { return nResult; }                   //ロック失敗、ここで終了
                //既に誰かがロック中か
                if (!fLock.fgcLckVal.bLockSuccess)
                {
                    if ((fLock.fgcLckVal.dtLockReqTime - fLock.fgcLckVal.dtLockResTime).TotalSeconds > fLock.fgcLckVal.nTimeOut)
                    {
                        fLock.fgcLckVal.bForciblyUnLock = true; //強制アンロック
                        FGCApiUnLockFile(ref fLock, fLock.strFileType);   //強制アンロックを行う
                        nResult = FGCApiLockFile(ref fLock, fLock.strFileType);
                        if (nResult != 0) { return nResult; }
                        if (!fLock.fgcLckVal.bLockSuccess) { return 0; }
                    }
                    else
                    {
                        MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return 0;
                    }
                }
                bLocked = true; //異常終了時はアンロックするようにtrueにする（正常終了時にはfalseにして正常終了扱いにする）

                //ローカルフォルダスキャン
                FGCXmlAddressListReader fgcAddressListRun = new FGCXmlAddressListReader();
                fgcAddressListRun.readFile(strUserFilePath);
                OutputFileCollect.Model.Address tgtAddress = new OutputFileCollect.Model.Address();

                // The book's entry is looked up and removed from the in-memory list through the
                // last argument true, unlike the update path, which passes false.
                tgtAddress = FgcXmlAnalyzer.GetAddressFromFileName(fgcAddressListRun.ofcmAddressList, fgcInfo.strFileName);
                FgcXmlAnalyzer.UpdateAddressFileList(tgtAddress, ref fgcAddressListRun,true);
                //クラウド住所録との差分比較・ファイルリスト更新
                FGCXmlAddressListReader recordListNew = new FGCXmlAddressListReader();
                FGCXmlAddressListReader recordListServer = new FGCXmlAddressListReader();
                FGCXmlAddressListReader recordListLocal = new FGCXmlAddressListReader();
                // As in the update method, two copies of the unchanged local list and the server
                // list are compared with the changed in-memory list, and the merged result goes
                // into recordListLocal.
                recordListNew.readFile(strUserFilePath);
                recordListServer.readFile(fparam.strFilePath);
                recordListLocal.readFile(strUserFilePath);


                FgcUserDataInstruction mFgcDataFileVar = new FgcUserDataInstruction();
                mFgcDataFileVar = FgcXmlAnalyzer.CompareAddressFileList(fgcAddressListRun.ofcmAddressList, recordListServer.ofcmAddressList, recordListNew.ofcmAddressList, ref recordListLocal);

                // A null result means there is no difference to act on; the method returns 0 here
                // and the finally block releases the lock.
                if (mFgcDataFileVar == null)
                {
                    //なにもする必要がないので、正常終了
                    return nResult;
                }

                // The merged list gets the run time as its updateDate, which is also the base for
                // the fallback finish stamp below.
                recordListLocal.ofcmAddressList.updateDate = dtRunTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                //削除実行
                nResult = SyncCloudAddressDelete(GetAddressRecordListName(recordListNew,mFgcDataFileVar.strServerFileDelete[0], false), fgcInfo.strToken);
                if (nResult != 0) { return nResult; }

                //最終更新日時確認、なければ作成日時に1Sを足して、最終日時の更新を明確に行う
                var endTime = FGCApiGetTime();
                for (int i = 0; i < FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
                {
                    if (endTime.CompareTo(dtRunTime) > 0) { break; }
                    System.Threading.Thread.Sleep(FGCProductInfoUtilV2.FGC_COMMON_GET_TIME_RETRY_INTERVAL);
                    endTime = FGCApiGetTime();
                }

                if (endTime.CompareTo(dtRunTime) <= 0)
                {
                    endTime = System.DateTime.ParseExact(recordListLocal.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null).AddSeconds(1);
                }

                tgtAddress.serverSyncFinishDate = endTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
                // The finish stamp is applied through the delete mode again, so the merged list is
                // written without this book.
                FgcXmlAnalyzer.UpdateAddressFileList(tgtAddress, ref recordListLocal,true );
                File.Delete(strUserFilePath);
                recordListLocal.writeFile(strUserFilePath);

                File.Delete(fparam.strFilePath);

                //↓↓↓↓↓ロック解除↓↓↓↓↓
                nResult = FGCApiUnLockFile(ref fLock, fLock.strFileType);   //ファイルリストロック解除要求
                if (nResult != 0) { return nResult; }//ロック解除失敗、ここで終了
                bLocked = false; //ロック解除が完了したので、以降のロック解除はない
                //ロック処理終了
                fparam.strDirectory = Path.GetDirectoryName(strUserFilePath);
                fparam.strFileName = Path.GetFileName(strUserFilePath);
                fparam.strFilePath = strUserFilePath;
                fparam.strToken = fgcInfo.strToken;
                fparam.strFileType = "addresslist";
                fparam.dtSyncTime = endTime;
                nResult = FGCApiUpdateFileList(ref fparam);
                if (nResult != 0) { return nResult; }


                //旧形式のリストファイルを一緒に更新
                FgcXmlAnalyzer.ConvertOldVersionAddressFileList(recordListLocal.ofcmAddressList, FGCProductInfoUtilV2.FGWUSER_FILELIST_OLD + @"\FgcFileList_Address.ginfo");

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            finally
            {
                //ロック解除（正常終了時はbLockedがfalseになっているので実行しない。
                if (bLocked)
                {
                    // Releases a lock still held on an early return or exception, including the
                    // nothing-to-do return above.
                    FGCApiUnLockFile(ref fLock, fLock.strFileType);   //ファイルリストロック解除要求
                }

                //ダウンロードファイル削除
                if (File.Exists(TEMPDIR + strFileListName))
                {
                    File.Delete(TEMPDIR + strFileListName);   //古いサーバーファイルリスト削除
                }

            }

            //正常終了宣言
            return 0;
        }

        /// <summary>
        /// クラウド住所録ダウンロード主処理メソッド
        /// </summary>
        /// <param name="fgcInfo">パラメータ格納用</param>
        /// <returns>結果コード（0:成功、0以外失敗）</returns>
        public int RunDownloadAddressRestore(ref FGCParamInfo fgcInfo)
        {
            // Codes: 0 on success, 105 when the dialog is not closed with OK, 99 when nothing was
            // chosen, a download error code, or 102 on an exception.
            int nResult = 0;
            // Declared outside the try so the finally block can remove the last book's download
            // folder when the loop stops part way.
            string strDownloadFileDir = "";
            FGCParamInfo fparam = new FGCParamInfo();   //FGCParamInfo格納用
            try
            {
                //必要な変数を用意する
                string strFileListName = GetAddressFileListName();

                //概略としては、RunCloudAddressUpdateの逆を行う
                //サーバー側のファイルリストをダウンロード

                //ダウンロードパラメータ設定
                FGCParamInfo dparam = new FGCParamInfo();   //FGCParamInfo格納用
                dparam.strDirectory = TEMPDIR; //ダウンロード先設定
                dparam.strFileName = strFileListName;   //ファイル名
                dparam.strFilePath = TEMPDIR + strFileListName;//ダウンロード先フルパス
                dparam.strToken = fgcInfo.strToken; //トークン設定
                dparam.strFileType = "addresslist"; //ファイルタイプ設定
                string strDstDir = fgcInfo.strDirectory;
                //↓↓↓↓↓古いファイルリストをダウンロード↓↓↓↓↓
                nResult = FGCApiDownloadFileList(ref dparam);   //住所録ファイルリストをダウンロード
                if (nResult != 0) { return nResult; }

                // The server list is converted into the old list format at this path, and the
                // restore dialog reads that file to show the choices.
                string tmpFileListPath = FGCProductInfoUtilV2.FGWUSER_FILELIST_OLD + @"\FgcFileList_Address.ginfo";
                FGCXmlAddressListReader xmlFileList = new FGCXmlAddressListReader();
                xmlFileList.readFile(dparam.strFilePath);
                FgcXmlAnalyzer.ConvertOldVersionAddressFileList(xmlFileList.ofcmAddressList, tmpFileListPath);
                //子画面へ
                RestoreDlg restoreWind = new RestoreDlg(tmpFileListPath);
                restoreWind.StartPosition = FormStartPosition.CenterScreen;
                if (DialogResult.OK != restoreWind.ShowDialog())
                {
                    restoreWind.Dispose();
                    return 105;
                }
                if (restoreWind.arrSelectFileNames.Count == 0)
                {
                    restoreWind.Dispose();
                    return 99;
                }

                // Each chosen book is restored on its own: its record list is downloaded, every
                // record file it names is fetched into a folder named after the book, and the book
                // is rebuilt and copied to the destination.
                foreach (string strfile in restoreWind.arrSelectFileNames)
                {
                    FgcUserDataInstruction mFgcDataFileVar = new FgcUserDataInstruction();
                    string ServerRecordFile = GetAddressRecordListName(xmlFileList, strfile, false);
                    fparam.strDirectory = TEMPDIR; //ダウンロード先設定
                    fparam.strToken = fgcInfo.strToken;       //トークン設定
                    fparam.strFileType = "recordlist";     //ファイルタイプ設定
                    fparam.strFileName = ServerRecordFile;    //ファイル名
                    fparam.strFilePath = TEMPDIR + ServerRecordFile;//ダウンロード先フルパス
                    nResult = FGCApiDownloadFileList(ref fparam);   //レコードファイルリストをダウンロード
                    if (nResult != 0) { return nResult; }

                    //XMLからレコードリストを取得する
                    FGCXmlRecordListReader xmlBaseValue = new FGCXmlRecordListReader();
                    xmlBaseValue.readFile(fparam.strFilePath);
                    // Only the new-download list is filled here; the other two lists passed to
                    // J2FUpdateFile below are left as a new FgcUserDataInstruction holds them.
                    mFgcDataFileVar.strServerFileNewDownload =  FgcXmlAnalyzer.GetAllRecordFile(xmlBaseValue.ofcmRecordList);

                    //ダウンロード
                    List<FGCParamInfo> AsyncList = new List<FGCParamInfo>();
                    strDownloadFileDir = TEMPDIR + Path.GetFileNameWithoutExtension(strfile);
                    //ダウンロードフォルダ作成反映の場合は確認
                    if (!Directory.Exists(strDownloadFileDir))
                    {
                        Directory.CreateDirectory(strDownloadFileDir);
                    }

                    //クラウドのレコードリストを見て、ダウンロード
                    foreach (string strServerFile in mFgcDataFileVar.strServerFileNewDownload)
                    {
                        //ダウンロードパラメータ設定
                        var asyncFparam = new FGCParamInfo();   //FGCParamInfo格納用
                        asyncFparam.strToken = fgcInfo.strToken; //トークン設定
                        asyncFparam.strFileType = "record";     //ファイルタイプを設定
                        asyncFparam.strFileName = strServerFile;  //ファイル名を設定
                        asyncFparam.strDirectory = strDownloadFileDir; //ダウンロード先ディレクトのパスを設定
                        asyncFparam.strFilePath = strDownloadFileDir + @"\" + strServerFile;   //ローカルファイルのパスを設定
                        AsyncList.Add(asyncFparam);
                        //同時10多重分ダウンロード
                        if (AsyncList.Count == 10)
                        {
                            AsyncDownloadFile(AsyncList.ToArray(), 4);
                            AsyncList.RemoveRange(0, AsyncList.Count);
                        }
                    }
                    if (AsyncList.Count > 0)
                    {
                        AsyncDownloadFile(AsyncList.ToArray(), 4);
                        AsyncList.RemoveRange(0, AsyncList.Count);
                    }
                    // The target path is the destination folder given in fgcInfo.strDirectory
                    // joined with the chosen book's file name.
                    string strWorkDir = strDstDir + @"\" + strfile;
                    string recreAddressFile = J2FUpdateFile(mFgcDataFileVar.strServerFileNewDownload, mFgcDataFileVar.strServerFileDownload,
                                                            mFgcDataFileVar.strLocalFileDelete, strDownloadFileDir, strWorkDir);

                    //クラウド→筆まめ復元
                    if (File.Exists(recreAddressFile))
                    {
                        if (File.Exists(strWorkDir))
                        {
                            File.SetAttributes(strWorkDir, FileAttributes.Normal);
                            File.Delete(strWorkDir);
                        }
                        File.Copy(recreAddressFile, strWorkDir);

                    }

                    //一時ディレクトリ削除
                    if (Directory.Exists(strDownloadFileDir))
                    {
                        foreach (var f in Directory.GetFiles(strDownloadFileDir))
                        {
                            File.SetAttributes(f, FileAttributes.Normal);
                            File.Delete(f);
                        }
                        Directory.Delete(strDownloadFileDir);
                    }

                    //レコードリストファイルも削除
                    if (File.Exists(fparam.strFilePath))
                    {
                        File.SetAttributes(fparam.strFilePath, FileAttributes.Normal);
                        File.Delete(fparam.strFilePath);
                    }
                }
                restoreWind.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            finally
            {
                //一時ファイル掃除
                if(File.Exists(fparam.strFilePath))
                {
                    File.Delete(fparam.strFilePath);
                }
                //一時ディレクトリ削除
                if (Directory.Exists(strDownloadFileDir))
                {
                    foreach (var f in Directory.GetFiles(strDownloadFileDir))
                    {
                        File.SetAttributes(f, FileAttributes.Normal);
                        File.Delete(f);
                    }
                    Directory.Delete(strDownloadFileDir);
                }
            }
            //正常終了
            return 0;
        }
        #endregion
    }
}
