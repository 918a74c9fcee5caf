/*
 * Holds shared values for the cloud tool: product names and version, registry roots, window and
 * mutex names, numeric area codes, configuration id and item-type strings, and a debug check.
 * Several readonly strings are built from the version constant 30, and two retry settings are read
 * from the registry when the class is first initialized. Static readonly fields are set in textual
 * order. A field that concatenates an earlier one, like the mutex name built from the
 * shared-memory name, must stay below it, or it sees null and becomes just ".mutex".
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using Interop;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Web;
using FgwCloud;

namespace FgwCloud
{
    /// <summary>
    /// FGC共通製品情報
    /// </summary>
    public static partial class FGCCommonProductInfo
	{
        // 製品バージョン
        public const int FGC_COMMON_PRODUCT_VERSION_FGW = 30;

        // 暗号化キーワード
        public const string FGC_COMMON_KEYWORD = "YOUR_ENCRYPTION_KEYWORD";

        // 各種プロダクト名
        public const string FGC_COMMON_PRODUCT_NAME_FGW = "筆ぐるめ";
        public const string FGC_COMMON_PRODUCT_NAME_FGW_ENGLISH = "Fgw";
        /// <summary>
        /// Built at type initialization as "Fgw" + "30" + "FgwCloud", giving "Fgw30FgwCloud", so
        /// changing the version constant changes this name too.
        /// </summary>
        public static readonly string FGC_COMMON_PRODUCT_NAME_RESOURCE = (FGC_COMMON_PRODUCT_NAME_FGW_ENGLISH + FGC_COMMON_PRODUCT_VERSION_FGW.ToString() + "FgwCloud");

        public const string FGC_COMMON_PRODUCT_NAME_FGWCLOUD = "筆ぐるめクラウドツール";
        public const string FGC_COMMON_PRODUCT_NAME_FGWCLOUD_ENGLISH = "FgwCloud";

        // レジストリキー名
        public const string FGC_COMMON_REGKEY_FGW_HKLM_32 = "SOFTWARE\\Calderen\\";
        /// <summary>
        /// Same path under Wow6432Node, the view that 64-bit Windows gives 32-bit programs of
        /// HKLM\SOFTWARE. All three roots end in a backslash so a subkey name can be appended
        /// directly.
        /// </summary>
        public const string FGC_COMMON_REGKEY_FGW_HKLM_64 = "SOFTWARE\\Wow6432Node\\Calderen\\";
        public const string FGC_COMMON_REGKEY_FGW_HKCU = "Software\\Calderen\\";

        // Window情報
        public const string FGC_COMMON_FGW_CLASSNAME = "FudeGourmetClass32";
        public const string FGC_COMMON_FGW_WINDOWNAME = "筆ぐるめ for Windows";
        /// <summary>
        /// Appends the version number after "Version ", so the title ends in "Version 30".
        /// </summary>
        public static readonly string FGC_COMMON_THIS_WINDOWNAME = "筆ぐるめクラウドツール for Windows Version " + FGC_COMMON_PRODUCT_VERSION_FGW;

        /// <summary>
        /// Read from the registry once, when the class is first used, and fixed for the rest of the
        /// process, so a registry change is seen only by a new process. Both calls pass the same
        /// version constant and true, with 10 and 1000 as their last argument.
        /// </summary>
        public static readonly int FGC_COMMON_GET_TIME_RETRY_COUNT = FGCRegistryUtil.GetRegValueInt("Environment", "FgcGetTimeRetryCount", FGC_COMMON_PRODUCT_VERSION_FGW, true, 10);
        public static readonly int FGC_COMMON_GET_TIME_RETRY_INTERVAL = FGCRegistryUtil.GetRegValueInt("Environment", "FgcGetTimeRetryInterval", FGC_COMMON_PRODUCT_VERSION_FGW, true, 1000);

        public static readonly string FGC_MUTEXWORD = "jp.co.calbetor.fgw.FgwCloudClass32_" + FGC_COMMON_PRODUCT_VERSION_FGW;

        // FGC_FGWR_COMMON_MEMORY_NAME
        public static readonly string FGC_FGWR_COMMON_MEMORY_NAME = "jp.co.calbetor.fgw." + FGC_COMMON_PRODUCT_VERSION_FGW.ToString() + ".fgc";
        /// <summary>
        /// Derived from the shared-memory name, so with version 30 it is
        /// "jp.co.calbetor.fgw.30.fgc.mutex".
        /// </summary>
        public static readonly string FGC_FGWR_MUTEX_NAME = FGC_FGWR_COMMON_MEMORY_NAME + ".mutex";

        /// <summary>
        /// Plain int codes with no enum behind them, grouped as downloads 0–2, system 10–13 and
        /// user 14–17. Nothing checks that a new code stays distinct from the others.
        /// </summary>
        public const int FGWCOMMON_DOWNLOADS = 0;
        public const int FGWCOMMON_DOWNLOADS_GROUPINFOLIST = 1;
        public const int FGWCOMMON_DOWNLOADS_FILELIST = 2;

        public const int FGWCOMMON_SYSTEM = 10;
        public const int FGWCOMMON_SYSTEM_ICONS = 11;
        public const int FGWCOMMON_SYSTEM_LAYOUTS = 12;
        public const int FGWCOMMON_SYSTEM_GROUPLIST_OLD = 13;

        public const int FGWUSER_FILELIST = 14;
        public const int FGWUSER_FILELIST_OLD = 15;
        public const int FGWUSER_DOWNLOADS = 16;
        public const int FGWUSER_RECORDLIST = 17;

        public const string FGC_CONFIGURATION_ID_FGWMAIN = "FgwMain";
        public const string FGC_CONFIGURATION_ID_FGWCOMMON = "FgwCommon";
        public const string FGC_CONFIGURATION_ID_FGWAPPDATA = "FgwAppData";
        public const string FGC_CONFIGURATION_ID_SYSTEMCOMMON = "SystemCommon";
        public const string FGC_CONFIGURATION_ID_FGWHKLM = "FgwHklm";
        public const string FGC_CONFIGURATION_ID_FGWGINFO = "FgwGinfo";
        public const string FGC_CONFIGURATION_ID_OSINFO = "OsInfo";

        public const string FGC_CONFIGURATION_ITEM_TYPE_FILE = "File";
        public const string FGC_CONFIGURATION_ITEM_TYPE_REGISTRY = "Registry";
        public const string FGC_CONFIGURATION_ITEM_TYPE_TEXT = "Text";
        public const string FGC_CONFIGURATION_ITEM_TYPE_BINARY = "Binary";

        // ネットプリントの出力ファイルサイズ上限
        public const int FGC_NETPRINT_FILESIZE_LIMIT = 2097152;

        // デバッグモード
        public static bool IsDebug()
        {
            // Returns true as soon as any of the three ISDEBUG values equals exactly 1, skipping
            // the later checks. Values such as 2 count as off.
            if (FgwCloudProductInfo.FGCProductInfoUtil.ISDEBUG == 1) return true;
            if (FgwCloudProductInfoV24.FGCProductInfoUtil.ISDEBUG == 1) return true;
            if (FgwCloudProductInfoV25.FGCProductInfoUtil.ISDEBUG == 1) return true;

            return false;
        }
    }
}
