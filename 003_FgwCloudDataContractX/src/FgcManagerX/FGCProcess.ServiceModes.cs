using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FgwCloud;
using FgwCloudSupportTool;

namespace FgcManagerX
{
    /// <summary>
    /// Modes and checks that FGCManager and FGCProcess.Modes.cs call: the maintenance subscription
    /// check, the registration status, the API version gate and the old cloud address move (taken
    /// over from the older FGCProcessV2), and the bulk contents download, support tool, update
    /// check and notice check.
    /// </summary>
    public partial class FGCProcess
    {
        /// <summary>
        /// Checks the serial against the registry, shows a notice on mismatch and writes the status
        /// line into the shared memory named in fgcInfo. Returns 0 after writing, or 103 when the
        /// reader is not waiting.
        /// </summary>
        public int FGCModeSubscriptionOfMaintenance(ref FGCParamInfo fgcInfo)
        {
            int nRes = 0;
            string strCipher = FGCStringUtil.Encode2(fgcInfo.strSerial, this.pdtContainer.KEY, this.pdtContainer.IV);
            string strStatus = "SUBSCRIPTION_OK";
            string strMsg = "";
            string strFormat = "";

            string strSerialCipher = FGCRegistryUtil.GetRegValueString("Environment", "SubscriptionInfo", this.pdtContainer.PRODUCT_VERSION_FGW, false, "");
            // The serial stored in the registry is decoded and compared with the one passed in.
            // Any mismatch, including a missing value (default ""), gives the NG record with date
            // 00000101.
            if (FGCStringUtil.Decode(strSerialCipher, FGCConst.SUBSCRIPTIONINFO_ENCODEKEY) != fgcInfo.strSerial)
            {
                MessageBox.Show("システムメンテナンス中のため、「筆ぐるめ 1年版」の初回起動が行えません。" +
                "\r\nご不便をおかけしますが、メンテナンス終了後に再度筆ぐるめを起動してください。",
                "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                strMsg = "メンテナンス終了後に再度起動してください";
                strStatus = "SUBSCRIPTION_NG";
                strFormat = strStatus + ":" + "00000101" + ":" + strMsg + " ( " + fgcInfo.nSubscriptionStatus.ToString() + " )";
            }
            else
            {
                strFormat = strStatus + ":" + "99991231" + ":" + strMsg + " ( " + fgcInfo.nSubscriptionStatus.ToString() + " )";
            }

            // fgcInfo is passed by ref, so the caller gets the key in strPw and sees the serial
            // replaced by its encoded form.
            fgcInfo.strPw = this.pdtContainer.KEY;
            fgcInfo.strSerial = strCipher;

            // WaitOne(0) only succeeds when no other process holds this mutex. The main program is
            // expected to hold it while it waits for the result, so getting it here means nobody
            // is ready to read the shared memory. In that case it is released at once and 103 is
            // returned without writing anything.
            Mutex mutex = new Mutex(false, fgcInfo.strShmMutexName);
            if (mutex.WaitOne(0, false))
            {
                // error : 内部プロセスエラー（共有メモリー）
                mutex.ReleaseMutex();
                MessageBox.Show("シリアルの確認結果を受け渡す準備ができていません。",
                    "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return (int)FGCProcessingReturnCode.eFGCRESERR_ALREADY_RUN;
            }

            // OpenExisting throws if the main program has not created the mapping. The record is
            // written in Shift_JIS with no terminator, e.g. "SUBSCRIPTION_OK:99991231: ( 3 )".
            MemoryMappedFile mappedFile1 = MemoryMappedFile.OpenExisting(fgcInfo.strShmName);
            using (MemoryMappedViewStream stream = mappedFile1.CreateViewStream())
            {
                using (StreamWriter sw = new StreamWriter(stream, Encoding.GetEncoding("shift_jis")))
                {
                    sw.Write(strFormat);
                }
            }

            return nRes;
        }

        public int FGCModeCheckRegistStatus(ref FGCParamInfo fgcInfo)
        {
            if (false == IsOnLine(true, ""))
            {
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_REQUEST;
            }

            return FGCApiCheckRegistStatus(ref fgcInfo);
        }

        /// <summary>
        /// Returns false and asks the user to update when the installed API version is below the
        /// latest one recorded by the version check.
        /// </summary>
        public bool ApiVersionCheck()
        {
            if (IsApiUpdateRequired())
            {
                MessageBox.Show("筆ぐるめクラウドサービスをご利用になるには、筆ぐるめのアップデートが必要です。\r\n最新のアップデートは筆ぐるめ公式サイトからダウンロードしてください。",
                "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the installed API version (HKLM FgcApiVersion, e.g. "v3.0") is below
        /// HKCU LatestApiVersion, which FGCApiCheckVersion stores. The first character of the
        /// installed version is dropped, and both are read as numbers.
        /// </summary>
        private bool IsApiUpdateRequired()
        {
            string strVersion = this.pdtContainer.APIVERSION;
            string strLatest = FGCRegistryUtil.GetRegValueString("Environment", "LatestApiVersion", this.pdtContainer.PRODUCT_VERSION_FGW, false, "2.0");
            float fVersion = float.Parse(strVersion.Substring(1));
            float fLatest = float.Parse(strLatest);
            return fVersion < fLatest;
        }

        /// <summary>
        /// Offers to move cloud address books from the older version into the current cloud address
        /// group. Returns false on failure or cancel, and true when the user declines or the move
        /// completes.
        /// </summary>
        public bool OldCloudConvert(FGCParamInfo fgcInfo)
        {
            try
            {
                if (DialogResult.Yes != MessageBox.Show("筆ぐるめ 23 でクラウド住所録機能をお使いいただいていた場合は、" +
                    "データを移行することができます。\r\nデータの検索と移行を行いますか？" +
                    "\r\n\r\n筆ぐるめ 23 でクラウド住所録をご利用されていない場合は「いいえ」を選択してください。",
                    "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                {
                    // Declining sets the same flag as a finished move, so both outcomes are
                    // recorded alike.
                    FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudAddressConvert", this.pdtContainer.PRODUCT_VERSION_FGW, 1);
                    return true;
                }

                FGCParamInfo tmpInfo = new FGCParamInfo();
                tmpInfo.strToken = fgcInfo.strToken;
                tmpInfo.strFileType = "Address";
                tmpInfo.strDirectory = TEMPDIR + "OldCvt";

                FgcManagerV1.FGCProcess fgcWebApi = new FgcManagerV1.FGCProcess(false, false);

                if (!Directory.Exists(tmpInfo.strDirectory))
                {
                    FGCDirectoryIOUtil.CreateDirectory(tmpInfo.strDirectory);
                }

                int nRes = 0;
                nRes = fgcWebApi.FGCApiDownloadAddressFiles(tmpInfo);
                if (nRes != 0)
                {
                    // 105 from the download is handled as an interruption and gets a plain notice,
                    // not the failure warning.
                    if (nRes == 105)
                    {
                        MessageBox.Show("筆ぐるめ 23 のクラウド住所録データの移行を中断します。",
                            "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("筆ぐるめ 23 のクラウド住所録データの移行に失敗しました。",
                            "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return false;
                }

                // move to cloud group
                foreach (string filePath in Directory.GetFiles(tmpInfo.strDirectory))
                {
                    FGCParamInfo moveInfo = new FGCParamInfo();
                    moveInfo.strToken = fgcInfo.strToken;
                    moveInfo.strFileName = Path.GetFileName(filePath);
                    FgcGroupInfo fgGrpInfo = new FgcGroupInfo();
                    // Every downloaded file needs the cloud address group path. A failure on any
                    // single file aborts the whole move, and files already moved stay moved.
                    if (!GetAddressGroupInfo("%USER_CLOUDADDRESSBOOKS%", moveInfo, ref fgGrpInfo))
                    {
                        MessageBox.Show("筆ぐるめ 23 のクラウド住所録データの移行に失敗しました。",
                            "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    string groupDir = fgGrpInfo.strGroupPath;
                    string targetPath = groupDir + "\\" + moveInfo.strFileName;
                    if (!Directory.Exists(groupDir))
                    {
                        FGCDirectoryIOUtil.CreateDirectory(groupDir);
                    }

                    bool existchk = false;
                    FGCXmlAddressListReader address = new FGCXmlAddressListReader();
                    // The address file list is taken from the local cache when present and
                    // otherwise downloaded. It is read again for every file so that names
                    // registered by earlier iterations are seen.
                    string filelist = FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FGCCommonProductInfo.FGCSpecialFolder.FGC_SPECIALFOLDER_APPDATA_FGW, this.pdtContainer.PRODUCT_VERSION_FGW, true)
                        + "\\" + GetAddressFileListName();

                    if (File.Exists(filelist))
                    {
                        address.readFile(filelist);
                    }
                    else
                    {
                        FGCParamInfo apiInfo = new FGCParamInfo();
                        apiInfo.strToken = fgcInfo.strToken;
                        apiInfo.strDirectory = Path.GetDirectoryName(filelist);
                        apiInfo.strFileName = Path.GetFileName(filelist);
                        apiInfo.strFilePath = apiInfo.strDirectory + "\\" + apiInfo.strFileName;
                        apiInfo.strFileType = "addresslist";
                        if (FGCApiDownloadFileList(ref apiInfo) != 0)
                        {
                            MessageBox.Show("筆ぐるめ 23 のクラウド住所録データの移行に失敗しました。",
                                "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                        address.readFile(apiInfo.strFilePath);
                    }

                    // A list with no Address entries counts as "not registered" instead of being
                    // searched.
                    if (address.ofcmAddressList.Address != null
                        && FgcXmlAnalyzer.AddressExists(address.ofcmAddressList, targetPath))
                    {
                        existchk = true;
                    }

                    if (File.Exists(targetPath))
                    {
                        existchk = true;
                    }

                    // 移行時の上書き確認処理
                    if (existchk)
                    {
                        if (DialogResult.Yes == MessageBox.Show("同名のファイルが存在します。\r\n" +
                            "上書きしますか？\r\n「いいえ」を選択するとファイル名に連番を振って保存します。",
                            "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            // yes : overwrite
                            FGCFileIOUtil.Delete(targetPath);
                        }
                        else
                        {
                            // no : rename
                            for (int i = 0; i < 10000; i++)
                            {
                                string tryPath = groupDir + "\\" + Path.GetFileNameWithoutExtension(moveInfo.strFileName) + "_" + String.Format("{0:D4}", i) + Path.GetExtension(moveInfo.strFileName);
                                if (false == FgcXmlAnalyzer.AddressExists(address.ofcmAddressList, tryPath) && false == File.Exists(tryPath))
                                {
                                    targetPath = tryPath;
                                    break;
                                }
                            }
                        }
                    }

                    // The copy does not overwrite, so any remaining file is removed first.
                    FGCFileIOUtil.Delete(targetPath);
                    FGCFileIOUtil.Copy(filePath, targetPath, false);
                    moveInfo.strFileName = Path.GetFileName(targetPath);
                    moveInfo.strFilePath = targetPath;
                    moveInfo.strDirectory = Path.GetDirectoryName(moveInfo.strFilePath);
                    // The copied file is registered with the cloud under its final name. A
                    // non-zero result stops the move.
                    if (RunCloudAddressUpdate(ref moveInfo) != 0)
                    {
                        MessageBox.Show("筆ぐるめ 23 のクラウド住所録データの移行に失敗しました。",
                            "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }

                MessageBox.Show("筆ぐるめ 23 のクラウド住所録データの移行が完了しました。",
                    "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);

                FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudAddressConvert", this.pdtContainer.PRODUCT_VERSION_FGW, 1);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        //-------------------------
        // 素材の一括ダウンロード（/ALLDOWNLOAD）
        //-------------------------
        /// <summary>
        /// Shows the bulk download screen, which downloads the checked system contents groups with
        /// the token in fgcInfo. Returns 106 when offline, else 0.
        /// </summary>
        public int FGCModeDownloadAllContents(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_REQUEST;
            }

            using (DownloadAllContents dlg = new DownloadAllContents())
            {
                dlg.fgcInfo = fgcInfo;
                dlg.StartPosition = FormStartPosition.CenterScreen;
                dlg.ShowDialog();
            }
            return (int)FGCProcessingReturnCode.eFGCRESERR_NONE;
        }

        //-------------------------
        // サポートコード取得（/SUPPORTTOOL）
        //-------------------------
        /// <summary>
        /// Builds the verification package of this installation and sends it with
        /// fgcheckconfiguration. Returns 0 when the server accepted it.
        /// </summary>
        public int FGCModeSupportTool()
        {
            VerificationJson jsonObj = new VerificationJson();
            FgcSupportTool supportTool = new FgcSupportTool();
            if (!supportTool.CreateVerificationPackage(ref jsonObj))
            {
                lstResMessages.Add("構成情報の作成に失敗しました。");
                return (int)FGCProcessingReturnCode.eFGCPRODUCT_INFORMATION_FAILED;
            }

            string strResult = "";
            int nRes = FGCApiCheckConfiguration(jsonObj.pkgs, ref strResult);
            if (nRes != (int)FGCProcessingReturnCode.eFGCRESERR_NONE)
            {
                // Some failures only fill strResult; the manager shows each message once.
                if (strResult.Length > 0)
                {
                    lstResMessages.Add(strResult);
                }
                return nRes;
            }

            MessageBox.Show("構成情報を送信しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return nRes;
        }

        //-------------------------
        // アップデート可能情報取得（/CHKUPDATE）
        //-------------------------
        /// <summary>
        /// Asks the server for the latest API version (stored as LatestApiVersion) and returns 1
        /// when the installed API version is older, 0 when it is not, or the error code of the
        /// version check. Shows nothing.
        /// </summary>
        public int FGCUpdateCheck()
        {
            FGCParamInfo fgcInfo = new FGCParamInfo();
            int nRes = FGCApiCheckVersion(ref fgcInfo);
            if (nRes != (int)FGCProcessingReturnCode.eFGCRESERR_NONE)
            {
                return nRes;
            }
            try
            {
                return IsApiUpdateRequired() ? 1 : 0;
            }
            catch (FormatException)
            {
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
            }
        }

        //-------------------------
        // 重要なお知らせ情報取得（/CHKINFO /URL:）
        //-------------------------
        /// <summary>
        /// Fetches the notice at fgcInfo.strURL. Returns 1 when there is a notice (a non-empty
        /// text), 0 when there is none (empty or not found), 101 without a URL, 106 offline and
        /// 102 when the fetch fails.
        /// </summary>
        public int FGCInfoCheck(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(false, ""))
            {
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_REQUEST;
            }
            if (string.IsNullOrEmpty(fgcInfo.strURL))
            {
                return (int)FGCProcessingReturnCode.eFGCRESERR_BAD_PARAMETER;
            }

            try
            {
                using (WebClient webClient = new WebClient())
                {
                    byte[] data = webClient.DownloadData(fgcInfo.strURL);
                    string strNotice = Encoding.UTF8.GetString(data).Trim('\uFEFF', ' ', '\t', '\r', '\n', '\0');
                    return (strNotice.Length > 0) ? 1 : 0;
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return 0;
                }
                return (int)FGCProcessingReturnCode.eFGCRESERR_HTTP_ACTIVITY;
            }
        }
    }
}
