/*
 * Wraps each cloud-server API call the manager uses (store-file download, update-file listing,
 * binary upload, file lock and unlock, deletion, contents download, usage reporting and ranking,
 * licence periods, version check, zip-password lookup and file registration) as a method on the
 * shared partial FGCProcess class. Almost every method first calls IsOnLine, builds either a query
 * string or a JSON body serialized with DataContractJsonSerializer, and sends it through
 * FGCHttpUtil.httpRequest against pdtContainer's server address. The reply comes back as a
 * MemoryStream that is written to disk, parsed into a response contract, or ignored. Failures add
 * a text to the shared lstResMessages list and come back as integer codes: 106 when offline, 2 for
 * a 401 reply or response status 1 to 3, and 102 for other failures, with 0 for success. Some
 * results are written back into the caller's FGCParamInfo (passed by ref) or into the registry,
 * and GetPInfo3 caches its result in strP3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using System.Windows.Forms;
using System.Net;
using FgwCloud;
using FgwCloudDataContractX;
using System.Runtime.Serialization.Json;
using System.Diagnostics;

namespace FgcManagerX
{
    public partial class FGCProcess
    {
        // 保存ファイルダウンロード
        private int FGCApiDownloadStoreFile(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(false, "")) return 106;

            // Every exception thrown while requesting or writing is caught below, recorded in
            // lstResMessages and turned into 102, so callers only ever see a code.
            try
            {
                HttpStatusCode nHttpStatu = 0;
                string strMessage = "";
                Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
                // Only the file name is URL-encoded as UTF-8; the store id and file type go in as
                // they are, so a name with a space such as "a b.txt" becomes "filename=a+b.txt".
                string strQueryString = "storeid=" + fgcInfo.nStoreId.ToString() + "&filetype=" + fgcInfo.strFileType +
                                        "&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enc);

                // The endpoint is the server address joined to the API version. The numeric and
                // empty arguments are the same ones every other plain query-string GET in this
                // class passes.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgdownloadstorefile",
                    strQueryString, 0, 0, ref nHttpStatu, ref strMessage, null, "", null);

                // A null stream means no response could be read at all, so no message is recorded
                // here and the caller gets the generic failure code.
                if (ms == null)
                {
                    return 102;
                }

                // The download endpoint's body is not parsed as JSON on failure; only the message
                // text filled in by httpRequest is kept.
                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    // An HTTP 401 is reported as 2 so the caller can tell an authentication
                    // failure apart from other errors (102).
                    if (nHttpStatu == HttpStatusCode.Unauthorized)
                    {
                        return 2;
                    }
                    return 102;
                }

                // An empty body counts as success but creates no local file, so any existing file
                // at the target path is left untouched.
                if (ms.Length == 0)
                {
                    ms.Dispose();
                    return 0;
                }

                // The whole reply is copied into one array before the file is opened, so a failed
                // request never truncates an existing file.
                Byte[] bContents = ms.ToArray();

                // FileMode.Create overwrites any file of the same name in strDirectory; the path
                // is built with a literal backslash, so strDirectory should not end with one.
                FileStream fs = new FileStream(fgcInfo.strDirectory + "\\" + fgcInfo.strFileName, FileMode.Create, FileAccess.ReadWrite);
                fs.Write(bContents, 0, bContents.Length);
                fs.Close();

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // 更新ファイル一覧取得要求
        private int FGCApiUpdateFileList(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                // Here the JSON response contract is read only when the request fails, to take the
                // server's status and message; a successful reply body is not used.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGUpdateFileList));
                FGCResponseDataFGUpdateFileList resFileList = new FGCResponseDataFGUpdateFileList();

                HttpStatusCode nHttpStatu = 0;
                string strMessage = "";
                Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
                string strQueryString = "";

                // サーバへのアクセス
                if (fgcInfo.dtSyncTime == new DateTime())
                {
                    // A default DateTime (no previous sync) leaves out the sync parameters, so the
                    // server is asked for the list without a time filter.
                    strQueryString =
                        "listtype=" + fgcInfo.strFileType + "&" +
                        "filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enc) + "&" +
                        "token=" + fgcInfo.strToken;
                }
                else
                {
                    // The sync time is split into an eight-digit day and a nine-digit time with
                    // milliseconds; for example 13:05:07.042 becomes synctime=130507042.
                    strQueryString =
                        "listtype=" + fgcInfo.strFileType + "&" +
                        "filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enc) + "&" +
                        "syncday=" + fgcInfo.dtSyncTime.ToString("yyyyMMdd") + "&" +
                        "synctime=" + fgcInfo.dtSyncTime.ToString("HHmmssfff") + "&" +
                        "token=" + fgcInfo.strToken;
                }

                // The file at strFilePath is handed to httpRequest along with the query string;
                // the 1, 2 pair differs from the plain GET calls and from the upload call.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgupdatefilelist",
                    strQueryString, 1, 2, ref nHttpStatu, ref strMessage, null, fgcInfo.strFilePath, null);

                if (ms == null)
                {
                    return 102;
                }

                // On a non-success status the body is expected to be the JSON error contract; if
                // it cannot be parsed, the exception is caught below and the result is 102.
                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    // The server's own message replaces the transport message only when it is
                    // non-empty.
                    resFileList = (FGCResponseDataFGUpdateFileList)serializer.ReadObject(ms);
                    if (resFileList.message.Length > 0) strMessage = resFileList.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    // Server statuses 1, 2 and 3 are all reported as 2, the same code a 401 gives
                    // in the download methods; any other status gives 102.
                    if (resFileList.status == 1 || resFileList.status == 2 || resFileList.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // バイナリファイルアップロード
        private int FGCApiUploadBinaryFile(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(false, "")) return 106;
            
            try
            {
                // Follows the same pattern as the update-file list: query string plus local file,
                // with the response contract read only on failure.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGUploadBinaryFile));
                FGCResponseDataFGUploadBinaryFile resUploadInfo = new FGCResponseDataFGUploadBinaryFile();

                Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
                HttpStatusCode nHttpStatu = 0;
                string strMessage = "";
                // The token travels in the query string; only the file name is URL-encoded.
                string strQueryString =
                    "filetype=" + fgcInfo.strFileType + "&" +
                    "filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, enc) + "&" +
                    "token=" + fgcInfo.strToken;

                // The 1, 1 argument pair is used only by this upload call; strFilePath names the
                // local file that is sent.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fguploadbinaryfile",
                    strQueryString, 1, 1, ref nHttpStatu, ref strMessage, null, fgcInfo.strFilePath, null);

                if (ms == null)
                {
                    return 102;
                }

                // Error handling matches FGCApiUpdateFileList: server message first, statuses 1 to
                // 3 mapped to 2, all else to 102.
                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    resUploadInfo = (FGCResponseDataFGUploadBinaryFile)serializer.ReadObject(ms);
                    if (resUploadInfo.message.Length > 0) strMessage = resUploadInfo.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (resUploadInfo.status == 1 || resUploadInfo.status == 2 || resUploadInfo.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // ロックリクエスト
        private int FGCApiLockFile(ref FGCParamInfo fgcInfo, String strFileType)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                // Lock requests go as a JSON body instead of a query string, so separate
                // serializers exist for the request and response contracts.
                DataContractJsonSerializer reqSerializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGLockFile));
                DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGLockFile));
                FGCRequestDataFGLockFile reqLockFile = new FGCRequestDataFGLockFile();
                FGCResponseDataFGLockFile resLockFile = new FGCResponseDataFGLockFile();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

                // The file type comes from the strFileType parameter, not from
                // fgcInfo.strFileType, so callers can lock a different type than the one stored in
                // fgcInfo.
                reqLockFile.token = fgcInfo.strToken;
                reqLockFile.filetype = strFileType;
                reqLockFile.filename = fgcInfo.strFileName;
                // The request time is sent as separate day and time strings; the milliseconds
                // follow a colon (for example 13:05:07:042), and the server's locked time must
                // come back in the same shape for the parse below.
                reqLockFile.lockday = fgcInfo.fgcLckVal.dtLockReqTime.ToString("yyyy/MM/dd");
                reqLockFile.locktime = fgcInfo.fgcLckVal.dtLockReqTime.ToString("HH:mm:ss:fff");
                MemoryStream msRequest = new MemoryStream();
                reqSerializer.WriteObject(msRequest, reqLockFile);
                // The write leaves the stream positioned at its end; rewinding to 0 is needed or
                // the reader handed to httpRequest would see an empty body.
                msRequest.Position = 0;

                // The serialized JSON is passed to httpRequest as a StreamReader; closing it after
                // the call also releases the underlying MemoryStream.
                StreamReader strmReader = new StreamReader(msRequest);

                // The query string is empty because everything, including the token, is in the
                // JSON body.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fglockfile",
                    "", 1, 0, ref nHttpStatu, ref strMessage, strmReader, "", null);

                strmReader.Close();
                msRequest.Dispose();

                if (ms == null)
                {
                    return 102;
                }

                // The response is parsed before the status check because both success and failure
                // replies carry the lock contract with status and message.
                resLockFile = (FGCResponseDataFGLockFile)resSerializer.ReadObject(ms);

                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    if (resLockFile.message.Length > 0) strMessage = resLockFile.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (resLockFile.status == 1 || resLockFile.status == 2 || resLockFile.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                // The server's locked day and time are joined with a space to match the
                // "yyyy/MM/dd HH:mm:ss:fff" pattern; a mismatch throws and is reported as 102.
                String strDateTime = resLockFile.lockedday + " " + resLockFile.lockedtime;

                // The server's lock time and timeout are stored in fgcInfo.fgcLckVal, which the
                // caller receives back by ref.
                fgcInfo.fgcLckVal.dtLockResTime = DateTime.ParseExact(strDateTime, "yyyy/MM/dd HH:mm:ss:fff", null);
                fgcInfo.fgcLckVal.nTimeOut = resLockFile.timeout;

                // ロック済みフラグ
                if (fgcInfo.fgcLckVal.dtLockReqTime.CompareTo(fgcInfo.fgcLckVal.dtLockResTime) == 0)
                {
                    // The lock counts as held by this client only if the server's lock time equals
                    // the requested time to the millisecond; any other time means someone else's
                    // lock is in place, and the method still returns 0.
                    fgcInfo.fgcLckVal.bLockSuccess = true;
                }
                else
                {
                    fgcInfo.fgcLckVal.bLockSuccess = false;
                }

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // アンロック
        private int FGCApiUnLockFile(ref FGCParamInfo fgcInfo, String strFileType)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                DataContractJsonSerializer reqSerializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGUnLockFile));
                DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGUnLockFile));
                FGCRequestDataFGUnLockFile reqUnLockFile = new FGCRequestDataFGUnLockFile();
                FGCResponseDataFGUnLockFile resUnLockFile = new FGCResponseDataFGUnLockFile();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

                reqUnLockFile.token = fgcInfo.strToken;
                reqUnLockFile.filetype = strFileType;
                reqUnLockFile.filename = fgcInfo.strFileName;
                // forcibly is set to 1 only when a forced unlock was requested; otherwise it keeps
                // the contract's default value.
                if (fgcInfo.fgcLckVal.bForciblyUnLock) reqUnLockFile.forcibly = 1;

                MemoryStream msRequest = new MemoryStream();
                reqSerializer.WriteObject(msRequest, reqUnLockFile);
                msRequest.Position = 0;

                StreamReader strmReader = new StreamReader(msRequest);

                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgunlockfile",
                    "", 1, 0, ref nHttpStatu, ref strMessage, strmReader, "", null);

                strmReader.Close();
                msRequest.Dispose();

                if (ms == null)
                {
                    return 102;
                }

                // The response is parsed before the status check so that the server's message can
                // replace the transport message on failure; a successful unlock reads nothing
                // further from it.
                resUnLockFile = (FGCResponseDataFGUnLockFile)resSerializer.ReadObject(ms);

                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    if (resUnLockFile.message.Length > 0) strMessage = resUnLockFile.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (resUnLockFile.status == 1 || resUnLockFile.status == 2 || resUnLockFile.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // ファイル削除
        private int FGCApiDeleteFile(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                DataContractJsonSerializer reqSerializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGDeleteFile));
                DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGDeleteFile));
                FGCRequestDataFGDeleteFile reqDeleteFile = new FGCRequestDataFGDeleteFile();
                FGCResponseDataFGDeleteFile resDeleteFile = new FGCResponseDataFGDeleteFile();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");

                List<FGCSubDataRequestFileDEL> lstFile = new List<FGCSubDataRequestFileDEL>();
                reqDeleteFile.token = fgcInfo.strToken;

                // Each entry gets its position in fgcInfo.lstFiles as index, 0 to n-1 in order, so
                // replies can be matched back to the caller's list.
                for (int i = 0; i < fgcInfo.lstFiles.Count; i++)
                {
                    FGCSubDataRequestFileDEL file = new FGCSubDataRequestFileDEL();

                    file.index = i;
                    file.filetype = fgcInfo.lstFiles[i].filetype;
                    file.filename = fgcInfo.lstFiles[i].filename;
                    lstFile.Add(file);
                }

                // count is set from the same list as the array, so the two always agree.
                reqDeleteFile.file = lstFile.ToArray();
                reqDeleteFile.count = lstFile.Count;

                // 削除対象ファイルがなければここで終了
                if (reqDeleteFile.file.Length == 0)
                {
                    // With no files to delete the method returns success without contacting the
                    // server; the online check above has still run.
                    return 0;
                }

                MemoryStream msRequest = new MemoryStream();
                reqSerializer.WriteObject(msRequest, reqDeleteFile);
                msRequest.Position = 0;

                StreamReader strmReader = new StreamReader(msRequest);

                // All files are sent in one JSON request; the reply is checked only for overall
                // status, not per file.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgdeletefile",
                    "", 1, 0, ref nHttpStatu, ref strMessage, strmReader, "", null);

                strmReader.Close();
                msRequest.Dispose();

                if (ms == null)
                {
                    return 102;
                }

                resDeleteFile = (FGCResponseDataFGDeleteFile)resSerializer.ReadObject(ms);

                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    if (resDeleteFile.message.Length > 0) strMessage = resDeleteFile.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (resDeleteFile.status == 1 || resDeleteFile.status == 2 || resDeleteFile.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        /// <summary>
        /// Returns the password string fetched from the server for the given file type and token,
        /// caching it in strP3. There is no try/catch and no online check here, so network and
        /// parse exceptions reach the caller.
        /// </summary>
        public String GetPInfo3(String strType, String strToken)
        {
            // The server is contacted only while the cached value is still empty; once a value has
            // been stored, later calls return it whatever strType or strToken are.
            if (strP3.Equals(""))
            {
                DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetZipPasswordFromToken));
                FGCResponseDataFGGetZipPasswordFromToken resGetZip = new FGCResponseDataFGGetZipPasswordFromToken();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                String strQueryString =
                    "filetype=" + strType + "&" +
                    "token=" + strToken;

                // Neither strType nor strToken is URL-encoded before being put into the query
                // string.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fggetzippasswordfromtoken",
                    strQueryString, 0, 0, ref nHttpStatu, ref strMessage, null, "", null);

                if (ms == null)
                {
                    return "";
                }

                // The body is parsed before the status check so the server's message can be kept
                // on failure.
                resGetZip = (FGCResponseDataFGGetZipPasswordFromToken)resSerializer.ReadObject(ms);

                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    if (resGetZip.message.Length > 0) strMessage = resGetZip.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    // On failure "" is returned and strP3 stays empty, so the next call tries the
                    // server again.
                    return "";
                }

                // パスワード文字列（P3）特定
                strP3 = resGetZip.password;

                ms.Dispose();
            }

            // Callers get "" for every failure path that does not throw, and cannot tell it apart
            // from an empty password value.
            return strP3;
        }

        // 各種データ取得
        private int FGCApiGetContentsInfo(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                // Unlike FGCApiUpdateFileList, the sync day and time are always sent, even when
                // dtSyncTime is the default value.
                String strQueryString =
                    "token=" + fgcInfo.strToken + "&" +
                    "filetype=" + fgcInfo.strFileType + "&" +
                    "syncday=" + fgcInfo.dtSyncTime.ToString("yyyyMMdd") + "&" +
                    "synctime=" + fgcInfo.dtSyncTime.ToString("HHmmssfff");

                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fggetcontentinfo",
                    strQueryString, 0, 0, ref nHttpStatu, ref strMessage, null, "", null);

                if (ms == null)
                {
                    return 102;
                }

                // Like the store-file download, failures use the transport message only, and a 401
                // gives 2.
                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (nHttpStatu == HttpStatusCode.Unauthorized)
                    {
                        return 2;
                    }
                    return 102;
                }

                // 404エラー対応　コンテンツ情報がからの場合はサーバーからの情報が空っぽのファイルデータ（長さ0）がくる
                if (ms.Length == 0)
                {
                    // An empty body is how the server reports that there is no content for the
                    // request, so it is treated as success and no file is written.
                    return 0;
                }

                Byte[] bContents = ms.ToArray();
                // The downloaded bytes replace any file named strFileName in strDirectory.
                FileStream fs = new FileStream(fgcInfo.strDirectory + "\\" + fgcInfo.strFileName, FileMode.Create, FileAccess.ReadWrite);
                fs.Write(bContents, 0, bContents.Length);
                fs.Close();

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // 利用情報送信
        public int FGCApiSendUseInfo(ref FGCParamInfo fgcInfo)
        {
            // Reporting usage is best-effort: there is no online check, and every exception is
            // swallowed, so the method returns 0 in all cases.
            try
            {
                DataContractJsonSerializer reqSerializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGSendUseInfo));
                DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGSendUseInfo));
                FGCRequestDataFGSendUseInfo reqUseInfo = new FGCRequestDataFGSendUseInfo();
                FGCResponseDataFGSendUseInfo resUseInfo = new FGCResponseDataFGSendUseInfo();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                // The local clock time is taken once so that day and time come from the same
                // moment.
                DateTime dtDateTime = DateTime.Now;

                reqUseInfo.filename = fgcInfo.strFileName;
                // UniqueCodeGet supplies the value for uniquecode.
                reqUseInfo.uniquecode = UniqueCodeGet();
                reqUseInfo.platform = "windows";
                reqUseInfo.productversion = this.pdtContainer.PRODUCT_VERSION_FGW;
                // When bFGurume is set, 1000 is added to the edition number, so edition 3 is
                // reported as 1003.
                if (!fgcInfo.bFGurume) reqUseInfo.edition = this.pdtContainer.PRODUCT_EDITION_FGW;
                else reqUseInfo.edition = this.pdtContainer.PRODUCT_EDITION_FGW + 1000;
                reqUseInfo.outputtype = fgcInfo.nOutPutType;
                reqUseInfo.sheetcount = fgcInfo.nPrintCount;
                reqUseInfo.day = dtDateTime.ToString("yyyy/MM/dd");
                reqUseInfo.time = dtDateTime.ToString("HH:mm:ss");
                reqUseInfo.devicename = fgcInfo.strDeviceName;
                reqUseInfo.extendeddata = fgcInfo.strExtended;

                MemoryStream msRequest = new MemoryStream();
                reqSerializer.WriteObject(msRequest, reqUseInfo);
                msRequest.Position = 0;
                StreamReader strmReader = new StreamReader(msRequest);

                // The response stream is disposed without being read; neither HTTP status nor body
                // affects the result.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgsenduseinfo",
                    "", 1, 0, ref nHttpStatu, ref strMessage, strmReader, "", null);

                strmReader.Close();
                msRequest.Dispose();
                ms.Dispose();
            }
            catch (System.Exception)
            {
                // Errors here (including a null response stream reaching Dispose) are caught and
                // reported as success.
                return 0;
            }

            return 0;
        }

        public int FGCApiGetUseInfo(ref FGCParamInfo fgcInfo, bool bSheetCount)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetUseInfo));
                FGCResponseDataFGGetUseInfo resUseInfo = new FGCResponseDataFGGetUseInfo();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                String strType = "";

                // bSheetCount picks which of the two ranking types is requested.
                if (bSheetCount) strType = "layoutsheetcount";
                else strType = "layoutprintcount";
                // The item count of 20 and the platform value are fixed; only the type and product
                // version vary.
                String strQueryString = "type="+ strType + "&number=20&platform=windows&productversion=" + this.pdtContainer.PRODUCT_VERSION_FGW.ToString();

                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fggetuseinfo",
                    strQueryString, 0, 0, ref nHttpStatu, ref strMessage, null, "", null);

                if (ms == null)
                {
                    return 102;
                }

                // The body is parsed before the status check, so a reply that is not in the
                // expected JSON form gives 102 through the catch.
                resUseInfo = (FGCResponseDataFGGetUseInfo)serializer.ReadObject(ms);

                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    if (resUseInfo.message.Length > 0) strMessage = resUseInfo.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (resUseInfo.status == 1 || resUseInfo.status == 2 || resUseInfo.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                // The parsed ranking is passed to SyncRankingGroup along with fgcInfo; this
                // happens only for a success status.
                SyncRankingGroup(resUseInfo, fgcInfo);

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // ライセンス利用可能期間
        public int FGCApiCheckavAilable(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGCheckAvailable));
                FGCResponseDataFGCheckAvailable resChkAvailable = new FGCResponseDataFGCheckAvailable();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";
                // function=all asks for every function's availability at once; the loop below
                // picks the ones it knows.
                String strQueryString = "token=" + fgcInfo.strToken + "&function=all";

                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgcheckavailable",
                    strQueryString, 0, 0, ref nHttpStatu, ref strMessage, null, "", null);

                if (ms == null)
                {
                    return 102;
                }

                resChkAvailable = (FGCResponseDataFGCheckAvailable)serializer.ReadObject(ms);

                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    if (resChkAvailable.message.Length > 0) strMessage = resChkAvailable.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (resChkAvailable.status == 1 || resChkAvailable.status == 2 || resChkAvailable.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                // Entries whose enable value parses to 0 are skipped, so their registry dates are
                // left as they were; a non-numeric enable throws and the whole call returns 102.
                foreach (FGCSubDataResponseCheckAvailable result in resChkAvailable.result)
                {
                    if (int.Parse(result.enable) == 0)
                    {
                        continue;
                    }
                    // The limit date may have single-digit month and day; it is rewritten
                    // zero-padded as eight digits yyyyMMdd before it is stored.
                    DateTime dtLimitDate = DateTime.ParseExact(result.limitdate, "yyyy/M/d", null);
                    // Only "cloud" and "contents" are written to the registry, each under its own
                    // value name for the current product version; other function names are
                    // ignored.
                    switch (result.function)
                    {
                        case "cloud":
                            FGCRegistryUtil.SetRegValueString(
                                "Environment", "LimitDate_Cloudservice", pdtContainer.PRODUCT_VERSION_FGW, dtLimitDate.ToString("yyyyMMdd")
                            );
                            break;
                        case "contents":
                            FGCRegistryUtil.SetRegValueString(
                                "Environment", "LimitDate_Contentsdownload", pdtContainer.PRODUCT_VERSION_FGW, dtLimitDate.ToString("yyyyMMdd")
                            );
                            break;
                        default:
                            break;
                    }
                }

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        // バージョンチェック
        public int FGCApiCheckVersion(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGCheckVersion));
                FGCResponseDataFGCheckVersion resChkVersion = new FGCResponseDataFGCheckVersion();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";

                int nFgwMVer = 0, nFgwMinVer = 0;

                // Reads the major and minor version of the locally installed module; negative
                // values mean it could not be determined.
                FGCFgwModuleUtil.GetModuleVersion(this.pdtContainer.PRODUCT_VERSION_FGW, ref nFgwMVer, ref nFgwMinVer);

                // A missing module is reported to the user directly with a message box and code
                // 101, before any network call, without adding to lstResMessages.
                if (nFgwMVer < 0 || nFgwMinVer < 0)
                {
                    MessageBox.Show("筆ぐるめの実行ファイルが見つかりません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 101;
                }

                // Only the local major and minor version are sent; the server decides which API
                // version is the latest.
                String strQueryString = "platform=windows&majorversion=" + nFgwMVer.ToString() + "&minorversion=" + nFgwMinVer.ToString();

                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgcheckversion",
                    strQueryString, 0, 0, ref nHttpStatu, ref strMessage, null, "", null);

                if (ms == null)
                {
                    return 102;
                }

                // On success the apiversion field from this response is stored in the registry as
                // LatestApiVersion for the current product version.
                resChkVersion = (FGCResponseDataFGCheckVersion)serializer.ReadObject(ms);

                if (!FGCHttpUtil.IsRequestOK(nHttpStatu))
                {
                    if (resChkVersion.message.Length > 0) strMessage = resChkVersion.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    if (resChkVersion.status == 1 || resChkVersion.status == 2 || resChkVersion.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                // 最新バージョン特定
                FGCRegistryUtil.SetRegValueString("Environment", "LatestApiVersion", this.pdtContainer.PRODUCT_VERSION_FGW, resChkVersion.apiversion);

                ms.Dispose();
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            return 0;
        }

        public int FGCApiFileRegistration(ref FGCParamInfo fgcInfo)
        {
            // オンラインチェック
            if (!IsOnLine(true, "")) return 106;

            // Declared outside the try so the URL can be checked and opened after the request's
            // exception handling has finished.
            String accessUrl = "";
            try
            {
                DataContractJsonSerializer reqSerializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGFileRegistration));
                DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGFileRegistration));
                FGCRequestDataFGFileRegistration reqFileRegistration = new FGCRequestDataFGFileRegistration();
                FGCResponseDataFGFileRegistration resFileRegistration = new FGCResponseDataFGFileRegistration();

                HttpStatusCode nHttpStatu = 0;
                String strMessage = "";

                reqFileRegistration.email = fgcInfo.strEmail;
                reqFileRegistration.userIdentifer = fgcInfo.strUserIdentifer;
                // The API version defaults to "1.0" when the registry has no value, and is stored
                // on fgcInfo, which is passed to httpRequest below.
                String strRequestVersion = FGCRegistryUtil.GetRegValueString("Environment", "FgcNetPrintApiVersion", this.pdtContainer.PRODUCT_VERSION_FGW, true, "1.0");
                fgcInfo.strRequestVersion = strRequestVersion;

                MemoryStream msRequest = new MemoryStream();
                reqSerializer.WriteObject(msRequest, reqFileRegistration);
                msRequest.Position = 0;
                StreamReader strmReader = new StreamReader(msRequest);

                // This call uses the separate SERVERADDRESS_NETPRINT address without the API
                // version suffix, and sends the JSON body, the local file and fgcInfo together.
                MemoryStream ms = FGCHttpUtil.httpRequest(pdtContainer.SERVERADDRESS_NETPRINT, "FileRegistrationApi",
                    "", 1, 3, ref nHttpStatu, ref strMessage, strmReader, fgcInfo.strFilePath, fgcInfo);

                strmReader.Close();
                msRequest.Dispose();

                if (ms == null)
                {
                    return 102;
                }

                resFileRegistration = (FGCResponseDataFGFileRegistration)resSerializer.ReadObject(ms);

                // Unlike the other calls, a success HTTP status with a non-zero response status
                // also fails, and every failure returns 102, never 2.
                if (!FGCHttpUtil.IsRequestOK(nHttpStatu) || resFileRegistration.status != 0)
                {
                    if (resFileRegistration.message.Length > 0) strMessage = resFileRegistration.message;
                    ms.Dispose();
                    lstResMessages.Add(strMessage);
                    return 102;
                }

                // Only the access URL is kept; the response stream is not disposed on this path.
                accessUrl = resFileRegistration.access_url;
            }
            catch (System.Exception e)
            {
                lstResMessages.Add(e.Message);
                return 102;
            }

            Uri uriAccess;
            // The server's URL is opened only if it parses as an absolute http or https address;
            // anything else, including an empty URL, returns 102 without recording a message.
            if (!Uri.TryCreate(accessUrl, UriKind.Absolute, out uriAccess) ||
                (uriAccess.Scheme != Uri.UriSchemeHttp && uriAccess.Scheme != Uri.UriSchemeHttps))
            {
                return 102;
            }

            // Process.Start on the URL hands it to the system's default handler for that address,
            // normally the web browser.
            Process.Start(uriAccess.AbsoluteUri);

            return 0;
        }

    }
}
