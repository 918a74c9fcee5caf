using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.UI;
using System.Windows.Forms;

namespace FgwCloud
{
    public partial class FGCProcessV2
    {
        /// <summary>
        /// Checks the serial against the registry, shows a notice on mismatch and writes the status
        /// line into the shared memory named in fgcInfo. Returns 0 after writing, or 103 when the
        /// reader is not waiting.
        /// </summary>
        public int FGCModeSubscriptionOfMaintenance(ref FGCParamInfo fgcInfo)
        {
            int nRes = 0;
            string strCipher = FGCStringUtil.Encode2(fgcInfo.strSerial, FGCProductInfoUtilV2.KEY, FGCProductInfoUtilV2.IV);
            string strStatus = "SUBSCRIPTION_OK";
            string strSerial = fgcInfo.strSerial;
            string strMsg = "";
            string strFormat = "";

            string strSerialCipher = FGCProductInfoUtilV2.GetRegValueString("Environment", "SubscriptionInfo", false, "");
            // The serial stored in the registry is decoded and compared with the one passed in.
            // Any mismatch, including a missing value (default ""), gives the NG record with date
            // 00000101.
            if (FGCStringUtil.Decode(strSerialCipher, "YOUR_DECODE_KEY") != fgcInfo.strSerial)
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
            // replaced by its encoded form. The plain serial survives only in the local strSerial.
            fgcInfo.strPw = FGCProductInfoUtilV2.KEY;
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
                return 103;
            }

            // OpenExisting throws if the main program has not created the mapping. Disposing the
            // writer and then the view flushes the text into shared memory, so both using blocks
            // must close before the reader looks.
            MemoryMappedFile mappedFile1 = MemoryMappedFile.OpenExisting(fgcInfo.strShmName);
            using (MemoryMappedViewStream stream = mappedFile1.CreateViewStream())
            {
                // The record is written in Shift_JIS with no terminator. An example is
                // "SUBSCRIPTION_OK:99991231: ( 3 )", where the status, date and message are
                // separated by colons and the trailing number is nSubscriptionStatus.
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
                return 106;
            }

            return FGCApiCheckRegistStatus(ref fgcInfo);
        }

        /// <summary>
        /// Returns false and asks the user to update when the installed API version is below the
        /// latest recorded one.
        /// </summary>
        public bool ApiVersionCheck()
        {
            string strVersion = FGCProductInfoUtilV2.GetRegValueString("Environment", "FgcApiVersion", true, "v2.0");
            string strLatest = FGCProductInfoUtilV2.GetRegValueString("Environment", "LatestApiVersion", false, "2.0");
            // The first character of the stored version is dropped, so "v2.0" becomes 2.0 and the
            // value must carry a one-character prefix. Both values are parsed as floats, so
            // "v2.10" reads as 2.1 and counts as lower than "2.2".
            float fVersion = float.Parse(strVersion.Substring(1));
            float fLatest = float.Parse(strLatest);
            if (fVersion < fLatest)
            {
                MessageBox.Show("筆ぐるめクラウドサービスをご利用になるには、筆ぐるめのアップデートが必要です。\r\n最新のアップデートは筆ぐるめ公式サイトからダウンロードしてください。",
                "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return false;
            }
            return true;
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
                    FGCProductInfoUtilV2.SetRegValueInt("Environment", "OldversionCloudAddressConvert", 1);
                    return true;
                }

                FGCParamInfo tmpInfo = new FGCParamInfo();
                tmpInfo.strToken = fgcInfo.strToken;
                tmpInfo.strFileType = "Address";
                tmpInfo.strDirectory = TEMPDIR + "OldCvt";

                bool blnLock = false;
                bool blnUnlockFlag = false;
                FGCProcess fgcWebApi = new FGCProcess(ref blnLock, ref blnUnlockFlag);

                if (!Directory.Exists(tmpInfo.strDirectory))
                {
                    Directory.CreateDirectory(tmpInfo.strDirectory);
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
                foreach ( string filePath in Directory.GetFiles(tmpInfo.strDirectory))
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
                        Directory.CreateDirectory(groupDir);
                    }

                    bool existchk = false;
                    FGCXmlAddressListReader address = new FGCXmlAddressListReader();
                    // The address file list is taken from the local cache when present and
                    // otherwise downloaded. It is read again for every file so that names
                    // registered by earlier iterations are seen.
                    string filelist = FGCProductInfoUtilV2.FGWUSER_FILELIST + "\\" + GetAddressFileListName();

                    if(File.Exists(filelist))
                    {
                        address.readFile(filelist);
                    }
                    else
                    {
                        FGCParamInfo apiInfo = new FGCParamInfo();
                        apiInfo.strToken = fgcInfo.strToken;
                        apiInfo.strDirectory = Path.GetDirectoryName(filelist);
                        apiInfo.strFileName = Path.GetFileName(filelist);
                        apiInfo.strFilePath = apiInfo.strDirectory + apiInfo.strFileName;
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
                            if (File.Exists(targetPath))
                            {
                                File.SetAttributes(targetPath, FileAttributes.Normal);
                                File.Delete(targetPath);
                            }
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

                    // File.Copy without the overwrite flag throws when the target exists, so any
                    // remaining file is removed first.
                    if (File.Exists(targetPath))
                    {
                        File.Delete(targetPath);
                    }
                    File.Copy(filePath, targetPath);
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

                FGCProductInfoUtilV2.SetRegValueInt("Environment", "OldversionCloudAddressConvert", 1);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Syncs one content group by type. 1 means system contents, 2 means user cloud layouts, 3
        /// means usage info, 4 means store, 5 means download contents, and 99 means no sync.
        /// Returns 0 on success, 106 when offline, 102 on an exception, or the first non-zero API
        /// result.
        /// </summary>
        public int ContentsGroupOpen(ref FGCParamInfo fgcInfo, string strTargetDirectory, string strFileListName, int nGroupType, string strListType = "")
        {
            try
            {
                int nRes = 0;
                // GetGroupInfo sets 99 for unknown groups, which therefore succeed without any
                // network access.
                if (nGroupType == 99)
                {
                    return 0;
                }
                else if (nGroupType == 1)
                {
                    // Only system contents show the auto-download notice, because that feature can
                    // be turned off in settings.
                    if (false == IsOnLine(true, "素材の自動ダウンロード機能を使用するためにはインターネットに接続されている必要があります。\r\nこの機能は設定画面のクラウドタブ画面で有効または無効に設定することができます。"))
                    {
                        return 106;
                    }
                }
                else
                {
                    if (false == IsOnLine(true, ""))
                    {
                        return 106;
                    }
                }

                if (!Directory.Exists(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_FILELIST))
                {
                    Directory.CreateDirectory(FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_FILELIST);
                }
                if (!Directory.Exists(FGCProductInfoUtilV2.FGWUSER_FILELIST))
                {
                    Directory.CreateDirectory(FGCProductInfoUtilV2.FGWUSER_FILELIST);
                }

                FGCParamInfo apiInfo = new FGCParamInfo();

                apiInfo.strDirectory = TEMPDIR;
                apiInfo.strFileName = strFileListName;
                apiInfo.strFilePath = TEMPDIR + strFileListName;
                apiInfo.strToken = fgcInfo.strToken;
                string strPath = "";
                switch (nGroupType)
                {
                    case 1:
                        // System groups (1, 4, 5) pass true here and user data passes false. Any
                        // mismatch result is returned before anything is synced.
                        nRes = FGCApiGetTimeAndCompare(true);
                        if (nRes != 0)
                        {
                            return nRes;
                        }

                        strPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_FILELIST + "\\" + strFileListName;
                        apiInfo.strFileType = strListType;
                        nRes = SyncSystemContentsGroup(apiInfo, strFileListName, strTargetDirectory, strPath, ref fgcInfo);
                        if (nRes != 0)
                        {
                            return nRes;
                        }
                        break;
                    case 2:
                        // Type 2 is user cloud data, so the cloud limit is checked before the
                        // sync.
                        CloudLimitCheck();

                        nRes = FGCApiGetTimeAndCompare(false);
                        if (nRes != 0)
                        {
                            return nRes;
                        }
                        strPath = FGCProductInfoUtilV2.FGWUSER_FILELIST + "\\" + strFileListName;
                        // The cached list is downloaded only once into TEMPDIR and then copied to
                        // the cache.
                        bool cacheExists = File.Exists(strPath);
                        apiInfo.strFileType = "layoutlist";
                        if (!cacheExists)
                        {
                            nRes = FGCApiDownloadFileList(ref apiInfo);
                            if (nRes != 0)
                            {
                                return nRes;
                            }
                            File.Copy(apiInfo.strFilePath, strPath);
                        }

                        FGCXmlLayoutListReader list = new FGCXmlLayoutListReader();
                        list.readFile(strPath);
                        // An empty list whose createDate parses to DateTime's default (0001-01-01
                        // 00:00:00:000) is treated as never initialised. It gets server time as
                        // its create and update date and is uploaded before the sync. createDate
                        // must match the exact format, or ParseExact throws and the method returns
                        // 102.
                        if (list.ofcmLayoutList.Layout.Count == 0)
                        {
                            if (DateTime.ParseExact(list.ofcmLayoutList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == new DateTime())
                            {
                                DateTime dt = FGCApiGetTime();
                                list.ofcmLayoutList.createDate = dt.ToString("yyyy-MM-dd HH:mm:ss:fff");
                                list.ofcmLayoutList.updateDate = dt.ToString("yyyy-MM-dd HH:mm:ss:fff");
                                list.writeFile(strPath);
                                FGCParamInfo pack = new FGCParamInfo();
                                pack.strDirectory = Path.GetDirectoryName(strPath);
                                pack.strFileName = Path.GetFileName(strPath);
                                pack.strFilePath = strPath;
                                pack.strToken = fgcInfo.strToken;
                                pack.strFileType = "layoutlist";
                                pack.dtSyncTime = dt;
                                nRes = FGCApiUpdateFileList(ref pack);
                                if (nRes != 0)
                                {
                                    return nRes;
                                }
                            }
                        }
                        bool blnForceUpdate = false;
                        nRes = SyncCloudLayoutGroup(apiInfo, strFileListName, strTargetDirectory, strPath, ref fgcInfo, ref list, ref blnForceUpdate, false);
                        if (nRes != 0)
                        {
                            return nRes;
                        }
                        // The list may have been changed by the sync, so the cache is rewritten
                        // from memory. Deleting first keeps writeFile from mixing with older
                        // content.
                        if (File.Exists(strPath))
                        {
                            File.Delete(strPath);
                        }
                        list.writeFile(strPath);
                        // This removes the TEMPDIR download. It exists only when the cache was
                        // missing, and File.Delete does not throw for an absent file.
                        File.Delete(apiInfo.strFilePath);
                        break;
                    case 3:
                        nRes = FGCApiGetTimeAndCompare(false);
                        if(nRes != 0)
                        {
                            return nRes;
                        }
                        // The usage query reads its target directory from fgcInfo, which the
                        // caller sees after return.
                        fgcInfo.strDirectory = strTargetDirectory;
                        nRes = FGCApiGetUseInfo(ref fgcInfo, false);
                        if (nRes != 0)
                        {
                            return nRes;
                        }
                        break;
                    case 4:
                        nRes = FGCApiGetTimeAndCompare(true);
                        if (nRes != 0)
                        {
                            return nRes;
                        }

                        strPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_FILELIST + "\\" + strFileListName;
                        apiInfo.strFileType = "list";
                        apiInfo.nStoreId = fgcInfo.nStoreId;
                        nRes = SyncSystemStoreGroup(apiInfo, strFileListName, strTargetDirectory, strPath, ref fgcInfo);
                        if (nRes != 0)
                        {
                            return nRes;
                        }
                        break;
                    case 5:
                        nRes = FGCApiGetTimeAndCompare(true);
                        if (nRes != 0)
                        {
                            return nRes;
                        }

                        strPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_FILELIST + "\\" + strFileListName;
                        apiInfo.strFileType = fgcInfo.strFileType;
                        nRes = SyncSystemDownloadContentsGroup(apiInfo, strFileListName, strTargetDirectory, strPath, ref fgcInfo);
                        if (nRes != 0)
                        {
                            return nRes;
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 102;
            }

            return 0;
        }

        public string GetGroupFileName(string strFileType)
        {
            // For example, version 5, edition 3 and "slayout" give
            // "GroupList_windows_5_03_slayout.xml". The edition is zero-padded to two digits.
            return "GroupList_windows_" + FGCProductInfoUtilV2.GetVersion().ToString() + "_" + string.Format("{0:D2}", FGCProductInfoUtilV2.GetEdition()) + "_" + strFileType + ".xml";
        }

        public string GetAddressFileListName()
        {
            return "FileList_addresslist.xml";
        }

        /// <summary>
        /// New address books get a name derived from the file, for example "abc.fga" becomes
        /// "RecordList_abc.xml". Existing ones take the name registered in the address list.
        /// </summary>
        public string GetAddressRecordListName(FGCXmlAddressListReader read, string strAddrFileName, bool IsNewAddress)
        {
            string strRecordFileName = "";
            if (IsNewAddress)
            {
                strRecordFileName = "RecordList_" + Path.GetFileNameWithoutExtension(strAddrFileName) + ".xml";
            }
            else
            {
                strRecordFileName = FgcXmlAnalyzer.GetRecordFileNameFromAddrFileName(read.ofcmAddressList, strAddrFileName);
            }
            return strRecordFileName;
        }

        /// <summary>
        /// Finds the folder of the group whose field 401 in the old group info file contains
        /// strGroupString. Returns false when the file is missing, when no group matches or on
        /// error, and it also sets the list name and group type 2.
        /// </summary>
        public bool GetAddressGroupInfo(string strGroupString, FGCParamInfo fgcInfo, ref FgcGroupInfo fgGrpInfo)
        {
            bool blnRetFlg = false;

            try
            {
                fgGrpInfo.strFileListName = GetAddressFileListName();
                fgGrpInfo.nGroupType = 2;

                string listPath = FGCProductInfoUtilV2.FGWCOMMON_SYSTEM_GROUPLIST_OLD + "\\UAddres.ginfo";
                if (File.Exists(listPath))
                {
                    List<string> keyList = new List<string>();
                    // get records
                    uint nam = FGCIniFileUtil.GetProfileInt("AddrGroupAttributes", "Count", listPath, 0);
                    // Keys are Group1 to GroupN, counted from 1. A missing or zero Count yields no
                    // groups.
                    for (int i = 1; i <= nam; i++)
                    {
                        string strKeyName = "Group" + i.ToString();
                        keyList.Add(FGCIniFileUtil.GetProfileString("AddrGroupAttributes", strKeyName, listPath, ""));
                    }

                    foreach (string formatCon in keyList)
                    {
                        string extraData = FGCIniFileUtil.GetValueFromFormat(FGCIniFileUtil.GetCsvValue(formatCon), FGCIniFileUtil.INI_GROUPINFOFORMAT, 401);
                        if (extraData.IndexOf(strGroupString) != -1)
                        {
                            fgGrpInfo.strGroupPath = FGCProductInfoUtilV2.GetFgwSpecialFolder(extraData);
                            blnRetFlg = true;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return blnRetFlg;
        }

        /// <summary>
        /// Maps a special group name to its list type, content kind and group type, fetching the
        /// group list from the cloud if it is not cached. Unknown names set type 99 and return
        /// false.
        /// </summary>
        public bool GetGroupInfo(string strGroupString, FGCParamInfo fgcInfo, ref FgcGroupInfo fgGrpInfo)
        {
            FGCXmlGroupListReader fxgList = new FGCXmlGroupListReader();
            string os_filename = "";
            string local_path = "";
            string fgaca_filename = "";

            switch (strGroupString)
            {
                case "%USER_CLOUDLAYOUTS%":
                    // レイアウトテンプレートクラウド
                    fgGrpInfo.strListType = "layoutlist";
                    fgaca_filename = "slayout";
                    fgGrpInfo.nGroupType = 2;
                    break;
                case "%SYSTEM_LAYOUTS%":
                    // システムレイアウトテンプレート
                    fgGrpInfo.strListType = "slayoutlist";
                    fgaca_filename = "slayout";
                    fgGrpInfo.nGroupType = 1;
                    break;
                case "%SYSTEM_DOWNLOADLAYOUTS%":
                    // ダウンロードレイアウトテンプレート
                    fgGrpInfo.strListType = "dlclayoutlist";
                    fgaca_filename = "slayout";
                    fgGrpInfo.nGroupType = 5;
                    break;
                case "%SYSTEM_CONTENTSTORE%":
                    // システムレイアウトストア
                    fgGrpInfo.strListType = "list";
                    fgaca_filename = "slayout";
                    fgGrpInfo.nGroupType = 4;
                    break;
                case "%SYSTEM_BACKGROUNDS%":
                    // システム背景
                    fgGrpInfo.strListType = "sbackgroundlist";
                    fgaca_filename = "sbackground";
                    fgGrpInfo.nGroupType = 1;
                    break;
                case "%SYSTEM_DOWNLOADBACKGROUNDS%":
                    // ダウンロード背景
                    fgGrpInfo.strListType = "dlcbackgroundlist";
                    fgaca_filename = "sbackground";
                    fgGrpInfo.nGroupType = 5;
                    break;
                case "%SYSTEM_ILLUSTS%":
                    // システムイラスト
                    fgGrpInfo.strListType = "sillustlist";
                    fgaca_filename = "sillust";
                    fgGrpInfo.nGroupType = 1;
                    break;
                case "%SYSTEM_DOWNLOADILLUSTS%":
                    // ダウンロードイラスト
                    fgGrpInfo.strListType = "dlcillustlist";
                    fgaca_filename = "sillust";
                    fgGrpInfo.nGroupType = 5;
                    break;
                case "%SYSTEM_BASE%":
                    // 素材
                    fgGrpInfo.strListType = "sillustlist";
                    fgaca_filename = "sillust";
                    fgGrpInfo.nGroupType = 1;
                    break;
                default:
                    // その他のグループ
                    fgGrpInfo.nGroupType = 99;
                    return false;
            }

            if (fgGrpInfo.nGroupType == 4)
            {
                if (false == File.Exists(local_path))
                {
                    return false;
                }
            }

            os_filename = GetGroupFileName(fgaca_filename);
            local_path = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST + "\\" + os_filename;

            if (false == File.Exists(local_path))
            {
                FGCParamInfo apiInfo = new FGCParamInfo();
                apiInfo.strDirectory = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST;
                apiInfo.strFileName = os_filename;
                apiInfo.strFilePath = local_path;
                apiInfo.strFileType = fgaca_filename;
                apiInfo.strToken = fgcInfo.strToken;

                if (FGCApiGetContentsInfo(ref apiInfo) != 0)
                {
                    return false;
                }
            }

            fxgList.readFile(local_path);
            return FgcXmlAnalyzer.GetGroupTypeAndFileListName(fgcInfo.strGroupInfo, fxgList.ofcmGroupList, ref fgGrpInfo);
        }

        /// <summary>
        /// Deletes the cached user file lists and record lists, plus only the .fga files in the
        /// cloud address folder and the .fgl and .fgt files in the cloud layout folder. Read-only
        /// attributes are cleared first because File.Delete throws on read-only files.
        /// </summary>
        public void UserCacheClear()
        {
            if (Directory.Exists(FGCProductInfoUtilV2.FGWUSER_FILELIST))
            {
                foreach (string f in Directory.GetFiles(FGCProductInfoUtilV2.FGWUSER_FILELIST))
                {
                    File.SetAttributes(f, System.IO.FileAttributes.Normal);
                    File.Delete(f);
                }
            }
            if (Directory.Exists(FGCProductInfoUtilV2.FGWUSER_RECORDLIST))
            {
                foreach (string f in Directory.GetFiles(FGCProductInfoUtilV2.FGWUSER_RECORDLIST))
                {
                    File.SetAttributes(f, System.IO.FileAttributes.Normal);
                    File.Delete(f);
                }
            }

            // In a regular string literal "\\\\" is two backslash characters, and the path goes
            // through GetFgwSpecialFolder as written.
            string addressCache = FGCProductInfoUtilV2.GetFgwSpecialFolder("%USER_CLOUDADDRESSBOOKS%" + "\\\\FgcGroup01");
            if (Directory.Exists(addressCache))
            {
                foreach (string f in Directory.GetFiles(addressCache))
                {
                    if ((Path.GetExtension(f)).ToLower() == ".fga")
                    {
                        File.SetAttributes(f, System.IO.FileAttributes.Normal);
                        File.Delete(f);
                    }
                }
            }

            string layoutCache = FGCProductInfoUtilV2.GetFgwSpecialFolder("%USER_CLOUDLAYOUTS%" + "\\\\FgcGroup001");
            if (Directory.Exists(layoutCache))
            {
                foreach (string f in Directory.GetFiles(layoutCache))
                {
                    if ((Path.GetExtension(f)).ToLower() == ".fgl" ||
                        (Path.GetExtension(f)).ToLower() == ".fgt")
                    {
                        File.SetAttributes(f, System.IO.FileAttributes.Normal);
                        File.Delete(f);
                    }
                }
            }
        }

        /// <summary>
        /// Without a cached group list the store group falls back to a path and list name built
        /// from the ID. That requires strGroupId to have at least two characters, or Substring
        /// throws.
        /// </summary>
        public bool GetStoreGroupInfo(string strGroupId, ref FgcGroupInfo fgGrpInfo)
        {
            FGCXmlGroupListReader fxgList = new FGCXmlGroupListReader();
            string os_filename = "";
            string local_path = "";

            os_filename = GetGroupFileName("slayout");
            local_path = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST + "\\" + os_filename;

            if (false == File.Exists(local_path))
            {
                fgGrpInfo.strGroupPath = "%SYSTEM_CONTENTSTORE%" + "\\" + strGroupId;
                // The last two characters of the ID are used as they are, so for example "store07"
                // gives "StoreList_store07.xml".
                fgGrpInfo.strFileListName = "StoreList_store" + String.Format("{0:D2}", strGroupId.Substring(strGroupId.Length - 2)) + ".xml";
                fgGrpInfo.nGroupType = 4;
                return true;
            }

            fxgList.readFile(local_path);
            return FgcXmlAnalyzer.GetStoreGroupTypeAndFileListName(strGroupId, fxgList.ofcmGroupList, ref fgGrpInfo);
        }

        /// <summary>
        /// Unknown file types leave the content kind empty, and the file name then becomes
        /// "GroupList_windows_&lt;ver&gt;_&lt;ed&gt;_.xml".
        /// </summary>
        public bool GetContentsDownloadGroupInfo(string strFileType, string strToken, ref FgcGroupInfo fgGrpInfo)
        {
            FGCXmlGroupListReader fxgList = new FGCXmlGroupListReader();
            try
            {
                string os_filename = "";
                string local_path = "";
                string fgaca_filename = "";
                switch (strFileType)
                {
                    case "dlclayoutlist":
                        fgaca_filename = "slayout";
                        break;
                    case "dlcbackgroundlist":
                        fgaca_filename = "sbackground";
                        break;
                    case "dlcillustlist":
                        fgaca_filename = "sillust";
                        break;
                    default:
                        break;
                }

                os_filename = GetGroupFileName(fgaca_filename);
                local_path = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST + "\\" + os_filename;
                if (false == File.Exists(local_path))
                {
                    FGCParamInfo fgcparam = new FGCParamInfo();
                    fgcparam.strDirectory = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS_GROUPINFOLIST;
                    fgcparam.strFileName = os_filename;
                    fgcparam.strFilePath = local_path;
                    fgcparam.strFileType = fgaca_filename;
                    fgcparam.strToken = strToken;

                    if (FGCApiGetContentsInfo(ref fgcparam) != 0)
                    {
                        return false;
                    }
                }

                fxgList.readFile(local_path);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return FgcXmlAnalyzer.GetContentsDownloadGroupTypeAndFileListName(fxgList.ofcmGroupList, ref fgGrpInfo);
        }

        /// <summary>
        /// Exports the given record IDs from an address file through two helper programs. Returns
        /// the paths they produce, returns null when the password dialog is cancelled, and returns
        /// whatever was gathered on error.
        /// </summary>
        public List<string> F2JExportFile(List<string> listId, string strTargetDirectory, string strTargetFGAFile)
        {
            List<string> listFilePath = new List<string>();

            string comPath = Path.GetDirectoryName(Application.ExecutablePath); ;
            try
            {
                // temporarily used directory is initialized
                string[] files = System.IO.Directory.GetFiles(strTargetDirectory);
                foreach (string file in files)
                {
                    System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                    System.IO.File.Delete(file);
                }

                // create a json file
                string jsonpath = strTargetDirectory + "\\cmd.json";
                System.Text.Encoding enc = new System.Text.UTF8Encoding(false);
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(FGCCloudCvtCmdExportData));
                FGCCloudCvtCmdExportData exportData = new FGCCloudCvtCmdExportData();

                List<FGCCloudCvtCmdExportRecord> listRecord = new List<FGCCloudCvtCmdExportRecord>();

                // export target record
                foreach (string strId in listId)
                {
                    FGCCloudCvtCmdExportRecord fgccvtcr = new FGCCloudCvtCmdExportRecord();
                    // IDs that are not numeric throw and end in the catch. ID 0 is skipped.
                    int nId = int.Parse(strId);
                    if (nId != 0)
                    {
                        fgccvtcr.ID = nId;
                        listRecord.Add(fgccvtcr);
                    }
                }
                exportData.ExportRecord = listRecord.ToArray();
                exportData.ExportAddressInfo = "true";

                // The checker's exit code is read as "password required" whenever it is positive.
                string command = "/PASSCHK \"" + strTargetFGAFile + "\"";
                Process process = Process.Start(comPath + "\\FgwAddrSysInfoChecker.exe", command);
                process.WaitForExit();
                // The loop repeats only while no output appears and a password is required. A
                // wrong password clears strAddrP, so the next pass prompts again.
                do
                {
                    // cmd.json is written on every pass, since each converter run deletes it.
                    StreamWriter jsonSw = new StreamWriter(jsonpath, false, enc);
                    jsonSerializer.WriteObject(jsonSw.BaseStream, exportData);
                    jsonSw.Close();

                    string command2 = "/CMDEXPT \"" + strTargetFGAFile + "\" \"" + jsonpath + "\" \"" + strTargetDirectory + "\"";
                    if (process.ExitCode > 0)
                    {
                        if (strAddrP.Length == 0)
                        {
                            PasswordEditDlg dlg = new PasswordEditDlg("この住所録にはパスワードが設定されています。\r\n操作を続行するにはパスワードを入力してください。");
                            dlg.StartPosition = FormStartPosition.CenterScreen;
                            if (DialogResult.OK != dlg.ShowDialog())
                            {
                                return null;
                            }
                            // The password is padded with spaces to 16 characters, so "abc"
                            // becomes "abc" followed by 13 spaces. An input longer than 16 makes
                            // Substring throw.
                            strAddrP = "                ";
                            strAddrP = dlg.strPass + strAddrP.Substring(dlg.strPass.Length);
                        }
                        else
                        {
                            string password;
                            password = "                ";
                            // A kept password is padded to 16 characters in the same way before
                            // reuse.
                            strAddrP = strAddrP + password.Substring(strAddrP.Length);
                        }
                        command2 = command2 + " \"" + strAddrP + "\"";
                    }
                    Process process2 = Process.Start(comPath + "\\FgwCloudConverter.exe", command2);
                    process2.WaitForExit();

                    // cmd.json is removed after each converter run, so only the converter's output
                    // remains for the listing below.
                    if (File.Exists(jsonpath))
                    {
                        File.Delete(jsonpath);
                    }

                    files = Directory.GetFiles(strTargetDirectory);
                    if (files.Length != 0)
                    {
                        foreach (string file in files)
                        {
                            listFilePath.Add(file);
                        }
                    }
                    else
                    {
                        if (process.ExitCode > 0)
                        {
                            // password error
                            MessageBox.Show("パスワードが間違っています。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            strAddrP = "";
                        }
                        else
                        {
                            MessageBox.Show("住所録ファイルの変換に失敗しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return listFilePath;
                        }
                    }
                } while (files.Length == 0 && process.ExitCode > 0);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return listFilePath;
            }
            return listFilePath;
        }

    }
}
