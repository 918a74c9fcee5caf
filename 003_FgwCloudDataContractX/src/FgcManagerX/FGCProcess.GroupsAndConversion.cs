using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.Serialization.Json;
using FgwCloud;
using FgwJsonDataContract;
using FgwCloudConverterDataContract;

using RPAAUTO;
using static FgwCloud.Program;
using System.Security.Policy;
using static FgwCloud.FGCDirectoryIOUtil;

namespace FgcManagerX
{
  public partial class FGCProcess
  {
    //クラウドレイアウト機能の旧バージョンコンバート
    public bool OldCloudLayoutConvert(FGCParamInfo fgcInfo)
    {
      int nRes;
      List<string> files;
      FGCParamInfo fcInfo = new FGCParamInfo();
      fcInfo.strToken = fgcInfo.strToken;
      fcInfo.strFileType = "layout";
      fcInfo.strDirectory = TEMPDIR + "OldLayoutCvt";

      FGCParamInfo paramInfo;
      string strNewLayoutDir;

      try
      {
        if (DialogResult.Yes != MessageBox.Show(
          "旧バージョンの製品でクラウドレイアウト機能をお使いいただいていた場合は、" +
          "データを移行することができます。\r\nデータを移行しますか？\r\n\r\n" +
          "旧バージョンの製品でクラウドレイアウトをご利用されていない場合は「いいえ」を選択してください。"
          , "筆ぐるめクラウドツール"
          , MessageBoxButtons.YesNo
          , MessageBoxIcon.Question))
        {
          // Answering No also sets the migration flag, so the prompt is not shown again for this
          // product version.
          FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudLayoutConvert", pdtContainer.PRODUCT_VERSION_FGW, 1);
          return true;
        }

        // 一時ディレクトリ作成
        if (!Directory.Exists(fcInfo.strDirectory))
        {
          FGCDirectoryIOUtil.CreateDirectory(fcInfo.strDirectory);
        }

        // 旧クラウドレイアウトデータのローカルへのダウンロード
        nRes = 0;
        // Only product version 30 has old layouts to download. Other versions return true without
        // setting the flag, so the prompt comes back the next time.
        if (pdtContainer.PRODUCT_VERSION_FGW == 30)
        {
          nRes = FGCModeOldLayoutDownloads(ref fcInfo);
        }
        else
        {
          return true;
        }

        if (nRes != 0)
        {
          // 105 means the user stopped the download; every other non-zero code is reported as a
          // failure. The flag stays unset, so the migration is offered again.
          if (nRes == 105)
          {
            // ユーザによる中断
            MessageBox.Show(
              "旧バージョンの製品のクラウドレイアウトデータの移行を中断します。", "筆ぐるめクラウドツール",
              MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
          else
          {
            MessageBox.Show(
              "旧バージョンの製品のクラウドレイアウトデータの移行に失敗しました。", "筆ぐるめクラウドツール",
              MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          }
          return false;
        }

        // ダウンロードしたレイアウトを新バージョンのクラウドレイアウトへコピー
        files = Directory.GetFiles(fcInfo.strDirectory).ToList();

        paramInfo = new FGCParamInfo();
        paramInfo.strToken = fgcInfo.strToken;
        paramInfo.strGroupInfo = fgcInfo.strGroupInfo;
        FgcGroupInfo fgInfo = new FgcGroupInfo();


        //レイアウトグループのパスとファイルリストファイル名を取得
        if (!GetGroupInfo("%USER_CLOUDLAYOUTS%", paramInfo, ref fgInfo))
        {
          MessageBox.Show(
            "旧バージョンの製品のクラウドレイアウトデータの移行に失敗しました。", "筆ぐるめクラウドツール",
            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return false;
        }

        strNewLayoutDir = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath(fgInfo.strGroupPath, pdtContainer.PRODUCT_VERSION_FGW);


        string strNewName = "";

        bool IsFileConflict = false;

        foreach ( string f in files)
        {          
          // ファイル名の重複チェック・リネーム
          strNewName = Path.Combine(strNewLayoutDir, Path.GetFileName(f));

          // Only .fgl files are migrated, and other downloaded files are left for the cleanup in
          // finally.
          if (Path.GetExtension(f).ToLower().Equals(".fgl"))
          {
            //設定ファイルから取得
            FGCXmlLayoutListReader XmlFileList = new FGCXmlLayoutListReader();

            // The layout list is read again for each file so that layouts uploaded earlier in this
            // loop count as conflicts.
            string strNewXmlFile = FGCFgwDirectoryUtil.GetFgwSpecialFolder(14, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + fgInfo.strFileListName;

            if (File.Exists(strNewXmlFile))
            {
              XmlFileList.readFile(strNewXmlFile);
            }
            else
            {
              FGCParamInfo paramLayInfo = new FGCParamInfo();
              paramLayInfo.strToken = fgcInfo.strToken;
              paramLayInfo.strDirectory = System.IO.Path.GetDirectoryName(strNewXmlFile);
              paramLayInfo.strFileName = Path.GetFileName(strNewXmlFile);
              // The directory and file name are joined here with no separator.
              paramLayInfo.strFilePath = paramLayInfo.strDirectory + paramLayInfo.strFileName;
              paramLayInfo.strFileType = "layoutlist";

              if (FGCApiDownloadFileList(ref paramLayInfo) != 0)
              {
                MessageBox.Show(
                  "旧バージョンの製品のクラウドレイアウトデータの移行に失敗しました。", "筆ぐるめクラウドツール",
                  MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
              }
              XmlFileList.readFile(paramLayInfo.strFilePath);
            }

            IsFileConflict = false;

            if (XmlFileList.ofcmLayoutList.Layout != null)
            {
              if (FgcXmlAnalyzer.LayoutExists(XmlFileList.ofcmLayoutList, strNewName))
              {
                //存在していたらリネーム
                IsFileConflict = true;

              }
            }

            if (System.IO.File.Exists(strNewName))
            {
              IsFileConflict = true;

            }


            if (IsFileConflict)
            {
              // On Yes, strNewName is kept and the existing file is overwritten. On No, the first
              // free _0000 to _9999 suffix is used; if all 10000 are taken, the original name is
              // kept and the file is overwritten.
              if (DialogResult.Yes != MessageBox.Show(
                "同名のファイルが存在します。\r\n" +
                "上書きしますか？\r\n" +
                "「いいえ」を選択するとファイル名に連番を振って保存します。"
                , "筆ぐるめクラウドツール"
                , MessageBoxButtons.YesNo
                , MessageBoxIcon.Question))
              {
                for (int n = 0; n < 10000; n++)
                {
                  string strNewNameTemp = strNewLayoutDir + "\\" + Path.GetFileNameWithoutExtension(f) + "_" + string.Format("{0:D4}", n) + Path.GetExtension(f);
                  // A suffixed name must be free both in the cloud layout list and on disk.
                  if (!FgcXmlAnalyzer.LayoutExists(XmlFileList.ofcmLayoutList, strNewNameTemp) && !File.Exists(strNewNameTemp))
                  {
                    strNewName = strNewNameTemp;
                    break;
                  }                    
                }
              }
            }

            if (File.Exists(strNewName))
            {
              // The read-only attribute is cleared first, because a read-only file cannot be
              // deleted.
              System.IO.File.SetAttributes(strNewName, FileAttributes.Normal);//読み取り専用属性を解除
              FGCFileIOUtil.Delete(strNewName);
            }

            FGCFileIOUtil.Copy(f, strNewName, false);

            //WriteまたはForceUpdate
            paramInfo.strFileName = Path.GetFileName(strNewName);
            paramInfo.strFilePath = strNewName;
            paramInfo.strDirectory = Path.GetDirectoryName(paramInfo.strFilePath);

            // Every copied layout is uploaded at once, and the first failure stops the migration
            // with the flag unset, so later runs offer it again and the copied files get conflict
            // prompts.
            if (RunCloudLayoutGroup(ref paramInfo, RUNMODE_LAYOUT_UPDATE, false) != 0)

            {
              MessageBox.Show(
                "旧バージョンの製品のクラウドレイアウトデータの移行に失敗しました。", "筆ぐるめクラウドツール",
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              return false;
            }
          }
        }

        MessageBox.Show(
          "旧バージョンの製品のクラウドレイアウトデータの移行が完了しました。", "筆ぐるめクラウドツール",
          MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

        // The flag is set only after every layout has been copied and uploaded.
        FGCRegistryUtil.SetRegValueInt("Environment", "OldversionCloudLayoutConvert", pdtContainer.PRODUCT_VERSION_FGW, 1);
      }
      catch (Exception e)
      {
        lstResMessages.Add(e.Message);
        return false;
      }
      finally
      {
        // ローカルにダウンロードしたレイアウトの削除
        if (Directory.Exists(fcInfo.strDirectory))
        {
          files = Directory.GetFiles(fcInfo.strDirectory).ToList();
          foreach (string f in files)
          {
            System.IO.File.SetAttributes(f, FileAttributes.Normal);//読み取り専用属性を解除
            FGCFileIOUtil.Delete(f);
          }
          FGCDirectoryIOUtil.Delete(fcInfo.strDirectory, true);
        }
      }
      return true;
    }




    //条件付きグループの初期処理
    public int ContentsGroupOpen(ref FGCParamInfo fgcInfo
      , string strTargetDirectory
      , string strFileListName
      , int nGroupType
      , string strListType = "" )
    {
      try
      {
        List<FGCParamInfo> resParamInfo = new List<FGCParamInfo>();

        int nRes = 0;

        // Type 99 means an unrecognised group, so it succeeds at once without going online.
        if (nGroupType == 99)
          return 0;

        FGCParamInfo paramInfo = new FGCParamInfo();
        paramInfo.strDirectory = TEMPDIR;
        paramInfo.strFileName = strFileListName;
        paramInfo.strFilePath = TEMPDIR + strFileListName;
        paramInfo.strToken = fgcInfo.strToken;

        string strTarFile;

        //ネット接続の確認
        if (nGroupType == 1)
        {
          if (!IsOnLine(true, "素材の自動ダウンロード機能を使用するためにはインターネットに接続されている必要があります。" + "\r\n" + "この機能は設定画面のクラウドタブ画面で有効または無効に設定することができます。"))
          {
            // 106 is returned when offline, and 102 when an exception is caught; other non-zero
            // codes come from the API calls themselves.
            return 106;
          }
        }
        else
        {//システム素材以外
          if (!IsOnLine(true, ""))
          {
            return 106;
          }
        }

        // 必要なディレクトリを作る
        if (!Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(2, pdtContainer.PRODUCT_VERSION_FGW, true)))
        {
          FGCDirectoryIOUtil.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(2, pdtContainer.PRODUCT_VERSION_FGW, true));
        }
        if (!Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(14, pdtContainer.PRODUCT_VERSION_FGW, true)))
        {
          FGCDirectoryIOUtil.CreateDirectory(FGCFgwDirectoryUtil.GetFgwSpecialFolder(14, pdtContainer.PRODUCT_VERSION_FGW, true));
        }
        

        switch (nGroupType)
        {
          case 1:
            nRes = FGCApiGetTimeAndCompare(true); //サーバー時間を取得し、サマータイム取得
            if (nRes != 0)
            {
              return nRes;
            }
            //最新の設定ファイルを取得する

            strTarFile = FGCFgwDirectoryUtil.GetFgwSpecialFolder(2, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strFileListName;

            paramInfo.strFileType = strListType;
            nRes = SyncSystemContentsGroup(paramInfo, strFileListName, strTargetDirectory, strTarFile, ref fgcInfo);
            if (nRes != 0)
            {
              return nRes;
            }
            break;

          case 2:
            {
              // The cloud limit check runs before any server call for user layouts.
              CloudLimitCheck();
              nRes = FGCApiGetTimeAndCompare(false); //サーバー時間を取得し、サマータイム取得
              if (nRes != 0)
              {
                return nRes;
              }
              //ローカルにファイルリストファイルがあるかを確認　
              strTarFile = FGCFgwDirectoryUtil.GetFgwSpecialFolder(14, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strFileListName;
              bool bLocalFile = File.Exists(strTarFile);

              //サーバーから最新のグループファイルをファイルリストファイルを取得
              paramInfo.strFileType = "layoutlist";
              if (!bLocalFile)
              {
                nRes = FGCApiDownloadFileList(ref paramInfo);
                if (nRes != 0)
                {
                  return nRes;
                }
                //取得後ローカルの場所へ保存
                FGCFileIOUtil.Copy(paramInfo.strFilePath, strTarFile, false);
              }

              //レイアウトリストファイルの読み込み
              FGCXmlLayoutListReader read = new FGCXmlLayoutListReader();
              read.readFile(strTarFile);

              // An empty layout list whose creation date is the default value is treated as never
              // synced, so it is stamped with the server time and uploaded. ParseExact throws if
              // the date text does not match the format, and the catch turns that into 102.
              if (read.ofcmLayoutList.Layout.Count == 0 )
              {
                DateTime dt = DateTime.ParseExact(read.ofcmLayoutList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null);
                //日付が取れない場合はローカルにデータがないものとみなして更新する
                if (dt == default(DateTime))
                {
                  DateTime dtServer = FGCApiGetTime();
                  read.ofcmLayoutList.createDate = read.ofcmLayoutList.updateDate = dtServer.ToString("yyyy-MM-dd HH:mm:ss:fff");
                  read.writeFile(strTarFile);
                  FGCParamInfo listParamInfo = new FGCParamInfo();
                  listParamInfo.strDirectory = Path.GetDirectoryName(strTarFile);
                  listParamInfo.strFileName = Path.GetFileName(strTarFile);
                  listParamInfo.strFilePath = strTarFile;
                  listParamInfo.strToken = fgcInfo.strToken;
                  listParamInfo.strFileType = "layoutlist";

                  // The upload sync time must equal the date just written to the list so that the
                  // local and server lists compare as the same version.
                  listParamInfo.dtSyncTime = dtServer; // ローカルリストの日付をサーバーの同期時間に揃える
                  nRes = FGCApiUpdateFileList(ref listParamInfo);
                  if (nRes != 0)
                  {
                    return nRes;
                  }
                }             
              }

              //旧バージョンのクラウドレイアウト移行が未完了の場合は移行処理を行う
              if (FGCRegistryUtil.GetRegValueInt("Environment", "OldversionCloudLayoutConvert", pdtContainer.PRODUCT_VERSION_FGW, false, 0) == 0)
              {
                OldCloudLayoutConvert(fgcInfo);
                read.readFile(strTarFile);
              }

              bool bVRESetAtonce = false;
              nRes = SyncCloudLayoutGroup(paramInfo, strFileListName, strTargetDirectory, strTarFile, ref fgcInfo, ref read, ref bVRESetAtonce, false);
              if (nRes != 0)
              {
                return nRes;
              }
              //ローカルのレイアウトファイルリスト削除
              if (File.Exists(strTarFile))
              {
                FGCFileIOUtil.Delete(strTarFile);
              }

              //ローカルに保存
              read.writeFile(strTarFile);

              //サーバから取得したレイアウトファイルリスト削除
              FGCFileIOUtil.Delete(paramInfo.strFilePath);
              break;
            }
          case 3:
            nRes = FGCApiGetTimeAndCompare(false); //サーバー時間を取得し、サマータイム取得
            if (nRes != 0)
            {
              return nRes;
            }
            fgcInfo.strDirectory = strTargetDirectory;

            nRes = FGCApiGetUseInfo(ref fgcInfo, false);
            if (nRes != 0)
            {
              return nRes;
            }
            break;

          case 4:
            nRes = FGCApiGetTimeAndCompare(true); //サーバー時間を取得し、サマータイム取得
            if (nRes != 0)
            {
              return nRes;
            }
            //最新の設定ファイルを取得する

            strTarFile = FGCFgwDirectoryUtil.GetFgwSpecialFolder(2, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strFileListName;

            paramInfo.strFileType = "list";
            paramInfo.nStoreId = fgcInfo.nStoreId;
            nRes = SyncSystemStoreGroup(paramInfo, strFileListName, strTargetDirectory, strTarFile, ref fgcInfo);
            if (nRes != 0)
            {
              return nRes;
            }
            break;

          case 5:
            nRes = FGCApiGetTimeAndCompare(true); //サーバー時間を取得し、サマータイム取得
            if (nRes != 0)
            {
              return nRes;
            }
            //最新の設定ファイルを取得する

            strTarFile = FGCFgwDirectoryUtil.GetFgwSpecialFolder(2, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strFileListName;

            paramInfo.strFileType = fgcInfo.strFileType;
            nRes = SyncSystemDownloadContentsGroup(paramInfo, strFileListName, strTargetDirectory, strTarFile, ref fgcInfo);
            if (nRes != 0)
            {
              return nRes;
            }
            break;
        }
      }
      catch (Exception e)
      {
        lstResMessages.Add(e.Message);
        return 102;
      }

      return 0;
    }

    /// <summary>
    /// グループリストファイルの名前を返す
    /// </summary>
    public string GetGroupFileName(string strFileType)
    {
      return "GroupList_windows_" + pdtContainer.PRODUCT_VERSION_FGW.ToString() + "_" 
        + string.Format("{0:D2}", pdtContainer.PRODUCT_EDITION_FGW) + "_" + strFileType + ".xml";
    }

    public string GetHoldGroupFileName(string strFileType)
    {
      return "HoldGroupList" + "_windows_" + pdtContainer.PRODUCT_VERSION_FGW.ToString() + "_" + strFileType + "_%INDEX%.xml";
    }


    /// <summary>
    /// ファイルリストファイルの名前の返す
    /// </summary>
    public string GetAddressFileListName()
    {
      return "FileList" + "_" + "addresslist" + ".xml";
    }


    /// <summary>
    /// ファイルリストファイルの名前の返す
    /// </summary>
    public string GetLayoutFileListName()
    {
      return "FileList" + "_" + "layoutlist" + ".xml";
    }


    /// <summary>
    /// 住所録ファイルのアドレスのリストファイルのファイル名を返す
    /// </summary>
    public string GetAddressRecordListName(FGCXmlAddressListReader read, string strAddrFileName, bool IsNewAddress)
    {
      String strRecordListFileName = "";
      if (IsNewAddress )
      {
        strRecordListFileName = "RecordList" + "_" + System.IO.Path.GetFileNameWithoutExtension(strAddrFileName) + ".xml";
      }
      else
      {
        strRecordListFileName = FgcXmlAnalyzer.GetRecordFileNameFromAddrFileName(read.ofcmAddressList, strAddrFileName);
      }
      return strRecordListFileName;
    }

    public bool GetAddressGroupInfo(string strGroupString, FGCParamInfo fgcInfo, ref FgcGroupInfo fgGrpInfo)
    {
      bool bRes = false;
      try
      {
        fgGrpInfo.strFileListName = GetAddressFileListName();
        fgGrpInfo.nGroupType = 2;

        string strReadIniFile =
          FGCFgwDirectoryUtil.GetFgwSpecialFolder(
              13, pdtContainer.PRODUCT_VERSION_FGW, true)
            + "\\"
            + "UAddres.ginfo";

        if (File.Exists(strReadIniFile))
        {
          List<string> lstGrpInfoStr = new List<string>();
          uint dir_info_count = FGCIniFileUtil.GetProfileInt(
            "AddrGroupAttributes", "Count", strReadIniFile, 0);

          // Group keys start at 1, so "Count" gives the highest index read; a missing Count reads
          // as 0 and leaves the result false.
          for (int i = 1; i <= dir_info_count; i++)
          {
            string strIndex = "Group" + i.ToString();
            lstGrpInfoStr.Add(FGCIniFileUtil.GetProfileString(
              "AddrGroupAttributes", strIndex, strReadIniFile, ""));
          }

          foreach (string grp in lstGrpInfoStr)
          {
            string strGrpConv = FGCIniFileUtil.GetCsvValue(grp);
            string strPath = FGCIniFileUtil.GetValueFromFormat(strGrpConv, FGCIniFileUtil.INI_GROUPINFOFORMAT, (int)FGCIniFileUtil.INI_GROUPINFO.GPTYPE_PATH);
            // Only the first group whose path contains the group string is used.
            if (strPath.IndexOf(strGroupString) != -1)
            {
              fgGrpInfo.strGroupPath = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath(strPath, pdtContainer.PRODUCT_VERSION_FGW);
              bRes = true;
              break;
            }
          }
        }
      }
      catch (Exception e)
      {
        lstResMessages.Add(e.Message);
        return false;
      }

      return bRes;
    }


    /// <summary>
    /// グループの名称、取得頻度、ファイルリストファイル名を返す
    /// </summary>
    public bool GetGroupInfo(string strGroupString, FGCParamInfo fgcInfo, ref FgcGroupInfo fgGrpInfo)
    {
      FGCXmlGroupListReader read = new FGCXmlGroupListReader();

      String strGroupFileName = "";
      String strReadGroupFilePath = "";
      String strFileType = "";
      switch (strGroupString)
      {
        case "%USER_CLOUDLAYOUTS%":
          fgGrpInfo.strListType = "layoutlist";
          strFileType = "slayout";
          fgGrpInfo.nGroupType = 2;
          break;
        case "%SYSTEM_LAYOUTS%":
          fgGrpInfo.strListType = "slayoutlist";
          strFileType = "slayout";
          fgGrpInfo.nGroupType = 1;
          break;
        case "%SYSTEM_DOWNLOADLAYOUTS%":
          fgGrpInfo.strListType = "dlclayoutlist";
          strFileType = "slayout";
          fgGrpInfo.nGroupType = 5;
          break;
        case "%SYSTEM_CONTENTSTORE%":
          fgGrpInfo.strListType = "list";
          strFileType = "slayout";
          fgGrpInfo.nGroupType = 4;
          break;
        case "%SYSTEM_BACKGROUNDS%":
          fgGrpInfo.strListType = "sbackgroundlist";
          strFileType = "sbackground";
          fgGrpInfo.nGroupType = 1;
          break;
        case "%SYSTEM_DOWNLOADBACKGROUNDS%":
          fgGrpInfo.strListType = "dlcbackgroundlist";
          strFileType = "sbackground";
          fgGrpInfo.nGroupType = 5;
          break;
        case "%SYSTEM_ILLUSTS%":
          fgGrpInfo.strListType = "sillustlist";
          strFileType = "sillust";
          fgGrpInfo.nGroupType = 1;
          break;
        case "%SYSTEM_DOWNLOADILLUSTS%":
          fgGrpInfo.strListType = "dlcillustlist";
          strFileType = "sillust";
          fgGrpInfo.nGroupType = 5;
          break;
        case "%SYSTEM_BASE%":
          fgGrpInfo.strListType = "sillustlist";
          strFileType = "sillust";
          fgGrpInfo.nGroupType = 1;
          break;
        // Unknown group strings are marked as type 99, which ContentsGroupOpen treats as nothing
        // to do and returns 0 for.
        default:
          fgGrpInfo.nGroupType = 99;
          return false;
      }

      // Store groups (type 4) return false here even though nGroupType has already been set;
      // GetStoreGroupInfo handles them.
      if (fgGrpInfo.nGroupType == 4)
      {
        return false;
      }

      strGroupFileName = GetGroupFileName(strFileType);
      strReadGroupFilePath = FGCFgwDirectoryUtil.GetFgwSpecialFolder(1, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strGroupFileName;

      // The group list file is downloaded only when no local copy exists, and a local copy is
      // never refreshed here.
      if (!File.Exists(strReadGroupFilePath))
      {
        FGCParamInfo paramInfo = new FGCParamInfo();
        paramInfo.strDirectory = FGCFgwDirectoryUtil.GetFgwSpecialFolder(1, pdtContainer.PRODUCT_VERSION_FGW, true);
        paramInfo.strFileName = strGroupFileName;
        paramInfo.strFilePath = strReadGroupFilePath;
        paramInfo.strFileType = strFileType;
        paramInfo.strToken = fgcInfo.strToken;

        if (FGCApiGetContentsInfo(ref paramInfo) != 0)
        {
          return false;
        }
      }
      read.readFile(strReadGroupFilePath);

      return FgcXmlAnalyzer.GetGroupTypeAndFileListName(fgcInfo.strGroupInfo, read.ofcmGroupList, ref fgGrpInfo);
    }


    /// ユーザの使用素材キャッシュ削除
    public void UserCacheClear()
    {

      if (Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(14, pdtContainer.PRODUCT_VERSION_FGW, true)))
      {

        string[] files2 = Directory.GetFiles(FGCFgwDirectoryUtil.GetFgwSpecialFolder(14, pdtContainer.PRODUCT_VERSION_FGW, true));
        foreach (string f in files2)
        {
          System.IO.File.SetAttributes(f, FileAttributes.Normal);//読み取り専用属性を解除
          FGCFileIOUtil.Delete(f);
        }
      }

      if (Directory.Exists(FGCFgwDirectoryUtil.GetFgwSpecialFolder(17, pdtContainer.PRODUCT_VERSION_FGW, true)))
      {

        string[] files2 = Directory.GetFiles(FGCFgwDirectoryUtil.GetFgwSpecialFolder(17, pdtContainer.PRODUCT_VERSION_FGW, true));
        foreach (string f in files2)
        {
          System.IO.File.SetAttributes(f, FileAttributes.Normal);//読み取り専用属性を解除
          FGCFileIOUtil.Delete(f);
        }
      }

      // Only .fga files are removed from the address folder, and only .fgl and .fgt files from the
      // layout folder; other files there are kept.
      string strAddrGroupString = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath("%USER_CLOUDADDRESSBOOKS%", pdtContainer.PRODUCT_VERSION_FGW) + "\\" + pdtContainer.FGWUSER_ADDRESSFILE_DIRECTORYNAME;
      if (Directory.Exists(strAddrGroupString))
      {
        string[] files3 = Directory.GetFiles(strAddrGroupString);
        foreach (string f in files3)
        {
          if (Path.GetExtension(f).ToLower() == ".fga")
          {
            System.IO.File.SetAttributes(f, FileAttributes.Normal);//読み取り専用属性を解除
            FGCFileIOUtil.Delete(f);
          }
        }
      }

      String strLayoutGroupString = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath("%USER_CLOUDLAYOUTS%", pdtContainer.PRODUCT_VERSION_FGW) +
        "\\" + pdtContainer.FGWUSER_LAYOUTFILE_DIRECTORYNAME;
      if (Directory.Exists(strLayoutGroupString))
      {
        string[] files = Directory.GetFiles(strLayoutGroupString);
        foreach (string f in files)
        {
          if (Path.GetExtension(f).ToLower() == ".fgl" || Path.GetExtension(f).ToLower() == ".fgt")
          {
            System.IO.File.SetAttributes(f, FileAttributes.Normal);//読み取り専用属性を解除
            FGCFileIOUtil.Delete(f);
          }
        }
      }
    }



    /// <summary>
    /// グループの名称、取得頻度、ファイルリストファイル名を返す
    /// </summary>
    public bool GetStoreGroupInfo(string strGroupId, ref FgcGroupInfo fgGrpInfo)
    {
      FGCXmlGroupListReader read = new FGCXmlGroupListReader();

      String strGroupFileName = "";
      String strReadGroupFilePath = "";

      strGroupFileName = GetGroupFileName("slayout");
      strReadGroupFilePath = FGCFgwDirectoryUtil.GetFgwSpecialFolder(1, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strGroupFileName;

      // グループファイルがなかった場合
      if (!File.Exists(strReadGroupFilePath))
      {
        // With no local group file, the store group path and list name are built from the ID and
        // no server download is made.
        fgGrpInfo.strGroupPath = "%SYSTEM_CONTENTSTORE%" + "\\" + strGroupId;
        // The ID is expected to be at least two characters; a shorter ID makes Substring throw.
        // The value is a string, so the D2 format has no effect and the last two characters are
        // used as they are.
        fgGrpInfo.strFileListName = "StoreList" + "_store" + string.Format("{0:D2}", strGroupId.Substring(strGroupId.Length - 2)) + ".xml";
        fgGrpInfo.nGroupType = 4;
        return true;
      }
      read.readFile(strReadGroupFilePath);

      return FgcXmlAnalyzer.GetStoreGroupTypeAndFileListName(strGroupId, read.ofcmGroupList, ref fgGrpInfo);
    }


    /// <summary>
    /// グループの名称、取得頻度、ファイルリストファイル名を返す
    /// </summary>
    public bool GetContentsDownloadGroupInfo(string strFileType, string strToken
      , ref FgcGroupInfo fgGrpInfo)
    {
      FGCXmlGroupListReader Group_List_read = new FGCXmlGroupListReader();
      try
      {

        String strGroupInfoFileName = "";
        String strReadGroupFilePath = "";
        String strResourceType = "";

        switch (strFileType)
        {
          case "dlclayoutlist":
            strResourceType = "slayout";
            break;
          case "dlcbackgroundlist":
            strResourceType = "sbackground";
            break;
          case "dlcillustlist":
            strResourceType = "sillust";
            break;
        }

        //ローカルのグループファイルを読み込む
        strGroupInfoFileName = GetGroupFileName(strResourceType);
        strReadGroupFilePath = FGCFgwDirectoryUtil.GetFgwSpecialFolder(1, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strGroupInfoFileName;

        //ローカルにグループファイルがない場合はダウンロードを行う
        if (!File.Exists(strReadGroupFilePath))
        {
          FGCParamInfo paramInfo = new FGCParamInfo();
          paramInfo.strDirectory = FGCFgwDirectoryUtil.GetFgwSpecialFolder(1, pdtContainer.PRODUCT_VERSION_FGW, true);
          paramInfo.strFileName = strGroupInfoFileName;
          paramInfo.strFilePath = strReadGroupFilePath;
          paramInfo.strFileType = strResourceType;
          paramInfo.strToken = strToken;

          if (FGCApiGetContentsInfo(ref paramInfo) != 0)
          {
            return false;
          }
        }
        Group_List_read.readFile(strReadGroupFilePath);
      }
      catch (Exception e)
      {
        lstResMessages.Add(e.Message);
        return false;
      }

      return FgcXmlAnalyzer.GetContentsDownloadGroupTypeAndFileListName(Group_List_read.ofcmGroupList, ref fgGrpInfo);
    }


    public List<string> F2JExportFile(List<string> listId, string strTargetDirectory, string strTargetFGAFile)
    {
      List<string> resArr = new List<string>();
      string strPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
      try
      {

        // Every file in the target directory is deleted first so the file check after conversion
        // sees only new output.
        foreach (string f in System.IO.Directory.GetFiles(strTargetDirectory))
        {
          System.IO.File.SetAttributes(f, FileAttributes.Normal);//読み取り専用属性を解除
          FGCFileIOUtil.Delete(f);
        }
        //cmd.json出力処理
        string strCmdFile = strTargetDirectory + "\\cmd.json";

        // UTF-8 is written without a byte-order mark.
        System.Text.Encoding enc = new System.Text.UTF8Encoding(false);
        DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(FGCCloudCvtCmdExportData));
        FGCCloudCvtCmdExportData CmdExportData;
        List<FGCCloudCvtCmdExportRecord> CmdExportRecordList;
        FGCCloudCvtCmdExportRecord CmdExportRecord;
        StreamWriter sw;

        CmdExportData = new FGCCloudCvtCmdExportData();

        CmdExportRecordList = new List<FGCCloudCvtCmdExportRecord>();

        foreach (string strId in listId)
        {
          CmdExportRecord = new FGCCloudCvtCmdExportRecord();
          // int.Parse throws on a non-numeric ID and the exception ends the export through the
          // catch; an ID of 0 is skipped and not sent to the converter.
          int strID = int.Parse(strId);
          if (strID != 0)
          {
            CmdExportRecord.ID = strID;
            CmdExportRecordList.Add(CmdExportRecord);
          }
        }
        CmdExportData.ExportRecord = CmdExportRecordList.ToArray();

        CmdExportData.ExportAddressInfo = "true";


        //Password判定
        string strpassst = "/PASSCHK \"" + strTargetFGAFile + "\" " + pdtContainer.PRODUCT_VERSION_FGW.ToString();

        // The password check runs once, before the loop, and its exit code is reused on every
        // retry.
        Process processPassCheck = Process.Start(strPath + "\\FgwAddrSysInfoChecker.exe", strpassst);
        processPassCheck.WaitForExit();
        string strArg = "";

        // The loop repeats only after a wrong password: it exits when the converter leaves files,
        // when the dialog is cancelled (null is returned), or when conversion fails with no
        // password.
        while( true )
        {
          // cmd.json is written on every pass, since each converter run below deletes it.
          sw = new StreamWriter(strCmdFile, false, enc);
          ser.WriteObject(sw.BaseStream, CmdExportData);
          sw.Close();

          strArg = pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMDEXPT + " \"" + strTargetFGAFile + "\" \"" + strCmdFile + "\" \"" + strTargetDirectory + "\"";

          // A positive exit code from the checker is taken to mean the address-book file has a
          // password, so the password is added to the converter arguments.
          if (0 < processPassCheck.ExitCode)
          {
            if (0 == strAddrP.Length)
            {
              PasswordEditDlg dlg = new PasswordEditDlg(
                "この住所録ファイル「" + System.IO.Path.GetFileName(strTargetFGAFile) + "」" + "にはパスワードが設定されています。\r\n" + "操作を続行するにはパスワードを入力してください。");
              dlg.StartPosition = FormStartPosition.CenterScreen;

              if (DialogResult.OK != dlg.ShowDialog())
              {
                return null;
              }
              else
              {
                //入力されたパスワードを空白で16文字に揃える
                strAddrP = "                ";
                // A password longer than 16 characters makes Substring throw here, and the
                // exception is caught below and shown as a message.
                strAddrP = dlg.strPass + strAddrP.Substring(dlg.strPass.Length);
              }
            }
            else
            {
              //パスワードが入力済みならもう一回パスワードを渡す
              string strTempPass = "                ";
              // The stored password is padded again to 16 characters with spaces before it is
              // passed on; a value that is already 16 characters or longer would make Substring
              // throw.
              strAddrP += strTempPass.Substring(strAddrP.Length);
            }
            // The password is quoted as a single argument so that spaces, quotes and backslashes
            // in it reach the converter unchanged.
            strArg += " " + QuoteCommandLineArgument(strAddrP);
          }

          //PathからRecordリストの取得
          Process processCloudConverter = Process.Start(strPath + "\\FgwCloudConverter.exe", strArg);
          processCloudConverter.WaitForExit();

          //変換の後始末
          if (File.Exists(strCmdFile))
          {
            FGCFileIOUtil.Delete(strCmdFile);
          }

          // Success is judged by whether the converter left any files in the target directory, not
          // by its exit code; the directory was emptied above and cmd.json was just deleted, so
          // only converter output is counted.
          string[] arrHaveFiles = System.IO.Directory.GetFiles(strTargetDirectory);
          if (0 < arrHaveFiles.Length)
          {
            foreach (string f in arrHaveFiles)
            {
              resArr.Add(f);
            }
            break;
          }
          else if (0 < processPassCheck.ExitCode)
          {
            MessageBox.Show(
              "パスワードが間違っています。", "筆ぐるめクラウドツール",
              MessageBoxButtons.OK, MessageBoxIcon.Hand);

            // Clearing the stored password makes the next pass of the loop show the password
            // dialog again.
            strAddrP = "";
          }
          else
          {
            MessageBox.Show(
              "住所録ファイル「" + System.IO.Path.GetFileName(strTargetFGAFile) + "」" + "の変換に失敗しました。", "筆ぐるめクラウドツール",
              MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return resArr;
          }
        }
                
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return resArr;
      }
      return resArr;
    }

    /// <summary>
    /// コマンドライン引数として1つの値のまま渡せるよう引用符で囲む
    /// </summary>
    private static string QuoteCommandLineArgument(string strValue)
    {
      StringBuilder sb = new StringBuilder("\"");
      int nBackslashes = 0;
      // Backslashes are counted here and written out only once the next character is known, since
      // how many to emit depends on whether a quote follows.
      foreach (char c in strValue)
      {
        if (c == '\\')
        {
          nBackslashes++;
          continue;
        }
        if (c == '"')
        {
          // A run of backslashes before a quote is doubled and one more is added to escape the
          // quote itself; for example, two backslashes then a quote become five backslashes then
          // the quote.
          sb.Append('\\', nBackslashes * 2 + 1);
        }
        else
        {
          // Backslashes not followed by a quote are written back unchanged, because the
          // command-line parser takes them literally.
          sb.Append('\\', nBackslashes);
        }
        nBackslashes = 0;
        sb.Append(c);
      }
      // Trailing backslashes are doubled because the closing quote follows them; "a\" becomes
      // "a\\" quoted, so the converter reads one backslash and not an escaped quote.
      sb.Append('\\', nBackslashes * 2);
      sb.Append('"');
      return sb.ToString();
    }

    /// <summary>
    /// 住所録ファイル作成処理
    /// </summary>
    public bool J2FCreateFile(string strRecordFileDirectory, string strTargetFGAFile)
    {
      string strArg = pdtContainer.FGWCLOUDCONVERTER_COMMAND_J2F + " \"" + strRecordFileDirectory + "\" \"" + strTargetFGAFile + "\"";
      Process processCloudConverter = Process.Start(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\FgwCloudConverter.exe", strArg);
      processCloudConverter.WaitForExit();

      // Here, unlike the export, success depends only on the converter's exit code, where zero
      // means success.
      if (processCloudConverter.ExitCode != 0)
      {
        MessageBox.Show(
          "住所録ファイル「" + System.IO.Path.GetFileName(strTargetFGAFile) + "」" + "の作成に失敗しました。", "筆ぐるめクラウドツール",
          MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return false;
      }
      else
      {
        return true;
      }
    }

  }
}
