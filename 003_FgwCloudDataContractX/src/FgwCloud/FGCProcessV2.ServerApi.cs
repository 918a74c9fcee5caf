using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.NetworkInformation;
using System.Resources;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace FgwCloud
{
    public partial class FGCProcessV2
    {
        private int FGCApiUnLockFile(ref FGCParamInfo fgcInfo, string strFileType)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                // 106 means the network check failed, and no request was attempted.
                return 106;
            }

            try
            {
                // リクエストデータ（JSONデータ）
                DataContractJsonSerializer jsonserializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGUnLockFileV2));
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGUnLockFileV2));

                // リクエストデータ（JSONデータ）
                FGCRequestDataFGUnLockFileV2 data = new FGCRequestDataFGUnLockFileV2();
                // レスポンスデータ（JSONデータ）
                FGCResponseDataFGUnLockFileV2 rdata = new FGCResponseDataFGUnLockFileV2();
                HttpStatusCode status = 0;
                string errmessage = "";

                Encoding dst = Encoding.GetEncoding("UTF-8");

                // リクエストデータ（JSONデータ）作成
                data.token = fgcInfo.strToken;
                data.filetype = strFileType;
                data.filename = fgcInfo.strFileName;
                // forcibly keeps its default unless a forced unlock is requested.
                if (fgcInfo.fgcLckVal.bForciblyUnLock == true)
                {
                    data.forcibly = 1;
                }

                // リクエストデータ（JSON形式データ）取得
                MemoryStream requestStrem = new MemoryStream();
                jsonserializer.WriteObject(requestStrem, data);
                // The stream is rewound after writing, so the reader passed to httpRequest starts
                // at the JSON instead of at the end.
                requestStrem.Position = 0;
                StreamReader str = new StreamReader(requestStrem);

                // JSON形式データ取得後の後処理
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgunlockfile", "", 1, 0, out status, out errmessage, str);
                // The reader and its stream are closed right after the request, because
                // httpRequest has finished with the body by then.
                str.Close();
                requestStrem.Dispose();

                if (ms == null)
                {
                    return 102;
                }

                // レスポンスデータ（JSON形式データ）算出
                rdata = (FGCResponseDataFGUnLockFileV2)jsondeserializer.ReadObject(ms);
                // Deserialization runs before the status check because failures also return JSON
                // with message and status. A body that is not JSON throws, and the catch turns
                // that into 102.
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    if (rdata.message.Length > 0)
                    {
                        errmessage = rdata.message;
                    }
                    ms.Dispose();
                    MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Server status values 1, 2 and 3 return 2, and any other failure returns 102.
                    if (rdata.status == 1 || rdata.status == 2 || rdata.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }
                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }
        private int FGCApiDeleteFile(ref FGCParamInfo fgcInfo)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            try
            {
                // リクエストデータ（JSONデータ）
                DataContractJsonSerializer jsonserializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGDeleteFileV2));
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGDeleteFileV2));
                // リクエストデータ（JSONデータ）
                FGCRequestDataFGDeleteFileV2 data = new FGCRequestDataFGDeleteFileV2();
                // レスポンスデータ（JSONデータ）
                FGCResponseDataFGDeleteFileV2 rdata = new FGCResponseDataFGDeleteFileV2();
                HttpStatusCode status = 0;
                string errmessage = "";

                Encoding dst = Encoding.GetEncoding("UTF-8");

                // リクエストデータ（JSONデータ）作成
                List<FGCSubDataRequestFileDELV2> sfile = new List<FGCSubDataRequestFileDELV2>();
                data.token = fgcInfo.strToken;
                for (int i = 0; i < fgcInfo.lstFiles.Count; i++)
                {
                    FGCSubDataRequestFileDELV2 sdata = new FGCSubDataRequestFileDELV2();
                    // index is the position in lstFiles, so the server can relate results to the
                    // caller's list order.
                    sdata.index = i;
                    sdata.filetype = fgcInfo.lstFiles[i].filetype;
                    sdata.filename = fgcInfo.lstFiles[i].filename;
                    sfile.Add(sdata);
                }
                data.file = sfile.ToArray();
                data.count = sfile.Count;
                // An empty file list returns success without any request. The JSON is built first,
                // but it is never sent.
                if (data.file.Length == 0)
                {
                    return 0;
                }

                // リクエストデータ（JSON形式データ）取得
                MemoryStream requestStrem = new MemoryStream();
                jsonserializer.WriteObject(requestStrem, data);
                requestStrem.Position = 0;
                StreamReader str = new StreamReader(requestStrem);

                // JSON形式データ取得後の後処理
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgdeletefile", "", 1, 0, out status, out errmessage, str);
                str.Close();
                requestStrem.Dispose();

                if (ms == null)
                {
                    return 102;
                }

                // レスポンスデータ（JSON形式データ）算出
                rdata = (FGCResponseDataFGDeleteFileV2)jsondeserializer.ReadObject(ms);
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    if (rdata.message.Length > 0)
                    {
                        errmessage = rdata.message;
                    }
                    ms.Dispose();
                    MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (rdata.status == 1 || rdata.status == 2 || rdata.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }
                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        public string GetPInfo3(string strType, string strToken)
        {
            FGCLogUtil.WriteLog("Process:", "GPI3 Start");
            // アプリケーションとしての処理
            // レスポンスデータ(JSONデータ）
            DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetZipPasswordFromTokenV2));
            FGCResponseDataFGGetZipPasswordFromTokenV2 rdata = new FGCResponseDataFGGetZipPasswordFromTokenV2();
            HttpStatusCode status = 0;
            string errmessage = "";
            string strparam = "filetype=" + strType + "&token=" + strToken;

            // WebAPI使用
            MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fggetzippasswordfromtoken", strparam, 0, 0, out status, out errmessage, null);

            if (ms == null)
            {
                // Failures return an empty string rather than a code, so callers must treat "" as
                // "no password".
                return "";
            }

            // The body is parsed before the status is checked, because error responses carry
            // message and status in the same JSON. A non-JSON body throws here, and this method
            // has no catch.
            rdata = (FGCResponseDataFGGetZipPasswordFromTokenV2)jsondeserializer.ReadObject(ms);
            if (FGCHttpUtil.IsRequestOK(status) == false)
            {
                if (rdata.message.Length > 0)
                {
                    errmessage = rdata.message;
                }
                ms.Dispose();
                MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return "";
            }

            // 展開用解凍パスワード取得
            string strPassword = rdata.password;
            ms.Dispose();

            // CompareTo is an ordinal-culture compare that returns 0 only for an exact match. Only
            // the Address type logs the password length and the end marker.
            if ("Address".CompareTo(strType) == 0)
            {
                FGCLogUtil.WriteLog("P3Len:", strPassword.Length.ToString());
                FGCLogUtil.WriteLog("Process:", "GPI3 End");
            }
            return strPassword;
        }
        private int FGCApiGetContentsInfo(ref FGCParamInfo fgcInfo)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            try
            {
                HttpStatusCode status = 0;
                string errmessage = "";

                // dtSyncTime is split into a date part and a millisecond time part. For
                // 13:05:07.042 the synctime is "130507042".
                string strparam = "token=" + fgcInfo.strToken
                                       +  "&filetype=" + fgcInfo.strFileType
                                       + "&syncday=" + fgcInfo.dtSyncTime.ToString("yyyyMMdd")
                                       + "&synctime=" + fgcInfo.dtSyncTime.ToString("HHmmssfff");

                // WebAPI使用
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fggetcontentinfo", strparam, 0, 0, out status, out errmessage, null);

                if (ms == null)
                {
                    return 102;
                }
                // The body here is raw content rather than JSON, so no server message is read.
                // Only 401 maps to 2, and every other failure maps to 102.
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    ms.Dispose();
                    MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (status == HttpStatusCode.Unauthorized)
                    {
                        return 2;
                    }
                    return 102;
                }

                // An empty body means there is nothing to save. No file is created and the call
                // still succeeds.
                if (ms.Length == 0)
                {
                    return 0;
                }

                byte[] infobuffer = ms.ToArray();
                // The target path is built by joining strDirectory and strFileName with a
                // backslash.
                FileStream infofilestream = new FileStream(fgcInfo.strDirectory + "\\" + fgcInfo.strFileName, FileMode.Create, FileAccess.ReadWrite);
                infofilestream.Write(infobuffer, 0, infobuffer.Length);
                infofilestream.Close();

                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        public int FGCApiSendUseInfo(ref FGCParamInfo fgcInfo)
        {
            try
            { 
                // リクエストデータ（JSONデータ）
                DataContractJsonSerializer jsonserializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGSendUseInfoV2));
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGSendUseInfoV2));
                // リクエストデータ（JSONデータ）
                FGCRequestDataFGSendUseInfoV2 data = new FGCRequestDataFGSendUseInfoV2();
                // レスポンスデータ（JSONデータ）
                FGCResponseDataFGSendUseInfoV2 rdata = new FGCResponseDataFGSendUseInfoV2();
                HttpStatusCode status = 0;
                string errmessage = "";

                // A single DateTime.Now is used for both fields, so day and time cannot straddle
                // midnight.
                DateTime dtnow = DateTime.Now;

                // リクエストデータ（JSONデータ）作成
                data.filename = fgcInfo.strFileName;
                data.platform = "windows";
                data.productversion = FGCProductInfoUtilV2.GetVersion();
                data.edition = FGCProductInfoUtilV2.GetEdition();
                data.sheetcount = fgcInfo.nPrintCount;
                data.day = dtnow.ToString("yyyy/MM/dd");
                data.time = dtnow.ToString("HH:mm:ss");

                // リクエストデータ（JSON形式データ）取得
                MemoryStream requestStrem = new MemoryStream();
                jsonserializer.WriteObject(requestStrem, data);
                requestStrem.Position = 0;
                StreamReader str = new StreamReader(requestStrem);

                // JSON形式データ取得後の後処理
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgsenduseinfo", "", 1, 0, out status, out errmessage, str);
                str.Close();
                requestStrem.Dispose();
                ms.Dispose();
            }
            catch (Exception)
            {
                // 通信エラー、解析エラー
            }
            // The return value is always 0, whatever happened, and no message is ever shown.
            return 0;
        }
        public int FGCApiGetUseInfo(ref FGCParamInfo fgcInfo, bool bSheetCount)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            try
            {
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetUseInfoV2));
                FGCResponseDataFGGetUseInfoV2 rdata = new FGCResponseDataFGGetUseInfoV2();
                HttpStatusCode status = 0;
                string errmessage = "";
                string sType = "";
                if(bSheetCount == true)
                {
                    sType = "layoutsheetcount";
                }
                else
                {
                    sType = "layoutprintcount";
                }

                // The ranking request always asks for 20 entries and sends a fixed productversion
                // of 25. It does not use GetVersion.
                string strparam = "type=" + sType
                                        + "&number=20"
                                        + "&platform=windows"
                                        + "&productversion=25";

                // WebAPI使用
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fggetuseinfo", strparam, 0, 0, out status, out errmessage, null);

                if (ms == null)
                {
                    return 102;
                }

                rdata = (FGCResponseDataFGGetUseInfoV2)jsondeserializer.ReadObject(ms);
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    if (rdata.message.Length > 0)
                    {
                        errmessage = rdata.message;
                    }
                    ms.Dispose();
                    MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (rdata.status == 1 || rdata.status == 2 || rdata.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                // Rankings are applied before ms is disposed. An exception there skips the Dispose
                // and returns 102.
                SyncRankingGroup(rdata, fgcInfo);

                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        public int FGCApiCheckavAilable(ref FGCParamInfo fgcInfo)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            try
            {
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGCheckAvailableV2));
                FGCResponseDataFGCheckAvailableV2 rdata = new FGCResponseDataFGCheckAvailableV2();
                HttpStatusCode status = 0;
                string errmessage = "";

                string strparam = "token=" + fgcInfo.strToken + "&function=all";

                // WebAPI使用
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgcheckavailable", strparam, 0, 0, out status, out errmessage, null);

                if (ms == null)
                {
                    return 102;
                }

                rdata = (FGCResponseDataFGCheckAvailableV2)jsondeserializer.ReadObject(ms);
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    if (rdata.message.Length > 0)
                    {
                        errmessage = rdata.message;
                    }
                    ms.Dispose();
                    MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (rdata.status == 1 || rdata.status == 2 || rdata.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                // Entries with enable 0 are skipped, which leaves the stored registry date
                // unchanged. A non-numeric enable or limitdate throws, and the whole call returns
                // 102 after earlier entries may already have been written.
                foreach (FGCSubDataResponseCheckAvailableV2 xd in rdata.result)
                {
                    if (int.Parse(xd.enable) == 0)
                    {
                        continue;
                    }

                    // The format "yyyy/M/d" accepts months and days with or without a leading
                    // zero. The date is stored again as eight digits.
                    DateTime dt = DateTime.ParseExact(xd.limitdate, "yyyy/M/d", null);
                    switch (xd.function)
                    {
                        case "cloud":
                            FGCProductInfoUtilV2.SetRegValueString("Environment", "LimitDate_Cloudservice", dt.ToString("yyyyMMdd"));
                            break;

                        case "contents":
                            FGCProductInfoUtilV2.SetRegValueString("Environment", "LimitDate_Contentsdownload", dt.ToString("yyyyMMdd"));
                            break;

                        // Function names other than cloud and contents are parsed but not stored.
                        default:
                            break;
                    }
                }

                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        public int FGCApiCheckVersion(ref FGCParamInfo fgcInfo)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            try
            {
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGCheckVersionV2));
                FGCResponseDataFGCheckVersionV2 rdata = new FGCResponseDataFGCheckVersionV2();
                HttpStatusCode status = 0;
                string errmessage = "";

                int nMajor = 0, nMinor = 0;
                // A negative major or minor means the module could not be read. This returns 101
                // without contacting the server.
                FGCProductInfoUtilV2.GetModuleVersion(out nMajor, out nMinor);
                if (nMajor < 0 || nMinor < 0)
                {
                    MessageBox.Show("筆ぐるめの実行ファイルが見つかりません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 101;
                }
                string strparam = "platform=windows"
                                        + "&majorversion=" + nMajor.ToString()
                                        + "&minorversion=" + nMinor.ToString();

                // WebAPI使用
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgcheckversion", strparam, 0, 0, out status, out errmessage, null);

                if (ms == null)
                {
                    return 102;
                }
                rdata = (FGCResponseDataFGCheckVersionV2)jsondeserializer.ReadObject(ms);
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    if (rdata.message.Length > 0)
                    {
                        errmessage = rdata.message;
                    }
                    ms.Dispose();
                    MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    if (rdata.status == 1 || rdata.status == 2 || rdata.status == 3)
                    {
                        return 2;
                    }
                    return 102;
                }

                // バージョン情報保存
                FGCProductInfoUtilV2.SetRegValueString("Environment", "LatestApiVersion", rdata.apiversion);

                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        public int FGCApiFileRegistration(ref FGCParamInfo fgcInfo)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            string uploadurl = "";
            try
            {
                // リクエストデータ（JSONデータ）
                DataContractJsonSerializer request_jsonserializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGFileRegistrationV2));
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer response_jsonserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGFileRegistrationV2));

                // リクエストデータ（JSONデータ）
                FGCRequestDataFGFileRegistrationV2 data = new FGCRequestDataFGFileRegistrationV2();
                // レスポンスデータ（JSONデータ）
                FGCResponseDataFGFileRegistrationV2 rdata = new FGCResponseDataFGFileRegistrationV2();

                HttpStatusCode status = 0;
                string errmessage = "";

                // リクエストデータ（JSONデータ）作成
                data.email = fgcInfo.strEmail;
                data.userIdentifer = fgcInfo.strUserIdentifer;

                // 送信APIバージョンを取得
                string requestapiversion = FGCProductInfoUtilV2.GetRegValueString("Environment", "FgcNetPrintApiVersion", true, "1.0");
                // fgcInfo carries the version into httpRequest below, which receives fgcInfo as
                // its last argument.
                fgcInfo.strRequestVersion = requestapiversion; // 送信先の取得に使用

                // リクエストデータ（JSON形式データ）取得
                MemoryStream requestStrem = new MemoryStream();
                request_jsonserializer.WriteObject(requestStrem, data);
                requestStrem.Position = 0;
                StreamReader str = new StreamReader(requestStrem);

                // JSON形式データ取得後の後処理
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS_NETPRINT, 
                                                    "FileRegistrationApi", 
                                                    "", 
                                                    1, 
                                                    3, 
                                                    out status, 
                                                    out errmessage, 
                                                    str, 
                                                    fgcInfo.strFilePath, 
                                                    fgcInfo);
                str.Close();
                requestStrem.Dispose();

                if (ms == null)
                {
                    return 102;
                }

                // レスポンスデータ（JSON形式データ）算出
                rdata = (FGCResponseDataFGFileRegistrationV2)response_jsonserializer.ReadObject(ms);
                // The upload API reports failure in two ways, by HTTP status or by a nonzero
                // status in the body. Either one gives 102.
                if (FGCHttpUtil.IsRequestOK(status) == false || rdata.status != 0)
                {
                    if (rdata.message.Length > 0)
                    {
                        errmessage = rdata.message;
                    }
                    ms.Dispose();
                    MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return 102;
                }

                // The response stream is not disposed on this success path. uploadurl keeps its
                // empty default if an exception is thrown earlier, and the catch returns before
                // the URL is used.
                uploadurl = rdata.access_url;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            // API操作後の処理
            Uri uploaduri;
            // The URL from the response is opened only if it is absolute and uses http or https.
            // Process.Start would otherwise hand any scheme or local path to the shell.
            if (Uri.TryCreate(uploadurl, UriKind.Absolute, out uploaduri) == false
                || (uploaduri.Scheme != Uri.UriSchemeHttp && uploaduri.Scheme != Uri.UriSchemeHttps))
            {
                return 102;
            }
            Process.Start(uploaduri.AbsoluteUri);

            return 0;
        }

        public int FGCApiGetSubscriptionInfo(ref FGCParamInfo fgcInfo)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            try
            {
                // リクエストデータ（JSONデータ）
                DataContractJsonSerializer jsonserializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGGetSubscriptionInfoV2));
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetSubscriptionInfoV2));

                // リクエストデータ（JSONデータ）
                FGCRequestDataFGGetSubscriptionInfoV2 data = new FGCRequestDataFGGetSubscriptionInfoV2();
                // レスポンスデータ（JSONデータ）
                FGCResponseDataFGGetSubscriptionInfoV2 rdata = new FGCResponseDataFGGetSubscriptionInfoV2();
                string errmessage = "";

                // リクエストデータ（JSONデータ）作成
                data.key = fgcInfo.strPw;
                data.serial = fgcInfo.strSerial;

                HttpStatusCode status = 0;
                // リクエストデータ（JSON形式データ）取得
                MemoryStream requestStrem = new MemoryStream();
                jsonserializer.WriteObject(requestStrem, data);
                requestStrem.Position = 0;
                StreamReader str = new StreamReader(requestStrem);

                // JSON形式データ取得後の後処理
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fggetsubscriptioninfo", "", 1, 0, out status, out errmessage, str);
                str.Close();
                requestStrem.Dispose();

                if (ms == null)
                {
                    return 102;
                }
                // As in the registration check, 400 and 500 skip parsing the body. Every failure
                // returns 102; the status value 2 is not used here.
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    if (HttpStatusCode.BadRequest == status || HttpStatusCode.InternalServerError == status)
                    {
                        MessageBox.Show("シリアルの確認に失敗しました。(" + status.GetHashCode().ToString() + ")", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else {
                        rdata = (FGCResponseDataFGGetSubscriptionInfoV2)jsondeserializer.ReadObject(ms);
                        if (rdata.message.Length > 0)
                        {
                            errmessage = rdata.message;
                        }
                        ms.Dispose();
                        MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return 102;
                }

                // レスポンスデータ（JSON形式データ）算出
                rdata = (FGCResponseDataFGGetSubscriptionInfoV2)jsondeserializer.ReadObject(ms);

                // WebAPIから取得した持続化情報を期限日に変換。
                string sub = "";
                // The status is stored before decoding, so it is set even if the limit date later
                // fails to parse.
                fgcInfo.nSubscriptionStatus = rdata.subscriptionstatus;
                // Only the first eight characters of the decoded code are used. If the decoded
                // text is shorter, Substring throws and the catch returns 102.
                sub = FGCStringUtil.Decode2(rdata.subscriptioncode, FGCProductInfoUtilV2.KEY, FGCProductInfoUtilV2.IV).Substring(0, 8);
                // Two sentinels are mapped to open-ended limits. All zeros becomes MinValue and
                // all nines becomes MaxValue. Any other value must parse as yyyyMMdd, or the call
                // fails with 102.
                if (sub == "00000000")
                {
                    fgcInfo.dtSubscriptionLimitDate = DateTime.MinValue;
                }
                else if (sub == "99999999")
                {
                    fgcInfo.dtSubscriptionLimitDate = DateTime.MaxValue;
                }
                else
                {
                    fgcInfo.dtSubscriptionLimitDate = DateTime.ParseExact(sub, "yyyyMMdd", null);
                }

                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        public int FGCApiCheckRegistStatus(ref FGCParamInfo fgcInfo)
        {
            // アプリケーションとしての処理
            if (IsOnLine(true) == false)
            {
                return 106;
            }

            string copykite = "";
            try
            {
                // リクエストデータ（JSONデータ）
                DataContractJsonSerializer jsonserializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGCheckUserRegistV2));
                // レスポンスデータ（JSONデータ）
                DataContractJsonSerializer jsondeserializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGCheckUserRegistV2));

                // リクエストデータ（JSONデータ）
                FGCRequestDataFGCheckUserRegistV2 data = new FGCRequestDataFGCheckUserRegistV2();
                // レスポンスデータ（JSONデータ）
                FGCResponseDataFGCheckUserRegistV2 rdata = new FGCResponseDataFGCheckUserRegistV2();

                // リクエストデータ（JSONデータ）作成
                int edition = FGCProductInfoUtilV2.GetEdition();
                // A negative edition stops the call with 101 before any request is sent.
                if (edition < 0)
                {
                    MessageBox.Show("製品情報が正しくありません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return 101;
                }
                string errmessage = "";
                data.mail = fgcInfo.strId;
                data.platform = "windows";
                data.productversion = FGCProductInfoUtilV2.GetVersion();
                data.edition = edition;

                HttpStatusCode status = 0;
                // リクエストデータ（JSON形式データ）取得
                MemoryStream requestStrem = new MemoryStream();
                jsonserializer.WriteObject(requestStrem, data);
                requestStrem.Position = 0;
                StreamReader str = new StreamReader(requestStrem);

                // JSON形式データ取得後の後処理
                MemoryStream ms = FGCHttpUtil.httpRequest(FGCProductInfoUtilV2.SERVERADDRESS + FGCProductInfoUtilV2.APIVERSION, "fgcheckuserregist", "", 1, 0, out status, out errmessage, str);
                str.Close();
                requestStrem.Dispose();

                if (ms == null)
                {
                    return 102;
                }
                // On 400 and 500 the body is not parsed, and a fixed message with the numeric
                // status is shown. The body is only deserialized for other failure codes.
                if (FGCHttpUtil.IsRequestOK(status) == false)
                {
                    if (HttpStatusCode.BadRequest == status || HttpStatusCode.InternalServerError == status)
                    {
                        // GetHashCode on an HttpStatusCode gives its underlying integer, so
                        // BadRequest shows as "(400)".
                        MessageBox.Show("サーバーとの通信に失敗しました。(" + status.GetHashCode().ToString() + ")", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else {
                        rdata = (FGCResponseDataFGCheckUserRegistV2)jsondeserializer.ReadObject(ms);
                        if (rdata.message.Length > 0)
                        {
                            errmessage = rdata.message;
                        }
                        ms.Dispose();
                        MessageBox.Show(errmessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return 102;
                }

                // レスポンスデータ（JSON形式データ）算出
                rdata = (FGCResponseDataFGCheckUserRegistV2)jsondeserializer.ReadObject(ms);
                // Only the three known item types are recorded, and any other itemtype is ignored.
                // The result is a comma-separated list in server order, for example
                // "USERREGIST:1,PRODUCTREGIST:0,CLOUDENABLE:1". With no matching items copykite
                // stays empty, and an empty string is still written to shared memory.
                foreach (FGCSubDataResponseUserRegistStatusV2 xd in rdata.result)
                {
                    if (xd.itemtype.Equals("userregist"))
                    {
                        // A comma is added only once something is already recorded, so the list
                        // never starts with a separator.
                        if (copykite.Length > 0)
                        {
                            copykite += ",";
                        }
                        copykite += "USERREGIST:" + xd.enable.ToString();
                    }
                    else if (xd.itemtype.Equals("productregist"))
                    {
                        if (copykite.Length > 0)
                        {
                            copykite += ",";
                        }
                        copykite += "PRODUCTREGIST:" + xd.enable.ToString();
                    }
                    else if (xd.itemtype.Equals("cloudenable"))
                    {
                        if (copykite.Length > 0)
                        {
                            copykite += ",";
                        }
                        copykite += "CLOUDENABLE:" + xd.enable.ToString();
                    }
                }

                ms.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            // 共有メモリに算出した値を記録
            Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);
            // The test is inverted on purpose. The other side is expected to hold this mutex while
            // the shared memory exists. If a zero-timeout wait succeeds, nobody owns it, so the
            // region is treated as not ready. The mutex is released straight away, so this probe
            // never keeps ownership.
            if (mtx.WaitOne(0, false) == true)
            {
                // 記録用共有メモリではないため、Releaseを行い。失敗扱い
                mtx.ReleaseMutex();
                MessageBox.Show("準備ができていません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 103;
            }

            // 共有メモリオープン
            MemoryMappedFile mm = MemoryMappedFile.OpenExisting(fgcInfo.strShmName);
            // The view stream starts at offset zero. Disposing the StreamWriter flushes copykite
            // into the view. No terminator or length is written, so the reader has to know where
            // the text ends.
            using (MemoryMappedViewStream stream = mm.CreateViewStream())
            using (StreamWriter sw = new StreamWriter(stream))
            {
                sw.Write(copykite);
            }

            return 0;
        }

        // Web利用状況確認
        public bool IsOnLine(bool bDispMessage = true, string strFunc = "")
        {

            // Webが制限されていないかを確認
            if (NetworkInterface.GetIsNetworkAvailable() == false)
            {
                if (bDispMessage == true)
                {
                    // An empty strFunc shows the generic second line. Otherwise the caller's text
                    // replaces it.
                    if (strFunc == "")
                    {
                        MessageBox.Show("現在インターネットに接続されていません。\r\nこの機能を使用するためにはインターネットに接続されている必要があります。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else {
                        MessageBox.Show("現在インターネットに接続されていません。\r\n" + strFunc, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                return false;
            }
            return true;
        }

        // 緊急対応関数 ----------------------------------------
        // ※ 数値をref渡しで渡すとDLLを呼ばれた際に値の受け渡しが出来ていなかったので、唯一値を渡せたStringデータで受け渡しを実施。
        public string GetPInfo1()
        {
            return p;
        }
        // ----------------------------------------緊急対応関数
        public bool DeleteCache(string strRoot, bool bDirectoryDel = false)
        {

            // A missing root counts as success, so repeated cleanups do not fail.
            if (Directory.Exists(strRoot) == false)
            {
                return true;
            }

            try
            {
                // 展開先フォルダのルート配下のファイル削除
                string[] files = Directory.GetFiles(strRoot);
                // Files directly under the root are deleted without the lock check. Only files in
                // subdirectories skip locked ones.
                foreach (string file in files)
                {
                    // Attributes are reset first because File.Delete throws on read-only files.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                // 展開先フォルダのルート配下のディレクトリ内ファイル削除
                string[] dirs = Directory.GetDirectories(strRoot);
                foreach (string dir in dirs)
                {
                    string[] dfiles = Directory.GetFiles(dir);
                    foreach (string dfile in dfiles)
                    {
                        // 使用中のファイルは削除しないように処理（使用中のものはメディア管理から使用しているため）
                        if (IsFileLocked(dfile) == true)
                        {
                            continue;
                        }

                        File.SetAttributes(dfile, FileAttributes.Normal);
                        File.Delete(dfile);
                    }

                    // 再帰数理でのファイル削除
                    DeleteCache(dir, false);
                }

                // ディレクトリの習性削除
                if (bDirectoryDel)
                {
                    // Recursive delete removes the whole tree. It throws if anything is still
                    // locked, and that makes the method return false.
                    Directory.Delete(strRoot, true);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

    }
}
