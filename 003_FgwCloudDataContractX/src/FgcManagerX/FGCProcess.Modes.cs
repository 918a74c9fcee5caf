/*
 * Runs the cloud operation modes of FGCProcess, one public method per mode, each taking an
 * FGCParamInfo by ref and returning an int result code. Most modes run the same guards in the same
 * order: an online check, then for content modes the auto-update registry flag, then
 * ApiVersionCheck. Only after those pass do they create folders and hand off to download, upload,
 * group or address helpers. The modes share instance state: TEMPDIR as a staging folder,
 * pdtContainer for product version, keys and batch size, strAddrP for the address password, and
 * lstResMessages for exception text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Ionic.Zip;       //DotNetZip用に追加
using FgwCloud;
using static FgwCloud.FGCStoreUtil;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace FgcManagerX
{
    public partial class FGCProcess
    {
        /// <summary>
        /// Refreshes the three group lists (layout, background, illustration), mirrors them into
        /// the layout folder and converts them to .ginfo files. It then downloads any thumbnail
        /// icons they name. An offline check returns RES_OFFLINE. A disabled auto-update flag or a
        /// failed version check returns RES_OK without doing anything. After that the result is
        /// RES_OK unless an icon batch fails, and then that batch's code is returned.
        /// </summary>
        public int FGCModeInit(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OFFLINE;
            }

            int result = (int)FGCRESULT.RES_OK;

            // 自動更新無効の場合、何もしない
            if (FGCRegistryUtil.GetRegValueInt("Environment", this.pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, this.pdtContainer.PRODUCT_VERSION_FGW, false, 1) == 0)
            {                
                return (int)FGCRESULT.RES_OK;
            }
            
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            List<FGCParamInfo> lstParamInfo = new List<FGCParamInfo>();

            // Each of the three records carries a file type, a staging path under TEMPDIR and an
            // optional last sync time. They differ only in the type string.
            FGCParamInfo pInfoSLayout = new FGCParamInfo();
            FGCParamInfo pInfoSBackgr = new FGCParamInfo();
            FGCParamInfo pInfoSIllust = new FGCParamInfo();

            // レイアウト保存先
            string strFilePathBase = FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_LAYOUT, this.pdtContainer.PRODUCT_VERSION_FGW);
            if (!Directory.Exists(strFilePathBase))
            {
                FGCDirectoryIOUtil.CreateDirectory(strFilePathBase);
            }

            // ジャンルリストの作成
            pInfoSLayout.strToken = fgcInfo.strToken;
            pInfoSLayout.strFileType = "slayout";
            pInfoSLayout.strDirectory = this.TEMPDIR;
            pInfoSLayout.strFileName = GetGroupFileName(pInfoSLayout.strFileType);
            pInfoSLayout.strFilePath = pInfoSLayout.strDirectory + "\\" + pInfoSLayout.strFileName;
            // When a staged copy already exists, its updateDate becomes dtSyncTime, so the
            // group-list download can compare against it. Without a staged copy, dtSyncTime keeps
            // its default value.
            if (File.Exists(pInfoSLayout.strFilePath))
            {
                FGCXmlGroupListReader readGroup = new FGCXmlGroupListReader();
                readGroup.readFile(pInfoSLayout.strFilePath);
                //更新日時設定 "yyyy-MM-dd HH:mm:ss:fff"
                pInfoSLayout.dtSyncTime = DateTime.ParseExact(readGroup.ofcmGroupList.updateDate, "yyyy-MM-dd HH:mm:ss:fff",null);
            }
            pInfoSBackgr.strToken = fgcInfo.strToken;
            pInfoSBackgr.strFileType = "sbackground";
            pInfoSBackgr.strDirectory = this.TEMPDIR;
            pInfoSBackgr.strFileName = GetGroupFileName(pInfoSBackgr.strFileType);
            pInfoSBackgr.strFilePath = pInfoSBackgr.strDirectory + "\\" + pInfoSBackgr.strFileName;
            if (File.Exists(pInfoSBackgr.strFilePath))
            {
                FGCXmlGroupListReader readGroup = new FGCXmlGroupListReader();
                readGroup.readFile(pInfoSBackgr.strFilePath);
                //更新日時設定 "yyyy-MM-dd HH:mm:ss:fff"
                pInfoSBackgr.dtSyncTime = DateTime.ParseExact(readGroup.ofcmGroupList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
            }
            pInfoSIllust.strToken = fgcInfo.strToken;
            pInfoSIllust.strFileType = "sillust";
            pInfoSIllust.strDirectory = this.TEMPDIR;
            pInfoSIllust.strFileName = GetGroupFileName(pInfoSIllust.strFileType);
            pInfoSIllust.strFilePath = pInfoSIllust.strDirectory + "\\" + pInfoSIllust.strFileName;
            if (File.Exists(pInfoSIllust.strFilePath))
            {
                FGCXmlGroupListReader readGroup = new FGCXmlGroupListReader();
                readGroup.readFile(pInfoSIllust.strFilePath);
                //更新日時設定 "yyyy-MM-dd HH:mm:ss:fff"
                pInfoSIllust.dtSyncTime = DateTime.ParseExact(readGroup.ofcmGroupList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
            }

            lstParamInfo.Add(pInfoSLayout);
            lstParamInfo.Add(pInfoSBackgr);
            lstParamInfo.Add(pInfoSIllust);

            // All three group lists go in one call. The return value is not kept. The copy steps
            // below act only on the staged files that exist afterwards.
            AsyncDownloadFile(lstParamInfo.ToArray(), DOWNLOADMODE_GROUPLIST);
            lstParamInfo.Clear();

            //ユーザーフォルダにジャンルリストをコピー
            string strResultFilePath = strFilePathBase + "\\" + pInfoSLayout.strFileName;
            // The old copy is deleted first and Copy is called with overwrite false, so the copy
            // goes to a path that is now empty.
            if (File.Exists(pInfoSLayout.strFilePath))
            {
                if (File.Exists(strResultFilePath))
                    FGCFileIOUtil.Delete(strResultFilePath);

                FGCFileIOUtil.Copy(pInfoSLayout.strFilePath, strResultFilePath, false);
            }
            strResultFilePath = strFilePathBase + "\\" + pInfoSBackgr.strFileName;
            if (File.Exists(pInfoSBackgr.strFilePath))
            {
                if (File.Exists(strResultFilePath))
                    FGCFileIOUtil.Delete(strResultFilePath);

                FGCFileIOUtil.Copy(pInfoSBackgr.strFilePath, strResultFilePath, false);
            }
            strResultFilePath = strFilePathBase + "\\" + pInfoSIllust.strFileName;
            if (File.Exists(pInfoSIllust.strFilePath))
            {
                if (File.Exists(strResultFilePath))
                    FGCFileIOUtil.Delete(strResultFilePath);

                FGCFileIOUtil.Copy(pInfoSIllust.strFilePath, strResultFilePath, false);
            }

            // These readers hold the main group lists. They are the source for the .ginfo
            // conversion and for the icon names.
            FGCXmlGroupListReader readerSLayout = new FGCXmlGroupListReader();
            FGCXmlGroupListReader readerSBackgr = new FGCXmlGroupListReader();
            FGCXmlGroupListReader readerSIllust = new FGCXmlGroupListReader();
            readerSLayout.readFile(pInfoSLayout.strFilePath);
            readerSBackgr.readFile(pInfoSBackgr.strFilePath);
            readerSIllust.readFile(pInfoSIllust.strFilePath);
            //分割されたグループリスト情報の取得
            string strFileNameLayoutNumeric = GetHoldGroupFileName(pInfoSLayout.strFileType);
            string strFileNameBackgrNumeric = GetHoldGroupFileName(pInfoSBackgr.strFileType);
            string strFileNameIllustNumeric = GetHoldGroupFileName(pInfoSIllust.strFileType);
            FGCXmlGroupListReader readerGroupSLayout = new FGCXmlGroupListReader();
            FGCXmlGroupListReader readerGroupSBackgr = new FGCXmlGroupListReader();
            FGCXmlGroupListReader readerGroupSIllust = new FGCXmlGroupListReader();
            string strFilePathHold = "";
            // Checks every index from 00 to 99 for each of the three types and does not stop at a
            // gap. For example, if only index 03 and 07 exist for layout, both are merged.
            // "{0:D2}" turns 3 into "03".
            for (int count = 0; count < 100; count++)
            {
                strFilePathHold = Path.Combine(strFilePathBase, strFileNameLayoutNumeric.Replace("%INDEX%", String.Format("{0:D2}", count)));
                if (File.Exists(strFilePathHold))
                {
                    // A null Group list means no hold file has been loaded into this reader yet.
                    // The first file found is read straight into the reader.
                    if (null == readerGroupSLayout.ofcmGroupList.Group)
                    {
                        readerGroupSLayout.readFile(strFilePathHold);
                    }
                    else
                    {
                        // Later hold files are read separately. Their groups are appended, and
                        // their groupCount is added to the first file's attribute, so the total
                        // covers all parts.
                        FGCXmlGroupListReader readerHold = new FGCXmlGroupListReader();
                        readerHold.readFile(strFilePathHold);
                        foreach (var item in readerHold.ofcmGroupList.Group.ToArray())
                        {
                            readerGroupSLayout.ofcmGroupList.Group.Add(item);
                        }
                        readerGroupSLayout.ofcmGroupList.GroupListAttribute[0].groupCount += readerHold.ofcmGroupList.GroupListAttribute[0].groupCount;
                    }
                }
                strFilePathHold = Path.Combine(strFilePathBase, strFileNameBackgrNumeric.Replace("%INDEX%", String.Format("{0:D2}", count)));
                if (File.Exists(strFilePathHold))
                {
                    if (null == readerGroupSBackgr.ofcmGroupList.Group)
                    {
                        readerGroupSBackgr.readFile(strFilePathHold);
                    }
                    else
                    {
                        FGCXmlGroupListReader readerHold = new FGCXmlGroupListReader();
                        readerHold.readFile(strFilePathHold);
                        foreach (var item in readerHold.ofcmGroupList.Group.ToArray())
                        {
                            readerGroupSBackgr.ofcmGroupList.Group.Add(item);
                        }
                        readerGroupSBackgr.ofcmGroupList.GroupListAttribute[0].groupCount += readerHold.ofcmGroupList.GroupListAttribute[0].groupCount;
                    }
                }
                strFilePathHold = Path.Combine(strFilePathBase, strFileNameIllustNumeric.Replace("%INDEX%", String.Format("{0:D2}", count)));
                if (File.Exists(strFilePathHold))
                {
                    if (null == readerGroupSIllust.ofcmGroupList.Group)
                    {
                        readerGroupSIllust.readFile(strFilePathHold);
                    }
                    else
                    {
                        FGCXmlGroupListReader readerHold = new FGCXmlGroupListReader();
                        readerHold.readFile(strFilePathHold);
                        foreach (var item in readerHold.ofcmGroupList.Group.ToArray())
                        {
                            readerGroupSIllust.ofcmGroupList.Group.Add(item);
                        }
                        readerGroupSIllust.ofcmGroupList.GroupListAttribute[0].groupCount += readerHold.ofcmGroupList.GroupListAttribute[0].groupCount;
                    }
                }
            }

            //旧ver環境に備えてのグループリストからフォルダ情報の吸い出し変換
            FgcXmlAnalyzer.ConvertOldVersionGroupList(readerSLayout.ofcmGroupList, strFilePathBase + "\\SLayout.ginfo", true, FGCRegistryUtil.GetRegValueString("", "Path", this.pdtContainer.PRODUCT_VERSION_FGW, true, "C").Substring(0, 1), readerGroupSLayout.ofcmGroupList);
            FgcXmlAnalyzer.ConvertOldVersionGroupList(readerSBackgr.ofcmGroupList, strFilePathBase + "\\SBackgr.ginfo", true, FGCRegistryUtil.GetRegValueString("", "Path", this.pdtContainer.PRODUCT_VERSION_FGW, true, "C").Substring(0, 1), readerGroupSBackgr.ofcmGroupList);
            FgcXmlAnalyzer.ConvertOldVersionGroupList(readerSIllust.ofcmGroupList, strFilePathBase + "\\SIllust.ginfo", true, FGCRegistryUtil.GetRegValueString("", "Path", this.pdtContainer.PRODUCT_VERSION_FGW, true, "C").Substring(0, 1), readerGroupSIllust.ofcmGroupList);

            //アイコン情報の取得
            List<string> listIconFileName = FgcXmlAnalyzer.GetDownLoadIconNameLists(readerSLayout.ofcmGroupList, FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SECIALFOLDER_THUMBNAIL, this.pdtContainer.PRODUCT_VERSION_FGW));
            listIconFileName.AddRange(FgcXmlAnalyzer.GetDownLoadIconNameLists(readerSBackgr.ofcmGroupList, FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SECIALFOLDER_THUMBNAIL, this.pdtContainer.PRODUCT_VERSION_FGW)));
            listIconFileName.AddRange(FgcXmlAnalyzer.GetDownLoadIconNameLists(readerSIllust.ofcmGroupList, FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SECIALFOLDER_THUMBNAIL, this.pdtContainer.PRODUCT_VERSION_FGW)));

            //アイコンが取得できなかった時のための重複整理
            List<string> listIconFileNameExclusion = new List<string>();
            // Drops repeated names and keeps the first occurrence order. For example, [a, b, a]
            // becomes [a, b], so each icon is requested once.
            foreach (var listItem in listIconFileName)
            {
                if (listIconFileNameExclusion.Contains(listItem))
                {
                    continue;
                }
                listIconFileNameExclusion.Add(listItem);
            }

            // The thumbnail folder must exist before the downloads below write into it.
            if (!Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SECIALFOLDER_THUMBNAIL, this.pdtContainer.PRODUCT_VERSION_FGW)))
            {
                FGCDirectoryIOUtil.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SECIALFOLDER_THUMBNAIL, this.pdtContainer.PRODUCT_VERSION_FGW));
            }

            //アイコンファイルをクラウドからの取得
            foreach (var listItem in listIconFileNameExclusion)
            {
                var pInfoIcon = new FGCParamInfo();
                pInfoIcon.strToken = fgcInfo.strToken;
                pInfoIcon.strFileType = "icon";
                // This call passes an extra true argument, unlike the thumbnail-folder lookups
                // above. The resulting directory is the download target.
                pInfoIcon.strDirectory = FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SECIALFOLDER_THUMBNAIL, this.pdtContainer.PRODUCT_VERSION_FGW, true);
                pInfoIcon.strFileName = Path.GetFileName(listItem);
                pInfoIcon.strFilePath = pInfoIcon.strDirectory + "\\" + pInfoIcon.strFileName;
                lstParamInfo.Add(pInfoIcon);

                // Icons are sent in batches of ASYNC_LIMIT. For example, with a limit of 10 and 23
                // icons, the loop sends 10 and 10, and the block after the loop sends the last 3.
                // A failing batch returns its code at once, so later icons are not requested.
                if (lstParamInfo.Count == this.pdtContainer.ASYNC_LIMIT)
                {
                    result = AsyncDownloadFile(lstParamInfo.ToArray(), DOWNLOADMODE_BINARYFILE);
                    // Empties the list so the next batch starts from zero.
                    lstParamInfo.RemoveRange(0, lstParamInfo.Count);
                    if (result != (int)FGCRESULT.RES_OK)
                    {
                        return result;
                    }
                }
            }
            // Sends the remainder that did not fill a whole batch.
            if (lstParamInfo.Count > 0)
            {
                result = AsyncDownloadFile(lstParamInfo.ToArray(), DOWNLOADMODE_BINARYFILE);
                lstParamInfo.RemoveRange(0, lstParamInfo.Count);
                if (result != (int)FGCRESULT.RES_OK)
                {
                    return result;
                }
            }

            return (int)FGCRESULT.RES_OK;
        }


        /// <summary>
        /// [運行モード]
        /// クラウド上のアドレス帳の自動アップデート
        /// ※マイドキュメント内のファイルをクラウド上のファイルと同期転送し更新する
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeAddrInit(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OFFLINE;
            }

            FGCParamInfo pInfoMy = new FGCParamInfo();

            // The OldversionCloudAddressConvert registry value defaults to 0. With 0,
            // OldCloudConvert runs before every sync. Any other value skips it.
            if (FGCRegistryUtil.GetRegValueInt("Environment", "OldversionCloudAddressConvert", this.pdtContainer.PRODUCT_VERSION_FGW, false, 0) == 0)
            {
                //リビジョン1.0.2.4以前に取得した変換時に時間情報が入らない過去の情報精査対応
                OldCloudConvert(fgcInfo);
            }

            try
            {
                //クラウドフォルダ１個制限の警告
                CloudLimitCheck();

                //バージョンチェックが通信失敗した場合、何もしない
                if (!ApiVersionCheck())
                {
                    return (int)FGCRESULT.RES_OK;
                }

                int result = (int)FGCRESULT.RES_OK;
                string strAddressFilename = GetAddressFileListName();

                // マイドキュメント内のアドレス帳更新情報の取得（存在しなければ、取得時間にゼロ）
                string strLocalAddressFile = FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_ADDRESS, this.pdtContainer.PRODUCT_VERSION_FGW) + "\\" + strAddressFilename;
                // ユーザーフォルダのアドレス帳ファイルリスト格納フォルダ作成処理
                if (!Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_ADDRESS, this.pdtContainer.PRODUCT_VERSION_FGW)))
                {
                    FGCDirectoryIOUtil.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_ADDRESS, this.pdtContainer.PRODUCT_VERSION_FGW));
                }
                // ユーザーフォルダのアドレス帳格納フォルダ作成処理
                if (!Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_ADDRESS_FILES, this.pdtContainer.PRODUCT_VERSION_FGW)))
                {
                    FGCDirectoryIOUtil.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_ADDRESS_FILES, this.pdtContainer.PRODUCT_VERSION_FGW));
                }
                // ユーザーフォルダ内のアドレス帳ファイルリスト格納パスをパラメータ格納
                pInfoMy.strDirectory = this.TEMPDIR;
                pInfoMy.strFileName = strAddressFilename;
                // The staged download path is TEMPDIR joined directly to the file name, with no
                // separator added.
                pInfoMy.strFilePath = this.TEMPDIR + strAddressFilename;
                pInfoMy.strToken = fgcInfo.strToken;
                pInfoMy.strFileType = "addresslist";
                // Without a local list, dtSyncTime keeps its default value.
                if (File.Exists(strLocalAddressFile))
                {
                    FGCXmlAddressListReader addressList = new FGCXmlAddressListReader();
                    addressList.readFile(strLocalAddressFile);
                    //更新日時設定 "yyyy-MM-dd HH:mm:ss:fff"
                    pInfoMy.dtSyncTime = DateTime.ParseExact(addressList.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                }

           
                //クラウドのアドレス帳ファイルリストのダウンロード
                result = FGCApiDownloadFileList(ref pInfoMy);
                if (result != (int)FGCRESULT.RES_OK)
                {
                    return result;
                }

                //存在している場合
                if (File.Exists(pInfoMy.strFilePath))
                {
                    if (File.Exists(strLocalAddressFile))
                    {
                        FGCFileIOUtil.Delete(strLocalAddressFile);
                    }
                    FGCFileIOUtil.Copy(pInfoMy.strFilePath, strLocalAddressFile, false);
                    FGCFileIOUtil.Delete(pInfoMy.strFilePath);
                }

                FGCXmlAddressListReader xmlAddress = new FGCXmlAddressListReader();

                // If the local list file is still missing here, the read is expected to fail
                // inside the try block and end as RES_FILE_ERR.
                xmlAddress.readFile(strLocalAddressFile);

                // 旧ver環境に備えてのアドレスリストからフォルダファイル情報の吸い出し変換
                FgcXmlAnalyzer.ConvertOldVersionAddressFileList(xmlAddress.ofcmAddressList, FGCFgwDirectoryUtil.GetFgwSpecialFolder(15, this.pdtContainer.PRODUCT_VERSION_FGW) + "\\FgcFileList_Address.ginfo", this.pdtContainer.PRODUCT_VERSION_FGW);

                // Handles a list that has no addresses and a createDate equal to a default
                // DateTime, "0001-01-01 00:00:00:000" in this format. Such a list gets the server
                // time as both createDate and updateDate, is saved locally and is then uploaded.
                if (xmlAddress.ofcmAddressList.Address.Count == 0)
                {
                    DateTime dtBlank = new DateTime();

                    if (DateTime.ParseExact(xmlAddress.ofcmAddressList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == dtBlank)
                    {
                        //デフォルト値をクラウドから取得した時刻より再登録
                        DateTime dtCreate = FGCApiGetTime();

                        xmlAddress.ofcmAddressList.createDate = dtCreate.ToString("yyyy-MM-dd HH:mm:ss:fff");
                        xmlAddress.ofcmAddressList.updateDate = dtCreate.ToString("yyyy-MM-dd HH:mm:ss:fff");

                        xmlAddress.writeFile(strLocalAddressFile);

                        // Points pInfoMy at the local list and the address folder for the upload
                        // call.
                        pInfoMy.strDirectory = FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_ADDRESS, this.pdtContainer.PRODUCT_VERSION_FGW);
                        pInfoMy.strFileName = strAddressFilename;
                        pInfoMy.strFilePath = strLocalAddressFile;
                        pInfoMy.strToken = fgcInfo.strToken;
                        pInfoMy.strFileType = "addresslist";
                        pInfoMy.dtSyncTime = DateTime.ParseExact(xmlAddress.ofcmAddressList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                        result = FGCApiUpdateFileList(ref pInfoMy);
                        if (result != (int)FGCRESULT.RES_OK)
                        {
                            return result;
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Parse failures of the stored dates land here too, because ParseExact throws on
                // text that does not match the format.
                lstResMessages.Add(ex.Message);
                return (int)FGCRESULT.RES_FILE_ERR;
            }
            finally
            {
                // Removes the temporary list on every exit path. The upload branch above points
                // strFilePath at the local list, which stays.
                if (pInfoMy.strDirectory == this.TEMPDIR && File.Exists(pInfoMy.strFilePath))
                {
                    FGCFileIOUtil.Delete(pInfoMy.strFilePath);
                }
            }

            return (int)FGCRESULT.RES_OK;
        }

        /// <summary>
        /// [運行モード]
        /// クラウド上のアドレスファイルを表示
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeAddrDownload(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }

            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            //Passwd取得
            strAddrP = fgcInfo.strAddrPass;

            RunCloudAddressOpen(ref fgcInfo);

            return (int)FGCRESULT.RES_OK;
        }

        /// <summary>
        /// バックアップのダウンロード
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeAddrDownloads(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }

            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            return RunDownloadAddressRestore(ref fgcInfo, false, false);
        }

        /// <summary>
        /// [運行モード]
        /// 過去ファイルバックアップのダウンロード
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeOldAddrDownloads(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }

            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            return RunDownloadAddressRestore(ref fgcInfo, true, true);
        }

        /// <summary>
        /// [運行モード]
        /// 過去レイアウトバックアップのダウンロード
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeOldLayoutDownloads(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }

            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            return RunDownloadLayoutRestore(ref fgcInfo, true);
        }

        /// <summary>
        /// [運行モード]
        /// クラウド上のアドレスファイルをアップロード
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeAddrUpload(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }
            //Passwd取得
            strAddrP = fgcInfo.strAddrPass;

            return RunCloudAddressUpdate(ref fgcInfo);
        }

        /// <summary>
        /// [運行モード]
        /// クラウド上のアドレスファイルを削除
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeAddrDelete(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            return RunCloudAddressDelete(ref fgcInfo);
        }

        /// <summary>
        /// [運行モード]
        /// クラウド上のレイアウトファイルを表示
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeLytDownload(ref FGCParamInfo fgcInfo)
        {
            IsOnLine(true, "");

            //未使用
            return (int)FGCRESULT.RES_OK;
        }

        /// <summary>
        /// [運行モード]
        /// クラウドフォルダ上のレイアウトファイルをアップロード
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeLytUpload(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            return RunCloudLayoutGroup(ref fgcInfo, RUNMODE_LAYOUT_UPDATE, true);
        }

        /// <summary>
        /// [運行モード]
        /// クラウドフォルダ上のレイアウトファイルを削除
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeLytDelete(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            return RunCloudLayoutGroup(ref fgcInfo, RUNMODE_LAYOUT_DELETE, false);            
        }

        /// <summary>
        /// [運行モード]
        /// 印刷枚数の送信
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModePrintInfoSend(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(false, ""))
            {
                return (int)FGCRESULT.RES_OK;
            }

            //印刷枚数登録無効の場合、何もしない
            if (FGCRegistryUtil.GetRegValueInt("Environment", "EnableRankingCooperate", this.pdtContainer.PRODUCT_VERSION_FGW, false, 1) == 0)
            {
                return (int)FGCRESULT.RES_OK;
            }
            if (fgcInfo.strFileName.Length == 0)
            {
                return (int)FGCRESULT.RES_OK;
            }

            return FGCApiSendUseInfo(ref fgcInfo);
        }

        //クラウドコンテンツ取得

        /// <summary>
        /// [運行モード]
        /// DL対象データの取得（印刷ビューア起動時に取得）
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeStoreDownload(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(false, ""))
            {
                return (int)FGCRESULT.RES_OFFLINE;
            }

            // 自動更新無効の場合、何もしない
            if (FGCRegistryUtil.GetRegValueInt("Environment", this.pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, this.pdtContainer.PRODUCT_VERSION_FGW, false, 1) == 0)
            {
                return (int)FGCRESULT.RES_OK;
            }
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            FgcGroupInfo fgcGroup = new FgcGroupInfo();

            // For example, store id "S1" gives "<special folder 0>\Thumbnail\S1\Layout".
            string contentsDir = FGCFgwDirectoryUtil.GetFgwSpecialFolder(0, this.pdtContainer.PRODUCT_VERSION_FGW) + @"\Thumbnail\" + fgcInfo.strStoreId + @"\Layout";

            // バックアップ時にも使用するため、常時コンテンツフォルダの作成を実施
            if (!Directory.Exists(contentsDir))
            {
                FGCDirectoryIOUtil.CreateDirectory(contentsDir);
            }

            var bRes = GetStoreGroupInfo(fgcInfo.strStoreId, ref fgcGroup);
            if (!bRes)
            {
                return (int)FGCRESULT.RES_OK;
            }

            return ContentsGroupOpen(ref fgcInfo, contentsDir, fgcGroup.strFileListName, (int)FGCFileListHandler.THUM_TYPES.TYPE_STORE, "");
        }

        
        /// <summary>
        /// [運行モード]
        /// DL対象データの取得（筆ぐるめ起動時に取得）
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeContentsDownloadGroupUpdate(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(false, ""))
            {
                return (int)FGCRESULT.RES_OFFLINE;
            }

            // 自動更新無効の場合、何もしない
            if (FGCRegistryUtil.GetRegValueInt("Environment", this.pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, this.pdtContainer.PRODUCT_VERSION_FGW, false, 1) == 0)
            {
                return (int)FGCRESULT.RES_OK;
            }
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            FgcGroupInfo fgcGroup = new FgcGroupInfo();

            string contentsDir = FGCFgwDirectoryUtil.GetFgwSpecialFolder(0, this.pdtContainer.PRODUCT_VERSION_FGW) + @"\Thumbnail\ContentDownload";

            // バックアップ時にも使用するため、常時コンテンツフォルダの作成を実施
            if (!Directory.Exists(contentsDir))
            {
                FGCDirectoryIOUtil.CreateDirectory(contentsDir);
            }

            var bRes = GetContentsDownloadGroupInfo(fgcInfo.strFileType, fgcInfo.strToken, ref fgcGroup);
            if (!bRes)
            {
                return (int)FGCRESULT.RES_OK;
            }

            return ContentsGroupOpen(ref fgcInfo, contentsDir, fgcGroup.strFileListName, (int)FGCFileListHandler.THUM_TYPES.TYPE_DOWNLOAD, "");
        }
        

        /// <summary>
        /// [運行モード]
        /// 「年中行事」の一括ダウンロード
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeContentsDownload(ref FGCParamInfo fgcInfo)
        {
            if (!IsOnLine(true, ""))
            {
                return (int)FGCRESULT.RES_OFFLINE;
            }

            // 自動更新無効の場合、何もしない
            if (FGCRegistryUtil.GetRegValueInt("Environment", this.pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, this.pdtContainer.PRODUCT_VERSION_FGW, false, 1) == 0)
            {
                return (int)FGCRESULT.RES_OK;
            }
            //バージョンチェックが通信失敗した場合、何もしない
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            int result = (int)FGCRESULT.RES_OK;
            FGCParamInfo myParamInfo = new FGCParamInfo();

            // This is the download target. It is separate from the caller's strDirectory, which
            // receives the copy below.
            myParamInfo.strDirectory = FGCFgwDirectoryUtil.GetFgwSpecialFolder(0, this.pdtContainer.PRODUCT_VERSION_FGW) + @"\ContentDownload";
            myParamInfo.strFileName = fgcInfo.strFileName;
            myParamInfo.strFilePath = myParamInfo.strDirectory + @"\" + myParamInfo.strFileName;
            myParamInfo.strFileType = fgcInfo.strFileType;
            myParamInfo.strToken = fgcInfo.strToken;

            if (!Directory.Exists(myParamInfo.strDirectory))
            {
                FGCDirectoryIOUtil.CreateDirectory(myParamInfo.strDirectory);
            }

            //zipをダウンロード
            result = FGCApiDownloadBinaryFile(ref myParamInfo, false);
            if (result != (int)FGCRESULT.RES_OK)
            {
                return result;
            }

            //zipをtempに避難
            string safeTempDir = fgcInfo.strDirectory + @"\" + myParamInfo.strFileName;

            // The output name swaps the extension, so "abc.zip" becomes "abc.exe" in the same
            // directory.
            fgcInfo.strFileName = Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + @".exe";
            fgcInfo.strFilePath = fgcInfo.strDirectory + @"\" + fgcInfo.strFileName;

            if(File.Exists(safeTempDir))
            {
                FGCFileIOUtil.Delete(safeTempDir);
            }
            FGCFileIOUtil.Copy(myParamInfo.strFilePath, safeTempDir, false);

            //exeに変換
            if (!FGCZipConvertUtil.ZipToFile(
                fgcInfo,
                safeTempDir,
                this.GetPInfo1(),
                this.GetPInfo3(fgcInfo.strFileType, fgcInfo.strToken),
                ".exe",
                false,
                932,	// exeはshiftJIS指定
                false,
                ""))
            {
                return (int)FGCRESULT.RES_FILE_ERR;
            }

            return result;
        }

        /// <summary>
        /// [運行モード]
        /// コンテンツ呼び出しフォルダをコンテンツ（アイコン）表示画面で開く
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeContentsGroupOpen(ref FGCParamInfo fgcInfo)
        {
            //基本的にダウンロードが目的ではないため道具箱のAPIバージョンチェックに依存
            if (!ApiVersionCheck())
            {
                return (int)FGCRESULT.RES_OK;
            }

            if (!Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_LAYOUT, this.pdtContainer.PRODUCT_VERSION_FGW)))
            {
                FGCDirectoryIOUtil.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(FGCConst.FGC_SPECIALFOLDER_LAYOUT, this.pdtContainer.PRODUCT_VERSION_FGW));
            }

            FgcGroupInfo fgcGroup = new FgcGroupInfo();

            // Collapses doubled backslashes first, so the prefix cut and the path resolution below
            // see single separators.
            fgcInfo.strGroupInfo = fgcInfo.strGroupInfo.Replace(@"\\", @"\");
            // Keeps the text up to and including the last '%'. For example, "%A%\x\y" gives "%A%".
            // With no '%', LastIndexOf returns -1, so the prefix is empty.
            var groupUpperPath = fgcInfo.strGroupInfo.Substring(0, fgcInfo.strGroupInfo.LastIndexOf("%") + 1);
            var bRes = GetGroupInfo(groupUpperPath, fgcInfo, ref fgcGroup);
            if (!bRes)
            {
                return (int)FGCRESULT.RES_OK;
            }

            if (fgcGroup.nGroupType != (int)FGCGroupType.GROUPTYPE_DOWNLOAD)
            {
                // 自動更新無効の場合、何もしない
                if (FGCRegistryUtil.GetRegValueInt("Environment", this.pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME, this.pdtContainer.PRODUCT_VERSION_FGW, false, 1) == 0)
                {
                    return (int)FGCRESULT.RES_OK;
                }
            }

            // The full group path is resolved to a real folder and passed to ContentsGroupOpen.
            // The group's list name, type and list type come from the lookup.
            string thumMsSerachPath = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath(fgcInfo.strGroupInfo, this.pdtContainer.PRODUCT_VERSION_FGW);
            return ContentsGroupOpen(ref fgcInfo, thumMsSerachPath, fgcGroup.strFileListName, fgcGroup.nGroupType, fgcGroup.strListType);
        }

        /// <summary>
        /// [運行モード]
        /// プリント予約（ネットプリント）
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeNetPrint(ref FGCParamInfo fgcInfo)
        {
            int result = (int)FGCRESULT.RES_OK;
            FileInfo fileInfo;

            // Only the net-print API is handled. Any other value returns RES_OK without doing anything.
            if (fgcInfo.nApi == FGCManagerApi.FGCMAPI_NETPRINT)
            {
                //ファイルサイズチェック（2MB以内）
                fileInfo = new System.IO.FileInfo(fgcInfo.strFilePath);

                // FileInfo.Length throws FileNotFoundException if strFilePath does not exist. This
                // method does not catch it.
                if (fileInfo.Length > FGCCommonProductInfo.FGC_NETPRINT_FILESIZE_LIMIT)
                {
                    MessageBox.Show("プリント予約ができるファイルサイズの上限を超えています。" + "\r\n" +
                        "以下のいずれかを行ってから再度プリント予約を行ってください。" + "\r\n" +
                        "・レイアウトのアイテムを少なくする" + "\r\n" + "・レイアウトに写真を挿入している場合は写真のファイルサイズを小さくする", "筆ぐるめクラウドツール",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return 101;
                }

                NetPrintDlg dlg = new NetPrintDlg();
                dlg.StartPosition = FormStartPosition.CenterScreen;
                dlg.ShowDialog();
                // Any dialog result other than OK returns 101 before anything is sent.
                if (dlg.DialogResult != DialogResult.OK)
                    return 101;

                // The wait dialog is shown and DoEvents lets it paint before the blocking API
                // calls below.
                dlg.ShowWaitDlg(true);
                Application.DoEvents();

                fgcInfo.strEmail = dlg.strEMail;

                //User識別子の生成
                string strUserMail = fgcInfo.strEmail;
                int nSalt = 0;
                // Pads the email to 255 characters by cycling "%", "#", "$". For example, "a@b" (3
                // characters) gets 252 padding characters, "%#$%#$…". An email of 255 or more
                // characters gets no padding.
                for (int i = strUserMail.Length; i < 255; i++)
                {
                    switch (nSalt)
                    {
                        case 0:
                            strUserMail += "%";
                            nSalt = 1;
                            break;
                        case 1:
                            strUserMail += "#";
                            nSalt = 2;
                            break;
                        case 2:
                            strUserMail += "$";
                            nSalt = 0;
                            break;
                    }
                }

                // The padded text is hashed with SHA-1 over its UTF-8 bytes. Each byte is written
                // as two lowercase hex digits, giving a 40-character identifier. The same email
                // always yields the same identifier.
                byte[] bt = System.Text.Encoding.UTF8.GetBytes(strUserMail);
                System.Security.Cryptography.SHA1CryptoServiceProvider sha1 =
                    new System.Security.Cryptography.SHA1CryptoServiceProvider();
                byte[] bt2 = sha1.ComputeHash(bt);
                sha1.Clear();
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                foreach (byte b in bt2)
                    builder.Append(b.ToString("x2"));

                fgcInfo.strUserIdentifer = builder.ToString();


                //ファイル名はYYYYMMDDHHMMSS.jpg固定
                DateTime dt = FGCApiGetTime();
                fgcInfo.strFileName = dt.ToString("yyyyMMddHHmmss") + ".jpg";

                result = FGCApiFileRegistration(ref fgcInfo);

                // The dialog is closed and disposed after registration returns, whatever its
                // result.
                dlg.ShowWaitDlg(false);
                dlg.Close();
                dlg.Dispose();
            }

            return result;
        }

        /// <summary>
        /// [運行モード]
        /// シリアルチェック
        /// </summary>
        /// <param name="fgcInfo"></param>
        /// <returns></returns>
        public int FGCModeSubscriptionInfo(ref FGCParamInfo fgcInfo)
        {
            int result = (int)FGCRESULT.RES_OK;
            //メソッド分岐のためにシリアル番号は受け取った直後に暗号化しておく。
            string strSerial = FGCStringUtil.Encode2(fgcInfo.strSerial, this.pdtContainer.KEY, this.pdtContainer.IV);
            string strResult = "SUBSCRIPTION_NG";
            string strSerialFinal = fgcInfo.strSerial;
            string strSerialNGComment = "";

            //暗号化のためにprivateなKEYを乱数代わりに使用する
            fgcInfo.strPw = this.pdtContainer.KEY;
            fgcInfo.strSerial = strSerial;


            //サブスクシリアル確認APIの実行
            result = FGCApiGetSubscriptionInfo(ref fgcInfo);
            if (result == (int)FGCRESULT.RES_OK)
            {
                // A serial counts only when the status is OK and a limit date was returned.
                // MinValue means no date, and then the serial is treated as invalid.
                if (fgcInfo.nSubscriptionStatus == (int)FGCSubscriptionStatus.SUBSCRIPTION_OK
                    && fgcInfo.dtSubscriptionLimitDate != DateTime.MinValue)
                {
                    //その他の重大エラーがなければシリアル番号を確認。期限内ならOKとする。
                    DateTime dt = FGCApiGetTime().Date;
                    if (fgcInfo.dtSubscriptionLimitDate >= dt)
                    {
                        strResult = "SUBSCRIPTION_OK";
                    }
                    else
                    {
                        strResult = "SUBSCRIPTION_NG";
                        strSerialNGComment = "「筆ぐるめ 1年版」の有効期限が切れています";
                    }
                }
                else
                {
                    strResult = "SUBSCRIPTION_NG";
                    strSerialNGComment = "入力されたシリアル番号は無効または存在しません";
                }

                // プロセス間通信用のIPCを作成する
                Mutex m = new Mutex(false, fgcInfo.strShmMutexName);

                if (m.WaitOne(0, false))
                {
                    m.ReleaseMutex();

                    System.Windows.Forms.MessageBox.Show("シリアルの確認結果を受け渡す準備ができていません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return (int)FGCProcessingReturnCode.eFGCRESERR_ALREADY_RUN;
                }
                else
                {
                    // The format is "RESULT:yyyyMMdd:comment ( status )". For example, a valid
                    // serial gives "SUBSCRIPTION_OK:<limit>: ( <status> )" with an empty comment.
                    // A MinValue limit is written as 00010101.
                    string strShareMemoryText = strResult + ":" + fgcInfo.dtSubscriptionLimitDate.ToString("yyyyMMdd") + ":" + strSerialNGComment + " ( " + fgcInfo.nSubscriptionStatus.ToString() + " )";
                    //プロセス間通信にて結果を渡す。
                    using (var rstAccessor = MemoryMappedFile.OpenExisting(fgcInfo.strShmName).CreateViewStream())
                    using (var sw = new StreamWriter(rstAccessor, Encoding.GetEncoding("shift_jis")))
                    {
                        sw.Write(strShareMemoryText);
                    }
                }

                if (strResult == "SUBSCRIPTION_OK")
                {
                    //シリアルをレジストリに記録。
                    FGCRegistryUtil.SetRegValueString("Environment", "SubscriptionInfo", this.pdtContainer.PRODUCT_VERSION_FGW, FGCStringUtil.Encode(strSerialFinal, FGCConst.SUBSCRIPTIONINFO_ENCODEKEY));
                }

                // The limit is stored whenever the API returned one, even when the serial is
                // judged expired or invalid. DateTime.MaxValue is stored as eight dashes, the same
                // width as yyyyMMdd.
                if (fgcInfo.dtSubscriptionLimitDate != DateTime.MinValue)
                {
                    //サブスク期限も設定する。
                    if (fgcInfo.dtSubscriptionLimitDate == DateTime.MaxValue)
                    {
                        FGCRegistryUtil.SetRegValueString("Environment", "LimitDate_Subscription", this.pdtContainer.PRODUCT_VERSION_FGW, "--------");
                    }
                    else
                    {
                        FGCRegistryUtil.SetRegValueString("Environment", "LimitDate_Subscription", this.pdtContainer.PRODUCT_VERSION_FGW, fgcInfo.dtSubscriptionLimitDate.ToString("yyyyMMdd"));
                    }
                }
            }

            return result;
        }

    }
}
