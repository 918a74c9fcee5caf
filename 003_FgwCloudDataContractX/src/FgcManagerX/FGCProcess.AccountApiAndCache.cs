/*
 * Calls the cloud server's API, checks network state, clears local cache folders and files, warns
 * about service expiry, converts login IDs and runs the login sequence. Each API method serializes
 * a request contract to JSON in memory, posts it through FGCHttpUtil.httpRequest to
 * pdtContainer.SERVERADDRESS plus APIVERSION with a function name, checks the HTTP status and
 * reads the reply with a matching DataContractJsonSerializer. Results go back through the ref
 * FGCParamInfo, through a ref string, or into a named memory-mapped file that another process
 * reads. Error text from failed calls is gathered in the shared lstResMessages list. Server
 * address, product version, edition and the decode key and IV all come from pdtContainer.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.XPath;
using System.Runtime.Serialization.Json;
using System.IO.MemoryMappedFiles;
using System.Security.AccessControl;//FileOperation
using System.Security.Principal;//FileOperation
using System.Resources;
using Ionic.Zip;//OLDFgwVersion
using System.Threading;
using System.Windows.Forms;
using FgwCloud;

/// <summary>
/// クラウドマネージャーの処理クラス
/// </summary>
namespace FgcManagerX
{
    public partial class FGCProcess
    {
        //============================
        //API通信
        //============================

        //----------------------
        //契約状態・契約終了日の取得
        //----------------------
        public int FGCApiGetSubscriptionInfo(ref FGCParamInfo fgcInfo)
        {
            //ネットワーク接続確認
            if (IsOnLine() == false) return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_REQUEST;

            // Sends the serial and strPw from fgcInfo and, on success, writes nSubscriptionStatus
            // and dtSubscriptionLimitDate back into fgcInfo. Any exception in this block is caught
            // below, for example from a malformed reply or from date text that does not parse. Its
            // message is added to lstResMessages and eFGCRESERR_HTTP_ACTIVITY is returned. fgcInfo
            // can be left half updated, because the status is stored before the date is decoded.
            try
            {
                //リクエスト情報 
                //※受け取りたいパラメータはクラスで定義し、KnowTypeに設定しておく必要がある
                DataContractJsonSerializer js_req = new DataContractJsonSerializer(typeof(FgwCloudDataContractX.FGCRequestDataFGGetSubscriptionInfo));
                //返答情報
                //※受け取りたいパラメータはクラスで定義し、KnowTypeに設定しておく必要がある
                DataContractJsonSerializer js_res = new DataContractJsonSerializer(typeof(FgwCloudDataContractX.FGCResponseDataFGGetSubscriptionInfo));

                FgwCloudDataContractX.FGCRequestDataFGGetSubscriptionInfo reqdata = new FgwCloudDataContractX.FGCRequestDataFGGetSubscriptionInfo();
                //取得データ
                FgwCloudDataContractX.FGCResponseDataFGGetSubscriptionInfo resdata = new FgwCloudDataContractX.FGCResponseDataFGGetSubscriptionInfo();

                //メッセージ
                string strMessage = "";

                //パラメータ設定
                reqdata.key = fgcInfo.strPw;
                reqdata.serial = fgcInfo.strSerial;

                //応答ステータス
                HttpStatusCode nResStatus = ((HttpStatusCode)0);

                //ストリーム作成
                MemoryStream memStream = new MemoryStream();
                // The request body is built as JSON in memoryStream and read back through sr,
                // which httpRequest takes as its body source.
                js_req.WriteObject(memStream, reqdata);
                // Rewinding is required: after WriteObject the position sits at the end, and the
                // reader would otherwise hand httpRequest an empty body.
                memStream.Position = 0;
                StreamReader sr = new StreamReader(memStream);

                //POST送信 
                //メモリストリームは署名を含めて返却
                MemoryStream resStream = FGCHttpUtil.httpRequest(
                    pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fggetsubscriptioninfo", "",
                    (int)HTTP_METHOD.eMETHOD_POST,
                    (int)HTTP_AUTH_TYPE.eFORMTYPE_JSON,
                    ref nResStatus,
                    ref strMessage,
                    sr,
                    "",
                    null);

                //StreameReader破棄
                sr.Close();
                memStream.Dispose();

                //リクエスト結果が見れない場合はエラー
                if (resStream == null)
                    return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;

                //メッセージボックスを表示させるため、ここで処理を切る
                if (FGCHttpUtil.IsRequestOK(nResStatus) == false)
                {
                    //サーバー側の処理に失敗した場合はメッセージボックスを表示
                    if (HttpStatusCode.BadRequest == nResStatus
                        || HttpStatusCode.InternalServerError == nResStatus)
                    {
                        // GetHashCode on an HttpStatusCode returns its numeric value, so the
                        // dialog shows (400) or (500). These two statuses only show a dialog and
                        // add nothing to lstResMessages.
                        System.Windows.Forms.MessageBox.Show("シリアルの確認に失敗しました。(" + nResStatus.GetHashCode().ToString() + ")"
                            , "筆ぐるめクラウドツール",
                                                                    System.Windows.Forms.MessageBoxButtons.OK,
                                                                    System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    else
                    {
                        // For any other failing status the reply body is still parsed as the same
                        // contract, so the server's message can replace the text httpRequest left
                        // in strMessage.
                        resdata = (FgwCloudDataContractX.FGCResponseDataFGGetSubscriptionInfo)js_res.ReadObject(resStream);
                        // If the server's message is empty, strMessage keeps whatever httpRequest
                        // set, and that text is what gets queued.
                        if (resdata.message.Length > 0)
                        {
                            strMessage = resdata.message;
                        }
                        resStream.Dispose();

                        lstResMessages.Add(strMessage);
                    }
                    // Every failing status, whether or not a dialog was shown, ends here with the
                    // same eFGCRESERR_HTTP_ACTIVITY code.
                    return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
                }

                //取得結果取り出し
                resdata = (FgwCloudDataContractX.FGCResponseDataFGGetSubscriptionInfo)js_res.ReadObject(resStream);

                // Only the first eight characters of the decoded subscriptioncode are kept. Per
                // the original comment they are the yyyyMMdd part of a longer value.
                string subscriptioncode = "";
                // The status is copied before decoding, so it survives even if the decode or date
                // parse below throws.
                fgcInfo.nSubscriptionStatus = resdata.subscriptionstatus;
                // Decodes with pdtContainer.KEY and IV. Decoded text shorter than eight characters
                // makes Substring throw, which the catch below turns into
                // eFGCRESERR_HTTP_ACTIVITY.
                subscriptioncode = FGCStringUtil.Decode2(
                    resdata.subscriptioncode,
                    this.pdtContainer.KEY,
                    this.pdtContainer.IV)
                    .Substring(0,8); //"YYYYmmdd00000000"をかえす

                // Two sentinel codes are recognised. All zeros maps to DateTime.MinValue
                // (cancelled) and all nines maps to DateTime.MaxValue (no end). Anything else must
                // parse exactly as yyyyMMdd or a FormatException goes to the catch.
                if (subscriptioncode == "00000000")
                {
                    //解約
                    fgcInfo.dtSubscriptionLimitDate = DateTime.MinValue;
                }else if(subscriptioncode == "99999999")
                {
                    //永久
                    fgcInfo.dtSubscriptionLimitDate = DateTime.MaxValue;
                }
                else
                {
                    //契約終了日あり
                    fgcInfo.dtSubscriptionLimitDate = DateTime.ParseExact(subscriptioncode, "yyyyMMdd", null);
                }

                resStream.Dispose();
            }
            catch (Exception ex)
            {
                // The exception text becomes the message the caller can show later.
                lstResMessages.Add(ex.Message);
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
            }


            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }


        //----------------------
        //ユーザー登録状況の取得
        //----------------------
        public int FGCApiCheckRegistStatus(ref FGCParamInfo fgcInfo)
        {
            //ネットワーク接続確認
            if (IsOnLine() == false) return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_REQUEST;

            //ユーザー登録状態
            string strStatus = "";

            // Asks the server which registration flags are set for the mail ID in fgcInfo.strId,
            // joins them into one text and, after the try block, hands that text to the waiting
            // caller through shared memory. strStatus is declared outside the try so it is still
            // in scope for that write.
            try
            {
                //リクエスト情報 
                //※受け取りたいパラメータはクラスで定義し、KnowTypeに設定しておく必要がある
                DataContractJsonSerializer js_req = new DataContractJsonSerializer(typeof(FgwCloudDataContractX.FGCRequestDataFGCheckUserRegist));
                //返答情報
                //※受け取りたいパラメータはクラスで定義し、KnowTypeに設定しておく必要がある
                DataContractJsonSerializer js_res = new DataContractJsonSerializer(typeof(FgwCloudDataContractX.FGCResponseDataFGCheckUserRegist));

                FgwCloudDataContractX.FGCRequestDataFGCheckUserRegist reqdata = new FgwCloudDataContractX.FGCRequestDataFGCheckUserRegist();
                //取得データ
                FgwCloudDataContractX.FGCResponseDataFGCheckUserRegist resdata = new FgwCloudDataContractX.FGCResponseDataFGCheckUserRegist();

                int nEdition;
                nEdition = this.pdtContainer.PRODUCT_EDITION_FGW;

                // A negative edition is treated as unusable product information. It stops the call
                // with a dialog before anything is sent to the server.
                if (nEdition < 0)
                {
                    MessageBox.Show("製品情報が正しくありません。", "筆ぐるめクラウドツール",
                                                                    MessageBoxButtons.OK,
                                                                    MessageBoxIcon.Error);
                    return (int)FGCProcessingReturnCode.eFGCRESERR_BAD_PARAMETER;
                }

                //メッセージ
                string strMessage = "";

                //パラメータ設定
                reqdata.mail = fgcInfo.strId;
                // The platform is fixed to windows. Version and edition come from pdtContainer, so
                // the server answers for this installed product.
                reqdata.platform = "windows";
                reqdata.productversion = pdtContainer.PRODUCT_VERSION_FGW;
                reqdata.edition = nEdition;

                //応答ステータス
                HttpStatusCode nResStatus = ((HttpStatusCode)0);

                //ストリーム作成
                MemoryStream memStream = new MemoryStream();
                js_req.WriteObject(memStream, reqdata);
                memStream.Position = 0;
                StreamReader sr = new StreamReader(memStream);

                //POST送信 
                //メモリストリームは署名を含めて返却
                MemoryStream resStream = FGCHttpUtil.httpRequest(
                    pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION,"fgcheckuserregist", "",
                    (int)HTTP_METHOD.eMETHOD_POST,
                    (int)HTTP_AUTH_TYPE.eFORMTYPE_JSON,
                    ref nResStatus,
                    ref strMessage,
                    sr,
                    "",
                    null  );

                //StreameReader破棄
                sr.Close();
                memStream.Dispose();

                //リクエスト結果が見れない場合はエラー
                if (resStream == null)
                    return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;

                //メッセージボックスを表示させるため、ここで処理を切る
                if (FGCHttpUtil.IsRequestOK(nResStatus) == false)
                {
                    //サーバー側の処理に失敗した場合はメッセージボックスを表示
                    if (HttpStatusCode.BadRequest == nResStatus
                        || HttpStatusCode.InternalServerError == nResStatus)
                    {
                        // As in the subscription call, 400 and 500 get a dialog only, while other
                        // failing statuses have the server's message queued in lstResMessages.
                        MessageBox.Show("サーバーとの通信に失敗しました。(" + nResStatus.GetHashCode().ToString() + ")"
                           , "筆ぐるめクラウドツール",
                                                                   MessageBoxButtons.OK,
                                                                   MessageBoxIcon.Warning);
                    }
                    else
                    {
                        resdata = (FgwCloudDataContractX.FGCResponseDataFGCheckUserRegist)js_res.ReadObject(resStream);
                        // An empty server message leaves the text httpRequest returned in
                        // strMessage as the queued text.
                        if (resdata.message.Length > 0)
                        {
                            strMessage = resdata.message;
                        }
                        resStream.Dispose();

                        lstResMessages.Add(strMessage);
                    }
                    return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
                }

                //取得結果取り出し
                resdata = (FgwCloudDataContractX.FGCResponseDataFGCheckUserRegist)js_res.ReadObject(resStream);

                //ユーザー登録状態を文字列にまとめる
                foreach (var resultDat in resdata.result)
                {
                    // Builds a comma-separated list in the order the server returned the items.
                    // For example, items userregist and cloudenable give
                    // USERREGIST:<enable>,CLOUDENABLE:<enable>, using each enable value's ToString
                    // text. Items with any other itemtype are skipped. An empty result leaves
                    // strStatus empty.
                    if (resultDat.itemtype.Equals("userregist"))
                    {
                        // A comma is added only when text already exists, so the list never starts
                        // with a separator.
                        if (strStatus.Length > 0) strStatus += ",";
                        strStatus += "USERREGIST:" + resultDat.enable.ToString();
                    }
                    else if (resultDat.itemtype.Equals("productregist"))
                    {
                        if (strStatus.Length > 0) strStatus += ",";
                        strStatus += "PRODUCTREGIST:" + resultDat.enable.ToString();
                    }
                    else if (resultDat.itemtype.Equals("cloudenable"))
                    {
                        if (strStatus.Length > 0) strStatus += ",";
                        strStatus += "CLOUDENABLE:" + resultDat.enable.ToString();
                    }
                }

                resStream.Dispose();
            }
            catch (Exception ex)
            {
                // Failures inside the try return before the shared memory is touched, so the
                // caller's mapped memory is not written on error.
                lstResMessages.Add(ex.Message);
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
            }


            //ユーザー登録状態有効フラグを共有メモリへ格納                
            //引数からMutexネームを取得
            Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);

            //Mutexが取得できた場合は呼び出し側の準備ができていない
            if (mtx.WaitOne(0, false))
            {
                //排他区間終わり
                mtx.ReleaseMutex();

                //処理失敗
                System.Windows.Forms.MessageBox.Show("準備ができていません。", "筆ぐるめクラウドツール",
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Error);
                // Getting the mutex with a zero timeout means no other process owns it. The caller
                // is expected to hold it while it waits for the result, so a free mutex is read as
                // the caller not being ready. The mutex is released again and
                // eFGCRESERR_ALREADY_RUN is returned without writing anything.
                return (int)FGCProcessingReturnCode.eFGCRESERR_ALREADY_RUN;
            }

            // The mapping must already have been created by the caller under strShmName. This line
            // is outside the try, so a missing mapping makes OpenExisting throw out of this method
            // instead of returning a code.
            using (var mmf = MemoryMappedFile.OpenExisting(fgcInfo.strShmName))
            using (var vs = mmf.CreateViewStream())
            using (var sr = new StreamWriter(vs))
            {
                // The text is written from the start of the view in StreamWriter's default UTF-8,
                // with no length prefix or terminator, so the reader must find the end itself.
                // Disposing the writer flushes it. An empty strStatus writes no bytes and leaves
                // the mapped memory as it was.
                sr.Write(strStatus);
            }

            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }

        //----------------------
        //コントロールパネル表示時の各種機能動作可否状況取得
        //----------------------
        //クラウド機能や住所録ツール等の動作可否
        public int FGCApiCheckConfiguration(FgwCloudSupportToolDataContract.FGCVerificationPackages pkgs, ref string strResult)
        {
            //ネットワーク接続確認
            if (IsOnLine() == false)
            {
                // On every failure path strResult is set to text the caller can show, alongside
                // the return code.
                strResult = "インターネットへ接続されていません";
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_REQUEST;
            }


            // Sends the caller's pkgs as the JSON body together with a query string describing
            // this product. Success means only that the server answered with an OK status, because
            // the reply body is never deserialized.
            try
            {
                //リクエスト情報 
                //※受け取りたいパラメータはクラスで定義し、KnowTypeに設定しておく必要がある
                DataContractJsonSerializer js_req = new DataContractJsonSerializer(typeof(FgwCloudSupportToolDataContract.FGCVerificationPackages));

                //応答ステータス
                HttpStatusCode nResStatus = ((HttpStatusCode)0);

                //処理メッセージ
                strResult = "";

                //クエリーストリング
                string qry = "";
                // Produces text such as
                // productstring=fgw&platform=windows&productversion=V&edition=E&uniquecode=U. The
                // values are appended as they are.
                qry = "productstring=fgw" +
                            "&platform=windows&productversion=" + this.pdtContainer.PRODUCT_VERSION_FGW.ToString() +
                            "&edition=" + this.pdtContainer.PRODUCT_EDITION_FGW.ToString() +
                            "&uniquecode=" + UniqueCodeGet();
                             
                //製品ばーじょん、えでぃしょん、プラットフォーム取得失敗
                if (this.pdtContainer.PRODUCT_EDITION_FGW < 0)
                {
                    // The edition check comes after the query is built, so UniqueCodeGet has
                    // already run even when this code is returned.
                    return (int)FGCProcessingReturnCode.eFGCPRODUCT_INFORMATION_FAILED;
                }

                //ストリーム作成
                MemoryStream memStream = new MemoryStream();
                // The body here is pkgs itself rather than a request contract built in this
                // method. The call below also ORs eFORMTYPE_NMK into the auth type and passes qry.
                js_req.WriteObject(memStream, pkgs);
                memStream.Position = 0;
                StreamReader sr = new StreamReader(memStream);

                //POST送信 
                //メモリストリームは署名を含めて返却
                MemoryStream resStream = FGCHttpUtil.httpRequest(
                                                pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION, "fgcheckconfiguration",
                                                qry,
                                                 (int)HTTP_METHOD.eMETHOD_POST,
                                                (int)HTTP_AUTH_TYPE.eFORMTYPE_JSON | (int)HTTP_AUTH_TYPE.eFORMTYPE_NMK,
                                                ref nResStatus,
                                                ref strResult,
                                                sr,
                                                "",
                                                null);

                //StreameReader破棄
                sr.Close();
                memStream.Dispose();

                //リクエスト結果が見れない場合はエラー
                if (resStream == null)
                {
                    // A null stream means httpRequest produced no readable reply, as opposed to a
                    // reply with a failing status.
                    strResult = "サーバーからの応答がありません" ;
                    return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
                }

                //メッセージボックスを表示させるため、ここで処理を切る
                if (FGCHttpUtil.IsRequestOK(nResStatus) == false)
                {
                    // strResult holds whatever httpRequest wrote into it through the ref
                    // parameter. It is both queued and returned to the caller.
                    lstResMessages.Add(strResult);
                    return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
                }

                resStream.Dispose();
            }
            catch (Exception ex)
            {
                lstResMessages.Add(ex.Message);
                // The caller sees the exception text in strResult, as well as in lstResMessages.
                strResult = ex.Message;
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
            }


            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }

        //============================
        //外部利用
        //============================

        //ネットワーク接続状態取得
        public bool IsOnLine(bool bDispMessage = true, string strFunc = "")
        {
            // GetIsNetworkAvailable reports only whether some network interface is up, not whether
            // the server can be reached. The API methods still handle request failures after this
            // check passes.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                // Passing false makes the check silent, while strFunc, when given, replaces the
                // default second line of the warning.
                if (bDispMessage)
                {
                    if (strFunc == "")
                    {
                        // Every offline path returns false, whether or not a warning was shown.
                        MessageBox.Show("現在インターネットに接続されていません。\r\nこの機能を使用するためにはインターネットに接続されている必要があります。", "筆ぐるめクラウドツール",
                                                                           MessageBoxButtons.OK,
                                                                           MessageBoxIcon.Warning);
                    }
                    else
                    {
                        MessageBox.Show("現在インターネットに接続されていません。\r\n" + strFunc, "筆ぐるめクラウドツール",
                                                                   MessageBoxButtons.OK,
                                                                   MessageBoxIcon.Warning);
                    }
                }

                return false;
            }

            return true;
        }

        public string GetPInfo1()
        {
            return p;
        }

        //============================
        //キャッシュファイル削除
        //============================
        public bool DeleteCache(string strRoot, bool bDirectoryDel = false)
        {
            //指定のディレクトリが存在しなければ削除完了
            if (Directory.Exists(strRoot) == false) return true;

            // Deletes the files directly in strRoot without checking locks, then, for each
            // subdirectory, deletes its unlocked files and recurses into it with bDirectoryDel
            // false. Subdirectories themselves are therefore kept, and only strRoot is removed
            // when bDirectoryDel is true. The recursive call's result is not checked, so a failure
            // inside one subdirectory does not stop its siblings.
            try
            {
                //自身のディレクトリ内のファイルを削除
                foreach (string fl in Directory.GetFiles(strRoot))
                {
                    // Resetting attributes to Normal clears flags such as read-only before the
                    // delete is attempted.
                    File.SetAttributes(fl, FileAttributes.Normal);
                    FGCFileIOUtil.Delete(fl);
                }
                //ディレクトリ内のサブディレクトリを調べ 再帰処理
                foreach (string dir in Directory.GetDirectories(strRoot))
                {
                    //各ファイルの削除(使われているファイルは消さない)
                    foreach (string fl in Directory.GetFiles(dir))
                    {
                        // Files that are in use are skipped here. The recursive call on the same
                        // folder then meets those files again in its top-level loop.
                        if (!IsFileLocked(fl))
                        {
                            File.SetAttributes(fl, FileAttributes.Normal);
                            FGCFileIOUtil.Delete(fl);
                        }
                    }
                    //再帰処理
                    DeleteCache(dir);
                }
                //自身を削除
                if (bDirectoryDel) FGCDirectoryIOUtil.Delete(strRoot, true);
            }
            catch (Exception)
            {
                // Any exception stops the walk at that point and returns false. Files already
                // removed stay removed.
                return false;
            }

            return true;
        }

        public void CloudLimitCheck()
        {            
            // The notified flag is stored per product version and defaults to 0. Once any notice
            // below sets it to 1, this method never shows a notice again for that version.
            int nflg = FGCRegistryUtil.GetRegValueInt("Environment", "FgcLimitNotification", this.pdtContainer.PRODUCT_VERSION_FGW, false, 0);

            if ( nflg == 0)
            {

                //レジストリからクラウドサービスの使用期限の値を取得
                //シェル側でapiから取得したデータを格納
                string strLimit = FGCRegistryUtil.GetRegValueString("Environment", "LimitDate_Cloudservice", this.pdtContainer.PRODUCT_VERSION_FGW, false, "00010101");

                // The default 00010101 parses to default(DateTime), so a missing registry value
                // returns at the next line. Text that is not in yyyyMMdd form throws
                // FormatException out of this method.
                DateTime dtLimit = DateTime.ParseExact(strLimit, "yyyyMMdd", null);
                if (dtLimit == default(DateTime)) return;

                // Today's date comes from FGCApiGetTime rather than the local clock.
                DateTime dtToday = FGCApiGetTime();


                //メッセージ
                TimeSpan spLimit = dtLimit - dtToday;
                // TimeSpan.Days truncates toward zero. A gap of minus 1.4 days gives -1 and the
                // expired notice, while a gap of minus 0.4 or plus 0.6 days gives 0 and the
                // expires-today notice, for example when FGCApiGetTime carries a time of day.
                if (spLimit.Days < 0)
                {
                    // The reverse subtraction gives a positive day count for the expired notice.
                    // For example, 1.4 days past the limit shows 1.
                    TimeSpan ts = dtToday - dtLimit;
                    MessageBox.Show("お使いのクラウドサービスは " + ts.Days.ToString() + " 日前にご利用期間満了となりました。\r\n" +
                                "ご利用期間満了から6ヶ月間は保存したファイルの取得ができますが、ファイルの更新はできません。\r\n" +
                                "利用を継続されない場合はこの期間にファイルのバックアップを行ってください。\r\n" +
                                "ご利用期間満了から6ヶ月を経過するとクラウド上のファイルは削除されますので、ご注意ください。", "筆ぐるめクラウドツール",
                                                                    MessageBoxButtons.OK,
                                                                    MessageBoxIcon.Information);

                    //通知済みフラグを立てる
                    FGCRegistryUtil.SetRegValueInt("Environment", "FgcLimitNotification", this.pdtContainer.PRODUCT_VERSION_FGW, 1);
                }
                else if (spLimit.Days == 0)
                {
                    MessageBox.Show("お使いのクラウドサービスは本日でご利用期間満了となります。\r\n" +
                                    "ご利用期間満了から6ヶ月間は保存したファイルの取得ができますが、ファイルの更新はできなくなります。\r\n" +
                                    "利用を継続されない場合はこの期間にファイルのバックアップを行ってください。\r\n" +
                                    "ご利用期間満了から6ヶ月を経過するとクラウド上のファイルは削除されますので、ご注意ください。", "筆ぐるめクラウドツール",
                                                                        MessageBoxButtons.OK,
                                                                        MessageBoxIcon.Information);

                    //通知済みフラグを立てる
                    FGCRegistryUtil.SetRegValueInt("Environment", "FgcLimitNotification", this.pdtContainer.PRODUCT_VERSION_FGW, 1);
                }
                else if (spLimit.Days <= 90)
                {
                    // Only 1 to 90 remaining days get a notice. At 91 days or more nothing is
                    // shown and the flag stays 0, so the check runs again on the next call.
                    MessageBox.Show("お使いのクラウドサービスはあと " + spLimit.Days.ToString() + " 日でご利用期間満了となります。\r\n" +
                                "ご利用期間満了から6ヶ月間は保存したファイルの取得ができますが、ファイルの更新はできなくなります。\r\n" +
                                "利用を継続されない場合はこの期間にファイルのバックアップを行ってください。\r\n" +
                                "ご利用期間満了から6ヶ月を経過するとクラウド上のファイルは削除されますので、ご注意ください。", "筆ぐるめクラウドツール",
                                                                    MessageBoxButtons.OK,
                                                                    MessageBoxIcon.Information);
                    //通知済みフラグを立てる
                    FGCRegistryUtil.SetRegValueInt("Environment", "FgcLimitNotification", this.pdtContainer.PRODUCT_VERSION_FGW, 1);
                }
            }

        }

        //-------------------------
        // Clear
        //-------------------------
        public int FGCModeClear()
        {
            //ユーザーへの確認
            string strMessage = "クラウド機能のキャッシュファイルと同期用のキャッシュファイルを削除します。\r\n";
            strMessage += "よろしいですか？";

            // Files are deleted only when the user answers Yes. The method returns eFGCRESERR_NONE
            // whether the user declines or any delete fails, because DeleteCache results are
            // ignored.
            if (DialogResult.Yes == MessageBox.Show(strMessage, "筆ぐるめクラウドツール",
                                           MessageBoxButtons.YesNo ,
                                           MessageBoxIcon.Question))
            {
                //キャッシュフォルダ
                //指定のディレクトリ内すべて削除
                DeleteCache(Path.GetTempPath() + "FgwCloud", true);
                // Folders from here on are emptied of files but kept, because bDirectoryDel is
                // false. The temp FgwCloud folder above is the only root removed as a whole.
                DeleteCache(FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_COMMONDATA,this.pdtContainer.PRODUCT_VERSION_FGW,true) + "\\ContentDownload",false);
                DeleteCache(FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_COMMONDATA, this.pdtContainer.PRODUCT_VERSION_FGW,true) + "\\FileList", false);
                DeleteCache(FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_COMMONDATA, this.pdtContainer.PRODUCT_VERSION_FGW,true) + "\\Thumbnail", false);
                DeleteCache(FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_TEMP, this.pdtContainer.PRODUCT_VERSION_FGW,true), false);

                //バイナリファイルとxmlファイルが対応のため、バイナリファイルの格納フォルダは全て削除する必要がある
                string strFile_slayout = FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_COMMONSDATA, this.pdtContainer.PRODUCT_VERSION_FGW,true) + "\\" + GetGroupFileName("slayout");
                // Each of the three group files under the COMMONSDATA folder is deleted only if it
                // exists and is not locked, so an open file is left in place without an error.
                if (File.Exists(strFile_slayout) && !IsFileLocked(strFile_slayout)) FGCFileIOUtil.Delete(strFile_slayout);
                
                string strFile_sbackground = FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_COMMONSDATA, this.pdtContainer.PRODUCT_VERSION_FGW,true) + "\\" + GetGroupFileName("sbackground");
                if (File.Exists(strFile_sbackground) && !IsFileLocked(strFile_sbackground)) FGCFileIOUtil.Delete(strFile_sbackground);
                
                string strFile_sillust = FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)ENUM_FGW_FOLDER.eFGW_FOLDER_COMMONSDATA, this.pdtContainer.PRODUCT_VERSION_FGW,true) + "\\" + GetGroupFileName("sillust");
                if (File.Exists(strFile_sillust) && !IsFileLocked(strFile_sillust)) FGCFileIOUtil.Delete(strFile_sillust);
            }

            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }

        //-------------------------
        // ID デコード
        //-------------------------
        public int FGCModeDecode(ref FGCParamInfo fgcInfo)
        {
            // An empty ID is rejected with eFGCRESERR_HTTP_ACTIVITY before anything is decoded or
            // written to shared memory.
            if (fgcInfo.strId.Length == 0) return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;

            //デコードする
            string strDecode = "";
            // The decoded ID is passed back only through the shared memory below, not through
            // fgcInfo.
            strDecode = FGCStringUtil.Decode(fgcInfo.strId , "<AES_KEY>");
                        
            //引数からMutexネームを取得
            Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);

            //Mutexが取得できた場合は呼び出し側の準備ができていない
            if (mtx.WaitOne(0, false))
            {
                //排他区間終わり
                mtx.ReleaseMutex();

                //処理失敗
                return (int)FGCProcessingReturnCode.eFGCRESERR_ALREADY_RUN;
            }

            // Same handshake as the registration status call: the caller must hold the mutex and
            // have created the mapping. The text is written from the start of the view without a
            // terminator.
            using (var mmf = MemoryMappedFile.OpenExisting(fgcInfo.strShmName))
            using (var vs = mmf.CreateViewStream() )
            using (var sr = new StreamWriter(vs))
            {
                sr.Write(strDecode);
            }
            
            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }

        //-------------------------
        // ID エンコード
        //-------------------------
        public int FGCModeEncode(ref FGCParamInfo fgcInfo)
        {
            // An empty ID is rejected the same way as in decoding, with no shared memory written.
            if (fgcInfo.strId.Length == 0) return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;

            //エンコードする
            string strEncode = "";
            // The encoded form matches what FGCModeAuth stores in the CloudUserID registry value,
            // since both use FGCStringUtil.Encode with the same key argument.
            strEncode = FGCStringUtil.Encode(fgcInfo.strId , "<AES_KEY>");
                        
            //引数からMutexネームを取得
            Mutex mtx = new Mutex(false, fgcInfo.strShmMutexName);

            //Mutexが取得できた場合は呼び出し側の準備ができていない
            if (mtx.WaitOne(0, false))
            {
                //排他区間終わり
                mtx.ReleaseMutex();

                //処理失敗
                return (int)FGCProcessingReturnCode.eFGCRESERR_ALREADY_RUN;
            }


            // The caller waiting on the mutex reads the encoded ID from this mapping, as in the
            // decode mode.
            using (var mmf = MemoryMappedFile.OpenExisting(fgcInfo.strShmName))
            using (var vs = mmf.CreateViewStream())
            using (var sr = new StreamWriter(vs))
            {
                sr.Write(strEncode);
            }

            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }

        //------------------
        // 認証
        //------------------
        public int FGCModeAuth(ref FGCParamInfo fgcInfo)
        {
            //ネットワーク接続確認            
            if (IsOnLine() == false) return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_REQUEST;



            //ユーザーIDの管理
            //strCloudUserIDはレジストリから取得した前回筆ぐるめクラウドにログインしたmailアドレスID※暗号化済みの状態
            string strCloudUserID = FGCRegistryUtil.GetRegValueString( "Environment", "CloudUserID", this.pdtContainer.PRODUCT_VERSION_FGW, false, "");

            //fgcInfo.strIdには今回ログインしたmailアドレスIDが入っている

            //fgcInfo.strIdをencodeする
            string strNow_Id_Encoded = FGCStringUtil.Encode(fgcInfo.strId, "<AES_KEY>");            

            int nRes;
            // The cache is not cleared at the prompt. The flag defers it until authentication has
            // succeeded, so a failed login keeps the old cache.
            bool bCacheDel = false;

            //前回ログインしたmailアドレスIDとメッセージダイアログを表示
            if (strCloudUserID.Length > 0 && strNow_Id_Encoded != strCloudUserID)
            {
                // The prompt appears only when an ID was stored before and its encoded form
                // differs from the encoded new ID. On a first login the stored value is empty, so
                // there is no prompt and no cache clearing.
                string strMessage = "前回に筆ぐるめクラウドサービスへログインしたIDと異なります。\r\n";
                    strMessage += "前回と異なるIDでのログインを続行するには、筆ぐるめクラウドサービスのキャッシュファイルを削除する必要があります。\r\n";
                    strMessage += "続行しますか？";

                strMessage += "\r\n\r\n【ご注意ください】\r\n";
                strMessage += "キャッシュファイルを削除するとサーバーからローカルPCへダウンロードした住所録ファイルやレイアウトファイルが削除されます。\r\n";
                strMessage += "ファイルをバックアップする場合は「いいえ」を選択し、ファイルをバックアップしてください。\r\n";

                //「はい」を押した場合は、ログインID判定を行いたい
                if (DialogResult.Yes == MessageBox.Show(strMessage, "筆ぐるめクラウドツール",
                                                            MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Question))
                {
                    // Answering No returns eFGCRESERR_USER_CANCEL before any server call, leaving
                    // the stored ID and cache unchanged.
                    bCacheDel = true;
                }
                else
                {
                    //クラウド操作中止
                    return (int)FGCProcessingReturnCode.eFGCRESERR_USER_CANCEL;
                }
            }

            //API認証を行い、セッション取得
            nRes = FGCApiAuth(ref fgcInfo);

            //セッション取得失敗
            if (nRes != (int)FGCProcessingReturnCode.eFGCRESERR_NONE)
                return nRes;

            //ログインid格納(アプリケーション側で入力時はログイン済み)
            if (strNow_Id_Encoded != strCloudUserID)
            {
                // This runs only after FGCApiAuth returned eFGCRESERR_NONE, so a failed login
                // never replaces the stored ID. The registry is written only when the ID actually
                // changed.
                FGCRegistryUtil.SetRegValueString("Environment", "CloudUserID", this.pdtContainer.PRODUCT_VERSION_FGW, strNow_Id_Encoded);
            }

            //API認証に成功　キャッシュファイル削除
            if (bCacheDel)
            {
                // The user's cache is cleared only when the user agreed to switch IDs and
                // authentication then succeeded.
                UserCacheClear();
            }


            // The availability check and then the version check run after the new ID is already
            // stored. The first non-success code is returned, and the version check is skipped if
            // availability fails.
            int nRetVal = FGCApiCheckavAilable(ref fgcInfo);
            if (nRetVal != (int)FGCProcessingReturnCode.eFGCRESERR_NONE)
                return nRetVal;

            nRetVal = FGCApiCheckVersion(ref fgcInfo);
            if (nRetVal != (int)FGCProcessingReturnCode.eFGCRESERR_NONE)
                return nRetVal;

            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }
    }
}
