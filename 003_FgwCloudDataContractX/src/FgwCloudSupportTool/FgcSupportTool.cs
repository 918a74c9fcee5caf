/*
 * Builds the verification snapshot that VerificationJson serializes. CreateVerificationPackage
 * makes one package, and CreateConfiguration adds one configuration for each entry of
 * FGCProductInfoUtil.FGC_VERIFICATION_TARGET, stamped with the executable's version and edition.
 * CreateConfigurationItem then sends each target name to a collector. The collectors append items
 * to a list passed by ref: file hashes, sizes, versions and dates or bare existence checks, HKLM
 * registry values walked recursively, comma-separated group entries read from .ginfo INI files,
 * and an OS version found by probing. A failure on one entry is recorded as the text Failure
 * instead of stopping the walk, so one unreadable file or value still leaves the rest of the
 * package.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Security;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Cryptography;
using FgwCloudProductInfo;

using FgwCloud;
using FgwCloudSupportToolDataContract;

namespace FgwCloudSupportTool
{
    /// <summary>
    /// ファイル検証情報メイン作成クラス
    /// </summary>
    class FgcSupportTool
    {
        #region 検証情報作成

        /// <summary>
        /// ファイル検証情報メイン作成処理
        /// </summary>
        public bool CreateVerificationPackage(ref VerificationJson jsonObj)
        {
            // Package作成用変数を宣言
            List<FGCVerificationPackage> pkgs = new List<FGCVerificationPackage>();
            // One package is built here and later wrapped in a single-element array; its
            // Configurations are filled before its id and date are set.
            FgwCloudSupportToolDataContract.FGCVerificationPackage package = new FgwCloudSupportToolDataContract.FGCVerificationPackage();


            // CreateConfiguration as shown returns true after its loop, so an exception thrown by
            // a collector (for example from Directory.GetFiles) passes out of this method instead
            // of becoming false.
            if (!CreateConfiguration(ref package))
            {
                // 構成情報作成に失敗
                return false;
            }

            // Packageのパラメータ作成.
            package.id = "Fgw" + FGCProductInfoUtil.FGC_EXE_FILE_VERSION_INFO.FileMajorPart.ToString() + "Verification";
            package.createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");

            // List化
            pkgs.Add(package);

            // jsonオブジェクトに情報を移す
            jsonObj.pkgs = new FgwCloudSupportToolDataContract.FGCVerificationPackages();
            // The whole jsonObj.pkgs object is replaced, so anything it held before this call is
            // discarded; the array holds exactly the one package built above, whose id joins the
            // file major version, e.g. major 5 gives Fgw5Verification, and whose createDate is
            // local time with milliseconds joined by a colon.
            jsonObj.pkgs.VerificationPackage = pkgs.ToArray();

            // formatVersion is set on the new object and is written by WriteFile along with the
            // packages.
            jsonObj.pkgs.formatVersion = "1.0";


            return true;
        }

        /// <summary>
        /// コンフィグレーション構成情報の作成処理
        /// </summary>
        private static bool CreateConfiguration(ref FgwCloudSupportToolDataContract.FGCVerificationPackage pkg)
        {

            // Configuration作成用変数を宣言
            List<FGCConfiguration> configurations = new List<FGCConfiguration>();

            // 検証対象ごとに構成情報を作成
            foreach (string strVerificationTarget in FGCProductInfoUtil.FGC_VERIFICATION_TARGET)
            {
                // Every target gets the same attribute values; only the configuration id and its
                // items differ.
                FGCConfiguration configuration = new FGCConfiguration();

                // 構成情報の属性情報を入力
                FgwCloudSupportToolDataContract.FGCConfigurationAttribute configAttr = new FgwCloudSupportToolDataContract.FGCConfigurationAttribute();
                configAttr.platform = "windows";
                configAttr.productName = "Fgw";
                configAttr.majorVersion = FGCProductInfoUtil.FGC_EXE_FILE_VERSION_INFO.FileMajorPart.ToString();
                configAttr.minorVersion = FGCProductInfoUtil.FGC_EXE_FILE_VERSION_INFO.FileMinorPart.ToString();
                // revision packs two version parts as build*100+private, e.g. build 3, private 7
                // gives "307"; a private part of 100 or more runs into the build digits, e.g.
                // build 2, private 105 also gives "305".
                configAttr.revision = ((FGCProductInfoUtil.FGC_EXE_FILE_VERSION_INFO.FileBuildPart * 100) + FGCProductInfoUtil.FGC_EXE_FILE_VERSION_INFO.FilePrivatePart).ToString();
                configAttr.edition = FGCProductInfoUtil.FGC_PRODUCT_EDITION.ToString();
                configAttr.extEdition = FGCProductInfoUtil.FGC_PRODUCT_EDITION_EXT;

                // 構成情報の構成情報項目情報を入力
                configuration.id = strVerificationTarget;
                // The bool result is not used, so a target name the switch does not handle still
                // adds a configuration whose ConfigurationItems object exists but whose
                // ConfigurationItem array stays unassigned.
                CreateConfigurationItem(strVerificationTarget, ref configuration);
                configuration.ConfigurationAttribute = configAttr;

                //List化
                configurations.Add(configuration);
            }

            // Packageへ入力
            pkg.Configurations = new FgwCloudSupportToolDataContract.FGCConfigurations();
            // The array keeps the order of FGC_VERIFICATION_TARGET.
            pkg.Configurations.Configuration = configurations.ToArray();

            return true;
        }

        /// <summary>
        /// 構成情報項目の作成処理
        /// </summary>
        private static bool CreateConfigurationItem(string strVerificationTarget, ref FgwCloudSupportToolDataContract.FGCConfiguration config)
        {
            // Created before the switch, so even the default branch, which returns early, leaves
            // ConfigurationItems non-null.
            config.ConfigurationItems = new FGCConfigurationItems();

            // ConfigurationItem作成用変数を宣言
            List<FGCConfigurationItem> configurationItems = new List<FGCConfigurationItem>();



            // 検証対象ごとに構成情報を作成
            switch (strVerificationTarget)
            {
                // Each case only fills the local list; when a collector returns false (missing
                // directory, unlisted registry key) the list is just shorter and still reaches the
                // assignment below.
                case "FgwMain":
                    // Recursion is enabled here, but because a name list is passed, only the
                    // listed files are read, each with hash, version, size and date.
                    CreateConfigurationItem_File(FGCProductInfoUtil.FGC_INSTALL_LOCATION, ref configurationItems, true, false, FGCProductInfoUtil.FGC_TARGET_FILE_FGWMAIN);
                    break;
                case "FgwAppData":
                    CreateConfigurationItem_File(FGCProductInfoUtil.FGC_APPLICATIONDATA_LOCATION, ref configurationItems, false, false, FGCProductInfoUtil.FGC_TARGET_FILE_APPLICATIONDATA);
                    break;
                case "FgwCommon":
                    CreateConfigurationItem_File(FGCProductInfoUtil.FGC_SYSTEM_LOCATION, ref configurationItems, false, false, FGCProductInfoUtil.FGC_TARGET_FILE_FGWCOMMON);
                    break;
                case "FgwHklm":
                    // Only the base key name differs by OS bitness; the empty subkey name makes
                    // the first call open the base key itself, and that base must appear in the
                    // target list after location replacement or nothing is collected.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        CreateConfigurationItem_Registry(FGCProductInfoUtil.FGC_REGISTRY_BASE_NAME_64, "", ref configurationItems, FGCProductInfoUtil.FGC_TARGET_REGISTRY_FGWHKLMKEY);
                    }
                    else
                    {
                        CreateConfigurationItem_Registry(FGCProductInfoUtil.FGC_REGISTRY_BASE_NAME_32, "", ref configurationItems, FGCProductInfoUtil.FGC_TARGET_REGISTRY_FGWHKLMKEY);
                    }
                    break;
                case "FgwGinfo":
                    // Unlike the file cases, this records the group lines inside .ginfo files
                    // rather than file metadata.
                    CreateConfigurationItem_Ginfo(FGCProductInfoUtil.FGC_APPLICATIONDATA_LOCATION, ref configurationItems, FGCProductInfoUtil.FGC_TARGET_FILE_APPLICATIONDATA);
                    break;
                case "OsInfo":
                    // Besides its four OS items, this also appends the system-common existence
                    // checks.
                    CreateConfigurationItem_OsInfo(ref configurationItems);
                    break;
                default:
                    // For an unknown target no item array is assigned.
                    return false;
            }

            //List化
            config.ConfigurationItems.ConfigurationItem = configurationItems.ToArray();

            return true;
        }

        /// <summary>
        /// OSバージョンの作成処理
        /// </summary>
        private static bool CreateConfigurationItem_OsInfo(ref List<FGCConfigurationItem> items)
        {
            // Each search stops at the first value the version check rejects, so this bound is
            // only a guard against a check that never fails.
            int check_loop_count = int.MaxValue;
            // These stay at zero if probing throws, and the finally block still reads them to
            // choose the Win7 file list.
            int iMajorversion = 0;
            int iMinorversion = 0;
            int iServicePackMajor = 0;
            int iServicePackMinor = 0;

            // Created before the try so the finally block can add all four items even after a
            // failure.
            FGCConfigurationItem version_configurationItem = new FGCConfigurationItem();
            FGCConfigurationItem buildnumber_configurationItem = new FGCConfigurationItem();
            FGCConfigurationItem service_majoritem = new FGCConfigurationItem();
            FGCConfigurationItem cpubit_configurationItem = new FGCConfigurationItem();

            try
            {
                // OSバージョン取得
                for (int item = 0; item < check_loop_count; item++)
                {
                    // Each part is searched in turn with the parts before it fixed, so every loop
                    // finds the highest value that passes given the parts already found.
                    if (!FGCOsInfoUtil.IsWindowsVersionOrGreater(iMajorversion + 1, -1, -1, -1)) break;
                    iMajorversion++;
                }
                // Example: if the check passes for major 6 and fails at 7, major ends at 6; minor
                // then probes 6.1, 6.2 and so on, and 6.1 passing with 6.2 failing gives 6.1.
                for (int item = 0; item < check_loop_count; item++)
                {
                    if (!FGCOsInfoUtil.IsWindowsVersionOrGreater(iMajorversion, iMinorversion + 1, -1, -1)) break;
                    iMinorversion++;
                }

                // OSサービスパック取得
                for (int item = 0; item < check_loop_count; item++)
                {
                    if (!FGCOsInfoUtil.IsWindowsVersionOrGreater(iMajorversion, iMinorversion, iServicePackMajor + 1, -1)) break;
                    iServicePackMajor++;
                }
                for (int item = 0; item < check_loop_count; item++)
                {
                    if (!FGCOsInfoUtil.IsWindowsVersionOrGreater(iMajorversion, iMinorversion, iServicePackMajor, iServicePackMinor + 1)) break;
                    iServicePackMinor++;
                }

                // バージョン取得
                version_configurationItem.text = iMajorversion.ToString() + "." + iMinorversion.ToString();

                // OsBuildNumber gets the service pack major value found above, and OsServicePack
                // gets the service pack minor value.
                buildnumber_configurationItem.text = iServicePackMajor.ToString();

                service_majoritem.text = iServicePackMinor.ToString();

                // Os Bit取得
                if (Environment.Is64BitOperatingSystem)
                {
                    // Bitness comes from the operating system, not from the running process.
                    cpubit_configurationItem.text = "64";
                }
                else
                {
                    cpubit_configurationItem.text = "32";
                }
            }
            finally
            {
                // 構成情報項目(OSバージョン配列)作成
                version_configurationItem.id = "OsVersion";
                // These items are added even if probing threw; their text is then whatever was set
                // before the throw, possibly nothing, and the exception continues after this
                // block, so true is not returned.
                version_configurationItem.type = "Text";
                items.Add(version_configurationItem);

                buildnumber_configurationItem.id = "OsBuildNumber";
                buildnumber_configurationItem.type = "Text";
                items.Add(buildnumber_configurationItem);

                service_majoritem.id = "OsServicePack";
                service_majoritem.type = "Text";
                items.Add(service_majoritem);

                cpubit_configurationItem.id = "OsCpuBit";
                cpubit_configurationItem.type = "Text";
                items.Add(cpubit_configurationItem);

                // バージョン6.1(Win7)ならsystemcommonを6.2以降と別物とする。
                if ((iMajorversion.ToString() + "." + iMinorversion.ToString()).Equals("6.1"))
                {
                    // Only the formatted string 6.1 selects the Win7 name list; any other version,
                    // including 0.0 after a failed probe, selects the general list. Both calls are
                    // non-recursive existence-only checks, so their items carry Exists or
                    // NotExists rather than hashes.
                    CreateConfigurationItem_File(FGCProductInfoUtil.FGC_SYSTEM_LOCATION, ref items, false, true, FGCProductInfoUtil.FGC_TARGET_FILE_SYSTEMCOMMON_WIN7);
                }
                else
                {
                    CreateConfigurationItem_File(FGCProductInfoUtil.FGC_SYSTEM_LOCATION, ref items, false, true, FGCProductInfoUtil.FGC_TARGET_FILE_SYSTEMCOMMON);
                }
            }

            return true;
        }

        /// <summary>
        /// ginfo構成情報項目の作成処理
        /// </summary>
        public static bool CreateConfigurationItem_Ginfo(string strTargetDirectory, ref List<FGCConfigurationItem> items, string[] strTargetFileNames = null)
        {
            // 対象ファイル存在可否チェック
            if (!Directory.Exists(strTargetDirectory))
            {
                // A missing directory yields no items even when explicit names are given;
                // otherwise the directory is used only for this check and for the default search.
                return false;
            }

            //対象ファイルを検索
            string[] strfiles;
            if (strTargetFileNames == null)
            {
                // Without names, every .ginfo file under the directory is read, at any depth.
                strfiles = Directory.GetFiles(strTargetDirectory, "*.ginfo", SearchOption.AllDirectories);
            }
            else strfiles = strTargetFileNames;

            // 検索された対象ファイルを配列に格納して検証構成情報を作成
            foreach (string strfile in strfiles)
            {
                // Names may hold location placeholders resolved by ReplaceLocationString; a file
                // that does not exist after that is skipped without adding an item.
                string readfile = FGCProductInfoUtil.ReplaceLocationString(strfile);
                if (File.Exists(readfile))
                {
                    // ファイル情報取得
                    FileInfo fis = new FileInfo(readfile);

                    // ファイル名からセクション名を作成
                    string section = fis.Name;
                    // The section comes from the file name: the extension and a fixed substring
                    // are removed and the first character is dropped. Addres maps to
                    // AddrGroupAttributes and anything else becomes GroupAttributes plus the rest,
                    // e.g. xFoo.ginfo gives GroupAttributesFoo. This runs outside any try, so a
                    // name left empty makes Substring(1) throw and ends the method.
                    section = section.Replace(".ginfo", "");
                    section = section.Replace("Oomori", "");
                    section = section.Substring(1);
                    if (section.Equals("Addres"))
                    {
                        section = "AddrGroupAttributes";
                    }
                    else
                    {
                        section = "GroupAttributes" + section;
                    }

                    // ファイルからグループ情報を取得
                    List<string> groupVers = new List<string>();
                    // Keys Group0 through GroupN are read, where N is Count, so Count+1 keys in
                    // all; empty values are skipped, so Count 2 with Group1 empty keeps Group0 and
                    // Group2.
                    uint groupNum = FGCIniFileUtil.GetProfileInt(section, "Count", readfile);
                    for (int i = 0; i <= groupNum; i++)
                    {
                        string key = "Group" + i.ToString();
                        string ret = FGCIniFileUtil.GetProfileString(section, key, readfile);
                        if (ret.Length != 0)
                        {
                            groupVers.Add(ret);
                        }
                    }

                    // 検索したグループ情報を格納して検証構成情報を作成
                    int j = 1;
                    // j numbers the kept groups from 1 in order, and the item id is the file name,
                    // the separator, Group and j, so ids stay consecutive even when keys were
                    // skipped.
                    foreach (string groupVer in groupVers.ToArray())
                    {
                        FGCConfigurationItem configurationItem = new FGCConfigurationItem();
                        // グループ情報の記述位置を特定した結果を検証用ファイル情報ノードに格納
                        try
                        {
                            configurationItem.text = "";

                            bool group_end_flg = false;
                            int loop_count = 0;
                            int start = 0;
                            int end = 0;
                            string strTargetGroup;
                            while (true)
                            {
                                strTargetGroup = "";
                                // Splits on commas by hand: each pass takes the text up to the
                                // next comma, or the rest of the line when no comma remains.
                                end = groupVer.IndexOf(',', start);
                                if (end >= 0)
                                {
                                    strTargetGroup = groupVer.Substring(start, end - start);
                                    strTargetGroup = strTargetGroup.Replace(",", "");
                                    start = end + 1;
                                }
                                else
                                {
                                    strTargetGroup = groupVer.Substring(start, groupVer.Length - start);
                                    strTargetGroup = strTargetGroup.Replace(",", "");
                                    group_end_flg = true;
                                }

                                // Quotes are stripped and double backslashes collapsed, and pieces
                                // are joined with FGC_VALUE_SEPARATOR; e.g. "a","b\\c" becomes a,
                                // separator, b\c.
                                strTargetGroup = strTargetGroup.Replace("\"", "");

                                // 2回目以降なら"，"を追加
                                if (loop_count > 0)
                                {
                                    configurationItem.text = configurationItem.text + FGCProductInfoUtil.FGC_VALUE_SEPARATOR;
                                }

                                configurationItem.text = configurationItem.text + strTargetGroup.Replace(@"\\", @"\");

                                // The loop stops at the last piece, or once loop_count passes
                                // 1000, which happens right after the 1002nd piece is appended.
                                if (group_end_flg || loop_count > 1000)
                                {
                                    break;
                                }

                                loop_count++;
                            }
                        }
                        catch
                        {
                            // Any exception replaces the partial text with Failure; the finally
                            // block still adds the item.
                            configurationItem.text = "Failure";
                        }
                        finally
                        {
                            // 構成情報項目情報を入力
                            configurationItem.id = fis.Name + FGCProductInfoUtil.FGC_VALUE_SEPARATOR + "Group" + j.ToString();
                            configurationItem.type = "Text";
                            items.Add(configurationItem);
                            j++;
                        }
                    }
                }
            }

            // Returns true once the directory exists, even if no file matched.
            return true;

        }

        /// <summary>
        /// レジストリ構成情報項目の作成処理
        /// </summary>
        private static bool CreateConfigurationItem_Registry(string strBaseKeyName, string strTargetKeyName, ref List<FGCConfigurationItem> items, string[] strTargetRegKeyNames = null)
        {
            string regKey;

            // Path.Combine only joins with a backslash here; an empty target name leaves the base
            // key path unchanged.
            regKey = System.IO.Path.Combine(strBaseKeyName, strTargetKeyName);

            // 対象ボードのみにフィルタリング
            if (strTargetRegKeyNames != null)
            {
                // With a list, the full key path must equal one listed name after location
                // replacement. The same list goes to every recursive call, so a subkey is read
                // only when its own full path is listed too.
                bool bFilterFlg = false;
                foreach (string strTargetKey in strTargetRegKeyNames)
                {
                    if (FGCProductInfoUtil.ReplaceLocationString(strTargetKey).Equals(regKey))
                    {
                        bFilterFlg = true;
                    }
                }
                if (!bFilterFlg)
                {
                    return false;
                }
            }

            // Opened read-only under HKLM; a key that does not exist gives null and returns false
            // with nothing added.
            RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(regKey);
            if (baseKey == null)
            {
                return false;
            }

            try
            {
                // RegKeyがある場合は、子要素をたどる
                if (baseKey.SubKeyCount > 0)
                {
                    // Subkeys are walked before this key's own values, so descendants' items come
                    // first in the list; each recursive call opens and closes its own key.
                    foreach (string subKeyName in baseKey.GetSubKeyNames())
                    {
                        CreateConfigurationItem_Registry(regKey, subKeyName, ref items, strTargetRegKeyNames);
                    }
                }

                // RegValueがある場合は、検証情報を作成する。
                if (baseKey.ValueCount > 0)
                {
                    foreach (string regValueName in baseKey.GetValueNames())
                    {

                        FGCConfigurationItem configurationItem = new FGCConfigurationItem();

                        try
                        {
                            if (Environment.Is64BitOperatingSystem)
                            {
                                // Example: with base B, a key B\30.0\X gets the path %TARGET%X,
                                // while a key not under that prefix keeps its full name.
                                configurationItem.path = regKey.Replace(System.IO.Path.Combine(FGCProductInfoUtil.FGC_REGISTRY_BASE_NAME_64, 30.ToString() + ".0\\"), @"%TARGET%").Replace(@"\\", @"\");

                            }
                            else
                            {
                                configurationItem.path = regKey.Replace(System.IO.Path.Combine(FGCProductInfoUtil.FGC_REGISTRY_BASE_NAME_32, 30.ToString() + ".0\\"), @"%TARGET%").Replace(@"\\", @"\");
                            }

                            // Quotes become spaces and commas become FGC_VALUE_SEPARATOR; a value
                            // that GetValue returns as null throws here and is recorded as
                            // Failure.
                            configurationItem.text = baseKey.GetValue(regValueName).ToString().Replace(@"""", " ").Replace(",", FGCProductInfoUtil.FGC_VALUE_SEPARATOR);
                        }
                        catch
                        {
                            configurationItem.text = "Failure";
                        }
                        finally
                        {
                            configurationItem.type = "Registry";
                            // The id uses only the leaf key name, so values read directly from the
                            // base key get an id starting with the separator.
                            configurationItem.id = strTargetKeyName + FGCProductInfoUtil.FGC_VALUE_SEPARATOR + regValueName;
                            configurationItem.name = regValueName;
                            items.Add(configurationItem);
                        }
                    }
                }
            }
            finally
            {
                // Closed in finally so that a failing recursion or value read does not leave the
                // key open.
                baseKey.Close();
            }

            return true;

        }

        /// <summary>
        /// File構成情報項目の作成処理
        /// </summary>
        private static bool CreateConfigurationItem_File(string strTargetDirectory, ref List<FGCConfigurationItem> items, bool bIsRecursive = true, bool bIsExistsOnly = false,string[] strTargetFileNames = null)
        {
            // 対象ファイル存在可否チェック
            if (!Directory.Exists(strTargetDirectory))
            {
                // A missing directory returns false with no items, even for listed names.
                return false;
            }

            //参照するフォルダ階層を指定
            SearchOption options;
            if (bIsRecursive)
            {
                options = SearchOption.AllDirectories;
            }
            else
            {
                options = SearchOption.TopDirectoryOnly;
            }

            //対象ファイルを検索
            string[] strfiles;

            if(strTargetFileNames == null)
            {
                // Without names, every file is enumerated at the depth chosen above; with names,
                // bIsRecursive has no effect.
                strfiles = Directory.GetFiles(strTargetDirectory, "*", options);
            }
            else strfiles = strTargetFileNames;

            // 検索された対象ファイルを配列に格納して検証情報を作成
            foreach (string strfile in strfiles)
            {
                string readfile = FGCProductInfoUtil.ReplaceLocationString(strfile);
                FGCConfigurationItem configurationItem = new FGCConfigurationItem();

                if (!File.Exists(readfile))
                {
                    // Set in advance for a missing file; in existence-only mode it stays, while
                    // full mode below throws on the missing file and overwrites it with Failure.
                    configurationItem.text = "NotExists";
                }


                // ファイル情報取得
                FileInfo fis = new FileInfo(readfile);

                // FileVersionInfo取得
                try
                {
                    // Existence-only mode writes only Exists; full mode records the file version,
                    // the length cast to int, the last-write local time as yyyy-MM-dd HH:mm:ss and
                    // a SHA-256 hash as the text.
                    if (bIsExistsOnly)
                    {
                        if (File.Exists(readfile))
                        {
                            configurationItem.text = "Exists";
                        }
                    }
                    else
                    {
                        // バージョン作成
                        if (FileVersionInfo.GetVersionInfo(readfile).FileVersion != null)
                        {
                            // The version stays unset when the file has no version string.
                            configurationItem.version = FileVersionInfo.GetVersionInfo(readfile).FileVersion;
                        }

                        // サイズ作成
                        configurationItem.size = (int)fis.Length;

                        // 更新日作成
                        configurationItem.updateDate = string.Format(@"{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                            fis.LastWriteTime.Year,
                            fis.LastWriteTime.Month,
                            fis.LastWriteTime.Day,
                            fis.LastWriteTime.Hour,
                            fis.LastWriteTime.Minute,
                            fis.LastWriteTime.Second);

                        // ハッシュ値作成
                        FileStream fs = new System.IO.FileStream(readfile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                        // The hash covers the whole file contents and is written as 64 lowercase
                        // hex characters, two per byte.
                        SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();

                        try
                        {
                            byte[] bs = sha256.ComputeHash(fs);
                            StringBuilder result = new StringBuilder();

                            foreach (byte b in bs)
                            {
                                result.Append(b.ToString("x2"));
                            }
                            configurationItem.text = result.ToString();
                        }
                        finally
                        {
                            // The stream and provider are released even if hashing fails; the
                            // catch below then records Failure.
                            sha256.Clear();
                            fs.Close();
                        }
                    }
                }
                catch
                {
                    // A failure partway keeps whatever of version, size and date was already set,
                    // but the text becomes Failure.
                    configurationItem.text = "Failure";
                }
                finally
                {
                    // 構成情報項目情報を入力
                    configurationItem.id = readfile.Replace(strTargetDirectory, "").Replace("\\", FGCProductInfoUtil.FGC_VALUE_SEPARATOR);

                    // The id is the path with the directory prefix removed and backslashes turned
                    // into FGC_VALUE_SEPARATOR; e.g. directory C:\D and file C:\D\sub\a.dll give
                    // separator, sub, separator, a.dll, and the path becomes %TARGET%\sub\a.dll.
                    configurationItem.type = "File";

                    configurationItem.path = readfile.Replace(strTargetDirectory, "%TARGET%").Replace(@"\\", @"\");
                    // Added in finally, so each listed or found file yields exactly one item.
                    items.Add(configurationItem);
                }
            }


            // True once the directory exists, whatever the results for single files.
            return true;

        }

        #endregion
    }
}
