/*
 * Gives a desktop tool access to a cloud file service, either through HTTP endpoints that exchange
 * JSON or, when built with local set to true, by emulating that service with text files and
 * folders under the user's Documents folder. Most public FGCApi methods branch on bLocal. The
 * remote branches call private helpers that serialize a request, call FGCHttpUtil, deserialize the
 * reply and turn a positive Status into a warning box and a return code. FGCApiAuth has to run
 * first: it produces the token that later calls carry in FGCParamInfo.strToken. Downloads are
 * staged in a per-instance temporary folder, and zips are packed or unpacked with secrets from
 * GetPInfo1 and GetPInfo3.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Text;
using System.IO.MemoryMappedFiles;
using FgwCloudDataContractV1;
using FgwCloudProductInfoV23;
using FgwCloud;
using System.Threading;

namespace FgcManagerV1
{
    /// <summary>
    /// Each instance owns one random temporary folder and one mode flag for its whole life. Its
    /// methods report 0 for success and a positive code otherwise: 105 when the user cancels, 102
    /// for transport or parse failures, 100 when unpacking fails, 99 for other local failures, or
    /// the server's own Status.
    /// </summary>
    public class FGCProcess
    {
        /// <summary>
        /// Set once by the constructor and never changed afterwards. When true, most public methods
        /// read and write files under Documents\files instead of calling the server. FGCApiGetTime
        /// and GetPInfo3 ignore it.
        /// </summary>
        private bool bLocal;
        /// <summary>
        /// Only a prefix at this point, because the constructor appends four random characters and
        /// a trailing backslash. Every later path is built as TEMPDIR + name, so the trailing
        /// backslash must stay.
        /// </summary>
        public string TEMPDIR = System.IO.Path.GetTempPath() + "FgwCloud";
        private bool bDebug;
        /// <summary>
        /// Read only by the finalizer. Setting it to false through SetClearTempDirectory leaves the
        /// folder and its downloads in place.
        /// </summary>
        private bool bClearTempDirectory = true;

        /// <summary>
        /// Paired index by index with n2 and fed to FGCPhraseUtil.GetCh in the constructor. Both
        /// arrays must keep the same length, because the loop runs over n1.Length and also indexes
        /// n2.
        /// </summary>
        int[] n1 = { 9, 7, 1, 4, 1, 2, 4, 7 };
        int[] n2 = { 2, 0, 2, 0, 1, 2, 1, 1 };
        /// <summary>
        /// Built once in the constructor from the eight GetCh results and never changed afterwards.
        /// GetPInfo1 returns it, and every zip pack or unpack call passes it as the first secret.
        /// </summary>
        private string p = "";

        /// <summary>
        /// Stores the mode flags, creates the random temporary folder and builds p. Every instance
        /// therefore touches the file system on construction, even in local mode.
        /// </summary>
        public FGCProcess(bool local, bool debug)
        {
            bLocal = local;
            bDebug = debug;

            // Tempディレクトリの作成(4バイトランダム文字列付加）
            Random ra = new Random();
            for (int i = 0; i < 4; i++)
            {
                // Each pass adds one character picked from the 36 digits and capital letters. Four
                // passes give 36^4 = 1,679,616 possible suffixes, so a folder such as
                // ...FgwCloudQ7K2\ keeps concurrent instances apart in the common case, but two
                // instances can still collide.
                TEMPDIR += "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[ra.Next("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)];
            }
            TEMPDIR += "\\";
            // Created before any method runs, because download helpers write into TEMPDIR without
            // creating it first.
            FGCDirectoryIOUtil.CreateDirectory(TEMPDIR);

            // Concatenates in order: element i of n1 with element i of n2 gives one GetCh result,
            // and the eight results in sequence form p.
            for (int i = 0; i < n1.Length; i++)
            {
                p += FGCPhraseUtil.GetCh(n1[i], n2[i]);
            }
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, so the folder can outlive the
        /// last call for an undetermined time. The recursive delete removes downloaded zips, and
        /// any exception, such as a file still in use, is swallowed.
        /// </summary>
        ~FGCProcess()
        {
            // Tempディレクトリの削除
            if (bClearTempDirectory)
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(TEMPDIR);
                    di.Delete(true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Must be called before the object is collected to take effect, since the finalizer reads
        /// the flag only at that time.
        /// </summary>
        public void SetClearTempDirectory(bool b)
        {
            bClearTempDirectory = b;
        }


        /// <summary>認証</summary>
        public int FGCApiAuth(FGCParamInfo fgcInfo)
        {
            // Filled either by the server's reply or by the local random generator below.
            // Whichever value it ends with is written to shared memory at the end.
            string strToken = "";

            // The dialog is reused if the server answers Status 3, so it is disposed only on the
            // cancel paths and after the whole exchange.
            UserAuthDlg authDlg = new UserAuthDlg();
            authDlg.StartPosition = FormStartPosition.CenterScreen;
            // Any result other than OK, including closing the window, counts as cancellation and
            // gives 105 before any network or file work starts.
            if (DialogResult.OK != authDlg.ShowDialog())
            {
                authDlg.Dispose();
                return 105;
            }

            if (!bLocal)
            {
                try
                {
                    DataContractJsonSerializer serializer1 = new DataContractJsonSerializer(typeof(FGCRequestDataFGAuth));
                    DataContractJsonSerializer serializer2 = new DataContractJsonSerializer(typeof(FGCResponseDataFGAuth));

                    FGCRequestDataFGAuth reqData = new FGCRequestDataFGAuth();
                    FGCResponseDataFGAuth resData = new FGCResponseDataFGAuth();

                    // Reads the edition from the registry, with a product version of 23 and -1 as
                    // the fallback. The second lookup, with the boolean set to false, runs only
                    // when the first yields a negative value. A value still negative afterwards
                    // aborts with 101.
                    int nEditionCode = FGCRegistryUtil.GetRegValueInt("Setup", "EditionCode", 23, true, -1);
                    if (nEditionCode < 0)
                    {
                        nEditionCode = FGCRegistryUtil.GetRegValueInt("Setup", "EditionCode", 23, false, -1);
                    }

                    if(nEditionCode < 0)
                    {
                        MessageBox.Show("製品情報が正しくありません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return 101;
                    }

                    MemoryStream resMs;
                    // Repeats only when the server answers Status 3 and the user confirms the
                    // dialog again. Any other positive Status is returned as is, and a Status of
                    // zero or less breaks out with the token.
                    while (true)
                    {
                        // The credentials are read again on every pass so that a retry after
                        // Status 3 sends what the user just entered. The member name Passeord is
                        // the request contract's own name.
                        reqData.Mail = authDlg.strM;
                        reqData.Passeord = authDlg.strP;
                        reqData.Platform = "Windows";
                        reqData.ProductVersion = 23;
                        reqData.Edition = nEditionCode;

                        // Serializes the request into memory and rewinds it before wrapping it in
                        // a reader. Without the reset to position 0, the reader would start at the
                        // end and httpPost would receive an empty body.
                        MemoryStream reqMs = new MemoryStream();
                        serializer1.WriteObject(reqMs, reqData);
                        reqMs.Position = 0;
                        StreamReader sr = new StreamReader(reqMs);

                        // A null reply means the HTTP call itself failed. This gives 102, and both
                        // request streams are released first.
                        string strReitem = FGCHttpUtil.httpPost("FGAuth", sr);
                        if(strReitem == null)
                        {
                            sr.Close();
                            reqMs.Dispose();
                            return 102;
                        }
                        sr.Close();
                        reqMs.Dispose();

                        // The reply string is turned back into UTF-16LE bytes, which
                        // DataContractJsonSerializer detects and reads. The same pattern is used
                        // for every reply in this class.
                        resMs = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                        resData = (FGCResponseDataFGAuth)serializer2.ReadObject(resMs);
                        if (resData.Status > 0)
                        {
                            resMs.Dispose();
                            MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // Status 3 is the only status that lets the user edit credentials and
                            // try again. Cancelling at this point returns 105.
                            if (resData.Status == 3)
                            {
                                if (DialogResult.Cancel == authDlg.ShowDialog())
                                {
                                    authDlg.Dispose();
                                    return 105;
                                }
                                continue;
                            }
                            return resData.Status;
                        }
                        break;
                    }
                    strToken = resData.Token;
                    resMs.Dispose();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 102;
                }
            }
            else
            {
                // Checks the entered credentials against user.txt. Any mismatch or a missing file
                // gives 99.
                if(LocalUserAuth(authDlg.strM, authDlg.strP) != 0)
                {
                    return 99;
                }
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    byte[] rb = new byte[32];
                    rng.GetBytes(rb);
                    // Maps each of 32 random bytes into the 36-character alphabet by remainder.
                    // For example, byte 200 gives 200 % 36 = 20, which is the character K. Because
                    // 256 is not a multiple of 36, the first 4 characters are drawn slightly more
                    // often.
                    for (int i = 0; i < 32; i++) strToken += "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[rb[i] % "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length];
                }
                // Appends one line of the form Mail:...,Token:...,Time:... to token.txt. LocalAuth
                // and LocalGetUserDirectory parse this exact layout, and LocalAuth parses the Time
                // part with DateTime.Parse, so the format and the culture must stay as written.
                string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\files\\auth\\token.txt";
                string strLogToken = "Mail:" + authDlg.strM + "," +
                                    "Token:" + strToken + "," +
                                    "Time:" + DateTime.Now.ToString() + "\r\n";
                Encoding enc = Encoding.GetEncoding("UTF-8");
                StreamWriter sw = new StreamWriter(strTmp, true, enc);
                sw.Write(strLogToken);
                sw.Close();
            }

            authDlg.Dispose();

            // The named mutex signals that the receiving process is ready. If this call can take
            // it at once, nobody else holds it, so the receiver is not waiting. The mutex is
            // released again and 103 is returned before any shared memory is touched.
            Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);
            if (mtx.WaitOne(0, false))
            {
                mtx.ReleaseMutex();
                MessageBox.Show("認証情報を受け渡す準備ができていません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 103;
            }

            // Opens a mapping that the receiving process must already have created. This sits
            // outside any try, so a missing mapping throws to the caller instead of returning a
            // code.
            using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(fgcInfo.strShmName))
            {
                using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        // Disposing the writer flushes the token into the view before the view and
                        // mapping close. The receiver reads it only after this method returns 0.
                        writer.Write(strToken);
                    }
                }
            }

            return 0;
        }

        /// <summary>時刻取得</summary>
        public int FGCApiGetTime(bool bContinue = false)
        {
            try
            {
                // Always calls the server, whatever bLocal is. A transport failure gives 102 and a
                // positive Status is returned as is.
                DataContractJsonSerializer desirializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetTime));
                FGCResponseDataFGGetTime resData = new FGCResponseDataFGGetTime();

                // 通信HTTP-Get
                string strReitem = FGCHttpUtil.httpGet("FGGetTime", "", false);
                // A null reply from httpGet means the request failed, and no clock check is made.
                if (strReitem == null)
                {
                    return 102;
                }

                MemoryStream rdataStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGGetTime)desirializer.ReadObject(rdataStream);
                if (resData.Status > 0)
                {
                    rdataStream.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }
                // Joins the reply's day and time fields, parses them with the current culture, and
                // treats the result as a time in the zone from FGCTimeZoneUtil.GetJapanTimeZone
                // before converting it to UTC. The client's local clock is converted the same way,
                // so both sides are compared in UTC.
                DateTime dtServerTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(resData.day + " " + resData.Time), FGCTimeZoneUtil.GetJapanTimeZone());
                DateTime dtClientTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
                // Exactly one of the two spans is negative unless they are equal, so checking both
                // against TIMESPAN is an absolute-difference test. If TIMESPAN were 300 and the
                // client ran 400 seconds ahead, diff1 would be 400 and the warning would fire.
                TimeSpan diff1 = dtClientTime - dtServerTime;
                TimeSpan diff2 = dtServerTime - dtClientTime;

                if(diff1.TotalSeconds >= FGCProductInfoUtil.TIMESPAN || diff2.TotalSeconds >= FGCProductInfoUtil.TIMESPAN)
                {
                    // Records in the registry that the clock alert was shown, before the user is
                    // asked anything. It is set even when the user then declines to continue.
                    FGCRegistryUtil.SetRegValueInt("Environment", "FgcDisplayedAlert", 23, 1);

                    // When bContinue is true, the user only acknowledges the warning and the
                    // method still returns 0. Otherwise a Yes/No box lets the user stop, and No
                    // gives 105.
                    if (bContinue)
                    {
                        DialogResult rslt = MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n" +
                            "時刻が正しくないままお使いいただくと、表示内容に不整合が起きる\r\n" +
                            "可能性があります。\r\nお使いのパソコンの時刻を合わせてください。",
                            "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        DialogResult rslt = MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n" +
                            "時刻が正しくないままお使いいただくと、表示内容に不整合が起きる可能性が\r\nあります。\r\n続行しますか？",
                            "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        if (DialogResult.No == rslt)
                        {
                            return 105;
                        }
                    }
                }

                // Reached after a successful check or after the user chose to continue. Both lead
                // to a return of 0.
                rdataStream.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        /// <summary>
        /// Fetches a type's file list as Base64 inside JSON and writes the decoded bytes to
        /// strFileName inside strDirectory. The query carries the token and the list type
        /// unencoded.
        /// </summary>
        private int FGCApiDownloadFileList(FGCParamInfo fgcInfo, string strListType)
        {
            try
            {
                DataContractJsonSerializer desirializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGDownloadFileList));
                FGCResponseDataFGDownloadFileList resData = new FGCResponseDataFGDownloadFileList();

                // 送信データ：クエリストリング
                string strQuery = "Token=" + fgcInfo.strToken + "&ListType=" + strListType;

                // 通信HTTP-Get
                string strReitem = FGCHttpUtil.httpGet("FGDownloadFileList", strQuery, false);
                // Null means the GET failed. This returns 102 before anything is parsed or
                // written.
                if(strReitem == null)
                {
                    return 102;
                }

                // The reply is decoded the same way as every other reply here. A positive Status
                // is shown to the user and returned.
                MemoryStream rdataStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGDownloadFileList)desirializer.ReadObject(rdataStream);
                if (resData.Status > 0)
                {
                    rdataStream.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                // Base64デコードしてファイル生成
                byte[] decodeByte = Convert.FromBase64String(resData.FileList);

                // Goes through GetPathInDirectory, so a name that leaves the directory throws.
                // That exception is caught below and gives 102. FileMode.Create replaces any
                // existing file of the same name.
                FileStream hOpen = new System.IO.FileStream(GetPathInDirectory(fgcInfo.strDirectory, fgcInfo.strFileName), FileMode.Create, FileAccess.ReadWrite);
                hOpen.Write(decodeByte, 0, decodeByte.Length);
                hOpen.Close();

                rdataStream.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        /// <summary>
        /// Downloads one stored file of the given type and writes its decoded bytes to strFileName
        /// inside strDirectory. Callers reuse it for address, layout, background, illustration and
        /// thumbnail files.
        /// </summary>
        private int FGCApiDownloadFile(FGCParamInfo fgcInfo, string strFileType)
        {
            try
            {
                // Passed as httpGet's third argument. It stays false here, as in every other
                // httpGet call in this class.
                bool bDataConvert = false;

                DataContractJsonSerializer desirializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGDownloadFile));
                FGCResponseDataFGDownloadFile resData = new FGCResponseDataFGDownloadFile();

                // 送信データ：クエリストリング
                string strQuery = "Token=" + fgcInfo.strToken + "&FileType=" + strFileType + "&FileName=" + fgcInfo.strFileName;

                // 通信HTTP-Get
                string strReitem = FGCHttpUtil.httpGet("FGDownloadFile", strQuery, bDataConvert);
                // A failed request returns 102, and nothing is written.
                if (strReitem == null)
                {
                    return 102;
                }

                // Status 0 or less continues to the Base64 decode. A Base64 error or a write error
                // lands in the catch and returns 102.
                MemoryStream rdataStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGDownloadFile)desirializer.ReadObject(rdataStream);
                if (resData.Status > 0)
                {
                    rdataStream.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                // Base64デコードしてファイル生成
                byte[] decodeByte = Convert.FromBase64String(resData.FileData);

                // Writes inside fgcInfo.strDirectory. Remote callers set that to TEMPDIR for zips,
                // or pass the caller's own folder for single thumbnails.
                FileStream hOpen = new System.IO.FileStream(GetPathInDirectory(fgcInfo.strDirectory, fgcInfo.strFileName), FileMode.Create, FileAccess.ReadWrite);
                hOpen.Write(decodeByte, 0, decodeByte.Length);
                hOpen.Close();

                rdataStream.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        /// <summary>
        /// Same flow as FGCApiDownloadFile, but for shop content. Its query sends no token, only
        /// the file type and name.
        /// </summary>
        private int FGCApiDownloadStoreFile(FGCParamInfo fgcInfo, string strFileType)
        {
            try
            {
                DataContractJsonSerializer desirializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGDownloadStoreFile));
                FGCResponseDataFGDownloadStoreFile resData = new FGCResponseDataFGDownloadStoreFile();

                // 送信データ：クエリストリング
                string strQuery = "FileType=" + strFileType + "&FileName=" + fgcInfo.strFileName;

                // 通信HTTP-Get
                string strReitem = FGCHttpUtil.httpGet("FGDownloadStoreFile", strQuery, false);
                // A failed GET returns 102 before any file is created.
                if (strReitem == null)
                {
                    return 102;
                }

                // A positive Status is shown and returned, and the target file is left untouched.
                MemoryStream rdataStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGDownloadStoreFile)desirializer.ReadObject(rdataStream);
                if (resData.Status > 0)
                {
                    rdataStream.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                // Base64デコードしてファイル生成
                byte[] decodeByte = Convert.FromBase64String(resData.FileData);

                // Writes the decoded payload into strDirectory under strFileName, replacing any
                // file already there.
                FileStream hOpen = new System.IO.FileStream(GetPathInDirectory(fgcInfo.strDirectory, fgcInfo.strFileName), FileMode.Create, FileAccess.ReadWrite);
                hOpen.Write(decodeByte, 0, decodeByte.Length);
                hOpen.Close();

                rdataStream.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }


        /// <summary>
        /// Uploads a local list file as Base64 inside JSON. strFilePath names the source and
        /// strListType the list on the server.
        /// </summary>
        private int FGCApiUpdateFileList(FGCParamInfo fgcInfo, string strListType)
        {
            try
            {
                DataContractJsonSerializer desirializerReq = new DataContractJsonSerializer(typeof(FGCRequestDataFGUpdateFileList));
                DataContractJsonSerializer desirializerRes = new DataContractJsonSerializer(typeof(FGCResponseDataFGUpdateFileList));

                FGCRequestDataFGUpdateFileList reqData = new FGCRequestDataFGUpdateFileList();
                FGCResponseDataFGUpdateFileList resData = new FGCResponseDataFGUpdateFileList();

                // The request carries the session token, the list type and the whole file encoded
                // by FGCToBase64Util.
                reqData.Token = fgcInfo.strToken;
                reqData.ListType = strListType;
                reqData.FileList = FGCToBase64Util.FileEncode(fgcInfo.strFilePath);

                // Serializes into memory and rewinds so the reader hands the full JSON body to
                // httpPost.
                MemoryStream reqMs = new MemoryStream();
                desirializerReq.WriteObject(reqMs, reqData);
                reqMs.Position = 0;
                StreamReader sr = new StreamReader(reqMs);

                // Null means the POST failed. The request streams are released and 102 is
                // returned.
                string strReitem = FGCHttpUtil.httpPost("FGUpdateFileList", sr);
                if (strReitem == null)
                {
                    sr.Close();
                    reqMs.Dispose();
                    return 102;
                }
                sr.Close();
                reqMs.Dispose();

                // Only the Status and the message of the reply are used. A positive Status is
                // shown and returned.
                MemoryStream resMs = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGUpdateFileList)desirializerRes.ReadObject(resMs);
                if (resData.Status > 0)
                {
                    resMs.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                resMs.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        /// <summary>
        /// Uploads one file of the given type. The name stored on the server is strFileName and the
        /// bytes come from strFilePath.
        /// </summary>
        private int FGCApiUploadFile(FGCParamInfo fgcInfo, string strFileType)
        {
            try
            {
                DataContractJsonSerializer desirializerReq = new DataContractJsonSerializer(typeof(FGCRequestDataFGUploadFile));
                DataContractJsonSerializer desirializerRes = new DataContractJsonSerializer(typeof(FGCResponseDataFGUploadFile));

                FGCRequestDataFGUploadFile reqData = new FGCRequestDataFGUploadFile();
                FGCResponseDataFGUploadFile resData = new FGCResponseDataFGUploadFile();

                // FileName and FileData come from different members, so the server name can differ
                // from the local path's name. FGCApiUploadAddressFile sets both to the same zip.
                reqData.Token = fgcInfo.strToken;
                reqData.FileType = strFileType;
                reqData.FileName = fgcInfo.strFileName;
                reqData.FileData = FGCToBase64Util.FileEncode(fgcInfo.strFilePath);

                // 送信
                MemoryStream reqMs = new MemoryStream();
                // Rewinding after WriteObject is what lets the reader see the JSON just written.
                desirializerReq.WriteObject(reqMs, reqData);
                reqMs.Position = 0;
                StreamReader sr = new StreamReader(reqMs);

                // A transport failure gives 102. A positive Status is shown in a warning box and
                // returned.
                string strReitem = FGCHttpUtil.httpPost("FGUploadFile", sr);
                if (strReitem == null)
                {
                    sr.Close();
                    reqMs.Dispose();
                    return 102;
                }
                sr.Close();
                reqMs.Dispose();

                MemoryStream resMs = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGUploadFile)desirializerRes.ReadObject(resMs);
                if (resData.Status > 0)
                {
                    resMs.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                resMs.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        /// <summary>
        /// Asks the server to lock one file for the token's session. The reply carries only a
        /// Status and a message.
        /// </summary>
        private int FGCApiLockFile(FGCParamInfo fgcInfo, string strFileType)
        {
            try
            {
                DataContractJsonSerializer desirializerReq = new DataContractJsonSerializer(typeof(FGCRequestDataFGLockFile));
                DataContractJsonSerializer desirializerRes = new DataContractJsonSerializer(typeof(FGCResponseDataFGLockFile));

                FGCRequestDataFGLockFile reqData = new FGCRequestDataFGLockFile();
                FGCResponseDataFGLockFile resData = new FGCResponseDataFGLockFile();

                // The lock is keyed by token, file type and file name together.
                reqData.Token = fgcInfo.strToken;
                reqData.FileType = strFileType;
                reqData.FileName = fgcInfo.strFileName;

                MemoryStream reqMs = new MemoryStream();
                desirializerReq.WriteObject(reqMs, reqData);
                reqMs.Position = 0;
                StreamReader sr = new StreamReader(reqMs);

                // Returns 102 on a failed POST, otherwise the server's Status when positive,
                // otherwise 0.
                string strReitem = FGCHttpUtil.httpPost("FGLockFile", sr);
                if (strReitem == null)
                {
                    sr.Close();
                    reqMs.Dispose();
                    return 102;
                }
                sr.Close();
                reqMs.Dispose();

                MemoryStream resMs = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGLockFile)desirializerRes.ReadObject(resMs);
                if (resData.Status > 0)
                {
                    resMs.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                resMs.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        /// <summary>
        /// The counterpart of FGCApiLockFile. It sends the same three fields to the unlock
        /// endpoint.
        /// </summary>
        private int FGCApiUnLockFile(FGCParamInfo fgcInfo, string strFileType)
        {
            try
            {
                DataContractJsonSerializer desirializerReq = new DataContractJsonSerializer(typeof(FGCRequestDataFGUnLockFile));
                DataContractJsonSerializer desirializerRes = new DataContractJsonSerializer(typeof(FGCResponseDataFGUnLockFile));

                FGCRequestDataFGUnLockFile reqData = new FGCRequestDataFGUnLockFile();
                FGCResponseDataFGUnLockFile resData = new FGCResponseDataFGUnLockFile();

                // Uses the same token, type and name as the lock request.
                reqData.Token = fgcInfo.strToken;
                reqData.FileType = strFileType;
                reqData.FileName = fgcInfo.strFileName;

                MemoryStream reqMs = new MemoryStream();
                desirializerReq.WriteObject(reqMs, reqData);
                reqMs.Position = 0;
                StreamReader sr = new StreamReader(reqMs);

                // The failure handling matches the other POST helpers: null gives 102 and a
                // positive Status is returned.
                string strReitem = FGCHttpUtil.httpPost("FGUnLockFile", sr);
                if (strReitem == null)
                {
                    sr.Close();
                    reqMs.Dispose();
                    return 102;
                }
                sr.Close();
                reqMs.Dispose();

                MemoryStream resMs = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGUnLockFile)desirializerRes.ReadObject(resMs);
                if (resData.Status > 0)
                {
                    resMs.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                resMs.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        /// <summary>
        /// Deletes one stored file on the server. It is used only for address files in this class.
        /// </summary>
        private int FGCApiDeleteFile(FGCParamInfo fgcInfo, string strFileType)
        {
            try
            {
                DataContractJsonSerializer desirializerReq = new DataContractJsonSerializer(typeof(FGCRequestDataFGDeleteFile));
                DataContractJsonSerializer desirializerRes = new DataContractJsonSerializer(typeof(FGCResponseDataFGDeleteFile));

                FGCRequestDataFGDeleteFile reqData = new FGCRequestDataFGDeleteFile();
                FGCResponseDataFGDeleteFile resData = new FGCResponseDataFGDeleteFile();

                // Sends the token, the file type and the file name.
                reqData.Token = fgcInfo.strToken;
                reqData.FileType = strFileType;
                reqData.FileName = fgcInfo.strFileName;

                MemoryStream reqMs = new MemoryStream();
                desirializerReq.WriteObject(reqMs, reqData);
                reqMs.Position = 0;
                StreamReader sr = new StreamReader(reqMs);

                // Null means the POST failed and gives 102, and a positive Status is returned
                // unchanged.
                string strReitem = FGCHttpUtil.httpPost("FGDeleteFile", sr);
                if (strReitem == null)
                {
                    sr.Close();
                    reqMs.Dispose();
                    return 102;
                }
                sr.Close();
                reqMs.Dispose();

                MemoryStream resMs = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strReitem));
                resData = (FGCResponseDataFGDeleteFile)desirializerRes.ReadObject(resMs);
                if (resData.Status > 0)
                {
                    resMs.Dispose();
                    MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return resData.Status;
                }

                resMs.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }
            return 0;
        }

        // 暗号化キーの取得　グループ3　制御系パスワード
        public string GetPInfo3(string strType, string strToken)
        {
            // Fetches the per-type zip password for the token from the server in both modes. It
            // returns null on a failed request or a positive Status rather than a numeric code, so
            // callers pass null on to the zip helpers. Only Address requests are logged, and the
            // log records only the password's length.
            if ("Address".CompareTo(strType) == 0) FGCLogUtil.WriteLog("Process:", "GPI3 Start");

            // 送信データ：クエリストリング
            DataContractJsonSerializer desirializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetZipPasswordFromToken));
            // Replaced by the deserialized reply below. The initial instance is never read.
            FGCResponseDataFGGetZipPasswordFromToken resData = new FGCResponseDataFGGetZipPasswordFromToken();

            // Builds FileType=<type>&Token=<token> by concatenation, with no escaping of either
            // value.
            string strQuery = "FileType"
                            + "=" + strType + "&"
                            + "Token"
                            + "=" + strToken;

            // 通信HTTP-Get
            String strRes = FGCHttpUtil.httpGet("FGGetZipPasswordFromToken", strQuery, false);
            // Null here means the request failed. The caller gets null rather than an error code.
            if (strRes == null)
            {
                return null;
            }

            // The reply goes through the same UTF-16 round trip as the other JSON replies.
            MemoryStream rdataStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(strRes));
            resData = (FGCResponseDataFGGetZipPasswordFromToken)desirializer.ReadObject(rdataStream);
            // A positive Status is shown in a warning box and null is returned.
            if (resData.Status > 0)
            {
                rdataStream.Dispose();
                MessageBox.Show(resData.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            // The password is copied out before the stream is disposed.
            string s = resData.Password;

            rdataStream.Dispose();

            // The completion log also runs only for the Address type, matching the start log
            // above.
            if ("Address".CompareTo(strType) == 0)
            {
                FGCLogUtil.WriteLog("P3Len:", s.Length.ToString());
                FGCLogUtil.WriteLog("Process:", "GPI3 End");
            }

            return s;
        }


        /// <summary>
        /// Remote mode zips the address file into TEMPDIR with all three secrets, uploads the zip
        /// and deletes it. Local mode checks the token and the lock, then copies the file
        /// unencrypted into the user's address folder. Both modes overwrite fgcInfo.strFilePath or
        /// read it, and the remote one also overwrites fgcInfo.strFileName.
        /// </summary>
        public int FGCApiUploadAddressFile(FGCParamInfo fgcInfo)
        {
            // The remote branch calls GetPInfo3 before packing. If the server refuses, that
            // password argument is null.
            if (!bLocal)
            {
                // ローカルTempにZIP格納
                fgcInfo.strFilePath = FGCZipConvertUtil.FileToZip(fgcInfo, TEMPDIR, GetPInfo1(), FGCPInfo2Util.CreatePInfo2(), GetPInfo3("Address", fgcInfo.strToken), true, 65001, false);
                // A missing zip is treated as a packing failure and returns 99 without uploading
                // anything.
                if (!File.Exists(fgcInfo.strFilePath))
                {
                    MessageBox.Show("ファイルの圧縮に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 99;
                }
                // Keeps only the zip's file name, stem plus .zip. For C:\...\FgwCloudQ7K2\book.zip
                // this gives book.zip, which is both the uploaded name and the file deleted
                // afterwards.
                fgcInfo.strFileName = Path.GetFileNameWithoutExtension(Path.GetFileName(fgcInfo.strFilePath)) + ".zip";

                // The temporary zip is deleted whatever the upload returns. The upload's code is
                // passed through unchanged.
                int rc = FGCApiUploadFile(fgcInfo, "Address");
                FGCFileIOUtil.Delete(TEMPDIR + fgcInfo.strFileName);
                return rc;
            }
            else
            {
                // The token must exist in token.txt and be at most 24 hours old. Otherwise
                // LocalAuth returns 2 or 99, and that code is passed on.
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }
                // Stops with 1 if another token holds the file's lock, or with 99 when
                // lockfile.txt does not exist.
                rc = LocalLockChk(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }


                // 暗号化せずアップロード
                string strSrcFilePath = fgcInfo.strFilePath;
                // The user folder comes from LocalGetUserDirectory, which maps the token to a mail
                // line in token.txt and then to the Directory: value in user.txt.
                string strDestFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                    + "\\address\\" + fgcInfo.strFileName;
                // Overwrites any earlier copy with the same name.
                FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);
            }

            return 0;
        }

        /// <summary>
        /// Remote mode uploads strFilePath as the Address list. Local mode copies it into the root
        /// of the user's folder, where FGCApiDownloadAddressFileList later reads it.
        /// </summary>
        public int FGCApiUploadAddressFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // Goes straight to the server, with no local token check.
                return FGCApiUpdateFileList(fgcInfo, "Address");
            }

            // Local mode needs a live token but no lock check, since lists are not locked.
            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            string strSrcFilePath = fgcInfo.strFilePath;
            string strDestFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            // Overwrites the user's previous list file of the same name.
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Works like FGCApiUploadAddressFileList but with the Layout list type. Locally it copies
        /// into the same user-folder root.
        /// </summary>
        public int FGCApiUploadLayoutFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
                return FGCApiUpdateFileList(fgcInfo, "Layout");

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            string strSrcFilePath = fgcInfo.strFilePath;
            string strDestFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Same steps as the layout list upload, with the BackGround list type.
        /// </summary>
        public int FGCApiUploadBackGroundFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
                return FGCApiUpdateFileList(fgcInfo, "BackGround");

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            string strSrcFilePath = fgcInfo.strFilePath;
            string strDestFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Same steps as the layout list upload, with the Illust list type.
        /// </summary>
        public int FGCApiUploadIllustFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
                return FGCApiUpdateFileList(fgcInfo, "Illust");

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            string strSrcFilePath = fgcInfo.strFilePath;
            string strDestFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Returns 0 without doing anything in either mode.
        /// </summary>
        public int FGCApiUploadPay1InfoList(FGCParamInfo fgcInfo)
        {
            return 0;
        }

        /// <summary>
        /// Remote mode downloads &lt;stem&gt;.zip into TEMPDIR and unpacks it with the Address
        /// password into the place fgcInfo describes. Local mode copies the file from the user's
        /// address folder into fgcInfo.strDirectory after token and lock checks.
        /// </summary>
        public int FGCApiDownloadAddressFile(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // ダウンロード
                FGCParamInfo dlInfo = new FGCParamInfo();
                // A separate parameter object is used so that the caller's directory and file name
                // stay unchanged for the unpack step.
                dlInfo.nApi = fgcInfo.nApi;
                dlInfo.strToken = fgcInfo.strToken;
                // The stored object is always the zip of the file's stem. For book.json the
                // request is for book.zip.
                dlInfo.strFileName = Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                dlInfo.strDirectory = TEMPDIR;
                // Any positive code, either 102 or the server's Status, is returned before
                // unpacking.
                int rc = FGCApiDownloadFile(dlInfo, "Address");
                if(rc > 0)
                {
                    return rc;
                }

                // Unpacks with p and the Address password. A false result gives 100, and the
                // downloaded zip stays in TEMPDIR until the folder is cleared.
                if(!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("Address", fgcInfo.strToken), ".json", true, 65001, true, ""))
                {
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 100;
                }
            }
            else
            {
                // The local copy requires a valid token first, then no foreign lock on the file.
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }
                rc = LocalLockChk(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                // The source is the user's address folder and the target is the caller's
                // directory. An existing target file is overwritten.
                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                    + "\\address\\" + fgcInfo.strFileName;
                // The name is the same on both sides, with no zip step in local mode.
                string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);
            }

            return 0;
        }

        // アドレスファイル複数件(cmtファイル)
        public int FGCApiDownloadAddressFiles(FGCParamInfo fgcInfo)
        {
            // Points either to a list downloaded into TEMPDIR or to the list kept in the local
            // user folder. RestoreDlg reads it in both cases.
            string strListPath = null;

            // The list is fetched through the public method, so an expired server session gives
            // the server's Status and nothing is shown.
            if (!bLocal)
            {
                // フォルダ一覧取得
                FGCParamInfo dlListInfo = new FGCParamInfo();
                // nApi 400 tags the list download. The name given here is the file written into
                // TEMPDIR.
                dlListInfo.nApi = 400;
                dlListInfo.strDirectory = TEMPDIR;
                dlListInfo.strFileName = "FgcFileList_Address.ginfo";
                dlListInfo.strToken = fgcInfo.strToken;

                int rc = FGCApiDownloadAddressFileList(dlListInfo);
                if (rc > 0)
                {
                    return rc;
                }

                // Built from the same folder and name the list was just written to.
                strListPath = TEMPDIR + dlListInfo.strFileName;
            }
            else
            {
                // Local mode reads the list the user last uploaded, straight from the user folder.
                strListPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo) + "\\FgcFileList_Address.ginfo";
            }

            // 復元ダイアログ
            RestoreDlg restoreDlg = new RestoreDlg(strListPath, false, false);
            // The user chooses which files to restore. Cancelling gives 105 and choosing nothing
            // gives 99.
            restoreDlg.StartPosition = FormStartPosition.CenterScreen;
            if (DialogResult.OK != restoreDlg.ShowDialog())
            {
                restoreDlg.Dispose();
                return 105;
            }

            // The selection count fixes how many downloads run. Each selected name is handled in
            // order.
            int itemCnt = restoreDlg.arrSelectFileNames.Count;
            if (itemCnt == 0)
            {
                restoreDlg.Dispose();
                return 99;
            }

            // Stops at the first failure and returns its code. Files already restored before that
            // stay restored.
            for (int i = 0; i < itemCnt; i++)
            {
                // Overwrites the caller's strFileName on every pass. After the loop it holds the
                // last selected name, or the one that failed.
                fgcInfo.strFileName = restoreDlg.arrSelectFileNames[i].ToString();

                if (!bLocal)
                {
                    // ダウンロード
                    FGCParamInfo dlInfo = new FGCParamInfo();
                    // A fresh download object is built per item, so earlier items' names do not
                    // leak into later requests.
                    dlInfo.nApi = fgcInfo.nApi;
                    dlInfo.strToken = fgcInfo.strToken;
                    dlInfo.strFileName = Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                    dlInfo.strDirectory = TEMPDIR;
                    // Same per-file flow as FGCApiDownloadAddressFile: download <stem>.zip into
                    // TEMPDIR, then unpack.
                    int rc = FGCApiDownloadFile(dlInfo, "Address");
                    if (rc > 0)
                    {
                        return rc;
                    }

                    // The Address password is fetched again for every item.
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("Address", fgcInfo.strToken), ".json", true, 65001, true, ""))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return 100;
                    }
                }
                else
                {
                    // The token and lock checks run again for every file, so a lock taken by
                    // someone else mid-loop stops the remaining copies.
                    int rc = LocalAuth(fgcInfo);
                    if (rc > 0)
                    {
                        return rc;
                    }
                    rc = LocalLockChk(fgcInfo);
                    if (rc > 0)
                    {
                        return rc;
                    }

                    // Copies each chosen file from the user's address folder into the caller's
                    // directory.
                    string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                        + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                        + "\\address\\" + fgcInfo.strFileName;
                    string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                    FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);
                }
            }

            // Reached only when every selected file succeeded.
            restoreDlg.Dispose();

            return 0;
        }

        /// <summary>
        /// Remote mode downloads and unpacks a layout zip. Local mode copies the file from the
        /// shared files\layout folder, not from a per-user folder, and checks no lock.
        /// </summary>
        public int FGCApiDownloadLayoutFile(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // ダウンロード
                FGCParamInfo dlInfo = new FGCParamInfo();
                dlInfo.nApi = fgcInfo.nApi;
                dlInfo.strToken = fgcInfo.strToken;
                dlInfo.strFileName = Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                dlInfo.strDirectory = TEMPDIR;
                int rc = FGCApiDownloadFile(dlInfo, "Layout");
                if (rc > 0)
                {
                    return rc;
                }

                // Unpacking differs from the address case: the extension argument is ".exe" with
                // false, 932 and true. The zip is opened with the Layout password.
                if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("Layout", fgcInfo.strToken), ".exe", false, 932, true, ""))
                {
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 100;
                }
            }
            else
            {
                // Layouts are not locked, so only the token is checked.
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                // The source is shared by all local users. The copy overwrites a same-named file
                // in strDirectory.
                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\layout\\" + fgcInfo.strFileName;
                string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);
            }

            return 0;
        }

        /// <summary>
        /// Same two paths as the layout download, using the BackGround type, the BackGround
        /// password and the files\background folder.
        /// </summary>
        public int FGCApiDownloadBackGroundFile(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // ダウンロード
                FGCParamInfo dlInfo = new FGCParamInfo();
                dlInfo.nApi = fgcInfo.nApi;
                dlInfo.strToken = fgcInfo.strToken;
                dlInfo.strFileName = Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                dlInfo.strDirectory = TEMPDIR;
                int rc = FGCApiDownloadFile(dlInfo, "BackGround");
                if (rc > 0)
                {
                    return rc;
                }

                // Uses the same unpack arguments as the layout download, except for the password
                // type.
                if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("BackGround", fgcInfo.strToken), ".exe", false, 932, true, ""))
                {
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 100;
                }
            }
            else
            {
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                // Copies from the shared background folder into the caller's directory.
                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\background\\" + fgcInfo.strFileName;
                string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);
            }

            return 0;
        }

        /// <summary>
        /// Same two paths as the layout download, using the Illust type, the Illust password and
        /// the files\illust folder.
        /// </summary>
        public int FGCApiDownloadIllustFile(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // ダウンロード
                FGCParamInfo dlInfo = new FGCParamInfo();
                dlInfo.nApi = fgcInfo.nApi;
                dlInfo.strToken = fgcInfo.strToken;
                dlInfo.strFileName = Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + ".zip";
                dlInfo.strDirectory = TEMPDIR;
                int rc = FGCApiDownloadFile(dlInfo, "Illust");
                if (rc > 0)
                {
                    return rc;
                }

                // A false result from unpacking gives 100 after the message box.
                if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("Illust", fgcInfo.strToken), ".exe", false, 932, true, ""))
                {
                    MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 100;
                }
            }
            else
            {
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                // Copies from the shared illustration folder, with no lock check.
                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\illust\\" + fgcInfo.strFileName;
                string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
                FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);
            }

            return 0;
        }


        /// <summary>
        /// Remote mode writes the server's Address list into strDirectory. Local mode copies the
        /// list kept in the user folder. FGCApiDownloadAddressFiles relies on both for its remote
        /// list.
        /// </summary>
        public int FGCApiDownloadAddressFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // The remote path needs only strToken, strDirectory and strFileName to be set.
                return FGCApiDownloadFileList(fgcInfo, "Address");
            }

            // The local path fails with 2 or 99 when the token is unknown or older than 24 hours.
            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            // Reads the list from the root of the user's folder, where the list upload methods
            // place it.
            string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            // The target is strDirectory + \ + name. With TEMPDIR as the directory this gives a
            // doubled separator, which Windows paths accept.
            string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Same as the address list download but for the Layout list. FGCApiDownloadCntThumbnails
        /// calls it with nApi 401.
        /// </summary>
        public int FGCApiDownloadLayoutFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                return FGCApiDownloadFileList(fgcInfo, "Layout");
            }

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Same as the address list download but for the BackGround list.
        /// FGCApiDownloadCntThumbnails calls it with nApi 402.
        /// </summary>
        public int FGCApiDownloadBackGroundFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                return FGCApiDownloadFileList(fgcInfo, "BackGround");
            }

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Same as the address list download but for the Illust list. FGCApiDownloadCntThumbnails
        /// calls it with nApi 403.
        /// </summary>
        public int FGCApiDownloadIllustFileList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                return FGCApiDownloadFileList(fgcInfo, "Illust");
            }

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\" + fgcInfo.strFileName;
            string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Fetches the shop information list. Remote mode calls the store endpoint without a token;
        /// local mode copies from files\pay1.
        /// </summary>
        public int FGCApiDownloadPay1InfoList(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // The list type for the store endpoint is Store1.
                return FGCApiDownloadStoreFile(fgcInfo, "Store1");
            }

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            // Local mode still needs a valid token, even though the store download itself sends
            // none.
            string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\pay1\\" + fgcInfo.strFileName;
            string strDestFilePath = fgcInfo.strDirectory + "\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Copy(strSrcFilePath, strDestFilePath, true);

            return 0;
        }

        /// <summary>
        /// Remote mode asks the server for a lock. Local mode appends a name,token line to
        /// lockfile.txt, which LocalLockChk and the local unlock read.
        /// </summary>
        public int FGCApiLockAddressFile(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // Goes to the server without a prior local check.
                return FGCApiLockFile(fgcInfo, "Address");
            }

            // Only a valid token may record a lock.
            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            // ロック情報に上書き
            string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\lock\\lockfile.txt";
            // The line starts with the file name and ends with the token. A second lock on the
            // same file just adds another line.
            string strLogLockInfo = fgcInfo.strFileName + "," + fgcInfo.strToken + "\r\n";
            Encoding enc = Encoding.GetEncoding("UTF-8");
            // Opened in append mode, so lockfile.txt is created if missing and earlier locks are
            // kept.
            StreamWriter sw = new StreamWriter(strTmp, true, enc);
            sw.Write(strLogLockInfo);
            sw.Close();

            return 0;
        }
        /// <summary>
        /// Remote mode asks the server to unlock. Local mode rewrites lockfile.txt without the
        /// lines for this file, through a temporary file that then replaces the original.
        /// </summary>
        public int FGCApiUnLockAddressFile(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                return FGCApiUnLockFile(fgcInfo, "Address");
            }

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            // ロック情報削除
            string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\lock\\lockfile.txt";
            // The temporary file sits beside lockfile.txt and is copied over it once filtering is
            // finished.
            string strTmpTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\lock\\lockfile.tmp";
            // Throws if lockfile.txt does not exist. Unlike LocalLockChk, there is no existence
            // check here.
            StreamReader sr = new StreamReader(strTmp);
            // The second argument opens the temporary file for appending.
            StreamWriter sw = new StreamWriter(strTmpTmp, true);
            while (sr.Peek() > -1)
            {
                string strTxt = sr.ReadLine();
                // Drops every line containing the file name anywhere, whichever token recorded it.
                // All other lines are copied in their original order.
                if (strTxt.IndexOf(fgcInfo.strFileName) == -1)
                {
                    sw.WriteLine(strTxt);
                }
            }
            sr.Close();
            sw.Close();
            // Both streams are closed first, so the copy sees the complete filtered content. The
            // temporary file is then removed.
            FGCFileIOUtil.Copy(strTmpTmp, strTmp, true);
            FGCFileIOUtil.Delete(strTmpTmp);

            return 0;
        }

        /// <summary>
        /// Remote mode deletes on the server. Local mode removes the file from the user's address
        /// folder, after the token check and a check that no other token holds its lock.
        /// </summary>
        public int FGCApiDeleteAddressFile(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                return FGCApiDeleteFile(fgcInfo, "Address");
            }

            int rc = LocalAuth(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            // A lock held under another token blocks the delete with 1.
            rc = LocalLockChk(fgcInfo);
            if (rc > 0)
            {
                return rc;
            }

            // Builds the same path that the local address upload writes to.
            string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                + "\\files\\users\\" + LocalGetUserDirectory(fgcInfo)
                                + "\\address\\" + fgcInfo.strFileName;
            FGCFileIOUtil.Delete(strTmp);

            return 0;
        }
        /// <summary>
        /// An empty strFileName means every layout thumbnail. Remote mode then downloads one bundle
        /// zip and unpacks it; a non-empty name downloads that single thumbnail straight into
        /// fgcInfo.strDirectory. Local mode copies all or one from files\thumbnail\layout.
        /// </summary>
        public int FGCApiDownloadLayoutThumbnail(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                // Length is read directly, so strFileName must not be null here.
                if (fgcInfo.strFileName.Length == 0)
                {
                    // A separate object keeps the caller's directory for unpacking while the
                    // bundle is written into TEMPDIR.
                    FGCParamInfo dlInfo = new FGCParamInfo();
                    dlInfo.nApi = fgcInfo.nApi;
                    dlInfo.strToken = fgcInfo.strToken;
                    // The bundle's name comes from FGCProductInfoUtil, not from the caller.
                    dlInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_LAYOUT;
                    dlInfo.strDirectory = TEMPDIR;
                    // The download's type string is the literal Lauout-Thumb, exactly as written
                    // here. The same literal is used for single-file layout thumbnail downloads
                    // and in FGCApiDownloadCntThumbnails.
                    int rc = FGCApiDownloadFile(dlInfo, "Lauout-Thumb");
                    if (rc > 0)
                    {
                        return rc;
                    }

                    // The password is requested with the type Layout-Thumb. An empty extension
                    // argument is passed, along with false, 932 and true.
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("Layout-Thumb", fgcInfo.strToken), "", false, 932, true, ""))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return 100;
                    }
                }
                else
                {
                    // A single thumbnail is written as is into the caller's directory, with no
                    // unpacking.
                    return FGCApiDownloadFile(fgcInfo, "Lauout-Thumb");
                }
            }
            else
            {
                // Local thumbnail copies need only a valid token.
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                // A shared folder, not a per-user one. Every file in it is a candidate.
                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\thumbnail\\layout\\";
                string strDestFilePath = fgcInfo.strDirectory + "\\";
                // Unlike the other local copies, this creates the target folder when it is
                // missing.
                if (!Directory.Exists(strDestFilePath))
                {
                    FGCDirectoryIOUtil.CreateDirectory(strDestFilePath);
                }
                // True only for an empty name. For example, "" copies the whole folder, while
                // a001.png copies just that file if it exists.
                bool bAllCopy = true;
                if (fgcInfo.strFileName.Length > 0)
                {
                    bAllCopy = false;
                }
                // Inside this loop p is the source file's path and hides the secret field of the
                // same name.
                foreach (string p in Directory.GetFiles(strSrcFilePath))
                {
                    string fp = strDestFilePath + Path.GetFileName(p);
                    // Names are compared with CompareTo on the bare file name, and existing
                    // targets are overwritten.
                    if (bAllCopy || Path.GetFileName(p).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        FGCFileIOUtil.Copy(p, fp, true);
                    }
                }
            }

            return 0;
        }


        /// <summary>
        /// Same structure as FGCApiDownloadLayoutThumbnail, using the BackGround-Thumb type, the
        /// BackGround bundle name and the files\thumbnail\background folder.
        /// </summary>
        public int FGCApiDownloadBackGroundThumbnail(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                if (fgcInfo.strFileName.Length == 0)
                {
                    FGCParamInfo dlInfo = new FGCParamInfo();
                    dlInfo.nApi = fgcInfo.nApi;
                    dlInfo.strToken = fgcInfo.strToken;
                    dlInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_BACKGROUND;
                    dlInfo.strDirectory = TEMPDIR;
                    int rc = FGCApiDownloadFile(dlInfo, "BackGround-Thumb");
                    if (rc > 0)
                    {
                        return rc;
                    }

                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("BackGround-Thumb", fgcInfo.strToken), "", false, 932, true, ""))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return 100;
                    }
                }
                else
                {
                    return FGCApiDownloadFile(fgcInfo, "BackGround-Thumb");
                }
            }
            else
            {
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\thumbnail\\background\\";
                string strDestFilePath = fgcInfo.strDirectory + "\\";
                if (!Directory.Exists(strDestFilePath))
                {
                    FGCDirectoryIOUtil.CreateDirectory(strDestFilePath);
                }
                bool bAllCopy = true;
                if (fgcInfo.strFileName.Length > 0)
                {
                    bAllCopy = false;
                }
                foreach (string p in Directory.GetFiles(strSrcFilePath))
                {
                    string fp = strDestFilePath + Path.GetFileName(p);
                    if (bAllCopy || Path.GetFileName(p).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        FGCFileIOUtil.Copy(p, fp, true);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Same structure as FGCApiDownloadLayoutThumbnail, using the Illust-Thumb type, the Illust
        /// bundle name and the files\thumbnail\illust folder.
        /// </summary>
        public int FGCApiDownloadIllustThumbnail(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                if (fgcInfo.strFileName.Length == 0)
                {
                    FGCParamInfo dlInfo = new FGCParamInfo();
                    dlInfo.nApi = fgcInfo.nApi;
                    dlInfo.strToken = fgcInfo.strToken;
                    dlInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_ILLUST;
                    dlInfo.strDirectory = TEMPDIR;
                    int rc = FGCApiDownloadFile(dlInfo, "Illust-Thumb");
                    if (rc > 0)
                    {
                        return rc;
                    }

                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), GetPInfo3("Illust-Thumb", fgcInfo.strToken), "", false, 932, true, ""))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return 100;
                    }
                }
                else
                {
                    return FGCApiDownloadFile(fgcInfo, "Illust-Thumb");
                }
            }
            else
            {
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\thumbnail\\illust\\";
                string strDestFilePath = fgcInfo.strDirectory + "\\";
                if (!Directory.Exists(strDestFilePath))
                {
                    FGCDirectoryIOUtil.CreateDirectory(strDestFilePath);
                }
                bool bAllCopy = true;
                if (fgcInfo.strFileName.Length > 0)
                {
                    bAllCopy = false;
                }
                foreach (string p in Directory.GetFiles(strSrcFilePath))
                {
                    string fp = strDestFilePath + Path.GetFileName(p);
                    if (bAllCopy || Path.GetFileName(p).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        FGCFileIOUtil.Copy(p, fp, true);
                    }
                }
            }

            return 0;
        }


        /// <summary>
        /// Shop thumbnails work like the other thumbnail downloads, but use the store endpoint,
        /// which sends no token, and unpack without a per-type password.
        /// </summary>
        public int FGCApiDownloadPay1Thumbnail(FGCParamInfo fgcInfo)
        {
            if (!bLocal)
            {
                if (fgcInfo.strFileName.Length == 0)
                {
                    FGCParamInfo dlInfo = new FGCParamInfo();
                    dlInfo.nApi = fgcInfo.nApi;
                    dlInfo.strToken = fgcInfo.strToken;
                    // The bundle name for shop thumbnails comes from FGCProductInfoUtil.
                    dlInfo.strFileName = FGCProductInfoUtil.THUMBNAILZIP_FILENAME_STORE1;
                    dlInfo.strDirectory = TEMPDIR;
                    // Goes through the store download, so the server sees only the type and the
                    // name.
                    int rc = FGCApiDownloadStoreFile(dlInfo, "Store1-Thumb");
                    if (rc > 0)
                    {
                        return rc;
                    }

                    // Only p is passed as a secret. The password slot and the extension slot both
                    // receive empty strings, so GetPInfo3 is not called here.
                    if (!FGCZipConvertUtil.ZipToFile(fgcInfo, dlInfo.strDirectory + dlInfo.strFileName, GetPInfo1(), "", "", false, 932, true, ""))
                    {
                        MessageBox.Show("ダウンロードしたファイルの展開に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return 100;
                    }
                }
                else
                {
                    // A named shop thumbnail is downloaded straight into fgcInfo.strDirectory.
                    return FGCApiDownloadStoreFile(fgcInfo, "Store1-Thumb");
                }
            }
            else
            {
                int rc = LocalAuth(fgcInfo);
                if (rc > 0)
                {
                    return rc;
                }

                string strSrcFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\thumbnail\\pay1\\";
                string strDestFilePath = fgcInfo.strDirectory + "\\";
                if (!Directory.Exists(strDestFilePath))
                {
                    FGCDirectoryIOUtil.CreateDirectory(strDestFilePath);
                }
                bool bAllCopy = true;
                if (fgcInfo.strFileName.Length > 0)
                {
                    bAllCopy = false;
                }
                foreach (string p in Directory.GetFiles(strSrcFilePath))
                {
                    string fp = strDestFilePath + Path.GetFileName(p);
                    if (bAllCopy || Path.GetFileName(p).CompareTo(fgcInfo.strFileName) == 0)
                    {
                        FGCFileIOUtil.Copy(p, fp, true);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// nApi 800 to 803 selects layout, background, illustration or shop. The method fetches
        /// that content's list into TEMPDIR, reads the INI-style list, downloads every item's
        /// thumbnail into fgcInfo.strDirectory one by one, and finally deletes the list. The
        /// per-item downloads always go to the server, even when bLocal is true.
        /// </summary>
        public int FGCApiDownloadCntThumbnails(FGCParamInfo fgcInfo)
        {
            int rc;
            string strListPath = null;
            string strlistindex = null;
            string strThumbnailQueryType = null;

            int[] arrDesc;
            int nDesc;

            // Every list goes into TEMPDIR. In local mode the list methods copy it there from the
            // user folder or from files\pay1.
            FGCParamInfo dlListInfo = new FGCParamInfo();
            dlListInfo.strDirectory = TEMPDIR;
            dlListInfo.strToken = fgcInfo.strToken;

            // Sets four values per case: the field layout array, the column passed as nDesc, the
            // INI section name and the thumbnail query type. Each case also fetches its list.
            switch (fgcInfo.nApi)
            {
                // Layout: section FgcDownLoadLayoutFileList, and column 203 of the content format.
                case 800:
                    arrDesc = FGCIniFileUtil.INI_CNTFORMAT;
                    nDesc = 203;
                    strlistindex = "FgcDownLoadLayoutFileList";
                    strThumbnailQueryType = "Lauout-Thumb";

                    // 一覧取得
                    dlListInfo.nApi = 401;
                    dlListInfo.strFileName = "FgcFileList_Layout.ginfo";
                    // The return code is checked only after the switch, since every case sets rc.
                    rc = FGCApiDownloadLayoutFileList(dlListInfo);
                    break;

                case 801:
                    arrDesc = FGCIniFileUtil.INI_CNTFORMAT;
                    nDesc = 203;
                    strlistindex = "FgcDownLoadBackgrFileList";
                    strThumbnailQueryType = "BackGround-Thumb";

                    // 一覧取得
                    dlListInfo.nApi = 402;
                    dlListInfo.strFileName = "FgcFileList_Backgr.ginfo";
                    rc = FGCApiDownloadBackGroundFileList(dlListInfo);
                    break;

                case 802:
                    arrDesc = FGCIniFileUtil.INI_CNTFORMAT;
                    nDesc = 203;
                    strlistindex = "FgcDownLoadIllustFileList";
                    strThumbnailQueryType = "Illust-Thumb";

                    // 一覧取得
                    dlListInfo.nApi = 403;
                    dlListInfo.strFileName = "FgcFileList_Illust.ginfo";
                    rc = FGCApiDownloadIllustFileList(dlListInfo);
                    break;

                // Shop content uses the store format and column 302, and its list comes through
                // the store endpoint.
                case 803:
                    arrDesc = FGCIniFileUtil.INI_STOREFORMAT;
                    nDesc = 302;
                    strlistindex = "FgcStore1UrlList";
                    strThumbnailQueryType = "Store1-Thumb";

                    // 404 tags the shop list request. Its list file name starts with FgcInfoList
                    // rather than FgcFileList.
                    dlListInfo.nApi = 404;
                    dlListInfo.strFileName = "FgcInfoList_Store1.ginfo";

                    // Returns 0 locally after copying from files\pay1, or the store endpoint's
                    // result remotely.
                    rc = FGCApiDownloadPay1InfoList(dlListInfo);
                    break;

                // Any other nApi gives 99 before anything is fetched.
                default:
                    return 99;
            }

            // A failed list fetch stops everything, and no thumbnail is downloaded.
            if (rc > 0)
            {
                return rc;
            }

            // The list sits in TEMPDIR under the name chosen in the switch.
            strListPath = TEMPDIR + dlListInfo.strFileName;

            // A missing section or key gives 0, so no item is processed.
            UInt32 cnt = FGCIniFileUtil.GetProfileInt(strlistindex, "Count", strListPath, 0);
            // Keys run from Item1 to ItemN. With Count=3, the keys read are Item1, Item2 and
            // Item3.
            for (int i = 0; i < cnt; i++)
            {
                // An absent key yields "", which is still passed on to the CSV parser.
                string strKey = "Item" + (i + 1).ToString();
                string strValue = FGCIniFileUtil.GetProfileString(strlistindex, strKey, strListPath, "");

                // GetCsvValue reshapes the raw value, and GetValueFromFormat picks the nDesc
                // column as arrDesc describes. A null result skips the item silently.
                string strCsvValue = FGCIniFileUtil.GetCsvValue(strValue);
                string strFileName = FGCIniFileUtil.GetValueFromFormat(strCsvValue, arrDesc, nDesc);
                if (strFileName != null)
                {
                    // Keeps only what follows the last slash. For example, img/thumb/a001.png
                    // becomes a001.png, and a value without a slash is kept whole because
                    // LastIndexOf returns -1.
                    strFileName = strFileName.Substring(strFileName.LastIndexOf('/') + 1);

                    // Overwrites the caller's strFileName with each item's name. After the loop it
                    // holds the last name processed.
                    fgcInfo.strFileName = strFileName;
                    // Shop thumbnails use the token-less store endpoint, and all other types use
                    // the regular file endpoint.
                    if (fgcInfo.nApi != 803)
                    {
                        rc = FGCApiDownloadFile(fgcInfo, strThumbnailQueryType);
                    }
                    else
                    {
                        rc = FGCApiDownloadStoreFile(fgcInfo, strThumbnailQueryType);
                    }
                    // The first failing item stops the loop, and the list file is left in TEMPDIR.
                    if (rc > 0)
                    {
                        return rc;
                    }
                }
            }

            // Thumnail用のファイルリストを削除
            FGCFileIOUtil.Delete(strListPath);

            // Reached only after every listed item was downloaded or skipped.
            return 0;
        }

        // APIを使わずローカルで認証
        public int LocalUserAuth(string strMail, string strPass)
        {
            // Builds the exact prefix a user.txt line must start with, for example
            // Mail:m1,Password:p1.
            string strTarget  = "Mail:" + strMail + ",Password:" + strPass;

            // When bLocal is false the method returns 0 without checking anything.
            if (bLocal)
            {
                string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                            + "\\files\\auth\\user.txt";

                // A missing user file gives 99 with no message.
                if (!File.Exists(strTmp))
                {
                    return 99;
                }

                bool bFind = false;

                Encoding enc = Encoding.GetEncoding("UTF-8");
                // user.txt is read as UTF-8, matching the encoding token.txt is written with.
                StreamReader sr = new StreamReader(strTmp, enc);
                while (sr.Peek() > -1)
                {
                    string strTxt = sr.ReadLine();
                    // Cuts each line at the first comma after Password: and compares the result
                    // with the target. For Mail:m1,Password:p1,Directory:d1 the compared part is
                    // Mail:m1,Password:p1. Every line must contain Password: followed later by a
                    // comma, or Substring throws.
                    if (strTxt.Substring(0, strTxt.IndexOf(',',strTxt.IndexOf("Password:"))).CompareTo(strTarget) == 0)
                    {
                        bFind = true;
                        break;
                    }
                }
                // A message box is shown only for a real mismatch, not for a missing file.
                if(!bFind)
                {
                    MessageBox.Show("メールアドレスまたはパスワードが間違っています。");
                    return 99;
                }

            }

            // Also returned when a matching line is found in local mode.
            return 0;
        }

        // APIを使わず保存したディレクトリを取得
        public string LocalGetUserDirectory(FGCParamInfo fgcInfo)
        {
            // Stays null when bLocal is false, when either file is missing, or when no line
            // matches. Callers concatenate it into paths without checking.
            string strDirectory = null;

            // Runs two lookups: the token selects a token.txt line, and that line's mail selects a
            // user.txt line.
            if (bLocal)
            {
                // ローカルのトークンファイルのパスを生成
                string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\auth\\token.txt";

                // ローカルのトークンファイルがあるかをチェック
                if (!File.Exists(strTmp))
                {
                    return null;
                }

                // トークンファイルをオープン
                StreamReader sr = new StreamReader(strTmp);

                // 処理１
                // トークンファイルを一行ずつ読んでいく
                while (sr.Peek() > -1)
                {
                    // Every token.txt line is scanned, and each line that contains the token
                    // triggers a user.txt scan.
                    string strToken = sr.ReadLine();
                    // Matches on substring. The mail part is taken from the start of Mail: up to
                    // the line's first comma. For Mail:m1,Token:T,Time:... this gives Mail:m1,
                    // with the prefix included, which is what user.txt lines also begin with.
                    if (strToken.IndexOf(fgcInfo.strToken) != -1)
                    {
                        // fgcInfo.strToken と strToken（行データ）の中に文字列があれば一致と見なして抽出する。
                        // 抽出した文字列からメールアドレスを取得
                        string strMail = strToken.Substring(strToken.IndexOf("Mail:"), strToken.IndexOf(',', strToken.IndexOf("Mail:") - strToken.IndexOf("Mail:")));

                        // ローカルのユーザファイルのパスを生成
                        string strMailTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                            + "\\files\\auth\\user.txt";

                        // ローカルのユーザファイルがあるかをチェック
                        if (!File.Exists(strMailTmp))
                        {
                            return null;
                        }

                        // ユーザファイルをオープン
                        StreamReader mailsr = new StreamReader(strMailTmp);

                        // 処理２
                        // ユーザファイルを一行ずつ読んでいきます。
                        while (mailsr.Peek() > -1)
                        {
                            // Each user.txt line containing the Mail:... text sets the directory
                            // to everything after Directory:. If several lines match, the last one
                            // wins.
                            string strUserList = mailsr.ReadLine();


                            // 処理１で取得した文字列からメールアドレスを含んでいるか
                            if (strUserList.IndexOf(strMail) != -1)
                            {
                                // DirectoryValを抽出
                                strDirectory = strUserList.Substring(strUserList.IndexOf("Directory:") + "Directory:".Length);
                            }
                        }

                        // ファイルを閉じる
                        mailsr.Close();
                    }
                }

                // ファイルを閉じる
                sr.Close();
            }

            // Returns the last directory found across all matching token lines, or null.
            return strDirectory;
        }

        // 認証
        public int LocalAuth(FGCParamInfo fgcInfo)
        {
            // Outside local mode the method returns 0, leaving authentication to the server.
            if (bLocal)
            {
                // ローカルのトークンファイルのパスを生成
                string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\auth\\token.txt";

                // ローカルのトークンファイルがあるかをチェック
                if (!File.Exists(strTmp))
                {
                    // No token file means no one has signed in locally, so the method returns 99
                    // without a message.
                    return 99;
                }

                // Becomes true only when a line with the token is at most a day old. Any expired
                // matching line ends the method with 2 first.
                bool bSuccsessAuth = false;

                // トークンファイルをオープン
                StreamReader sr = new StreamReader(strTmp);

                // 処理１
                // トークンファイルを一行ずつ読んでいく
                while (sr.Peek() > -1)
                {
                    // All lines are scanned. A line matches if it contains the token anywhere, so
                    // an empty token matches every line.
                    string strToken = sr.ReadLine();
                    if (strToken.IndexOf(fgcInfo.strToken) != -1)
                    {
                        // トークンの経過時間をチェック
                        DateTime strTime = DateTime.Parse(strToken.Substring(strToken.IndexOf("Time:") + "Time".Length + 1));
                        // The Time part starts after "Time".Length + 1 = 5 characters, which is
                        // the length of Time:. It is parsed with the current culture, the same way
                        // token.txt was written. 86400 seconds is 24 hours, so a token written 25
                        // hours ago returns 2.
                        if ((DateTime.Now - strTime).TotalSeconds <= 86400d)
                        {
                            bSuccsessAuth = true;
                        }
                        else
                        {
                            MessageBox.Show("トークンの有効期限が切れています。\r\n再認証が必要です。");
                            // Returns straight away, so a later, fresher line for the same token
                            // is never reached.
                            return 2;
                        }
                    }
                }
                // Closed only when the whole file was read without finding an expired match.
                sr.Close();

                // No matching line at all also gives 2, together with a message asking to sign in
                // again.
                if (!bSuccsessAuth)
                {
                    MessageBox.Show("有効なトークンではありません。\r\n再認証が必要です。");
                    return 2;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 if lockfile.txt has a line naming the file but not containing the caller's
        /// token. It returns 0 when the file is unlocked or locked by this token, and 99 when
        /// lockfile.txt is missing.
        /// </summary>
        public int LocalLockChk(FGCParamInfo fgcInfo)
        {
            if (bLocal)
            {
                // ローカルのロックファイルのパスを生成
                string strTmp = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                    + "\\files\\lock\\lockfile.txt";

                // ローカルのロックファイルがあるかをチェック
                if (!File.Exists(strTmp))
                {
                    // A missing lock file is a failure here, so local uploads, downloads and
                    // deletes of address files need lockfile.txt to exist.
                    return 99;
                }

                // ロックファイルをオープン
                StreamReader sr = new StreamReader(strTmp);

                // 処理１
                // ファイルを一行ずつ読んでいく
                while (sr.Peek() > -1)
                {
                    // Both tests are substring searches on the whole name,token line.
                    string strFile = sr.ReadLine();
                    // Lines that do not mention the file are ignored.
                    if (strFile.IndexOf(fgcInfo.strFileName) != -1)
                    {
                        // A line naming the file without this token means another session holds
                        // the lock. The reader is closed before the message and the return of 1.
                        if (strFile.IndexOf(fgcInfo.strToken) == -1)
                        {
                            // 処理が終わったら、ファイルを閉じる
                            sr.Close();
                            MessageBox.Show("ファイルはロックされています。");
                            return 1;
                        }
                    }
                }

                // 処理が終わったら、ファイルを閉じる
                sr.Close();
            }

            // Returned both for files with no lock line and for files locked only by this token.
            return 0;
        }

        /// <summary>
        /// Returns the value assembled in the constructor. Every call gives the same string for the
        /// life of the instance.
        /// </summary>
        public string GetPInfo1()
        {
            return p;
        }

        /// <summary>
        /// Joins a directory and a file name into a full path and refuses any name whose resolved
        /// path falls outside that directory. The download helpers rely on it before creating
        /// files.
        /// </summary>
        private static string GetPathInDirectory(string strDir, string strName)
        {
            // The base gets a trailing separator so that a sibling folder such as C:\T2 cannot
            // pass the prefix test meant for C:\T.
            string strBase = Path.GetFullPath(strDir + "\\");
            string strPath = Path.GetFullPath(strDir + "\\" + strName);
            // Compares without regard to case, as Windows paths do. For example, directory C:\T
            // with name ..\x.dat resolves to C:\x.dat, which lacks the C:\T\ prefix and throws.
            if (!strPath.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("ファイル名が正しくありません。");
            }
            // The resolved absolute path, which the callers open with FileMode.Create.
            return strPath;
        }
    }
}
