/*
 * Bridges a desktop host and a file-storage web service. Each public FGCApi method either calls
 * the service through FGCHttpUtil with DataContractJsonSerializer bodies, or, when the local flag
 * given to the constructor is set, imitates the same operation by copying files and scanning text
 * files under Documents\files. Every network call follows one pattern: serialize a request, GET or
 * POST it, parse the reply, treat a positive Status as failure and show its Message. Downloads
 * land in a per-instance temp folder that the constructor creates and the finalizer removes, and
 * zipped payloads are packed or unpacked with a secret built at construction plus one fetched per
 * file type. Later calls expect fgcInfo.strToken to hold the token that FGCApiAuth obtains and
 * writes to a named memory-mapped file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.Serialization.Json;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FgwCloud
{
    /// <summary>
    /// Each instance owns its own TEMPDIR and mode flags, so two instances never share downloaded
    /// files.
    /// </summary>
    public class FGCProcess
    {

        /// <summary>
        /// Base of the per-instance working folder. GetTempPath already ends with a separator, and
        /// the constructor appends four random characters and a backslash, giving a path such as
        /// &lt;temp&gt;\FgwCloudK3Z9\. Every TEMPDIR + name path and the finalizer rely on it
        /// pointing at that created folder.
        /// </summary>
        public string TEMPDIR = System.IO.Path.GetTempPath() + "FgwCloud";

        /// <summary>
        /// When true, almost every FGCApi method skips the web service and works on files below
        /// Documents\files instead; the Local* helpers also return success at once when it is
        /// false.
        /// </summary>
        private bool bLocal;    // ローカルモード
        private bool bDebug;    // デバッグモード

        /// <summary>
        /// Paired tables: element i of n1 and element i of n2 go together into FGCPhraseUtil.GetCh,
        /// and the eight results are joined in array order into p. The loop bound comes from n1, so
        /// n2 must be at least as long.
        /// </summary>
        private int[] n1 = new int[] { 9, 7, 1, 4, 1, 2, 4, 7 };
        private int[] n2 = new int[] { 2, 0, 2, 0, 1, 2, 1, 1 };

        /// <summary>
        /// Secret returned by GetPInfo1 and passed as the first secret to every zip pack and unpack
        /// call in this class; it is empty until the constructor loop has run.
        /// </summary>
        private string p = "";

        //コンストラクタ
        public FGCProcess(ref bool local, ref bool debug)
        {

            // The flags are copied by value out of the ref parameters, so the caller changing its
            // variables later has no effect on this instance.
            bLocal = local;
            bDebug = debug;

            // Random only makes the folder name distinct, not unpredictable; 4 picks from 36
            // symbols give 36^4 = 1,679,616 possible suffixes.
            Random ran = new Random();
            for (int i = 0; i < 4; i++)
            {
                // Next(36) returns 0 to 35, which indexes exactly the 36-character alphabet; each
                // pass appends one character.
                TEMPDIR = TEMPDIR + "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[ran.Next("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)].ToString();
            }
            // The trailing separator lets the rest of the class build paths as TEMPDIR + name
            // without adding one.
            TEMPDIR = TEMPDIR + "\\";
            // CreateDirectory does nothing when the folder already exists, so a suffix collision
            // reuses that folder instead of failing.
            System.IO.Directory.CreateDirectory(TEMPDIR);

            for (int i = 0; i < n1.Length; i++)
            {
                // The order matters because the secret is the plain concatenation of the GetCh
                // results in index order.
                p += FGCPhraseUtil.GetCh(n1[i], n2[i]);
            }

        }

        //デストラクタ
        ~FGCProcess()
        {
            // The recursive delete removes the folder with every archive, list and unpacked file
            // left in it. It runs when the garbage collector finalizes the instance, so files stay
            // on disk until then.
            System.IO.DirectoryInfo di = new DirectoryInfo(TEMPDIR);
            di.Delete(true);
        }

        /// <summary>
        /// FGC ユーザ認証
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <returns></returns>
        public int FGCApiAuth(FGCParamInfo fgcInfo)
        {
            // Set by whichever branch authenticates; it is the only value handed over through
            // shared memory at the end.
            string token = "";

            // The same dialog is shown again after a wrong password, so its strM and strP fields
            // are re-read on each retry. It is disposed on cancel and after a successful login.
            UserAuthDlg frmAuth = new UserAuthDlg();
            frmAuth.StartPosition = FormStartPosition.CenterScreen;

            // Any result other than OK, including closing the window, is treated as a cancel.
            if (DialogResult.OK != frmAuth.ShowDialog())
            {
                frmAuth.Dispose();
                return (int)FGCConstantUtil.RESULT.RESULT_CANCEL;
            }

            // Remote branch: posts the credentials and product data to the FGAuth endpoint and
            // keeps the returned token.
            if (!bLocal)
            {
                try
                {
                    // Both serializers are created once and reused on every pass of the retry loop
                    // below.
                    DataContractJsonSerializer reqJson = new DataContractJsonSerializer(typeof(FGCRequestDataFGAuth));
                    DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGAuth));
                    FGCRequestDataFGAuth req = new FGCRequestDataFGAuth();
                    FGCResponseDataFGAuth res = new FGCResponseDataFGAuth();

                    // A negative edition means the product information could not be read; the
                    // method stops before any request is sent.
                    int nEdition = FGCProductInfoUtil.GetEdition();
                    if (nEdition < 0)
                    {
                        MessageBox.Show("製品情報が正しくありません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return (int)FGCConstantUtil.RESULT.RESULT_ERROR_PRDUCT;
                    }

                    // Loops only to retry after a password error. Each pass copies the dialog
                    // fields again, so a corrected entry is what gets sent; every other outcome
                    // leaves through break or return.
                    while (true)
                    {
                        // The request is refilled on each pass, so the platform, version and
                        // edition are sent again with every retry.
                        req.Mail = frmAuth.strM;
                        req.Passeord = frmAuth.strP;
                        req.Platform = "Windows";
                        req.ProductVersion = FGCProductInfoUtil.GetVersion();
                        req.Edition = nEdition;

                        // WriteObject emits UTF-8 JSON into the buffer. Resetting Position to 0
                        // lets the StreamReader read the body from the start; without it the
                        // reader would see nothing.
                        MemoryStream reqStream = new MemoryStream();
                        reqJson.WriteObject(reqStream, req);
                        reqStream.Position = 0;
                        StreamReader streamReader = new StreamReader(reqStream);

                        // A null reply means the HTTP call itself failed. Both streams are closed
                        // on the failure path and again on the success path before the reply is
                        // parsed.
                        string returnString = FGCHttpUtil.httpPost("FGAuth", streamReader);
                        if (returnString == null)
                        {
                            streamReader.Close();
                            reqStream.Dispose();
                            return (int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR;
                        }
                        streamReader.Close();
                        reqStream.Dispose();

                        // The reply string is turned back into UTF-16 bytes. The JSON reader
                        // detects UTF-16 input, so ReadObject parses it without an explicit
                        // encoding.
                        MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                        res = (FGCResponseDataFGAuth)resJson.ReadObject(resStream);

                        // 認証トークンが取得できなかった場合
                        if (res.Status > 0)
                        {
                            // Status 0 or below counts as success. Any positive value is a service
                            // error code whose Message is shown to the user.
                            resStream.Dispose();
                            MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            // Only the password-error code opens the dialog again; every other
                            // code leaves the loop.
                            if ((int)FGCConstantUtil.RESULT.RESULT_ERROR_PASSWORD == res.Status)
                            {
                                // Cancel ends the retries with the cancel code. Any other dialog
                                // result continues the loop with the newly entered values.
                                if (DialogResult.Cancel == frmAuth.ShowDialog())
                                {
                                    frmAuth.Dispose();
                                    return (int)FGCConstantUtil.RESULT.RESULT_CANCEL;
                                }

                                continue;
                            }

                            // Other service codes are returned unchanged, so callers see them in
                            // the same numeric space as the RESULT values.
                            return res.Status;
                        }

                        // The token issued by the service; later calls send it as the Token
                        // parameter.
                        token = res.Token;
                        resStream.Dispose();

                        break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from serialization, the network or parsing is shown and mapped
                    // to the HTTP error code, so callers cannot tell these causes apart.
                    MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return (int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR;
                }
            }
            else
            {
                if ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS != LocalUserAuth(frmAuth.strM, frmAuth.strP))
                {
                    return (int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL;
                }
                // Local mode builds its own token from 32 cryptographically random bytes, one
                // character per byte.
                byte[] randomBytes = new byte[32];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(randomBytes);
                }
                for (int i = 0; i < 32; i++)
                {
                    // Each byte is reduced modulo 36 to pick a symbol. For example, byte 200 gives
                    // 200 % 36 = 20, which is 'K'.
                    token = token + "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[randomBytes[i] % "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length].ToString();
                }

                // token.txt is the local token store: LocalAuth finds a line by the token and
                // checks its age, and LocalGetUserDirectory reads the mail part. The auth folder
                // must already exist, because StreamWriter does not create directories.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\auth\\token.txt";
                // The line has the shape Mail:<mail>,Token:<token>,Time:<now>. The time is
                // formatted in the current culture, and LocalAuth parses it with DateTime.Parse in
                // the same culture.
                string value = "Mail:" + frmAuth.strM + ",Token:" + token + ",Time:" + System.DateTime.Now + "\r\n";
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
                // append: true keeps earlier tokens, so the file gains one line for every local
                // login.
                StreamWriter sw = new StreamWriter(path, true, enc);
                sw.Write(value);
                sw.Close();


            }

            // Reached only after a successful login in either mode.
            frmAuth.Dispose();

            // Acquiring the named mutex with a zero timeout succeeds only when no other process
            // owns it. That case is treated as the receiver not being ready to take the token.
            Mutex mutex = new Mutex(false, fgcInfo.strShmMutexName);
            if (mutex.WaitOne(0, false))
            {
                // The mutex is released at once so the check leaves no ownership behind, and the
                // method fails before touching shared memory.
                mutex.ReleaseMutex();
                MessageBox.Show("認証情報を受け渡す準備ができていません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return (int)FGCConstantUtil.RESULT.RESULT_ERROR_SHAREMEM;
            }

            // OpenExisting throws if no mapping with this name has been created. This call is
            // outside any try, so that exception reaches the caller.
            using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(fgcInfo.strShmName))
            {
                using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // The default StreamWriter encoding writes the token as UTF-8 without a
                    // byte-order mark, starting at offset 0 of the view. Disposing the writer
                    // flushes the text into the mapping.
                    writer.Write(token);
                }
            }

            // Success here means the token was both obtained and written to shared memory.
            return (int)FGCConstantUtil.RESULT.RESULT_SUCCESS;
        }

        /// <summary>
        /// Compares the PC clock with the server clock and warns when they differ by
        /// FGCProductInfoUtil.TIMESPAN seconds or more in either direction. With bContinue the
        /// warning offers only OK and the method then goes on; otherwise a Yes/No question is shown
        /// and No returns the cancel code. A non-success result comes only from a service error, an
        /// exception, or that No answer.
        /// </summary>
        public int FGCApiGetTime( bool bContinue = false)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetTime));
                FGCResponseDataFGGetTime res = new FGCResponseDataFGGetTime();
 
                // A plain GET with no query parameters; no token is needed to read the server
                // time.
                string returnString = FGCHttpUtil.httpGet("FGGetTime", "", false);
                if (returnString == null)
                {
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                // The reply is decoded the same way as in the other calls: the string is
                // re-encoded to UTF-16 bytes and then parsed as JSON.
                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGGetTime)resJson.ReadObject(resStream);

                // サーバー時刻が取得できなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                // day and Time are joined with a space and parsed in the current culture, so
                // together they must form a date-time that culture accepts. A string without an
                // offset yields Kind Unspecified.
                DateTime srvDateTime = DateTime.Parse(res.day + " " + res.Time);
                DateTime myDateTime = System.DateTime.Now;
                
                // The server value is read as Tokyo Standard Time and the local value in the
                // machine's zone, so both sides are compared in UTC whatever zone the PC uses. The
                // explicit-zone overload needs an Unspecified kind, which the parse above
                // produces.
                DateTime srvDateTimeUTC = TimeZoneInfo.ConvertTimeToUtc(srvDateTime, TimeZoneInfo.FindSystemTimeZoneById("Tokyo Standard Time"));
                DateTime myDateTimeUTC = TimeZoneInfo.ConvertTimeToUtc(myDateTime);

                // Both differences are computed so that a PC clock running ahead or behind is
                // caught. For a limit of 300 seconds, a PC 6 minutes fast gives timespan = 360 and
                // triggers the warning, while a PC 4 minutes slow gives timespanF = 240 and does
                // not.
                TimeSpan timespan = myDateTimeUTC - srvDateTimeUTC;
                TimeSpan timespanF = srvDateTimeUTC - myDateTimeUTC;

                // The comparison is >=, so a difference exactly equal to the limit already counts
                // as wrong.
                if ((timespan.TotalSeconds >= FGCProductInfoUtil.TIMESPAN) || (timespanF.TotalSeconds >= FGCProductInfoUtil.TIMESPAN))
                {
                    // The registry flag is set before any message is shown, so it is recorded even
                    // when the user then chooses No.
                    FGCProductInfoUtil.SetRegValueInt("Environment", "FgcDisplayedAlert", 1);

                    // The bContinue variant shows an OK-only warning and always proceeds to
                    // success.
                    if (bContinue)
                    {
                        MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n時刻が正しくないままお使いいただくと、表示内容に不整合が起きる\r\n可能性があります。\r\nお使いのパソコンの時刻を合わせてください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        DialogResult ret = MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n時刻が正しくないままお使いいただくと、表示内容に不整合が起きる可能性が\r\nあります。\r\n続行しますか？", "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        // No aborts with the cancel code; Yes falls through to success like a
                        // correct clock.
                        if (DialogResult.No == ret)
                        {
                            return (int)FGCConstantUtil.RESULT.RESULT_CANCEL;
                        }
                    }
                }

                // Reached on a matching clock and after either warning that lets the call proceed.
                resStream.Dispose();

            }
            catch (Exception e)
            {
                // Any exception, including a parse failure of the server time or an unknown zone
                // id, is reported as an HTTP error.
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// ダウンロードファイルリストを取得
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strListType">リスト種類</param>
        private int FGCApiDownloadFileList(FGCParamInfo fgcInfo, string strListType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {
                // Downloads one server-side list file, whose type is chosen by strListType, and
                // saves it as fgcInfo.strDirectory\strFileName.
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGDownloadFileList));
                FGCResponseDataFGDownloadFileList res = new FGCResponseDataFGDownloadFileList();

                // Token and list type are sent as query parameters, with their values concatenated
                // exactly as given.
                string Param = "Token=" + fgcInfo.strToken + "&ListType=" + strListType;
                string returnString = FGCHttpUtil.httpGet("FGDownloadFileList", Param, false);
                if (returnString == null)
                {
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                // Same UTF-16 decoding as every other reply in this class.
                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGDownloadFileList)resJson.ReadObject(resStream);

                // ダウンロードファイルリストが取得できなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                // FileList carries the whole list file as Base64. Invalid Base64 throws
                // FormatException, which the catch reports as an HTTP error.
                byte[] bin = Convert.FromBase64String(res.FileList);
                // FileMode.Create overwrites an existing file of the same name. The directory must
                // already exist.
                System.IO.FileStream saveFile = new System.IO.FileStream(fgcInfo.strDirectory + "\\" + fgcInfo.strFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                saveFile.Write(bin, 0, bin.Length);
                saveFile.Close();

                resStream.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// ファイルをダウンロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strFileType">ファイル種類</param>
        private int FGCApiDownloadFile(FGCParamInfo fgcInfo, string strFileType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {
                // Only the Address type turns on logging. The same flag is passed to httpGet, and
                // CompareTo returning 0 means the two strings compare as equal.
                bool bLog = false;
                if (0 == ("Address").CompareTo(strFileType))
                {
                    FGCLogUtil.WriteLog("Process:", "ADF Start");
                    bLog = true;
                }

                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGDownloadFile));
                FGCResponseDataFGDownloadFile res = new FGCResponseDataFGDownloadFile();

                // FileName is sent as the caller gives it: a base name plus .zip for the main
                // downloads, or a thumbnail or bundle name for the thumbnail calls.
                string Param = "Token=" + fgcInfo.strToken + "&FileType=" + strFileType + "&FileName=" + fgcInfo.strFileName;
                if (0 == ("Address").CompareTo(strFileType))
                {
                    // The token is masked by replacing its text with ***. An empty token makes
                    // Replace throw ArgumentException, which the catch turns into the HTTP error
                    // code.
                    FGCLogUtil.WriteLog("ReqParam:", Param.Replace(fgcInfo.strToken, "***"));
                }
                // bLog is true only for Address downloads, matching the local logging above.
                string returnString = FGCHttpUtil.httpGet("FGDownloadFile", Param, bLog);
                if (returnString == null)
                {
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGDownloadFile)resJson.ReadObject(resStream);

                // ファイルが取得できなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                // The payload is Base64 in FileData and is decoded completely before the target
                // file is created.
                byte[] bin = Convert.FromBase64String(res.FileData);
                System.IO.FileStream saveFile = new System.IO.FileStream(fgcInfo.strDirectory + "\\" + fgcInfo.strFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                // saveFile.Name is the full path of the opened file. It is used for the log lines
                // and for the existence and MD5 check after closing.
                string tgFile = saveFile.Name;
                if (0 == ("Address").CompareTo(strFileType))
                {
                    FGCLogUtil.WriteLog("ResTargetFile:", tgFile);
                    FGCLogUtil.WriteLog("ResDataLength(b64):", res.FileData.Length.ToString());
                    FGCLogUtil.WriteLog("ResDataLength:", bin.Length.ToString());
                }
                // The file is written in one call and closed before the checksum, so the MD5
                // covers all of its content.
                saveFile.Write(bin, 0, bin.Length);
                saveFile.Close();

                resStream.Dispose();

                // For Address downloads, the saved file's existence and MD5 are logged so a later
                // unpack failure can be traced back to the bytes received.
                if (0 == ("Address").CompareTo(strFileType))
                {
                    //チェックサム
                    if (System.IO.File.Exists(tgFile))
                    {
                        FGCLogUtil.WriteLog("Exists(ResTargetFile):", "true");
                        // FGCLogUtil.WriteMD5 receives the path of the file that was just written.
                        FGCLogUtil.WriteMD5("MD5(ResTargetFile):", tgFile);
                    }
                    else
                    {
                        FGCLogUtil.WriteLog("Exists(ResTargetFile):", "false");
                        FGCLogUtil.WriteLog("MD5(ResTargetFile):", "none");
                    }
                    FGCLogUtil.WriteLog("Process:", "ADF End");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// ストアファイルをダウンロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strFileType">ファイル種類</param>
        private int FGCApiDownloadStoreFile(FGCParamInfo fgcInfo, string strFileType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {
                // Unlike the other downloads, no token is sent: the store request carries only the
                // file type and the file name.
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGDownloadStoreFile));
                FGCResponseDataFGDownloadStoreFile res = new FGCResponseDataFGDownloadStoreFile();

                // fgcInfo.strFileName is both the requested name and the saved name, so the file
                // keeps the server-side name locally.
                string Param = "FileType=" + strFileType + "&FileName=" + fgcInfo.strFileName;
                string returnString = FGCHttpUtil.httpGet("FGDownloadStoreFile", Param, false);
                if (returnString == null)
                {
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGDownloadStoreFile)resJson.ReadObject(resStream);

                // ストアファイルが取得できなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                // The Base64 handling is the same as in FGCApiDownloadFile, including overwriting
                // an existing file.
                byte[] bin = Convert.FromBase64String(res.FileData);
                System.IO.FileStream saveFile = new System.IO.FileStream(fgcInfo.strDirectory + "\\" + fgcInfo.strFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                saveFile.Write(bin, 0, bin.Length);
                saveFile.Close();

                resStream.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// ファイルリストを更新
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strListType">リスト種類</param>
        private int FGCApiUpdateFileList(FGCParamInfo fgcInfo, string strListType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {
                // Sends a local list file to the service as the list of the type given by
                // strListType.
                DataContractJsonSerializer reqJson = new DataContractJsonSerializer(typeof(FGCRequestDataFGUpdateFileList));
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGUpdateFileList));
                FGCRequestDataFGUpdateFileList req = new FGCRequestDataFGUpdateFileList();
                FGCResponseDataFGUpdateFileList res = new FGCResponseDataFGUpdateFileList();

                // The token, the list type and the encoded file travel together in one JSON body,
                // so the whole file is held in memory as a string.
                req.Token = fgcInfo.strToken;
                req.ListType = strListType;
                // The file to send is read from fgcInfo.strFilePath, not from strDirectory plus
                // strFileName as the downloads use.
                req.FileList = FGCToBase64Util.FileEncode(fgcInfo.strFilePath);

                MemoryStream reqStream = new MemoryStream();
                reqJson.WriteObject(reqStream, req);
                // Without this rewind, the reader would start at the end of the serialized body
                // and send nothing.
                reqStream.Position = 0;
                StreamReader streamReader = new StreamReader(reqStream);

                // A POST is used because the body can be large. The null and Status checks below
                // work as in the other calls.
                string returnString = FGCHttpUtil.httpPost("FGUpdateFileList", streamReader);
                if (returnString == null)
                {
                    streamReader.Close();
                    reqStream.Dispose();
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                streamReader.Close();
                reqStream.Dispose();

                // Only the Status and Message of the reply are used; nothing else is read from it.
                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGUpdateFileList)resJson.ReadObject(resStream);

                // ファイルリストが更新できなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                resStream.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// ファイルをアップロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strFileType">ファイル種類</param>
        private int FGCApiUploadFile(FGCParamInfo fgcInfo, string strFileType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {

                // Uploads one file of the type given by strFileType under the name
                // fgcInfo.strFileName. The content is read from fgcInfo.strFilePath.
                DataContractJsonSerializer reqJson = new DataContractJsonSerializer(typeof(FGCRequestDataFGUploadFile));
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGUploadFile));
                FGCRequestDataFGUploadFile req = new FGCRequestDataFGUploadFile();
                FGCResponseDataFGUploadFile res = new FGCResponseDataFGUploadFile();

                // For Address uploads the caller has already replaced strFilePath and strFileName
                // with the encrypted zip created in TEMPDIR.
                req.Token = fgcInfo.strToken;
                req.FileType = strFileType;
                req.FileName = fgcInfo.strFileName;
                // The encoded content goes into FileData, the same field name that downloads
                // decode from.
                req.FileData = FGCToBase64Util.FileEncode(fgcInfo.strFilePath);

                MemoryStream reqStream = new MemoryStream();
                reqJson.WriteObject(reqStream, req);
                reqStream.Position = 0;
                StreamReader streamReader = new StreamReader(reqStream);

                string returnString = FGCHttpUtil.httpPost("FGUploadFile",streamReader);
                if (returnString == null)
                {
                    streamReader.Close();
                    reqStream.Dispose();
                    return((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                streamReader.Close();
                reqStream.Dispose();

                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGUploadFile)resJson.ReadObject(resStream);

                // ファイルがアップロードできなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                resStream.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// ファイルをロック
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strFileType">ファイル種類</param>
        private int FGCApiLockFile(FGCParamInfo fgcInfo, string strFileType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {

                // Asks the service to lock one file by type and name for the current token. Only
                // the Status of the reply matters.
                DataContractJsonSerializer reqJson = new DataContractJsonSerializer(typeof(FGCRequestDataFGLockFile));
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGLockFile));
                FGCRequestDataFGLockFile req = new FGCRequestDataFGLockFile();
                FGCResponseDataFGLockFile res = new FGCResponseDataFGLockFile();

                // The lock request carries no content, only the token, the type and the name.
                req.Token = fgcInfo.strToken;
                req.FileType = strFileType;
                req.FileName = fgcInfo.strFileName;

                MemoryStream reqStream = new MemoryStream();
                reqJson.WriteObject(reqStream, req);
                reqStream.Position = 0;
                StreamReader streamReader = new StreamReader(reqStream);

                // A positive Status, for example when the file is locked by someone else, is shown
                // as a warning and returned to the caller.
                string returnString = FGCHttpUtil.httpPost("FGLockFile", streamReader);
                if (returnString == null)
                {
                    streamReader.Close();
                    reqStream.Dispose();
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                streamReader.Close();
                reqStream.Dispose();

                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGLockFile)resJson.ReadObject(resStream);

                // ファイルがロックできなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                resStream.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// ファイルをアンロック
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strFileType">ファイル種類</param>
        private int FGCApiUnLockFile(FGCParamInfo fgcInfo, string strFileType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {

                // The unlock request uses the same fields as the lock request.
                DataContractJsonSerializer reqJson = new DataContractJsonSerializer(typeof(FGCRequestDataFGUnLockFile));
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGUnLockFile));
                FGCRequestDataFGUnLockFile req = new FGCRequestDataFGUnLockFile();
                FGCResponseDataFGUnLockFile res = new FGCResponseDataFGUnLockFile();

                req.Token = fgcInfo.strToken;
                req.FileType = strFileType;
                req.FileName = fgcInfo.strFileName;

                MemoryStream reqStream = new MemoryStream();
                reqJson.WriteObject(reqStream, req);
                reqStream.Position = 0;
                StreamReader streamReader = new StreamReader(reqStream);

                // An unlock failure is reported in the same way as a lock failure: the message is
                // shown and the code returned.
                string returnString = FGCHttpUtil.httpPost("FGUnLockFile", streamReader);
                if (returnString == null)
                {
                    streamReader.Close();
                    reqStream.Dispose();
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                streamReader.Close();
                reqStream.Dispose();

                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGUnLockFile)resJson.ReadObject(resStream);

                // ファイルがアンロックできなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                resStream.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// ファイルを削除
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        /// <param name="strFileType">ファイル種類</param>
        private int FGCApiDeleteFile(FGCParamInfo fgcInfo, string strFileType)
        {
            /**************************************
             * JSON化する
             **************************************/
            try
            {

                // The delete request uses the same three fields as lock and unlock.
                DataContractJsonSerializer reqJson = new DataContractJsonSerializer(typeof(FGCRequestDataFGDeleteFile));
                DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGDeleteFile));
                FGCRequestDataFGDeleteFile req = new FGCRequestDataFGDeleteFile();
                FGCResponseDataFGDeleteFile res = new FGCResponseDataFGDeleteFile();

                req.Token = fgcInfo.strToken;
                req.FileType = strFileType;
                req.FileName = fgcInfo.strFileName;

                MemoryStream reqStream = new MemoryStream();
                reqJson.WriteObject(reqStream, req);
                reqStream.Position = 0;
                StreamReader streamReader = new StreamReader(reqStream);

                // The deletion happens on the server; no local file is removed here.
                string returnString = FGCHttpUtil.httpPost("FGDeleteFile", streamReader);
                if (returnString == null)
                {
                    streamReader.Close();
                    reqStream.Dispose();
                    return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
                }
                streamReader.Close();
                reqStream.Dispose();

                MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
                res = (FGCResponseDataFGDeleteFile)resJson.ReadObject(resStream);

                // ファイルが削除できなかった場合
                if (res.Status > 0)
                {
                    resStream.Dispose();
                    MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return res.Status;
                }

                resStream.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ((int)FGCConstantUtil.RESULT.RESULT_HTTP_ERROR);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// パスワード3を取得
        /// </summary>
        /// <param name="strType">ファイル種類</param>
        /// <param name="strToken">トークン</param>
        /// <returns>パスワード3（取得できなかった場合はnull）</returns>
        public string GetPInfo3(string strType, string strToken)
        {
            // Address requests log the start and end of the secret retrieval, but never the secret
            // itself.
            if (0 == ("Address").CompareTo(strType))
            {
                FGCLogUtil.WriteLog("Process:", "GPI3 Start");
            }
            // There is no try block here, so network or parse exceptions go straight to the
            // caller, which in this class is always a zip pack or unpack call.
            DataContractJsonSerializer resJson = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetZipPasswordFromToken));
            FGCResponseDataFGGetZipPasswordFromToken res = new FGCResponseDataFGGetZipPasswordFromToken();

            // The token goes on the query string together with the file type the secret belongs
            // to.
            string Param = "FileType=" + strType + "&Token=" + strToken;
            string returnString = FGCHttpUtil.httpGet("FGGetZipPasswordFromToken", Param, false);
            // null means failure. The callers in this class pass the result directly into
            // FGCZipConvertUtil without checking it.
            if (returnString == null)
            {
                return null;
            }
            MemoryStream resStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(returnString));
            res = (FGCResponseDataFGGetZipPasswordFromToken)resJson.ReadObject(resStream);

            // A service error is shown to the user and also becomes null.
            if (res.Status > 0)
            {
                resStream.Dispose();
                MessageBox.Show(res.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            // The secret is read before the stream is disposed; only its length is logged below.
            string strP3 = res.Password;
            resStream.Dispose();

            if (0 == ("Address").CompareTo(strType))
            {
                // Only the length of the secret is written to the log, never its text.
                FGCLogUtil.WriteLog("P3Len:", strP3.Length.ToString());
                FGCLogUtil.WriteLog("Process:", "GPI3 End");
            }
            return strP3;
        }
        /**********************************************************************************************/
        /// <summary>
        /// アドレス帳をアップロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiUploadAddressFile(FGCParamInfo fgcInfo)
        {
            // Remote mode packs the file into an encrypted zip in TEMPDIR with three secrets: the
            // constructor secret, FGCPInfo2Util.CreatePInfo2 and the per-type secret from the
            // service. It then uploads the zip. Local mode copies the raw file into the user's
            // address folder.
            if (!bLocal)
            {
                //ファイル変換
                fgcInfo.strFilePath = FGCZipConvertUtil.FileToZip(fgcInfo, TEMPDIR, this.GetPInfo1(), FGCPInfo2Util.CreatePInfo2(), GetPInfo3("Address", fgcInfo.strToken), true, 65001, false);
                // The existence of the returned archive path is the only success test. From here
                // on fgcInfo.strFilePath points at the archive, not at the caller's source file.
                if (!System.IO.File.Exists(fgcInfo.strFilePath))
                {
                    MessageBox.Show("ファイルの圧縮に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL);
                }
                // The upload name is the archive's base name plus .zip; for example, a source
                // named Book1.json becomes Book1.zip.
                fgcInfo.strFileName = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileName(fgcInfo.strFilePath)) + ".zip";

                //ファイルアップロード
                int nRet = this.FGCApiUploadFile(fgcInfo, "Address");

                //一時ファイルの削除
                System.IO.File.Delete(TEMPDIR + fgcInfo.strFileName);
                // The temp archive is deleted before the upload result is returned, so cleanup
                // happens whether or not the upload succeeded.
                return nRet;
            }
            else
            {
                int nRet;
                // Local mode first checks that the token is known and younger than 24 hours. It
                // then refuses if another token holds a lock on this file name.
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // A missing lockfile.txt also stops the upload, because LocalLockChk reports it as
                // a local error.
                nRet = this.LocalLockChk(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = fgcInfo.strFilePath;
                string destFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\address\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);

        }
        /// <summary>
        /// アドレス帳ファイルリストをアップロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiUploadAddressFileList(FGCParamInfo fgcInfo)
        {

            // Remote mode sends the list file as the Address list. Local mode copies it into the
            // root of the user folder, next to where FGCApiDownloadAddressFiles later reads
            // FgcFileList_Address.ginfo.
            if (!bLocal)
            {
                // The update call reads fgcInfo.strFilePath and sends it under the list type
                // Address.
                return this.FGCApiUpdateFileList(fgcInfo, "Address");
            }
            else
            {
                int nRet;
                // List uploads check only the token age, not locks.
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = fgcInfo.strFilePath;
                // An existing list with the same name is replaced.
                string destFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// レイアウトファイルリストをアップロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiUploadLayoutFileList(FGCParamInfo fgcInfo)
        {
            // Same flow as the address list, with the list type Layout.
            if (!bLocal)
            {
                return this.FGCApiUpdateFileList(fgcInfo, "Layout");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = fgcInfo.strFilePath;
                string destFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// 背景画像ファイルリストをアップロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiUploadBackGroundFileList(FGCParamInfo fgcInfo)
        {
            // Same flow as the address list, with the list type BackGround.
            if (!bLocal)
            {
                return this.FGCApiUpdateFileList(fgcInfo, "BackGround");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = fgcInfo.strFilePath;
                string destFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// イラスト画像ファイルリストをアップロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiUploadIllustFileList(FGCParamInfo fgcInfo)
        {
            // Same flow as the address list, with the list type Illust.
            if (!bLocal)
            {
                return this.FGCApiUpdateFileList(fgcInfo, "Illust");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = fgcInfo.strFilePath;
                string destFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// Pay-plaza.１を情報をアップロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiUploadPay1InfoList(FGCParamInfo fgcInfo)
        {
            // Does nothing in either mode and always reports success.
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// -------------------------------------------------------------
        /// <summary>
        /// アドレス帳をダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadAddressFile(FGCParamInfo fgcInfo)
        {
            // Remote mode downloads <base>.zip into TEMPDIR and unpacks it into the caller's
            // target. Local mode copies the file from the user's address folder after the token
            // and lock checks.
            if (!bLocal)
            {
                FGCLogUtil.WriteLog("Process:", "ADAF Start");
                //ゲストパス変更
                FGCParamInfo tmpInfo = new FGCParamInfo();
                // A separate parameter object points the download at TEMPDIR, so the caller's
                // directory and name stay unchanged for the unpack step.
                tmpInfo.nApi = fgcInfo.nApi;
                tmpInfo.strToken = fgcInfo.strToken;
                // The server-side name is the requested base name plus .zip; for example,
                // Book1.json is fetched as Book1.zip.
                tmpInfo.strFileName = System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                tmpInfo.strDirectory = TEMPDIR;
                FGCLogUtil.WriteLog("TargetDirectory:", tmpInfo.strDirectory);
                FGCLogUtil.WriteLog("TargetFile:", tmpInfo.strFileName);
                //ダウンロード
                int nRet = this.FGCApiDownloadFile(tmpInfo, "Address");
                // Positive results are errors and are returned unchanged.
                if (nRet > 0)
                {
                    return nRet;
                }
                //ZIPファイル解凍
                if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), GetPInfo3("Address", fgcInfo.strToken), ".json",
                        true, 65001, true, "V23"))
                {
                    // If unpacking fails, the archive's path, whether it exists, and its MD5 are
                    // logged before the error is shown. The archive stays in TEMPDIR until the
                    // finalizer removes it.
                    FGCLogUtil.WriteLog("TargetFile:", tmpInfo.strDirectory + tmpInfo.strFileName);
                    if (System.IO.File.Exists(tmpInfo.strDirectory + tmpInfo.strFileName))
                    {
                        FGCLogUtil.WriteLog("Exists(TargetFile_Error):", "true");
                        FGCLogUtil.WriteMD5("MD5(TargetFile_Error):", tmpInfo.strDirectory + tmpInfo.strFileName);
                    }
                    else
                    {
                        FGCLogUtil.WriteLog("Exists(TargetFile_Error);", "false");
                        FGCLogUtil.WriteLog("MD5(TargetFile_Error):", "none");
                    }
                    // The unpack call uses the .json extension and code page 65001 (UTF-8),
                    // whereas the layout, background and illust unpacks use .exe and code page 932
                    // (Shift-JIS).
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                }
                FGCLogUtil.WriteLog("Process:", "ADAF End");

            }
            else
            {
                // Local mode applies the same token and lock checks as the local upload.
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                nRet = this.LocalLockChk(fgcInfo);
                if (nRet > 0) { return nRet; }

                // This path mirrors the local upload destination, so a file uploaded locally is
                // found here.
                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\address\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);
            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// 複数のアドレス帳をダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadAddressFiles(FGCParamInfo fgcInfo)
        {

            //一時ディレクトリ
            string strTmpFile=null;

            // ------------------ FgcFileList_Address.ginfo をダウンロードする
            if (!bLocal)
            {
                //FgcFileList_Address.ginfoのダウンロードはFgcFileList_Address.ginfoはcsvでzip化もされていないので、直接httpgetで取得する
                //ゲストパス変更
                FGCParamInfo tmpInfo = new FGCParamInfo();
                // The list of saved address books is fetched into TEMPDIR under a fixed name. In
                // remote mode it is read directly from the list endpoint and is not unzipped.
                tmpInfo.nApi = (int)FGCConstantUtil.API.API_FG_ADDRESSFILES;
                tmpInfo.strDirectory = TEMPDIR;
                tmpInfo.strFileName = "FgcFileList_Address.ginfo";
                tmpInfo.strToken = fgcInfo.strToken;
                // A list download error ends the method before the selection dialog is shown.
                int nRet = this.FGCApiDownloadAddressFileList(tmpInfo);
                if (nRet > 0) {return nRet;} 
                // Both modes end with strTmpFile pointing at a readable copy of the list for the
                // dialog.
                strTmpFile = TEMPDIR + tmpInfo.strFileName;
            }
            else
            {
                // Local mode reads the list in place from the user folder, without copying it.
                strTmpFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + "FgcFileList_Address.ginfo";
            }

            // ------------------ ダウンロードファイルを選択
            RestoreDlg frmRestore = new RestoreDlg(strTmpFile);
            // The dialog lists the entries of strTmpFile and collects the user's choices in
            // arrSelectFileNames.
            frmRestore.StartPosition = FormStartPosition.CenterScreen;

            // Any result other than OK is treated as a cancel.
            if (DialogResult.OK != frmRestore.ShowDialog())
            {
                frmRestore.Dispose();
                return ((int)FGCConstantUtil.RESULT.RESULT_CANCEL);
            }

            // ------------------- 一つずつダウンロードする

            int nCount = frmRestore.arrSelectFileNames.Count;
            // Confirming the dialog with nothing selected is reported as a local error, not as
            // success.
            if (nCount == 0) {
                frmRestore.Dispose();
                return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL);
            }
            // Each selected entry is downloaded in turn. The first failure returns immediately,
            // and files already fetched stay in place.
            for (int i = 0; i < nCount; i++)
            {

                // The entry is reduced to its leaf name. fgcInfo.strFileName is overwritten on
                // each pass, so after the loop it holds the last selected name.
                fgcInfo.strFileName = GetLeafName(frmRestore.arrSelectFileNames[i].ToString());

                // The remote pass repeats the single-file flow: fetch <base>.zip into TEMPDIR,
                // then unpack it with the two secrets.
                if (!bLocal)
                {
                    FGCParamInfo tmpInfo = new FGCParamInfo();
                    tmpInfo.nApi = fgcInfo.nApi;
                    tmpInfo.strToken = fgcInfo.strToken;
                    tmpInfo.strFileName = System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                    tmpInfo.strDirectory = TEMPDIR;
                    //ダウンロード
                    int nRet = this.FGCApiDownloadFile(tmpInfo, "Address");
                    if (nRet > 0)
                    {
                        // An error inside the loop returns without reaching the Dispose call after
                        // it.
                        return nRet;
                    }
                    //ZIPファイル解凍
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), GetPInfo3("Address", fgcInfo.strToken), ".json",
                            true, 65001, true, "V23"))
                    {
                        // Unpack failures here are shown without the diagnostic logging that the
                        // single-file download does.
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                    }
                }
                else
                {
                    int nRet;
                    nRet = this.LocalAuth(fgcInfo);
                    if (nRet > 0) { return nRet; }

                    nRet = this.LocalLockChk(fgcInfo);
                    if (nRet > 0) { return nRet; }

                    string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\address\\" + fgcInfo.strFileName;
                    string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                    System.IO.File.Copy(sourceFile, destFile, true);
                }
            }
            // Reached only after every selected file has been handled.
            frmRestore.Dispose();

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// レイアウトファイルをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadLayoutFile(FGCParamInfo fgcInfo)
        {
            // Works like the address download, but unpacks with the .exe extension and code page
            // 932. Local mode reads from the shared Documents\files\layout folder, not from a
            // per-user folder, and checks no lock.
            if (!bLocal)
            {
                //ゲストパス変更
                FGCParamInfo tmpInfo = new FGCParamInfo();
                tmpInfo.nApi = fgcInfo.nApi;
                tmpInfo.strToken = fgcInfo.strToken;
                // Only the base name is kept, so any extension the caller passes is replaced with
                // .zip.
                tmpInfo.strFileName = System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                tmpInfo.strDirectory = TEMPDIR;
                //ダウンロード
                int nRet = this.FGCApiDownloadFile(tmpInfo, "Layout");
                if (nRet > 0)
                {
                    return nRet;
                }
                //ZIPファイル解凍
                if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), GetPInfo3("Layout", fgcInfo.strToken), ".exe",
                        false, 932, true, "V23"))
                {
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                }

            }
            else
            {
                // Local layout files are shared by all users, so only the token is checked.
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // The source is Documents\files\layout\<name>, and it is copied into the caller's
                // directory with overwrite.
                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\layout\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);
            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// 背景画像ファイルをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadBackGroundFile(FGCParamInfo fgcInfo)
        {
            // Same flow as the layout download, with the type BackGround and its own per-type
            // secret.
            if (!bLocal)
            {
                //ゲストパス変更
                FGCParamInfo tmpInfo = new FGCParamInfo();
                tmpInfo.nApi = fgcInfo.nApi;
                tmpInfo.strToken = fgcInfo.strToken;
                tmpInfo.strFileName = System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                tmpInfo.strDirectory = TEMPDIR;
                //ダウンロード
                int nRet = this.FGCApiDownloadFile(tmpInfo, "BackGround");
                if (nRet > 0)
                {
                    return nRet;
                }
                //ZIPファイル解凍
                if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), GetPInfo3("BackGround", fgcInfo.strToken), ".exe",
                        false, 932, true, "V23"))
                {
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                }

            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // Local background files come from the shared Documents\files\background folder.
                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\background\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);
            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// イラスト画像ファイルをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadIllustFile(FGCParamInfo fgcInfo)
        {
            // Same flow as the layout download, with the type Illust and its own per-type secret.
            if (!bLocal)
            {
                //ゲストパス変更
                FGCParamInfo tmpInfo = new FGCParamInfo();
                tmpInfo.nApi = fgcInfo.nApi;
                tmpInfo.strToken = fgcInfo.strToken;
                tmpInfo.strFileName = System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                tmpInfo.strDirectory = TEMPDIR;
                //ダウンロード
                int nRet = this.FGCApiDownloadFile(tmpInfo, "Illust");
                if (nRet > 0)
                {
                    return nRet;
                }
                //ZIPファイル解凍
                if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), GetPInfo3("Illust", fgcInfo.strToken), ".exe",
                        false, 932, true, "V23"))
                {
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                }

            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // Local illust files come from the shared Documents\files\illust folder.
                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\illust\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);
            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// アドレス帳ファイルリストをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadAddressFileList(FGCParamInfo fgcInfo)
        {
            // Remote mode fetches the Address list through the list endpoint. Local mode copies it
            // from the user folder into the caller's directory.
            if (!bLocal)
            {
                return this.FGCApiDownloadFileList(fgcInfo, "Address");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // In local mode the source and destination use the same file name, taken from
                // fgcInfo.strFileName.
                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" +  LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// レイアウトファイルリストをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadLayoutFileList(FGCParamInfo fgcInfo)
        {
            // Same as the address list, with the list type Layout. FGCApiDownloadCntThumbnails
            // calls it with TEMPDIR as the target.
            if (!bLocal)
            {
                return this.FGCApiDownloadFileList(fgcInfo, "Layout");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// 背景画像ファイルリストをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadBackGroundFileList(FGCParamInfo fgcInfo)
        {
            // Same as the address list, with the list type BackGround.
            if (!bLocal)
            {
                return this.FGCApiDownloadFileList(fgcInfo, "BackGround");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// イラスト画像ファイルリストをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadIllustFileList(FGCParamInfo fgcInfo)
        {
            // Same as the address list, with the list type Illust.
            if (!bLocal)
            {
                return this.FGCApiDownloadFileList(fgcInfo, "Illust");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// Pay-plaza.１情報ファイルをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadPay1InfoList(FGCParamInfo fgcInfo)
        {
            // The store information list is fetched through the store endpoint as type Store1,
            // which sends no token.
            if (!bLocal)
            {
                // The store endpoint saves the file under fgcInfo.strDirectory and strFileName,
                // just like the other download endpoints.
                return this.FGCApiDownloadStoreFile(fgcInfo, "Store1");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // Local store information comes from the shared Documents\files\pay1 folder after
                // the token check.
                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\pay1\\" + fgcInfo.strFileName;
                string destFile = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                System.IO.File.Copy(sourceFile, destFile, true);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// アドレス帳ファイルをロックする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiLockAddressFile(FGCParamInfo fgcInfo)
        {
            // Remote mode asks the service for the lock. Local mode appends a name,token line to
            // lockfile.txt, and LocalLockChk then reads that line as a lock held by this token.
            if (!bLocal)
            {
                return this.FGCApiLockFile(fgcInfo, "Address");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // The lock folder must already exist, because StreamWriter does not create
                // directories.
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\lock\\lockfile.txt";
                // Locking the same name twice simply adds a second line, because no check for an
                // existing lock is made here.
                string value = fgcInfo.strFileName + "," + fgcInfo.strToken + "\r\n";
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
                StreamWriter sw = new StreamWriter(path, true, enc);
                sw.Write(value);
                sw.Close();
            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// アドレス帳ファイルをアンロックする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiUnLockAddressFile(FGCParamInfo fgcInfo)
        {
            // Remote mode asks the service to unlock. Local mode rewrites lockfile.txt without the
            // lines for this file.
            if (!bLocal)
            {
                return this.FGCApiUnLockFile(fgcInfo, "Address");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string fileA = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\lock\\lockfile.txt";
                string fileB = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\lock\\lockfile.tmp";

                // The original file is read line by line while the kept lines are written to
                // lockfile.tmp.
                StreamReader r = new StreamReader(fileA);
                StreamWriter w = new StreamWriter(fileB, true);

                while (r.Peek() > -1)
                {
                    string line = r.ReadLine();

                    // This is a substring test, so every line containing the name is dropped,
                    // whichever token wrote it.
                    if (line.IndexOf(fgcInfo.strFileName) == -1)
                    {
                        w.WriteLine(line);
                    }

                }
                r.Close();
                w.Close();

                // Both streams are closed first so both files are free. The temp copy then
                // replaces the original and is deleted.
                System.IO.File.Copy(fileB, fileA, true);
                System.IO.File.Delete(fileB);
            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// アドレス帳をを削除する
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDeleteAddressFile(FGCParamInfo fgcInfo)
        {
            // Remote mode deletes the file on the server. Local mode deletes it from the user's
            // address folder after the token and lock checks.
            if (!bLocal)
            {
                return this.FGCApiDeleteFile(fgcInfo, "Address");
            }
            else
            {
                int nRet;
                nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                nRet = this.LocalLockChk(fgcInfo);
                if (nRet > 0) { return nRet; }

                // File.Delete does not throw when the file is already absent, so deleting a
                // missing book still reports success.
                string sourceFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\address\\" + fgcInfo.strFileName;
                System.IO.File.Delete(sourceFile);

            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// Fetches layout thumbnails. If fgcInfo.strFileName names a file that already exists on
        /// disk, a single thumbnail download is made; otherwise the whole thumbnail bundle is
        /// fetched into TEMPDIR and unpacked. Local mode copies either every file or only the named
        /// one from Documents\files\thumbnail\layout into the caller's directory, creating that
        /// directory if needed.
        /// </summary>
        public int FGCApiDownloadLayoutThumbnail(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // This test asks whether strFileName is an existing path (relative names resolve
                // against the current directory). The sibling thumbnail methods test for an empty
                // name instead.
                if (System.IO.File.Exists(fgcInfo.strFileName))
                {

                    // A single thumbnail is saved under the caller's directory and name, without
                    // any unpack step.
                    return this.FGCApiDownloadFile(fgcInfo, "Lauout-Thumb");
                }
                else
                {
                    //ゲストパス変更
                    FGCParamInfo tmpInfo = new FGCParamInfo();
                    tmpInfo.nApi = fgcInfo.nApi;
                    tmpInfo.strToken = fgcInfo.strToken;
                    // The bundle has a fixed name defined in FGCProductInfoUtil and is saved into
                    // TEMPDIR.
                    tmpInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_LAYOUT;
                    tmpInfo.strDirectory = TEMPDIR;
                    //ダウンロード
                    int nRet = this.FGCApiDownloadFile(tmpInfo, "Lauout-Thumb");
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    //ZIPファイル解凍
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), GetPInfo3("Layout-Thumb", fgcInfo.strToken), "",
                            false, 932, true, "V23"))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                    }

                }

            }
            else
            {
                //レギュラーローカルテスト用
                int nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // The local source folder is fixed; the destination folder is created if it does
                // not exist yet.
                string sourcePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\thumbnail\\layout\\";
                string destPath = fgcInfo.strDirectory + "\\";

                if (!System.IO.Directory.Exists(destPath))
                {
                    System.IO.Directory.CreateDirectory(destPath);
                }

                //ローカルでは指定があるか無いかで処理を分ける
                bool bSpFlg = true;
                // An empty name selects every thumbnail. Any other name selects only the file
                // whose name compares equal to it.
                if (fgcInfo.strFileName.Length > 0)
                {
                    bSpFlg = false;
                }

                foreach (string d in System.IO.Directory.GetFiles(sourcePath))
                {
                    string file = destPath + System.IO.Path.GetFileName(d);
                    // For example, with strFileName "a.png" only a source file named a.png is
                    // copied; with "" all files are copied, and existing copies are overwritten.
                    if (bSpFlg || System.IO.Path.GetFileName(d).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        System.IO.File.Copy(d, file, true);
                    }
                }
            }
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// Fetches background thumbnails. An empty fgcInfo.strFileName downloads and unpacks the
        /// whole bundle; a given name downloads only that thumbnail directly. Local mode copies
        /// from Documents\files\thumbnail\background in the same way as the layout thumbnails.
        /// </summary>
        public int FGCApiDownloadBackGroundThumbnail(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // すぐ使うスレッドでサムネイルを取得する（一覧に表示されている背景画像をすべて取得）場合は、ZIP化したものをダウンロードしない
                if (fgcInfo.strFileName.Length == 0)
                {
                    //ゲストパス変更
                    FGCParamInfo tmpInfo = new FGCParamInfo();
                    // The bundle is fetched into TEMPDIR under its fixed name and is unpacked into
                    // the caller's target.
                    tmpInfo.nApi = fgcInfo.nApi;
                    tmpInfo.strToken = fgcInfo.strToken;
                    tmpInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_BACKGROUND;
                    tmpInfo.strDirectory = TEMPDIR;
                    //ダウンロード
                    int nRet = this.FGCApiDownloadFile(tmpInfo, "BackGround-Thumb");
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    //ZIPファイル解凍
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), GetPInfo3("BackGround-Thumb", fgcInfo.strToken), "",
                            false, 932, true, "V23"))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                    }
                }
                else
                {
                    // With a name given, the file is saved directly under fgcInfo.strDirectory,
                    // and no secret is fetched.
                    return this.FGCApiDownloadFile(fgcInfo, "BackGround-Thumb");
                }
            }
            else
            {
                //レギュラーローカルテスト用
                int nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // The local source is the background thumbnail folder; the copy rules match the
                // layout variant.
                string sourcePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\thumbnail\\background\\";
                string destPath = fgcInfo.strDirectory + "\\";

                if (!System.IO.Directory.Exists(destPath))
                {
                    System.IO.Directory.CreateDirectory(destPath);
                }

                //ローカルでは指定があるか無いかで処理を分ける
                bool bSpFlg = true;
                if (fgcInfo.strFileName.Length > 0)
                {
                    bSpFlg = false;
                }

                foreach (string d in System.IO.Directory.GetFiles(sourcePath))
                {
                    string file = destPath + System.IO.Path.GetFileName(d);
                    if (bSpFlg || System.IO.Path.GetFileName(d).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        System.IO.File.Copy(d, file, true);
                    }
                }
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// Fetches illust thumbnails, following the same rules as the background variant: an empty
        /// name gets the zip bundle, a given name a single download, and local mode copies from
        /// Documents\files\thumbnail\illust.
        /// </summary>
        public int FGCApiDownloadIllustThumbnail(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // すぐ使うスレッドでサムネイルを取得する（一覧に表示されているイラスト画像をすべて取得）場合は、ZIP化したものをダウンロードしない
                if (fgcInfo.strFileName.Length == 0)
                {
                    //ゲストパス変更
                    FGCParamInfo tmpInfo = new FGCParamInfo();
                    // The bundle name comes from FGCProductInfoUtil and the target folder is
                    // TEMPDIR.
                    tmpInfo.nApi = fgcInfo.nApi;
                    tmpInfo.strToken = fgcInfo.strToken;
                    tmpInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_ILLUST;
                    tmpInfo.strDirectory = TEMPDIR;
                    //ダウンロード
                    int nRet = this.FGCApiDownloadFile(tmpInfo, "Illust-Thumb");
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    //ZIPファイル解凍
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), this.GetPInfo3("Illust-Thumb", fgcInfo.strToken), "",
                            false, 932, true, "V23"))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                    }
                }
                else
                {
                    // A single illust thumbnail is saved under the caller's directory and name.
                    return this.FGCApiDownloadFile(fgcInfo, "Illust-Thumb");
                }
            }
            else
            {
                //レギュラーローカルテスト用
                int nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                string sourcePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\thumbnail\\illust\\";
                string destPath = fgcInfo.strDirectory + "\\";

                if (!System.IO.Directory.Exists(destPath))
                {
                    System.IO.Directory.CreateDirectory(destPath);
                }

                //ローカルでは指定があるか無いかで処理を分ける
                bool bSpFlg = true;
                if (fgcInfo.strFileName.Length > 0)
                {
                    bSpFlg = false;
                }

                foreach (string d in System.IO.Directory.GetFiles(sourcePath))
                {
                    string file = destPath + System.IO.Path.GetFileName(d);
                    if (bSpFlg || System.IO.Path.GetFileName(d).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        System.IO.File.Copy(d, file, true);
                    }
                }
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// Pay-plaza.１サムネイルのダウンロード
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadPay1Thumbnail(FGCParamInfo fgcInfo)
        {
            // Remote mode uses the store endpoint, which sends no token: an empty name fetches the
            // bundle, a given name fetches one file. Local mode copies from
            // Documents\files\thumbnail\pay1.
            if (!bLocal)
            {
                // すぐ使うスレッドでサムネイルを取得する（一覧に表示されている背景画像をすべて取得）場合は、ZIP化したものをダウンロードしない
                if (fgcInfo.strFileName.Length == 0)
                {
                    //ゲストパス変更
                    FGCParamInfo tmpInfo = new FGCParamInfo();
                    // Only the API number and the token are copied; the bundle name and TEMPDIR
                    // replace the caller's name and folder.
                    tmpInfo.nApi = fgcInfo.nApi;
                    tmpInfo.strToken = fgcInfo.strToken;
                    tmpInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_STORE1;
                    tmpInfo.strDirectory = TEMPDIR;
                    //ダウンロード
                    int nRet = this.FGCApiDownloadStoreFile(tmpInfo, "Store1-Thumb");
                    // Unlike the other bundles, no per-type secret is requested; the unpack below
                    // passes empty strings as the third secret and as the extension.
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    //ZIPファイル解凍
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, tmpInfo.strDirectory + tmpInfo.strFileName, this.GetPInfo1(), "", "", false, 932, true, "V23"))
                    {
                        // An unpack failure is shown and reported with the zip error code.
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_ZIP);
                    }
                }
                else
                {
                    // A single store thumbnail is saved under the caller's directory and name.
                    return this.FGCApiDownloadStoreFile(fgcInfo, "Store1-Thumb");
                }
            }
            else
            {
                //レギュラーローカルテスト用
                int nRet = this.LocalAuth(fgcInfo);
                if (nRet > 0) { return nRet; }

                // The local source is the store thumbnail folder; the copy rules match the other
                // thumbnail methods.
                string sourcePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\thumbnail\\pay1\\";
                string destPath = fgcInfo.strDirectory + "\\";

                if (!System.IO.Directory.Exists(destPath))
                {
                    System.IO.Directory.CreateDirectory(destPath);
                }

                //ローカルでは指定があるか無いかで処理を分ける
                bool bSpFlg = true;
                if (fgcInfo.strFileName.Length > 0)
                {
                    bSpFlg = false;
                }

                foreach (string d in System.IO.Directory.GetFiles(sourcePath))
                {
                    string file = destPath + System.IO.Path.GetFileName(d);
                    if (bSpFlg || System.IO.Path.GetFileName(d).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        System.IO.File.Copy(d, file, true);
                    }
                }
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// サムネイルファイルをダウンロードする
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int FGCApiDownloadCntThumbnails(FGCParamInfo fgcInfo)
        {
            // Downloads every thumbnail named in a list file. The switch picks the list, the ini
            // section and the column layout; the loop then fetches each item into
            // fgcInfo.strDirectory.
            string strListType;
            string strFileType;
            string strInfoFile;
            // intCntFormat and intCntFormatCol are passed to FGCIniFileUtil.GetValueFromFormat to
            // pick the file-name value out of each CSV item.
            int[] intCntFormat;
            int intCntFormatCol;
            // tmpInfo receives only the list file, in TEMPDIR; fgcInfo keeps the caller's target
            // folder for the thumbnails themselves.
            FGCParamInfo tmpInfo = new FGCParamInfo();

            // In both modes the list download below writes into TEMPDIR, so strInfoFile is valid
            // afterwards either way.
            tmpInfo.strDirectory = TEMPDIR;
            tmpInfo.strToken = fgcInfo.strToken;
            int nRet = 0;

            // Each supported API value selects the ini section, the thumbnail type, the column
            // layout and the list file name. Any other value returns the local error without
            // downloading anything.
            switch (fgcInfo.nApi)
            {
                case (int)FGCConstantUtil.API.API_FG_C_THUMBNAILS_LAYOUT:
                    //Count初期値(ini)
                    intCntFormat = FGCIniFileUtil.INI_CNTFORMAT;
                    // The layout, background and illust lists share the INI_CNTFORMAT layout with
                    // column value 203; the store list uses INI_STOREFORMAT with 302.
                    intCntFormatCol = 203;
                    //FGCINI.INFO
                    strListType = "FgcDownLoadLayoutFileList";
                    // The type string is sent to FGCApiDownloadFile exactly as written here.
                    strFileType = "Lauout-Thumb";

                    // The API number on tmpInfo marks this call as a list fetch for the list
                    // helper, not as a thumbnail fetch.
                    tmpInfo.nApi = (int)FGCConstantUtil.API.API_FG_LAYOUT_GINFO;
                    tmpInfo.strFileName = "FgcFileList_Layout.ginfo";
                    nRet = this.FGCApiDownloadLayoutFileList(tmpInfo);
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    break;
                case (int)FGCConstantUtil.API.API_FG_C_THUMBNAILS_BACKGR:
                    //Count初期値(ini)
                    intCntFormat = FGCIniFileUtil.INI_CNTFORMAT;
                    intCntFormatCol = 203;
                    //FGCINI.INFO
                    strListType = "FgcDownLoadBackgrFileList";
                    strFileType = "BackGround-Thumb";

                    tmpInfo.nApi = (int)FGCConstantUtil.API.API_FG_BACKGROUND_GINFO;
                    tmpInfo.strFileName = "FgcFileList_Backgr.ginfo";
                    nRet = this.FGCApiDownloadBackGroundFileList(tmpInfo);
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    break;
                case (int)FGCConstantUtil.API.API_FG_C_THUMBNAILS_ILLUST:
                    //Count初期値(ini)
                    intCntFormat = FGCIniFileUtil.INI_CNTFORMAT;
                    intCntFormatCol = 203;
                    //FGCINI.INFO
                    strListType = "FgcDownLoadIllustFileList";
                    strFileType = "Illust-Thumb";

                    tmpInfo.nApi = (int)FGCConstantUtil.API.API_FG_ILLUST_GINFO;
                    tmpInfo.strFileName = "FgcFileList_Illust.ginfo";
                    nRet = this.FGCApiDownloadIllustFileList(tmpInfo);
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    break;
                case (int)FGCConstantUtil.API.API_FG_C_THUMBNAILS_PAY1:
                    //Count初期値(ini)
                    intCntFormat = FGCIniFileUtil.INI_STOREFORMAT;
                    // The store list uses a different column layout and is fetched through
                    // FGCApiDownloadPay1InfoList, which goes through the token-free store endpoint
                    // in remote mode.
                    intCntFormatCol = 302;
                    //FGCINI.INFO
                    strListType = "FgcStore1UrlList";
                    strFileType = "Store1-Thumb";

                    tmpInfo.nApi = (int)FGCConstantUtil.API.API_FG_STORE1_GINFO;
                    tmpInfo.strFileName = "FgcInfoList_Store1.ginfo";
                    nRet = this.FGCApiDownloadPay1InfoList(tmpInfo);
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                    break;
                // Unknown API codes never reach the list download or the loop.
                default:
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL);
            }

            // The path of the downloaded list inside TEMPDIR, used for the ini reads below and
            // deleted at the end.
            strInfoFile = TEMPDIR + tmpInfo.strFileName;

            //Count取得
            uint nCount = FGCIniFileUtil.GetProfileInt(strListType, "Count", strInfoFile, 0);
            //Item取得
            for (int i = 0; i < nCount; i++)
            {

                // Item keys are 1-based: with Count = 3 the keys read are Item1, Item2 and Item3.
                // A missing Count reads as 0, so nothing is fetched.
                string strItemKey = "Item" + (i + 1).ToString();
                // Pipeline: read the raw ini value (default ""), split it as CSV, then pick the
                // file-name field with the format table and column value chosen above.
                string strItem = FGCIniFileUtil.GetValueFromFormat(FGCIniFileUtil.GetCsvValue(FGCIniFileUtil.GetProfileString(strListType, strItemKey, strInfoFile, "")), intCntFormat, intCntFormatCol);

                // A null result skips the item without raising an error.
                if (strItem != null)
                {
                    strItem = GetLeafName(strItem);
                    // Only the leaf name is kept, for example "thumb/a.png" becomes "a.png".
                    // fgcInfo is reused, so its name changes with each item.
                    fgcInfo.strFileName = strItem;

                    //サムネイルをダウンロードする
                    if(fgcInfo.nApi!=(int)FGCConstantUtil.API.API_FG_C_THUMBNAILS_PAY1){
                        // Non-store types go through the token-bearing file endpoint; the store
                        // type goes through the store endpoint.
                        nRet = this.FGCApiDownloadFile(fgcInfo, strFileType);
                    }else{
                        nRet = this.FGCApiDownloadStoreFile(fgcInfo, strFileType);
                    }

                    // The first failing item ends the method; the list file then stays in TEMPDIR
                    // until the finalizer removes it.
                    if (nRet > 0)
                    {
                        return nRet;
                    }
                }
            }

            // The list file is removed only after every item succeeded.
            System.IO.File.Delete(strInfoFile);
            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }

        /// <summary>
        /// ローカルユーザ認証
        /// </summary>
        /// <param name="strMail">メールアドレス</param>
        /// <param name="strPass">パスワード</param>
        public int LocalUserAuth(string strMail, string strPass)
        {
            // The expected prefix of a user.txt line is built from the typed values.
            string strTitle = "Mail:" + strMail + ",Password:" + strPass;

            // Outside local mode the check is skipped and success returned.
            if (bLocal)
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\auth\\user.txt";

                // A missing user.txt fails without showing a message.
                if (!System.IO.File.Exists(path))
                {
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL);
                }
                bool find = false;

                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("UTF-8");
                StreamReader sr = new StreamReader(path, encoding);

                while (sr.Peek() > -1)
                {
                    string line = sr.ReadLine();

                    // Compares the part of the line up to the first comma after "Password:". For
                    // the line Mail:m,Password:pw,Directory:d1 that part is Mail:m,Password:pw. A
                    // line lacking "Password:" or a comma after it makes IndexOf return -1, and
                    // Substring then throws.
                    if (line.Substring(0, line.IndexOf(',', line.IndexOf("Password:"))).CompareTo(strTitle) == 0)
                    {
                        find = true;
                        break;
                    }
                }

                // The first matching line ends the scan; no match shows a message and returns the
                // local error.
                if (!find)
                {
                    MessageBox.Show("メールアドレスまたはパスワードが間違っています。");
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL);
                }
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);

        }
        /// <summary>
        /// ローカルユーザディレクトリの取得
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public string LocalGetUserDirectory(FGCParamInfo fgcInfo)
        {
            // Stays null when no matching token or user line is found. Callers concatenate it into
            // paths, where null acts as an empty segment.
            string strUserDit = null;

            // The user folder is resolved in two steps: from the token to the mail in token.txt,
            // and from the mail to the Directory: field in user.txt.
            if (bLocal)
            {
                // メールアドレスの取得
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\auth\\token.txt";

                // A missing token.txt returns null before any reading.
                if (!System.IO.File.Exists(path))
                {
                    return null;
                }

                StreamReader sr = new StreamReader(path);

                while (sr.Peek() > -1)
                {
                    string line = sr.ReadLine();

                    // Every line containing the token is processed, not only the first one.
                    if (line.IndexOf(fgcInfo.strToken) != -1)
                    {
                        string strMail = line.Substring(line.IndexOf("Mail:"), line.IndexOf(',', (line.IndexOf("Mail:")) - line.IndexOf("Mail:")));

                        // ディレクトリの取得
                        string path2 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\auth\\user.txt";

                        if (!System.IO.File.Exists(path2))
                        {
                            return null;
                        }

                        StreamReader sr2 = new StreamReader(path2);
                        while (sr2.Peek() > -1)
                        {
                            string line2 = sr2.ReadLine();

                            // Any user.txt line containing strMail counts as a match. The loop
                            // does not break, so the last match wins.
                            if (line2.IndexOf(strMail) != -1)
                            {
                                // Everything after "Directory:" up to the end of the line is taken
                                // as the folder name.
                                strUserDit = line2.Substring(line2.IndexOf("Directory:") + "Directory:".Length);
                            }

                        }
                        sr2.Close();

                    }
                }
                // The outer reader is closed only after the whole file has been scanned.
                sr.Close();
            }

            return strUserDit;
        }
        /// <summary>
        /// ローカル認証
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int LocalAuth(FGCParamInfo fgcInfo)
        {
            // Accepts the token only if a line of token.txt contains it and the Time: value on
            // that line is at most 24 hours old.
            if (bLocal)
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\auth\\token.txt";

                // A missing token.txt returns the local error without showing a message.
                if (!System.IO.File.Exists(path))
                {
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL);
                }
                bool find = false;

                StreamReader sr = new StreamReader(path);

                while (sr.Peek() > -1)
                {
                    string line = sr.ReadLine();

                    // Every line containing the token is checked. An expired match returns at
                    // once, even if a later line for the same token is fresh.
                    if (line.IndexOf(fgcInfo.strToken) != -1)
                    {
                        // Skips the five characters "Time:" ("Time".Length + 1) and parses the
                        // rest in the current culture, matching the DateTime.Now text that
                        // FGCApiAuth appended.
                        DateTime wDate = DateTime.Parse(line.Substring(line.IndexOf("Time:") + "Time".Length + 1));

                        // 86400 seconds is 24 hours: a token written 23 hours ago passes, one
                        // written 25 hours ago fails.
                        if ((System.DateTime.Now - wDate).TotalSeconds <= 86400d)
                        {
                            find = true;
                        }
                        else
                        {
                            MessageBox.Show("トークンの有効期限が切れています。\r\n再認証が必要です。");
                            return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_TOKEN);
                        }
                    }
                }
                sr.Close();

                // A token not found in the file is treated like an expired one and returns the
                // token error.
                if (!find)
                {
                    MessageBox.Show("有効なトークンではありません。\r\n再認証が必要です。");
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_TOKEN);
                }
            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);
        }
        /// <summary>
        /// ローカルロック確認
        /// </summary>
        /// <param name="fgcInfo">FGC情報</param>
        public int LocalLockChk(FGCParamInfo fgcInfo)
        {
            // A lock exists when a line of lockfile.txt names the file; the caller is blocked only
            // by lines written for another token.
            if (bLocal)
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\files\\lock\\lockfile.txt";

                // A missing lockfile.txt is an error, so local mode needs the file to exist even
                // when nothing is locked.
                if (!System.IO.File.Exists(path))
                {
                    return ((int)FGCConstantUtil.RESULT.RESULT_ERROR_LOCAL);
                }

                StreamReader sr = new StreamReader(path);

                while (sr.Peek() > -1)
                {
                    string line = sr.ReadLine();

                    // Both tests are substring matches. The caller's own lock never blocks it,
                    // because that line also contains its token.
                    if ((line.IndexOf(fgcInfo.strFileName) != -1) && (line.IndexOf(fgcInfo.strToken) == -1))
                    {
                        sr.Close();
                        MessageBox.Show("ファイルはロックされています。");
                        return ((int)FGCConstantUtil.RESULT.RESULT_WARN_FILELOCKED);
                    }
                }

                sr.Close();

            }

            return ((int)FGCConstantUtil.RESULT.RESULT_SUCCESS);

        }

        /// <summary>
        /// Returns the secret assembled in the constructor; every zip pack and unpack call in this
        /// class passes it as the first secret.
        /// </summary>
        public string GetPInfo1()
        {
            return p;
        }

        /// <summary>
        /// Keeps the text after the last '/' or '\'. With no separator LastIndexOfAny returns -1,
        /// so the whole string is kept: "a/b\c.json" gives "c.json", and "c.json" stays "c.json".
        /// </summary>
        private static string GetLeafName(string name)
        {
            return name.Substring(name.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
        }


    }
}
