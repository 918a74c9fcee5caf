/*
 * Holds the product constants, per-version registry access and folder paths that the cloud tool
 * uses. Many static readonly fields are filled during type initialization. They read the
 * Environment subkey under the product's versioned registry key through GetRegValueString and
 * GetRegValueInt, and fall back to built-in defaults. Several of those strings are then passed
 * through FGCStringUtil.Decode with KEYWORD. Reads can target HKLM or HKCU, but both setters write
 * only under HKCU. GetFgwSpecialFolder expands a leading %TOKEN% into a shared or per-user folder
 * and creates it, and IsSubscription wraps a native export.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace FgwCloud {

    /// <summary>
    /// FGCProductInfoUtilV2
    /// </summary>
    public static class FGCProductInfoUtilV2 {

        /// <summary>
        /// Native export from an unmanaged library that is loaded on first call. Callers go through
        /// IsSubscription, which absorbs load and entry-point errors.
        /// </summary>
        [DllImport("FgwUserRegister.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GoFgwIsSubscription();
        /// <summary>
        /// Built only from constants, so its value does not depend on field order: "Fgw" + "25" +
        /// "FgwCloud" gives "Fgw25FgwCloud".
        /// </summary>
        public static readonly string PRODUCT_NAME_RESOURCE = PRODUCT_NAME_FGW_ENGLISH + PRODUCT_VERSION_FGW.ToString() + PRODUCT_NAME_FGWCLOUD_ENGLISH;
        /// <summary>
        /// Every registry path and versioned folder below embeds this number, so changing it moves
        /// all of them at once; for example, 25 selects the "25.0" registry subkey and the "\25"
        /// folders.
        /// </summary>
        public const int PRODUCT_VERSION_FGW = 25;
        public const string KEYWORD = "YOUR_KEYWORD";

        public const string PRODUCT_NAME_FGW = "筆ぐるめ";
        public const string PRODUCT_NAME_FGW_ENGLISH = "Fgw";
        public const string PRODUCT_NAME_FGWCLOUD = "筆ぐるめクラウドツール";
        public const string PRODUCT_NAME_FGWCLOUD_ENGLISH = "FgwCloud";

        /// <summary>
        /// The two HKLM roots differ only by the Wow6432Node segment, and the getters choose
        /// between them using Environment.Is64BitOperatingSystem.
        /// </summary>
        public const string REGKEY_FGW_HKLM_32 = @"SOFTWARE\Calderen\";
        public const string REGKEY_FGW_HKLM_64 = @"SOFTWARE\Wow6432Node\Calderen\";
        public const string REGKEY_FGW_HKCU = @"Software\Calderen\";

        /// <summary>
        /// Selects the server-side extensions below: with 1, records and layouts are stored on the
        /// server as .zip, otherwise as .json and .fgl.
        /// </summary>
        public static readonly int ISENCRYPTION = 1;
        public static readonly int ISDEBUG = 0;
        /// <summary>
        /// Static readonly initializers run in textual order during type initialization. Each reads
        /// HKLM ...\Environment and uses the literal default when the key or value is absent or
        /// empty, and the server address values are then decoded with KEYWORD. An exception here
        /// surfaces as a TypeInitializationException on the class's first use.
        /// </summary>
        public static readonly string SERVERADDRESS = FGCStringUtil.Decode(GetRegValueString("Environment", "FgcServerURL", true, "sMWRQdSUicbYWJ/5A1QpbO3ntglCaTvMnSFg2br5IT7mCSQDaUlxe761m/6c+Mnw"), FGCProductInfoUtilV2.KEYWORD);
        public static readonly string SERVERADDRESS_NETPRINT = FGCStringUtil.Decode(GetRegValueString("Environment", "FgcServerURL_NetPrint", true, "+Ph1jM0bebtbKduTACBgZQauGEuBhUJ7LgLN9GWqO40uiNHpIVsH+a7IJnam31MV"), FGCProductInfoUtilV2.KEYWORD);
        /// <summary>
        /// KEY comes from FGCPInfo2Util rather than from the registry.
        /// </summary>
        public static readonly string KEY = FGCPInfo2Util.CreatePInfo2();
        public static readonly string IV = FGCStringUtil.Decode(GetRegValueString("Environment", "FgcSubScriptionCheckCryptIv", true, "lRLM7E9MCRsNoEQfwiqlYagO4Z8XTV5tfLOpLTmDtjE="), FGCProductInfoUtilV2.KEYWORD);
        public static readonly string APIVERSION = GetRegValueString("Environment", "FgcApiVersion", true, "v2.0");
        /// <summary>
        /// Thumbnail zip names default to "Fgw" + version + kind, for example
        /// "Fgw25LayoutThumbnails.zip", unless the registry supplies a non-empty override.
        /// </summary>
        public static readonly string THUMBNAILZIP_FILENAME_LAYOUT = GetRegValueString("Environment", "FgcThumbnailZipFileNameLayout", true, "Fgw" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW + "LayoutThumbnails.zip");
        public static readonly string THUMBNAILZIP_FILENAME_BACKGROUND = GetRegValueString("Environment", "FgcThumbnailZipFileNameBackGround", true, "Fgw" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW + "BackGroundThumbnails.zip");
        public static readonly string THUMBNAILZIP_FILENAME_ILLUST = GetRegValueString("Environment", "FgcThumbnailZipFileNameIllust", true, "Fgw" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW + "IllustThumbnails.zip");
        public static readonly string THUMBNAILZIP_FILENAME_STORE1 = GetRegValueString("Environment", "FgcThumbnailZipFileNameStore1", true, "Fgw" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW + "IllustThumbnails.zip");
        public const int ASYNC_LIMIT = 10;
        /// <summary>
        /// Integer overrides must be stored as DWORD values, because GetRegValueInt unboxes the raw
        /// registry value straight to int.
        /// </summary>
        public static readonly int TIMESPAN = GetRegValueInt("Environment", "FgcTimeSpanPermissible", true, 300);
        public static readonly int TIMEOUT = GetRegValueInt("Environment", "FgcTimeOut", true, 300);
        public const int FGCLOUD_UPLOADLIMIT_ADDRESS = 10;
        public const int FGCLOUD_UPLOADLIMIT_LAYOUT = 20;
        /// <summary>
        /// The folder fields below build on ones declared above them, and static readonly fields
        /// initialize in textual order, so moving a derived field above its base would make it read
        /// null. For example, FGWCOMMON_DOWNLOADS becomes FGWCOMMON + \Downloads\25.
        /// </summary>
        public static readonly string FGWCOMMON = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\" + "みんなの筆ぐるめ";
        public static readonly string FGWCOMMON_DOWNLOADS = FGWCOMMON + @"\Downloads\" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW.ToString();
        public static readonly string FGWCOMMON_SYSTEM = FGWCOMMON + @"\System\" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW.ToString();
        public static readonly string FGWCOMMON_SYSTEM_ICONS = FGWCOMMON + @"\System\" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW.ToString() + @"\FgwData\Icon";
        public static readonly string FGWCOMMON_SYSTEM_LAYOUTS = FGWCOMMON + @"\System\" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW.ToString() + @"\FgwData\SLayout";
        public static readonly string FGWCOMMON_DOWNLOADS_GROUPINFOLIST = FGWCOMMON_DOWNLOADS + @"\GroupInfoList";
        public static readonly string FGWCOMMON_DOWNLOADS_FILELIST = FGWCOMMON_DOWNLOADS + @"\FileList";
        /// <summary>
        /// The *_OLD paths sit under the application data folders rather than under Documents.
        /// </summary>
        public static readonly string FGWCOMMON_SYSTEM_GROUPLIST_OLD = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Fujisoft\Fgw\" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW.ToString();
        public static readonly string FGWUSER = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + "筆ぐるめ";
        public static readonly string FGWUSER_DOWNLOADS = FGWUSER + @"\Downloads\" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW.ToString();
        public static readonly string FGWUSER_FILELIST = FGWUSER_DOWNLOADS + @"\FileList";
        public static readonly string FGWUSER_RECORDLIST = FGWUSER_DOWNLOADS + @"\RecordList";
        public static readonly string FGWUSER_FILELIST_OLD = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Fujisoft\Fgw\" + FGCProductInfoUtilV2.PRODUCT_VERSION_FGW.ToString();
        public static readonly string FGCLOUD_RECORDFILE_EXT_SERVER = ISENCRYPTION == 1 ? ".zip" : ".json";
        public static readonly string FGCLOUD_RECORDFILE_EXT_LOCAL = ".json";
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_SERVER = ISENCRYPTION == 1 ? ".zip" : ".fgl";
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_LOCAL = ".fgl";
        public static readonly string FGW_AUTOCONTENTSUPDATE_REGVALUENAME = "EnableContentsAutoUpdate";
        public static readonly int FGC_COMMON_GET_TIME_RETRY_COUNT = GetRegValueInt("Environment", "FgcGetTimeRetryCount", true, 10);
        public static readonly int FGC_COMMON_GET_TIME_RETRY_INTERVAL = GetRegValueInt("Environment", "FgcGetTimeRetryInterval", true, 1000);

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <returns>Current Fgw version</returns>
        public static int GetVersion() {
            return FGCProductInfoUtilV2.PRODUCT_VERSION_FGW;
        }

        /// <summary>
        /// Gets the edition.
        /// </summary>
        /// <returns></returns>
        public static int GetEdition() {
            // The machine-wide value is preferred. Because -1 doubles as the default, the per-user
            // key is tried only when HKLM has no EditionCode or stores -1, and -1 is returned when
            // neither has a value.
            int edition = FGCProductInfoUtilV2.GetRegValueInt("Setup", "EditionCode", true, -1);
            if (edition == -1) {
                edition = FGCProductInfoUtilV2.GetRegValueInt("Setup", "EditionCode", false, -1);
            }
            return edition;
        }

        /// <summary>
        /// Gets the module version.
        /// </summary>
        /// <param name="nMejor">The n mejor.</param>
        /// <param name="nMinor">The n minor.</param>
        public static void GetModuleVersion(ref int nMejor, ref int nMinor) {
            // Path and ExeFileName are joined with no separator, so the stored Path must end with
            // a backslash for the file to be found. Missing values fall back to "", and then
            // File.Exists fails.
            var fgwMainModule = FGCProductInfoUtilV2.GetRegValueString("", "Path", true, "") + FGCProductInfoUtilV2.GetRegValueString("", "ExeFileName", true, "");
            if (!File.Exists(fgwMainModule)) {
                // Both outputs set to -1 signal that the executable was not found.
                nMejor = -1;
                nMinor = -1;
                return;
            }

            // nMejor receives the file major part, while nMinor receives the product build part.
            // For example, a file version 25.x with product version a.b.1234.0 yields 25 and 1234.
            var fvi = FileVersionInfo.GetVersionInfo(fgwMainModule);
            nMejor = fvi.FileMajorPart;
            nMinor = fvi.ProductBuildPart;
        }

        /// <summary>
        /// Gets the reg value int.
        /// </summary>
        /// <param name="strKeyName">Name of the string key.</param>
        /// <param name="strValueName">Name of the string value.</param>
        /// <param name="bHKLM">if set to <c>true</c> [b HKLM].</param>
        /// <param name="nDefault">The n default.</param>
        /// <returns>Integer type value of the registry</returns>
        public static int GetRegValueInt(string strKeyName, string strValueName, bool bHKLM, int nDefault) {
            string strRegPath = null;
            RegistryKey regHostKey = null;

            if (bHKLM == true) {
                if (Environment.Is64BitOperatingSystem == true) {
                    // On 64-bit Windows the Wow6432Node path is built explicitly. For example, key
                    // "Setup" becomes SOFTWARE\Wow6432Node\<vendor>\<product>\25.0\Setup.
                    strRegPath = REGKEY_FGW_HKLM_64 + "筆ぐるめ\\" + FGCProductInfoUtilV2.GetVersion().ToString() + ".0\\" + strKeyName;
                } else {
                    strRegPath = REGKEY_FGW_HKLM_32 + "筆ぐるめ\\" + FGCProductInfoUtilV2.GetVersion().ToString() + ".0\\" + strKeyName;
                }
                // The key is opened read-only, and a missing key comes back as null rather than
                // throwing.
                regHostKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegPath, false);
            } else {
                strRegPath = REGKEY_FGW_HKCU + "筆ぐるめ\\" + FGCProductInfoUtilV2.GetVersion().ToString() + ".0\\" + strKeyName;
                regHostKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegPath, false);
            }

            if (regHostKey == null) {
                return nDefault;
            }

            // An absent value returns nDefault after closing the key.
            if (regHostKey.GetValue(strValueName) == null) {
                regHostKey.Close();
                return nDefault;
            }

            // A REG_DWORD value unboxes to int; a value stored as a string or QWORD makes this
            // cast throw InvalidCastException.
            int nValue = (int)regHostKey.GetValue(strValueName);
            regHostKey.Close();

            return nValue;
        }

        /// <summary>
        /// Sets the reg value int.
        /// </summary>
        /// <param name="strKeyName">Name of the string key.</param>
        /// <param name="strValName">Name of the string val.</param>
        /// <param name="nValue">The n value.</param>
        public static void SetRegValueInt(string strKeyName, string strValName, int nValue) {
            string strRegPath = null;
            RegistryKey regHostKey = null;

            strRegPath = REGKEY_FGW_HKCU + "筆ぐるめ\\" + FGCProductInfoUtilV2.GetVersion().ToString() + ".0\\" + strKeyName;
            // CreateSubKey opens the key or creates the whole missing chain, so writes succeed on
            // a first run. Values always go to HKCU, so read them back with bHKLM set to false.
            regHostKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strRegPath);
            // Passing an int makes SetValue store a REG_DWORD, which matches the cast in
            // GetRegValueInt.
            regHostKey.SetValue(strValName, nValue);
            regHostKey.Close();

            return;
        }

        /// <summary>
        /// Gets the reg value string.
        /// </summary>
        /// <param name="strKeyName">Name of the string key.</param>
        /// <param name="strValueName">Name of the string value.</param>
        /// <param name="bHKLM">if set to <c>true</c> [b HKLM].</param>
        /// <param name="strDefault">The string default.</param>
        /// <returns>String type value of the registry</returns>
        public static string GetRegValueString(string strKeyName, string strValueName, bool bHKLM, string strDefault) {
            string strKey = null;
            RegistryKey key = null;

            if (bHKLM == true) {
                if (Environment.Is64BitOperatingSystem == true) {
                    strKey = REGKEY_FGW_HKLM_64 + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0\\" + strKeyName;
                } else {
                    strKey = REGKEY_FGW_HKLM_32 + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0\\" + strKeyName;
                }
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strKey, false);
            } else {
                strKey = REGKEY_FGW_HKCU + PRODUCT_NAME_FGW + "\\" + GetVersion().ToString() + ".0\\" + strKeyName;
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strKey, false);
            }

            if (key == null) {
                return strDefault;
            }

            // The string cast throws for non-string registry types. Both null and empty strings
            // fall back to strDefault below, so a value cannot be overridden with "".
            string strValue = (string)key.GetValue(strValueName);
            key.Close();

            if (strValue == null) {
                return strDefault;
            }

            if (strValue.Length == 0) {
                return strDefault;
            }
            return strValue;
        }

        /// <summary>
        /// Sets the reg value string.
        /// </summary>
        /// <param name="strKeyName">Name of the string key.</param>
        /// <param name="strValName">Name of the string val.</param>
        /// <param name="strValue">The string value.</param>
        public static void SetRegValueString(string strKeyName, string strValName, string strValue) {
            string strKey = null;
            RegistryKey key = null;
            // Builds the same path as the HKCU branch of GetRegValueString, using the constant
            // directly instead of GetVersion.
            strKey = REGKEY_FGW_HKCU + FGCProductInfoUtilV2.PRODUCT_NAME_FGW + "\\" + PRODUCT_VERSION_FGW.ToString() + ".0\\" + strKeyName;
            key = Registry.CurrentUser.CreateSubKey(strKey);
            key.SetValue(strValName, strValue);
            key.Close();
            return;
        }

        /// <summary>
        /// Gets the fgw special folder.
        /// </summary>
        /// <param name="strPath">The string path.</param>
        /// <returns>Path of Fgw special folder</returns>
        public static string GetFgwSpecialFolder(string strPath) {

            // Takes the token starting at the first %, with length LastIndexOf + 1. For
            // "%SYSTEM_ICONS%\A\B" that is start 0 and length 14, giving "%SYSTEM_ICONS%". Input
            // with no % makes IndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            string strPathParents = strPath.Substring(strPath.IndexOf("%"), strPath.LastIndexOf("%") + 1);
            string retPath = "";
            // Several tokens map to the same folder; all three download tokens give
            // FGWCOMMON_DOWNLOADS. An unknown token leaves retPath empty, so only the remainder is
            // returned.
            switch (strPathParents) {
                case "%SYSTEM_LAYOUTS%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_SYSTEM + "\\FgwData\\SLayout";
                    break;
                case "%USER_CLOUDLAYOUTS%":
                    retPath = FGCProductInfoUtilV2.FGWUSER + "\\ULayout";
                    break;
                case "%SYSTEM_CONTENTSTORE%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS + "\\Thumbnail";
                    break;
                case "%SYSTEM_DOWNLOADLAYOUTS%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS;
                    break;
                case "%SYSTEM_BACKGROUNDS%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_SYSTEM + "\\FgwData\\SBackgr";
                    break;
                case "%SYSTEM_DOWNLOADBACKGROUNDS%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS;
                    break;
                case "%SYSTEM_ILLUSTS%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_SYSTEM + "\\FgwData\\SIllust";
                    break;
                case "%SYSTEM_DOWNLOADILLUSTS%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_DOWNLOADS;
                    break;
                case "%SYSTEM_ICONS%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_SYSTEM + "\\FgwData\\Icon";
                    break;
                case "%USER_CLOUDADDRESSBOOKS%":
                    retPath = FGCProductInfoUtilV2.FGWUSER + "\\Database";
                    break;
                case "%SYSTEM_BASE%":
                    retPath = FGCProductInfoUtilV2.FGWCOMMON_SYSTEM + "\\FgwData";
                    break;
                default:
                    break;
            }
            // Everything after the first backslash is appended, with leading backslashes trimmed
            // so Path.Combine does not treat it as rooted. The example gives
            // FGWCOMMON_SYSTEM\FgwData\Icon\A\B. With no backslash, IndexOf gives -1, so the whole
            // input, token included, is appended.
            retPath = Path.Combine(retPath, strPath.Substring(strPath.IndexOf("\\") + 1).TrimStart('\\'));

            // The result is treated as a directory and created along with its parents, so callers
            // can write into it right away.
            if (!Directory.Exists(retPath)) {
                Directory.CreateDirectory(retPath);
            }

            return retPath;
        }

        /// <summary>
        /// Any exception from the native call, including a missing DLL or entry point, is swallowed
        /// and reported as false. False therefore means either not subscribed or that the check
        /// could not run.
        /// </summary>
        public static Boolean IsSubscription() {
            bool bRet = false;
            try {
                bRet = FGCProductInfoUtilV2.GoFgwIsSubscription();
            } catch (Exception) {
            }
            return bRet;
        }
    }
}
