/*
 * Wraps the cloud server's HTTP API for a Windows desktop client. Each FGCApi method first calls
 * IsOnLine, then builds query parameters or a JSON body from an FGCParamInfo and sends it through
 * FGCHttpUtil.httpRequest to SERVERADDRESS plus APIVERSION. The outcome becomes an integer code: 0
 * for success, 2 for an authorization-related server status, 102 for transport or parse failure,
 * 106 when offline, and a few codes specific to one method. Results return through the ref
 * FGCParamInfo: FGCApiAuth stores the token that later calls send, downloads write the response
 * body to strDirectory\strFileName, and FGCApiLockFile fills fgcLckVal. Each instance owns a
 * random temp folder and a wait cursor, set up in the constructor and undone in the finalizer.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Security.Principal;
using System.Net;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Diagnostics;

namespace FgwCloud
{
    public partial class FGCProcessV2
    {
        //プロジェクトごとに変更
        public string strAddrP = "";
        /// <summary>
        /// Paired element by element with n2: the constructor passes each (n1[i], n2[i]) pair to
        /// FGCPhraseUtil.GetCh to build p. The loop runs over n1.Length and indexes n2 with the
        /// same i, so both arrays must keep the same length (eight here).
        /// </summary>
        private int[] n1 = new int[] { 9, 7, 1, 4, 1, 2, 4, 7 };
        private int[] n2 = new int[] { 2, 0, 2, 0, 1, 2, 1, 1 };
        /// <summary>
        /// Built once in the constructor by concatenating one GetCh result per index, then held for
        /// the life of the instance.
        /// </summary>
        private string p = "";

        /// <summary>
        /// Set only from the constructor argument.
        /// </summary>
        private bool bDebug = false;

        private int nAsyncDownloadErrorCount;
        private int nAsyncUploadErrorCount;

        /// <summary>
        /// Base path only. The constructor appends four random characters and a trailing backslash,
        /// so FGC becomes a prefix of the folder name rather than a folder of its own, e.g.
        /// %TEMP%\FgwCloud\FGCK3Z9\.
        /// </summary>
        public string TEMPDIR = Path.GetTempPath() + "FgwCloud" + @"\" + "FGC";
        /// <summary>
        /// The cursor in effect before construction, saved so the finalizer can put it back after
        /// the wait cursor set in the constructor.
        /// </summary>
        System.Windows.Forms.Cursor oldCursor;
        /// <summary>
        /// Address run modes use 1–4 and layout run modes use 11–13, so a single int can carry
        /// either group without the values colliding.
        /// </summary>
        public const int RUNMODE_ADDRESS_INIT = 1;
        public const int RUNMODE_ADDRESS_UPDATE = 2;
        public const int RUNMODE_ADDRESS_DOWNLOAD = 3;
        public const int RUNMODE_ADDRESS_DELETE = 4;

        public const int RUNMODE_LAYOUT_INIT = 11;
        public const int RUNMODE_LAYOUT_UPDATE = 12;
        public const int RUNMODE_LAYOUT_DELETE = 13;

        /// <summary>
        /// Download modes run 1–6, while the upload modes below reuse 1–3. A value is therefore
        /// meaningful only together with the kind of transfer it is given for.
        /// </summary>
        public const int DOWNLOADMODE_FILELIST = 1;
        public const int DOWNLOADMODE_GROUPLIST = 2;

        public const int DOWNLOADMODE_BINARYFILE = 3;
        public const int DOWNLOADMODE_BINARYFILE_ADDRESSRECORD = 4;
        public const int DOWNLOADMODE_BINARYFILE_LAYOUT = 5;

        public const int DOWNLOADMODE_STOREFILE = 6;

        public const int UPOLOADDMODE_FILELIST = 1;
        public const int UPOLOADDMODE_BINARYFILE_ADDRESSRECORD = 2;
        public const int UPOLOADDMODE_BINARYFILE_LAYOUT = 3;

        public FGCProcessV2(ref bool debug)
        {
            // Must be read before the next line replaces it, or the finalizer would restore the
            // wait cursor.
            oldCursor = System.Windows.Forms.Cursor.Current;

            // The wait cursor stays set for the object's lifetime and is restored only in the
            // finalizer.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Only the value is copied. The ref parameter is never assigned, so the caller's
            // variable is left unchanged.
            bDebug = debug;

            //アドレス帳保存用の一時ディレクトリを作成する
            Random r = new Random();
            // Each of the four passes picks one of 36 characters, giving 36^4 = 1,679,616 possible
            // suffixes for the per-instance folder.
            for (int i = 0; i < 4; i++)
            {
                TEMPDIR += "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[r.Next("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)];
            }
            TEMPDIR += @"\";
            // CreateDirectory also creates the FgwCloud parent when it is missing, and does
            // nothing if the folder already exists.
            System.IO.Directory.CreateDirectory(TEMPDIR);

            //Property情報を取得
            for (int i = 0; i < n1.Length; i++)
            {
                p = p + FGCPhraseUtil.GetCh(n1[i], n2[i]);
            }
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread at an unpredictable time, not when the
        /// caller finishes. Folder removal and cursor restore therefore happen only once the
        /// instance is collected.
        /// </summary>
        ~FGCProcessV2()
        {
            if (Directory.Exists(TEMPDIR))
            {
                try
                {
                    DirectoryInfo dInfo = new DirectoryInfo(TEMPDIR);
                    // The recursive delete removes the folder with everything written into it. A
                    // file still open raises IOException or UnauthorizedAccessException; these are
                    // swallowed so finalization continues, and the folder may remain.
                    dInfo.Delete(true);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            System.Windows.Forms.Cursor.Current = oldCursor;

            //効果が確認されるまではログファイルは削除しない
            string tempDir = Path.GetTempPath() + @"FgwCloud";
            if (Directory.Exists(tempDir))
            {
                // Runs after this instance's own folder has been removed, so the sweep of the
                // shared FgwCloud folder no longer finds it.
                DeleteCache(tempDir, false);
            }
        }

        /// <summary>
        /// 認証
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int FGCApiAuth(ref FGCParamInfo fgcInfo)
        {
            // Returns 106 before anything is sent. The other codes are 101 for a bad edition, 102
            // for a transport error or exception, 4 for a server rejection, 103 when no receiver
            // is waiting, and 0 once the token is delivered.
            if (IsOnLine() == false) return 106;

            string strToken = "";
            try
            {
                DataContractJsonSerializer requestDcj = new DataContractJsonSerializer(typeof(FGCRequestDataFGAuthV2));
                DataContractJsonSerializer responseDcj = new DataContractJsonSerializer(typeof(FGCResponseDataFGAuthV2));
                FGCRequestDataFGAuthV2 reqData = new FGCRequestDataFGAuthV2();
                FGCResponseDataFGAuthV2 resData = new FGCResponseDataFGAuthV2();

                //----------------
                //リクエストデータ
                //----------------
                int edition = FGCProductInfoUtilV2.GetEdition();
                // A negative edition from GetEdition counts as invalid product information and
                // stops the method before the server is contacted.
                if (edition < 0)
                {
                    System.Windows.Forms.MessageBox.Show("製品情報が正しくありません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 101;
                }
                string strErrMessage = "";

                // Credentials come straight from the caller's FGCParamInfo and travel inside the
                // JSON body, not in the query string.
                reqData.mail = fgcInfo.strId;
                reqData.password = fgcInfo.strPw;
                reqData.platform = "windows";
                reqData.productversion = FGCProductInfoUtilV2.GetVersion();
                reqData.edition = edition;

                //----------------
                //本処理
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                System.IO.MemoryStream mstRequest = new MemoryStream();
                // The request is serialized to JSON into a memory stream, which is then rewound so
                // the StreamReader handed to httpRequest reads from the start. Without Position =
                // 0 the body would be empty.
                requestDcj.WriteObject(mstRequest, reqData);
                mstRequest.Position = 0;
                StreamReader sr = new StreamReader(mstRequest);
                string strParam = "";
                // strParam stays empty, so the mail and password travel only in the body read from
                // sr.
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgauth", strParam, 1, 0, ref statusCode, ref strErrMessage, sr, "", null);
                // The reader and its stream are closed as soon as httpRequest returns, whatever
                // the response.
                sr.Close();
                mstRequest.Dispose();
                // A null response means the transport failed. strErrMessage is not displayed on
                // this path.
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    //通信は成功しているが、サーバー側で200で返していないケース
                    if (statusCode == System.Net.HttpStatusCode.BadRequest || statusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        // For 400 and 500 only the numeric status is shown, e.g. 認証に失敗しました。(400),
                        // and the body is not parsed.
                        System.Windows.Forms.MessageBox.Show("認証に失敗しました。(" + ((int)statusCode).ToString() + ")", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        // Any other non-OK status is read as a JSON error body whose message
                        // replaces the transport message when non-empty. A body that does not
                        // deserialize jumps to the catch and returns 102.
                        resData = (FGCResponseDataFGAuthV2)responseDcj.ReadObject(mstResponse);
                        if (resData.message.Length > 0) strErrMessage = resData.message;
                        mstResponse.Dispose();
                        System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    // Both rejection paths return 4, which keeps them apart from the 102 used for
                    // transport failures.
                    return 4;
                }

                resData = (FGCResponseDataFGAuthV2)responseDcj.ReadObject(mstResponse);
                // This token is what every later call sends as token=..., via fgcInfo.strToken.
                strToken = resData.token;

                mstResponse.Dispose();

                fgcInfo.strToken = strToken;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            // Handshake with a receiving process that is expected to hold the named mutex while it
            // waits. If WaitOne(0) acquires the mutex at once, nobody is waiting, so it is
            // released immediately and 103 is returned without writing the token.
            Mutex mutex = new Mutex(false, fgcInfo.strShmMutexName);
            if (mutex.WaitOne(0, false))
            {
                mutex.ReleaseMutex();
                System.Windows.Forms.MessageBox.Show("認証情報を受け渡す準備ができていません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 103;
            }
            // OpenExisting throws when no mapping named strShmName exists; this sits outside the
            // try, so the exception reaches the caller. The token is written as text from offset 0
            // of the view in StreamWriter's default UTF-8, with no length prefix or terminator.
            using (MemoryMappedViewStream mms = MemoryMappedFile.OpenExisting(fgcInfo.strShmName).CreateViewStream())
            {
                using (StreamWriter sw = new StreamWriter(mms))
                {
                    sw.Write(strToken);
                }
            }

            return 0;
        }

        /// <summary>
        /// 日時の取得
        /// </summary>
        /// <returns></returns>
        public DateTime FGCApiGetTime()
        {
            // DateTime.MinValue is the failure value, returned when offline, on a null response,
            // on a non-OK status or on any exception. Callers detect failure by comparing against
            // new DateTime().
            DateTime dtServerTime = new DateTime();

            if (IsOnLine() == false) return dtServerTime;
            try
            {
                DataContractJsonSerializer responseDcj = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetTimeV2));
                FGCResponseDataFGGetTimeV2 resData = new FGCResponseDataFGGetTimeV2();

                //----------------
                //本処理
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                string strParam = "";
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fggettime", strParam, 0, 0, ref statusCode, ref strErrMessage, null, "", null);
                if (mstResponse == null)
                {
                    return dtServerTime;
                }

                //----------------
                //レスポンスデータ
                //----------------
                resData = (FGCResponseDataFGGetTimeV2)responseDcj.ReadObject(mstResponse);
                // The body is deserialized before the status check so an error response's message
                // can be shown. A body that is not valid JSON ends in the catch.
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    if (resData.message.Length > 0) strErrMessage = resData.message;
                    mstResponse.Dispose();
                    System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return dtServerTime;
                }

                // detailtime must carry milliseconds after a colon to match HH:mm:ss:fff, e.g.
                // 09:15:30:250. Any other shape throws FormatException, which is caught and
                // returns MinValue. No time zone conversion happens here, unlike in
                // FGCApiGetTimeAndCompare.
                dtServerTime = DateTime.ParseExact(resData.day + " " + resData.detailtime, "yyyy/MM/dd HH:mm:ss:fff", null);

                mstResponse.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return dtServerTime;
            }

            return dtServerTime;
        }

        /// <summary>
        /// ユーザー端末の日時がサーバーの日時とずれていないか確認
        /// ずれている場合は続行するかのアラート表示
        /// </summary>
        /// <param name="bContinue">trueは「時刻が正しくありません、こんごもアプリ使用しますか」表示</param>
        /// <returns></returns>
        public int FGCApiGetTimeAndCompare(bool bContinue = false)
        {
            // Being offline counts as success (0), so the clock check is skipped rather than
            // blocking the caller. Other results are 102 for failure, 2 for server status 1–3, and
            // 105 when the user declines to continue.
            if (IsOnLine() == false) return 0;
            try
            {
                DataContractJsonSerializer responseDcj = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetTimeV2));
                FGCResponseDataFGGetTimeV2 resData = new FGCResponseDataFGGetTimeV2();

                //----------------
                //本処理
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                string strParam = "";
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fggettime", strParam, 0, 0, ref statusCode, ref strErrMessage, null, "", null);
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                resData = (FGCResponseDataFGGetTimeV2)responseDcj.ReadObject(mstResponse);
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    if (resData.message.Length > 0) strErrMessage = resData.message;
                    mstResponse.Dispose();
                    System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    // Server status 1–3 is grouped as return code 2, here and in the upload and
                    // lock methods, separating it from the generic failure 102.
                    if (resData.status == 1 ||
                        resData.status == 2 ||
                        resData.status == 3)
                    {
                        return 2;
                    }

                    return 102;
                }
                else
                {

                    //ユーザーローカルから見たサーバーが「Tokyo Standard Time」の世界時刻を変換してみる
                    DateTime dtServer = TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(resData.day + " " + resData.time), TimeZoneInfo.FindSystemTimeZoneById("Tokyo Standard Time"));
                    DateTime dtUser = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);

                    // Both differences are computed because only one of them is positive. With the
                    // user clock 90 s ahead, spServer is +90 s and spUser is −90 s, so the
                    // spServer test catches it; a clock 90 s behind flips the signs. The combined
                    // check is therefore |drift| >= TIMESPAN seconds.
                    TimeSpan spServer = dtUser - dtServer;
                    TimeSpan spUser = dtServer - dtUser;

                    //どちらかでも許容範囲以上の時刻のずれがあった場合はダイアログ表示
                    if (spServer.TotalSeconds >= FGCProductInfoUtilV2.TIMESPAN || spUser.TotalSeconds >= FGCProductInfoUtilV2.TIMESPAN)
                    {
                        // The registry flag is set as soon as drift is found, before the user
                        // answers and whichever dialog follows.
                        FGCProductInfoUtilV2.SetRegValueInt("Environment", "FgcDisplayedAlert", 1);
                        // When bContinue is true the user is only informed and the method goes on
                        // to return 0. When it is false a Yes/No dialog is shown, and No aborts
                        // with 105.
                        if (bContinue)
                        {
                            System.Windows.Forms.MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n時刻が正しくないままお使いいただくと、表示内容に不整合が起きる\r\n可能性があります。\r\nお使いのパソコンの時刻を合わせてください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            DialogResult result2 = System.Windows.Forms.MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n時刻が正しくないままお使いいただくと、表示内容に不整合が起きる可能性が\r\nあります。\r\n続行しますか？", "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            if (DialogResult.No == result2)
                            {
                                return 105;
                            }
                        }
                    }
                }

                mstResponse.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        /// <summary>
        /// ファイル一覧のダウンロード
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int FGCApiDownloadFileList(ref FGCParamInfo fgcInfo)
        {
            //オンラインか確認
            if (IsOnLine() == false) return 106;
            try
            {

                //----------------
                //リクエストデータ
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                System.Text.Encoding enUTF8 = System.Text.Encoding.GetEncoding("UTF-8");
                string strParam = "";
                // default(DateTime) marks that no earlier sync exists, so syncday and synctime are
                // omitted. Otherwise the sync time is split across two fields: 13:05:07.042 gives
                // synctime=130507042, with syncday as yyyyMMdd. Only the file name is URL-encoded;
                // the token and list type are inserted as they are.
                if (fgcInfo.dtSyncTime == new DateTime()) strParam = "token=" + fgcInfo.strToken + "&listtype=" + fgcInfo.strFileType + "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8);
                else strParam = "token=" + fgcInfo.strToken + "&listtype=" + fgcInfo.strFileType + "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8) + "&syncday=" + fgcInfo.dtSyncTime.ToString("yyyyMMdd") + "&synctime=" + fgcInfo.dtSyncTime.ToString("HHmmssfff");

                //----------------
                //本処理
                //----------------
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgdownloadfilelist", strParam, 0, 0, ref statusCode, ref strErrMessage, null, "", null);
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    mstResponse.Dispose();
                    System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // A 401 becomes 2 so callers can tell an authorization failure from other
                    // errors. The message from httpRequest is shown first, even when it is empty.
                    if (statusCode == HttpStatusCode.Unauthorized) return 2;
                    return 102;
                }
                // An empty body returns 0 without touching the local file, so any existing copy is
                // kept unchanged.
                if (mstResponse.Length == 0)
                {
                    mstResponse.Dispose();
                    return 0;
                }

                byte[] file = mstResponse.ToArray();
                // FileMode.Create overwrites an existing file of that name. strDirectory must
                // already exist, or the exception ends in the catch with 102.
                FileStream output = new FileStream(fgcInfo.strDirectory + @"\" + fgcInfo.strFileName, FileMode.Create, FileAccess.ReadWrite);
                output.Write(file, 0, file.Length);
                output.Close();

                mstResponse.Dispose();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        /// <summary>
        /// ダウンロード(ﾊﾞｲﾅﾘﾌｧｲﾙ)       (新仕様)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int FGCApiDownloadBinaryFile2(ref FGCParamInfo fgcInfo)
        {
            //オンラインか確認
            if (IsOnLine(false) == false) return 106;
            try
            {
                DataContractJsonSerializer requestDcj = new DataContractJsonSerializer(typeof(FGCRequestDataFGDownloadBinaryFileV2));
                FGCRequestDataFGDownloadBinaryFileV2 reqData = new FGCRequestDataFGDownloadBinaryFileV2();

                //----------------
                //リクエストデータ
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                System.Text.Encoding enUTF8 = System.Text.Encoding.GetEncoding("UTF-8");

                // The token, type and name are sent twice: in this JSON body and again in the
                // query string built below.
                reqData.filename = fgcInfo.strFileName;
                reqData.filetype = fgcInfo.strFileType;
                reqData.token = fgcInfo.strToken;

                //----------------
                //本処理
                //----------------
                MemoryStream mstRequest = new MemoryStream();
                requestDcj.WriteObject(mstRequest, reqData);
                mstRequest.Position = 0;
                StreamReader sr = new StreamReader(mstRequest);
                string strParam = "token=" + fgcInfo.strToken + "&filetype=" + fgcInfo.strFileType + "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8);
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgdownloadbinaryfile", strParam, 1, 0, ref statusCode, ref strErrMessage, sr, "", null);
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    mstResponse.Dispose();
                    // A message box appears only when an error message is non-empty. The
                    // Unauthorized check sits inside that branch, so a 401 with no message returns
                    // 102 rather than 2.
                    if (strErrMessage != "")
                    {
                        System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        if (statusCode == HttpStatusCode.Unauthorized) return 2;
                    }
                    return 102;
                }
                if (mstResponse.Length == 0)
                {
                    mstResponse.Dispose();
                    return 0;
                }

                FileStream output = new FileStream(fgcInfo.strDirectory + @"\" + fgcInfo.strFileName, FileMode.Create, FileAccess.ReadWrite);
                // Each ToArray call returns a full copy of the body, and both copies have the same
                // length, so the whole body is written.
                output.Write(mstResponse.ToArray(), 0, mstResponse.ToArray().Length);
                output.Close();

                mstResponse.Dispose();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            // Logged only after a file has been written; the empty-body and error paths return
            // before reaching this line.
            FGCLogUtil.WriteLog("Process:", "ADF End");
            return 0;
        }

        /// <summary>
        /// ダウンロード(ﾊﾞｲﾅﾘﾌｧｲﾙ)       (旧関数)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int FGCApiDownloadBinaryFile(ref FGCParamInfo fgcInfo, bool bAsync = false)
        {
            //オンラインか確認
            if (IsOnLine(false) == false) return 106;
            // When bAsync is true, every error text goes into fgcInfo.strResMessage instead of a
            // message box, and the caller reads it afterward. The return codes are the same either
            // way.
            try
            {

                //----------------
                //リクエストデータ
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                System.Text.Encoding enUTF8 = System.Text.Encoding.GetEncoding("UTF-8");

                //----------------
                //本処理
                //----------------
                string strParam = "token=" + fgcInfo.strToken + "&filetype=" + fgcInfo.strFileType + "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8);
                // Unlike FGCApiDownloadBinaryFile2, this call sends no JSON body, only the query
                // string.
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgdownloadbinaryfile", strParam, 0, 0, ref statusCode, ref strErrMessage, null, "", null);
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    mstResponse.Dispose();
                    if (strErrMessage != "")
                    {
                        if (bAsync) fgcInfo.strResMessage = strErrMessage;
                        else System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // As in the newer variant, 2 is returned only when the 401 also came with
                        // a non-empty message.
                        if (statusCode == HttpStatusCode.Unauthorized) return 2;
                    }
                    return 102;
                }
                if (mstResponse.Length == 0)
                {
                    mstResponse.Dispose();
                    return 0;
                }

                byte[] file = mstResponse.ToArray();
                FileStream output = new FileStream(fgcInfo.strDirectory + @"\" + fgcInfo.strFileName, FileMode.Create, FileAccess.ReadWrite);
                output.Write(file, 0, file.Length);
                output.Close();

                mstResponse.Dispose();

            }
            catch (Exception ex)
            {
                if (bAsync) fgcInfo.strResMessage = ex.Message;
                else System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        /// <summary>
        /// ダウンロード(ストアファイル)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int FGCApiDownloadStoreFile(ref FGCParamInfo fgcInfo)
        {
            //オンラインか確認
            if (IsOnLine(false) == false) return 106;
            try
            {

                //----------------
                //リクエストデータ
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                System.Text.Encoding enUTF8 = System.Text.Encoding.GetEncoding("UTF-8");

                // The file is identified by store id instead of a token, so no sign-in token is
                // sent for this download. nStoreId is inserted as its ToString text.
                string strParam = "storeid=" + fgcInfo.nStoreId +
                                    "&filetype=" + fgcInfo.strFileType +
                                    "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8);

                //----------------
                //本処理
                //----------------
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgdownloadstorefile", strParam, 0, 0, ref statusCode, ref strErrMessage, null, "", null);
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    mstResponse.Dispose();
                    System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // A 401 maps to 2 here as well, after the message box.
                    if (statusCode == HttpStatusCode.Unauthorized) return 2;
                    return 102;
                }
                if (mstResponse.Length == 0)
                {
                    mstResponse.Dispose();
                    return 0;
                }

                // As in the other downloads, the whole body is written over
                // strDirectory\strFileName.
                byte[] file = mstResponse.ToArray();
                FileStream output = new FileStream(fgcInfo.strDirectory + @"\" + fgcInfo.strFileName, FileMode.Create, FileAccess.ReadWrite);
                output.Write(file, 0, file.Length);
                output.Close();

                mstResponse.Dispose();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        /// <summary>
        /// アップロード(ﾌｧｲﾙ一覧)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int FGCApiUpdateFileList(ref FGCParamInfo fgcInfo)
        {
            //オンラインか確認
            if (IsOnLine() == false) return 106;
            try
            {
                DataContractJsonSerializer responseDcj = new DataContractJsonSerializer(typeof(FGCResponseDataFGUpdateFileListV2));
                FGCResponseDataFGUpdateFileListV2 resData = new FGCResponseDataFGUpdateFileListV2();

                //アップロード処理
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                System.Text.Encoding enUTF8 = System.Text.Encoding.GetEncoding("UTF-8");
                string strParam = "";
                // Follows the same sync-time rule as the list download, but places the token last
                // in the parameter order.
                if (fgcInfo.dtSyncTime == new DateTime()) strParam = "listtype=" + fgcInfo.strFileType + "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8) + "&token=" + fgcInfo.strToken;
                else strParam = "listtype=" + fgcInfo.strFileType + "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8) + "&syncday=" + fgcInfo.dtSyncTime.ToString("yyyyMMdd") + "&synctime=" + fgcInfo.dtSyncTime.ToString("HHmmssfff") + "&token=" + fgcInfo.strToken;

                // The file at strFilePath is passed to httpRequest as the upload content. The
                // returned body is parsed only when the status is not OK.
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgupdatefilelist", strParam, 1, 2, ref statusCode, ref strErrMessage, null, fgcInfo.strFilePath, null);
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    // A non-JSON error body throws into the catch and returns 102, skipping the
                    // status mapping below.
                    resData = (FGCResponseDataFGUpdateFileListV2)responseDcj.ReadObject(mstResponse);
                    if (resData.message.Length > 0) strErrMessage = resData.message;
                    mstResponse.Dispose();
                    System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    if (resData.status == 1 ||
                        resData.status == 2 ||
                        resData.status == 3
                        )
                    {
                        return 2;
                    }
                    return 102;
                }
                // On success the response body is discarded, and nothing is copied back into
                // fgcInfo.
                mstResponse.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        /// <summary>
        /// アップロード(ﾊﾞｲﾅﾘﾌｧｲﾙ)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private int FGCApiUploadBinaryFile(ref FGCParamInfo fgcInfo)
        {
            //オンラインか確認
            if (IsOnLine(false) == false) return 106;
            try
            {
                DataContractJsonSerializer responseDcj = new DataContractJsonSerializer(typeof(FGCResponseDataFGUploadBinaryFileV2));
                FGCResponseDataFGUploadBinaryFileV2 resData = new FGCResponseDataFGUploadBinaryFileV2();

                //アップロード処理
                System.Text.Encoding enUTF8 = System.Text.Encoding.GetEncoding("UTF-8");
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                // Only the file name is URL-encoded.
                string strParam = "filetype=" + fgcInfo.strFileType + "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enUTF8) +
                                  "&token=" + fgcInfo.strToken;

                // Differs from the FGCApiUpdateFileList call only in the endpoint, the last
                // numeric argument (1 here, 2 there) and the parameter name filetype instead of
                // listtype.
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fguploadbinaryfile", strParam, 1, 1, ref statusCode, ref strErrMessage, null, fgcInfo.strFilePath, null);
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    // The error JSON supplies both the message to display and the status used for
                    // the 2/102 choice.
                    resData = (FGCResponseDataFGUploadBinaryFileV2)responseDcj.ReadObject(mstResponse);
                    if (resData.message.Length > 0) strErrMessage = resData.message;
                    mstResponse.Dispose();
                    System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    if (resData.status == 1 ||
                        resData.status == 2 ||
                        resData.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }
                mstResponse.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        /// <summary>
        /// ロックの取得／解除
        /// </summary>
        /// <param name="info"></param>
        /// <param name="strFileType"></param>
        /// <returns></returns>
        private int FGCApiLockFile(ref FGCParamInfo fgcInfo, string strFileType)
        {
            //オンラインか確認
            if (IsOnLine() == false) return 106;
            // The file type comes from the strFileType argument, not fgcInfo.strFileType, so one
            // FGCParamInfo can be used to lock different types.
            try
            {
                DataContractJsonSerializer requestDcj = new DataContractJsonSerializer(typeof(FGCRequestDataFGLockFileV2));
                DataContractJsonSerializer responseDcj = new DataContractJsonSerializer(typeof(FGCResponseDataFGLockFileV2));
                FGCRequestDataFGLockFileV2 reqData = new FGCRequestDataFGLockFileV2();
                FGCResponseDataFGLockFileV2 resData = new FGCResponseDataFGLockFileV2();

                //----------------
                //リクエストデータ
                //----------------
                HttpStatusCode statusCode = new HttpStatusCode();
                string strErrMessage = "";
                System.Text.Encoding enUTF8 = System.Text.Encoding.GetEncoding("UTF-8");


                reqData.token = fgcInfo.strToken;
                reqData.filetype = strFileType;
                reqData.filename = fgcInfo.strFileName;
                // The requested lock moment is sent as text to millisecond precision, e.g.
                // locktime 10:00:00:123. The reply is compared against this value.
                reqData.lockday = fgcInfo.fgcLckVal.dtLockReqTime.ToString("yyyy/MM/dd");
                reqData.locktime = fgcInfo.fgcLckVal.dtLockReqTime.ToString("HH:mm:ss:fff");

                //----------------
                //本処理
                //----------------
                MemoryStream mstRequest = new MemoryStream();
                requestDcj.WriteObject(mstRequest, reqData);
                mstRequest.Position = 0;
                StreamReader sr = new StreamReader(mstRequest);
                System.IO.MemoryStream mstResponse = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fglockfile", "", 1, 0, ref statusCode, ref strErrMessage, sr, "", null);
                sr.Close();
                mstRequest.Dispose();
                if (mstResponse == null)
                {
                    return 102;
                }

                //----------------
                //レスポンスデータ
                //----------------
                resData = (FGCResponseDataFGLockFileV2)responseDcj.ReadObject(mstResponse);
                // The body was parsed before this status check, so a non-JSON error reply goes to
                // the catch instead of showing the server message.
                if (FGCHttpUtil.IsRequestOK(statusCode) == false)
                {
                    if (resData.message.Length > 0) strErrMessage = resData.message;
                    mstResponse.Dispose();
                    System.Windows.Forms.MessageBox.Show(strErrMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    if (resData.status == 1 ||
                        resData.status == 2 ||
                        resData.status == 3
                        )
                    {
                        return 2;
                    }
                    return 102;
                }

                // The server returns the lock time it holds in the same yyyy/MM/dd HH:mm:ss:fff
                // shape. Any other shape throws FormatException and returns 102.
                string strDataTime = resData.lockedday + " " + resData.lockedtime;
                fgcInfo.fgcLckVal.dtLockResTime = DateTime.ParseExact(strDataTime, "yyyy/MM/dd HH:mm:ss:fff", null);
                // Copied exactly as received; this method does not check the value or its unit.
                fgcInfo.fgcLckVal.nTimeOut = resData.timeout;
                // Success means the server echoed this client's own request time: a request at
                // 10:00:00.123 answered with 10:00:00:123 gives true. Any other held time gives
                // false, yet the method still returns 0. CompareTo checks full ticks, so
                // dtLockReqTime must carry nothing finer than milliseconds for a match.
                if (fgcInfo.fgcLckVal.dtLockReqTime.CompareTo(fgcInfo.fgcLckVal.dtLockResTime) == 0) fgcInfo.fgcLckVal.bLockSuccess = true;
                else fgcInfo.fgcLckVal.bLockSuccess = false;

                mstResponse.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }
    }
}
