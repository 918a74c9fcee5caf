/*
 * Gathers the settings that the cloud features of product version 30 share. Some are fixed limits,
 * extensions, folder names and switch strings; others are registry-backed, such as the server
 * addresses, IV, API version, time limits, install path and edition, and these are read once when
 * the class is first used. Static fields initialise in the order they are written, so the decoded
 * strings, the ISENCRYPTION-dependent extensions and the executable version info each rely on the
 * fields they read being declared above them. Several string arrays name files and registry keys
 * through placeholder tokens, and ReplaceLocationString turns such an entry into a concrete path
 * using the location fields, choosing the registry base by OS bitness. If any initializer throws,
 * the runtime raises a TypeInitializationException, and every later use of the class fails the
 * same way for the rest of the process.
 */
using System;
using System.IO;
using FgwCloud;

namespace FgwCloudProductInfo
{
    /// <summary>
    /// First use of any member, including a call to ReplaceLocationString, runs every static
    /// initializer below beforehand, so even that call already reads the registry and checks the
    /// file system. An initializer that reads a static field declared further down sees null or 0,
    /// because that field has not been assigned yet.
    /// </summary>
    public static class FGCProductInfoUtil
    {
        /// <summary>
        /// This is passed as the version argument to every registry read here, and it is also
        /// turned into "30" for the application-data folder and "30.0" for both registry base
        /// names. As a const it is copied into any assembly that uses it at build time, so changing
        /// it also needs those callers rebuilt.
        /// </summary>
        public const int PRODUCT_VERSION_FGW = 30;
        public const int ASYNC_LIMIT = 10;

        /// <summary>
        /// The address and layout limits are separate consts, 10 and 20, and this class checks
        /// nothing against them, so any enforcement lives in the code that reads them.
        /// </summary>
        public const int FGCLOUD_UPLOADLIMIT_ADDRESS = 10;
        public const int FGCLOUD_UPLOADLIMIT_LAYOUT = 20;

        /// <summary>
        /// Expands the placeholder tokens used in the check lists below into real locations. Each
        /// token is replaced wherever it appears, text without tokens comes back unchanged, and a
        /// null argument throws NullReferenceException at the first Replace call. For example,
        /// "&lt;SYSTEM_LOCATION&gt;msvcp140.dll" on 64-bit Windows becomes the SysWOW64 folder path
        /// followed by msvcp140.dll.
        /// </summary>
        public static string ReplaceLocationString(string strSrcString)
        {
            // Strings are immutable, so each Replace below returns a new string and the caller's
            // argument is never altered.
            string strDstString = strSrcString;

            // Unlike the system and application-data locations, the install path read from the
            // registry value "Path" gets no separator added in this class. So
            // "<INSTALL_LOCATION>Fgw.exe" only forms a proper path if that value already ends in a
            // backslash, and if the field is an empty string the entry is left as the bare
            // relative name "Fgw.exe".
            strDstString = strDstString.Replace("<INSTALL_LOCATION>", FGC_INSTALL_LOCATION);
            // The application-data location already ends with a backslash, so list entries append
            // the file name directly. For example, "<APPLICATIONDATA_LOCATION>SAlbum.ginfo"
            // becomes "...\\Calderen\\Fgw\\30\\SAlbum.ginfo".
            strDstString = strDstString.Replace("<APPLICATIONDATA_LOCATION>", FGC_APPLICATIONDATA_LOCATION);
            // Every entry in the FgwCommon list and both SystemCommon lists starts with this
            // token, so all of them resolve into the one folder held in FGC_SYSTEM_LOCATION.
            strDstString = strDstString.Replace("<SYSTEM_LOCATION>", FGC_SYSTEM_LOCATION);

            // OSビット数により設定するレジストリキー名を変更する
            if (Environment.Is64BitOperatingSystem)
            {
                // Environment.Is64BitOperatingSystem asks about Windows, not about this process,
                // so a 32-bit process on 64-bit Windows also takes this branch and gets the
                // Wow6432Node base. For example, "<REGISTRY_BASE_NAME>Setup" then ends in
                // "\\30.0\\Setup" under SOFTWARE\\Wow6432Node.
                strDstString = strDstString.Replace("<REGISTRY_BASE_NAME>", FGC_REGISTRY_BASE_NAME_64);
            }
            else
            {
                // On 32-bit Windows the plain SOFTWARE base is used, so
                // "<REGISTRY_BASE_NAME>Update" becomes a path under SOFTWARE ending in
                // "30.0\\Update".
                strDstString = strDstString.Replace("<REGISTRY_BASE_NAME>", FGC_REGISTRY_BASE_NAME_32);
            }

            // The result is only as current as the location fields, which are fixed at type
            // initialisation, so a registry change made later is not seen until the process starts
            // again.
            return strDstString;
        }

        // デバッグ用共通設定情報 ------------------------------------------------------
        // 暗号化状態
        //  0: 非暗号化
        //  1: 暗号化
        public static readonly int ISENCRYPTION = 1;

        // デバッグモード
        //  0：本番
        //  その他：デバッグ
        public static readonly int ISDEBUG = 0;
        // ------------------------------------------------------------------------

        // 共通設定情報 ------------------------------------------------------
        // サーバーアドレス
        public static readonly string SERVERADDRESS = FGCStringUtil.Decode(
                                                            FGCRegistryUtil.GetRegValueString(
                                                                "Environment",
                                                                "FgcServerURL",
                                                                PRODUCT_VERSION_FGW,
                                                                true,
                                                                "sMWRQdSUicbYWJ/5A1QpbO3ntglCaTvMnSFg2br5IT7mCSQDaUlxe761m/6c+Mnw"
                                                            ),
                                                            "YOUR_DECODE_KEY"
                                                        );

        // ネットプリント向けサーバーアドレス
        public static readonly string SERVERADDRESS_NETPRINT = FGCStringUtil.Decode(
                                                                    FGCRegistryUtil.GetRegValueString(
                                                                        "Environment",
                                                                        "FgcServerURL_NetPrint",
                                                                        PRODUCT_VERSION_FGW,
                                                                        true,
                                                                        "+Ph1jM0bebtbKduTACBgZQauGEuBhUJ7LgLN9GWqO40uiNHpIVsH+a7IJnam31MV"
                                                                    ),
                                                                    "YOUR_DECODE_KEY"
                                                                );

        // 暗号鍵
        public static readonly string KEY = FGCPInfo2Util.CreatePInfo2();

        // 認証情報利用可否チェック時暗号化情報
        public static readonly string IV = FGCStringUtil.Decode(
                                                FGCRegistryUtil.GetRegValueString(
                                                    "Environment",
                                                    "FgcSubScriptionCheckCryptIv",
                                                    PRODUCT_VERSION_FGW,
                                                    true,
                                                    "lRLM7E9MCRsNoEQfwiqlYagO4Z8XTV5tfLOpLTmDtjE="
                                                ),
                                                "YOUR_DECODE_KEY"
                                            );

        // APIバージョン情報
        public static readonly string APIVERSION = FGCRegistryUtil.GetRegValueString("Environment",
                                                                                        "FgcApiVersion",
                                                                                        PRODUCT_VERSION_FGW,
                                                                                        true,
                                                                                        "v3.0");

        // 認可有効期限
        public static readonly int TIMESPAN = FGCRegistryUtil.GetRegValueInt(
                                                "Environment",
                                                "FgcTimeSpanPermissible",
                                                PRODUCT_VERSION_FGW,
                                                true,
                                                300
                                            );

        // タイムアウト時間
        public static readonly int TIMEOUT = FGCRegistryUtil.GetRegValueInt(
                                                "Environment",
                                                "FgcTimeOut",
                                                PRODUCT_VERSION_FGW,
                                                true,
                                                300
                                            );
        // ------------------------------------------------------------------------

        // ファイル名に付加する拡張子
        // サーバー ファイル名
        public static readonly string FGCLOUD_RECORDFILE_EXT_SERVER = (ISENCRYPTION == 1) ? ".zip" : ".json";
        /// <summary>
        /// The local record extension does not depend on ISENCRYPTION. With ISENCRYPTION at 1 a
        /// record is ".zip" on the server and ".json" locally, and only at 0 do both names share
        /// ".json".
        /// </summary>
        public static readonly string FGCLOUD_RECORDFILE_EXT_LOCAL = ".json";
        /// <summary>
        /// ISENCRYPTION is a static readonly field, not a const, so this condition is evaluated
        /// during type initialisation and relies on ISENCRYPTION being declared above it. If that
        /// field were moved below, this would read 0 here and pick ".fgl".
        /// </summary>
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_SERVER = (ISENCRYPTION == 1) ? ".zip" : ".fgl";
        /// <summary>
        /// As with records, the local layout extension stays ".fgl" whatever the encryption
        /// setting, so while ISENCRYPTION is 1 a server layout name ending in ".zip" and its local
        /// name differ in extension.
        /// </summary>
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_LOCAL = ".fgl";


        /// <summary>
        /// This holds only the name of a registry value, and this class does not read that value
        /// itself.
        /// </summary>
        public static readonly string FGW_AUTOCONTENTSUPDATE_REGVALUENAME = "EnableContentsAutoUpdate";


        /// <summary>
        /// The address and layout folder names differ only by one extra zero, "FgcGroup06" against
        /// "FgcGroup006", so mixing them up points data at the other folder. The version-29 class
        /// uses the "FgcGroup05" and "FgcGroup005" pair instead.
        /// </summary>
        public static readonly string FGWUSER_ADDRESSFILE_DIRECTORYNAME = "FgcGroup06";
        public static readonly string FGWUSER_LAYOUTFILE_DIRECTORYNAME = "FgcGroup006";

        /// <summary>
        /// These four switch strings, all ending in "V3", are identical in the version-29 class, so
        /// editing one set without the other leaves the two classes with different switches.
        /// </summary>
        public static readonly string FGWCLOUDCONVERTER_COMMAND_CMD = "/CMDV3";
        public static readonly string FGWCLOUDCONVERTER_COMMAND_CMDEXPT = "/CMDEXPTV3";
        public static readonly string FGWCLOUDCONVERTER_COMMAND_SYNC = "/SYNCV3";
        public static readonly string FGWCLOUDCONVERTER_COMMAND_J2F = "/JR2FV3";

        // 導入場所など
        public static readonly string FGC_INSTALL_LOCATION = FGCRegistryUtil.GetRegValueString("", "Path", PRODUCT_VERSION_FGW, true, "");
        /// <summary>
        /// SpecialFolder.SystemX86 is the 32-bit system folder, for example "C:\\Windows\\SysWOW64"
        /// on 64-bit Windows and "C:\\Windows\\System32" on 32-bit Windows. The appended backslash
        /// lets list entries attach the file name directly.
        /// </summary>
        public static readonly string FGC_SYSTEM_LOCATION = System.Environment.GetFolderPath(System.Environment.SpecialFolder.SystemX86) + "\\";
        /// <summary>
        /// For example, with version 30 this gives "C:\\ProgramData\\Calderen\\Fgw\\30\\" on a
        /// standard setup. The trailing backslash is added after Path.Combine, because Combine does
        /// not add one.
        /// </summary>
        public static readonly string FGC_APPLICATIONDATA_LOCATION = Path.Combine(
                                                                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                            "Calderen",
                                                                            "Fgw",
                                                                            PRODUCT_VERSION_FGW.ToString()) + "\\";
        /// <summary>
        /// Path.Combine only joins the strings and does not touch the registry. This gives
        /// "SOFTWARE\\Calderen\\筆ぐるめ\\30.0\\", with the version written as "30.0".
        /// </summary>
        public static readonly string FGC_REGISTRY_BASE_NAME_32 = Path.Combine(
                                                                    "SOFTWARE\\Calderen\\",
                                                                    "筆ぐるめ",
                                                                    PRODUCT_VERSION_FGW.ToString() + ".0\\");
        /// <summary>
        /// The 64-bit form inserts Wow6432Node after SOFTWARE and otherwise matches the 32-bit
        /// form, also ending in "30.0\\". Because the first part already ends with a backslash,
        /// Path.Combine adds no separator there, and the trailing backslash lets each registry list
        /// entry append its subkey, so "&lt;REGISTRY_BASE_NAME&gt;Environment" ends in
        /// "30.0\\Environment". ReplaceLocationString picks this base when the OS is 64-bit.
        /// </summary>
        public static readonly string FGC_REGISTRY_BASE_NAME_64 = Path.Combine(
                                                                    "SOFTWARE\\Wow6432Node\\Calderen\\",
                                                                    "筆ぐるめ",
                                                                    PRODUCT_VERSION_FGW.ToString() + ".0\\");
        /// <summary>
        /// This is read with "" as the last argument, as the install path is. When this field is
        /// empty, the version-info field below combines the install path with an empty name, which
        /// yields just the folder. File.Exists is false for a folder, so the version info becomes
        /// null.
        /// </summary>
        public static readonly string FGC_EXE_FILENAME = FGCRegistryUtil.GetRegValueString("", "ExeFileName", PRODUCT_VERSION_FGW, true, "");
        /// <summary>
        /// Reads the edition code from the Setup subkey rather than Environment, passing 0 as the
        /// last argument where TIMESPAN and TIMEOUT pass 300.
        /// </summary>
        public static readonly int FGC_PRODUCT_EDITION = FGCRegistryUtil.GetRegValueInt("Setup", "EditionCode", PRODUCT_VERSION_FGW, true, 0);
        /// <summary>
        /// The edition name comes from the same Setup subkey as the code above but is read
        /// separately, so this class does not check the two against each other.
        /// </summary>
        public static readonly string FGC_PRODUCT_EDITION_EXT = FGCRegistryUtil.GetRegValueString("Setup", "EditionName", PRODUCT_VERSION_FGW, true, "");
        /// <summary>
        /// This runs during type initialisation and needs the two fields above it, which must stay
        /// declared earlier. If the executable cannot be found, this field is null, so unrelated
        /// settings such as SERVERADDRESS stay usable.
        /// </summary>
        public static readonly System.Diagnostics.FileVersionInfo FGC_EXE_FILE_VERSION_INFO = File.Exists(Path.Combine(FGC_INSTALL_LOCATION, FGC_EXE_FILENAME)) ? System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(FGC_INSTALL_LOCATION, FGC_EXE_FILENAME)) : null;

        // バージョン取得レジストリの値を区切る文字列
        public static readonly string FGC_VALUE_SEPARATOR = ".";

        // チェック対象一覧
        public static readonly string[] FGC_VERIFICATION_TARGET = { "FgwMain", "FgwCommon", "FgwAppData", "FgwHklm", "FgwGinfo", "OsInfo" };

        // チェック対象ファイル一覧 ---------------------------------------------------
        // FgwMainブロック
        public static readonly string[] FGC_TARGET_FILE_FGWMAIN =
        {
            "<INSTALL_LOCATION>AddrData.db",
            "<INSTALL_LOCATION>AddressBookConverter.exe",
            "<INSTALL_LOCATION>ArStamp.dll",
            "<INSTALL_LOCATION>BJDM32.dll",
            "<INSTALL_LOCATION>BJEPMAN.dll",
            "<INSTALL_LOCATION>BJPRPZ.dll",
            "<INSTALL_LOCATION>DVMap.ini",
            "<INSTALL_LOCATION>DocumentFormat.OpenXml.dll",
            "<INSTALL_LOCATION>EPPIM2.DLL",
            "<INSTALL_LOCATION>EpJpegUtil31.dll",
            "<INSTALL_LOCATION>EpTiffUtil31.dll",
            "<INSTALL_LOCATION>Exif.dll",
            "<INSTALL_LOCATION>FFFPXDIB.dll",
            "<INSTALL_LOCATION>FFFPXIMG.dll",
            "<INSTALL_LOCATION>FFFpxDll.dll",
            "<INSTALL_LOCATION>FFJpgDll.dll",
            "<INSTALL_LOCATION>FFRapDib.dll",
            "<INSTALL_LOCATION>FFRapImg.dll",
            "<INSTALL_LOCATION>FGFileConv.dll",
            "<INSTALL_LOCATION>FGMove.exe",
            "<INSTALL_LOCATION>FGMoveCollect.exe",
            "<INSTALL_LOCATION>FGPRINK.FGP",
            "<INSTALL_LOCATION>FGPaint.exe",
            "<INSTALL_LOCATION>FGPhoto.exe",
            "<INSTALL_LOCATION>FGPhoto100Res.dll",
            "<INSTALL_LOCATION>FGPhoto125Res.dll",
            "<INSTALL_LOCATION>FGPhoto150Res.dll",
            "<INSTALL_LOCATION>FGPhoto2.exe",
            "<INSTALL_LOCATION>FGPhoto200Res.dll",
            "<INSTALL_LOCATION>FGPhoto250Res.dll",
            "<INSTALL_LOCATION>FGWINK100Res.dll",
            "<INSTALL_LOCATION>FGWINK125Res.dll",
            "<INSTALL_LOCATION>FGWINK150Res.dll",
            "<INSTALL_LOCATION>FGWINK200Res.dll",
            "<INSTALL_LOCATION>FGWINK250Res.dll",
            "<INSTALL_LOCATION>FGWINKU.dll",
            "<INSTALL_LOCATION>FGWrapper.dll",
            "<INSTALL_LOCATION>FGurume.chm",
            "<INSTALL_LOCATION>FGurume.exe",
            "<INSTALL_LOCATION>FgExtKanji.exe",
            "<INSTALL_LOCATION>FgPrink100Res.dll",
            "<INSTALL_LOCATION>FgPrink125Res.dll",
            "<INSTALL_LOCATION>FgPrink150Res.dll",
            "<INSTALL_LOCATION>FgPrink200Res.dll",
            "<INSTALL_LOCATION>FgPrink250Res.dll",
            "<INSTALL_LOCATION>FgPrinkU.dll",
            "<INSTALL_LOCATION>Fgw.chm",
            "<INSTALL_LOCATION>Fgw.exe",
            "<INSTALL_LOCATION>Fgw100Res.dll",
            "<INSTALL_LOCATION>Fgw125Res.dll",
            "<INSTALL_LOCATION>Fgw150Res.dll",
            "<INSTALL_LOCATION>Fgw200Res.dll",
            "<INSTALL_LOCATION>Fgw250Res.dll",
            "<INSTALL_LOCATION>FgwAddrSysInfoChecker.exe",
            "<INSTALL_LOCATION>FgwAddressCvtA.FGI",
            "<INSTALL_LOCATION>FgwAddressCvtB.FGI",
            "<INSTALL_LOCATION>FgwAddressCvtC.FGI",
            "<INSTALL_LOCATION>FgwBsyck.dll",
            "<INSTALL_LOCATION>FgwCalc.dll",
            "<INSTALL_LOCATION>FgwCipher.dll",
            "<INSTALL_LOCATION>FgwCloud.exe",
            "<INSTALL_LOCATION>FgwCloudConverter.exe",
            "<INSTALL_LOCATION>FgwCmnLib.dll",
            "<INSTALL_LOCATION>FgwCntSelect.exe",
            "<INSTALL_LOCATION>FgwCntSelect100Res.dll",
            "<INSTALL_LOCATION>FgwCntSelect125Res.dll",
            "<INSTALL_LOCATION>FgwCntSelect150Res.dll",
            "<INSTALL_LOCATION>FgwCntSelect200Res.dll",
            "<INSTALL_LOCATION>FgwCntSelect250Res.dll",
            "<INSTALL_LOCATION>FgwCryptoWrapper.dll",
            "<INSTALL_LOCATION>FgwDB.dll",
            "<INSTALL_LOCATION>FgwDBOld.dll",
            "<INSTALL_LOCATION>FgwDBX.dll",
            "<INSTALL_LOCATION>FgwDBXOld.dll",
            "<INSTALL_LOCATION>FgwDB_10.dll",
            "<INSTALL_LOCATION>FgwDefaultReg.exe",
            "<INSTALL_LOCATION>FgwDraw.dll",
            "<INSTALL_LOCATION>FgwEditLayoutInfo.dll",
            "<INSTALL_LOCATION>FgwEdtck.dll",
            "<INSTALL_LOCATION>FgwEpsonPic.dll",
            "<INSTALL_LOCATION>FgwExDDI.dll",
            "<INSTALL_LOCATION>FgwExport.exe",
            "<INSTALL_LOCATION>FgwExptD.dll",
            "<INSTALL_LOCATION>FgwExptD2.dll",
            "<INSTALL_LOCATION>FgwFglInfoUtil.dll",
            "<INSTALL_LOCATION>FgwFileWrap.dll",
            "<INSTALL_LOCATION>FgwGzt.dll",
            "<INSTALL_LOCATION>FgwIDCsv.dll",
            "<INSTALL_LOCATION>FgwIDCxml.dll",
            "<INSTALL_LOCATION>FgwIDJad.dll",
            "<INSTALL_LOCATION>FgwIDKeitaiNX.dll",
            "<INSTALL_LOCATION>FgwIDO01.dll",
            "<INSTALL_LOCATION>FgwIDO02.dll",
            "<INSTALL_LOCATION>FgwIDO03.dll",
            "<INSTALL_LOCATION>FgwIDO04.dll",
            "<INSTALL_LOCATION>FgwIDO05.dll",
            "<INSTALL_LOCATION>FgwIDO06.dll",
            "<INSTALL_LOCATION>FgwIDO07.dll",
            "<INSTALL_LOCATION>FgwIDO08.dll",
            "<INSTALL_LOCATION>FgwIDXlsx.dll",
            "<INSTALL_LOCATION>FgwIL000.dll",
            "<INSTALL_LOCATION>FgwIL001.dll",
            "<INSTALL_LOCATION>FgwImgLyt.exe",
            "<INSTALL_LOCATION>FgwImport.exe",
            "<INSTALL_LOCATION>FgwImptD2Ex.dll",
            "<INSTALL_LOCATION>FgwImptDEx.dll",
            "<INSTALL_LOCATION>FgwImptImage.dll",
            "<INSTALL_LOCATION>FgwImptL.dll",
            "<INSTALL_LOCATION>FgwImptSub.dll",
            "<INSTALL_LOCATION>FgwInfoIO.dll",
            "<INSTALL_LOCATION>FgwInfoMgr.dll",
            "<INSTALL_LOCATION>FgwLanMan.dll",
            "<INSTALL_LOCATION>FgwLayoutConverter.exe",
            "<INSTALL_LOCATION>FgwLayt.dll",
            "<INSTALL_LOCATION>FgwListPrint.dll",
            "<INSTALL_LOCATION>FgwMail.dll",
            "<INSTALL_LOCATION>FgwMap.dll",
            "<INSTALL_LOCATION>FgwOldDataCollect.exe",
            "<INSTALL_LOCATION>FgwOldDataCollect125Res.dll",
            "<INSTALL_LOCATION>FgwOldDataCollect150Res.dll",
            "<INSTALL_LOCATION>FgwOldDataCollect200Res.dll",
            "<INSTALL_LOCATION>FgwOldDataCollect250Res.dll",
            "<INSTALL_LOCATION>FgwOldFile.dll",
            "<INSTALL_LOCATION>FgwOldUserGroupSelect.exe",
            "<INSTALL_LOCATION>FgwPaperMake.exe",
            "<INSTALL_LOCATION>FgwPhotoSelect.exe",
            "<INSTALL_LOCATION>FgwPhotoSelect100Res.dll",
            "<INSTALL_LOCATION>FgwPhotoSelect125Res.dll",
            "<INSTALL_LOCATION>FgwPhotoSelect150Res.dll",
            "<INSTALL_LOCATION>FgwPhotoSelect200Res.dll",
            "<INSTALL_LOCATION>FgwPhotoSelect250Res.dll",
            "<INSTALL_LOCATION>FgwSQLiteWrapper.dll",
            "<INSTALL_LOCATION>FgwShExtWin32.dll",
            "<INSTALL_LOCATION>FgwShExtx64.dll",
            "<INSTALL_LOCATION>PelviTo.exe",
            "<INSTALL_LOCATION>FgwStart.dll",
            "<INSTALL_LOCATION>FgwStart.exe",
            "<INSTALL_LOCATION>FgwStart.xml",
            "<INSTALL_LOCATION>FgwStart125.dll",
            "<INSTALL_LOCATION>FgwStart150.dll",
            "<INSTALL_LOCATION>FgwStart200.dll",
            "<INSTALL_LOCATION>FgwStart250.dll",
            "<INSTALL_LOCATION>FgwTelCvt.dll",
            "<INSTALL_LOCATION>FgwTwainStub.exe",
            "<INSTALL_LOCATION>FgwUniEdit.dll",
            "<INSTALL_LOCATION>FgwUniEditMulti.dll",
            "<INSTALL_LOCATION>FgwUserRegister.dll",
            "<INSTALL_LOCATION>FgwZipCnvEng.dll",
            "<INSTALL_LOCATION>FgwZipCtrl.exe",
            "<INSTALL_LOCATION>FgwZipCvt.dll",
            "<INSTALL_LOCATION>Fgwrm.exe",
            "<INSTALL_LOCATION>Gaiji.dic",
            "<INSTALL_LOCATION>InstInfoDel.exe",
            "<INSTALL_LOCATION>Ionic.Zip.dll",
            "<INSTALL_LOCATION>Lfbmpu.dll",
            "<INSTALL_LOCATION>Lfcmpu.dll",
            "<INSTALL_LOCATION>Lffaxu.dll",
            "<INSTALL_LOCATION>Lfgifu.dll",
            "<INSTALL_LOCATION>Lfj2ku.dll",
            "<INSTALL_LOCATION>Lfpcdu.dll",
            "<INSTALL_LOCATION>Lfpngu.dll",
            "<INSTALL_LOCATION>Lftifu.dll",
            "<INSTALL_LOCATION>Lfwmfu.dll",
            "<INSTALL_LOCATION>LicenseFgw.rtf",
            "<INSTALL_LOCATION>Ltclru.dll",
            "<INSTALL_LOCATION>Ltdisu.dll",
            "<INSTALL_LOCATION>Ltfilu.dll",
            "<INSTALL_LOCATION>Ltfpxu.dll",
            "<INSTALL_LOCATION>Ltimgclru.dll",
            "<INSTALL_LOCATION>Ltimgcoru.dll",
            "<INSTALL_LOCATION>Ltimgefxu.dll",
            "<INSTALL_LOCATION>Ltimgutlu.dll",
            "<INSTALL_LOCATION>Ltkdku.dll",
            "<INSTALL_LOCATION>Ltkrnu.dll",
            "<INSTALL_LOCATION>Lttwnu.dll",
            "<INSTALL_LOCATION>Lvkrnu.dll",
            "<INSTALL_LOCATION>MLTHJNDB.DAT",
            "<INSTALL_LOCATION>MLTHJNDB.DIC",
            "<INSTALL_LOCATION>MULTIDB.DIC",
            "<INSTALL_LOCATION>MappleKick.exe",
            "<INSTALL_LOCATION>PCDLIB32.DLL",
            "<INSTALL_LOCATION>PICSDK3.DLL",
            "<INSTALL_LOCATION>PNMDB32.DLL",
            "<INSTALL_LOCATION>Pmconv.dic",
            "<INSTALL_LOCATION>PrinkTRD.dll",
            "<INSTALL_LOCATION>QRDecoder.dll",
            "<INSTALL_LOCATION>QREncoder.dll",
            "<INSTALL_LOCATION>ResourceManager.dll",
            "<INSTALL_LOCATION>StmpSmpl.txt",
            "<INSTALL_LOCATION>TDB3.dll",
            "<INSTALL_LOCATION>Teldb.dll",
            "<INSTALL_LOCATION>TssZip.dic",
            "<INSTALL_LOCATION>TssZip.dll",
            "<INSTALL_LOCATION>UpdateInfo.exe",
            "<INSTALL_LOCATION>haarcascade_frontalface_alt.xml",
            "<INSTALL_LOCATION>haarcascade_frontalface_alt2.xml",
            "<INSTALL_LOCATION>haarcascade_frontalface_default.xml",
            "<INSTALL_LOCATION>import\\ERRDLG.dll",
            "<INSTALL_LOCATION>import\\Etccom.dll",
            "<INSTALL_LOCATION>import\\ExcelFld.FMT",
            "<INSTALL_LOCATION>import\\ICSV0001.DLL",
            "<INSTALL_LOCATION>import\\ID_CHK.DAT",
            "<INSTALL_LOCATION>import\\ID_FLD.DAT",
            "<INSTALL_LOCATION>import\\IFUDOH05.dll",
            "<INSTALL_LOCATION>import\\IOUTEX04.FLD",
            "<INSTALL_LOCATION>import\\IOUTEX04.dll",
            "<INSTALL_LOCATION>import\\IOUTLK00.FLD",
            "<INSTALL_LOCATION>import\\IOUTLK00.dll",
            "<INSTALL_LOCATION>import\\IOUTLK01.FLD",
            "<INSTALL_LOCATION>import\\IOUTLKPS.exe",
            "<INSTALL_LOCATION>import\\IPDATAID.DAT",
            "<INSTALL_LOCATION>import\\IPUTIL.dll",
            "<INSTALL_LOCATION>import\\IRKHGK00.FLD",
            "<INSTALL_LOCATION>import\\Icomxl01.dll",
            "<INSTALL_LOCATION>import\\M_FLD.ADM",
            "<INSTALL_LOCATION>import\\Txtf.dll",
            "<INSTALL_LOCATION>import\\Wj.dll",
            "<INSTALL_LOCATION>import\\Wjintf.dll",
            "<INSTALL_LOCATION>import\\Xls_32.dll",
            "<INSTALL_LOCATION>import\\Xlsintf.dll",
            "<INSTALL_LOCATION>import\\Xlstr.dll",
            "<INSTALL_LOCATION>import\\appCnv.dll",
            "<INSTALL_LOCATION>import\\base.fld",
            "<INSTALL_LOCATION>import\\fgwCsv.FMT",
            "<INSTALL_LOCATION>import\\fgwCsv4Xls.FMT",
            "<INSTALL_LOCATION>import\\iDBVB.dll",
            "<INSTALL_LOCATION>import\\iDb.dll",
            "<INSTALL_LOCATION>import\\iFudOh05.fld",
            "<INSTALL_LOCATION>import\\iGlm09.fld",
            "<INSTALL_LOCATION>import\\iHagSt01.dll",
            "<INSTALL_LOCATION>import\\iHagSt01.fld",
            "<INSTALL_LOCATION>import\\iPADRTR.dll",
            "<INSTALL_LOCATION>import\\iRKHGK00.dll",
            "<INSTALL_LOCATION>import\\impMain.dll",
            "<INSTALL_LOCATION>import\\ip_adr.dat",
            "<INSTALL_LOCATION>import\\ip_ybn.dat",
            "<INSTALL_LOCATION>import\\ipcom.dll",
            "<INSTALL_LOCATION>import\\iport.mnu",
            "<INSTALL_LOCATION>import\\rireki.dll",
            "<INSTALL_LOCATION>import\\wk4.dll",
            "<INSTALL_LOCATION>lffpxu.dll",
            "<INSTALL_LOCATION>lfmngu.dll",
            "<INSTALL_LOCATION>ltfil14N.DLL",
            "<INSTALL_LOCATION>ltkrn14N.dll",
            "<INSTALL_LOCATION>opccli32.dll",
            "<INSTALL_LOCATION>opencv_world341.dll",
            "<INSTALL_LOCATION>pmconv32.dll",
            "<INSTALL_LOCATION>pmltdb32.dll",
            "<INSTALL_LOCATION>seimei.dic",
            "<INSTALL_LOCATION>sqlite3.dll",
            "<INSTALL_LOCATION>zlib1.dll",
        };

        // FgwAppDataブロック
        public static readonly string[] FGC_TARGET_FILE_APPLICATIONDATA =
        {
            "<APPLICATIONDATA_LOCATION>SAddres.ginfo",
            "<APPLICATIONDATA_LOCATION>SAlbum.ginfo",
            "<APPLICATIONDATA_LOCATION>SBackgr.ginfo",
            "<APPLICATIONDATA_LOCATION>SExampl.ginfo",
            "<APPLICATIONDATA_LOCATION>SExampl2.ginfo",
            "<APPLICATIONDATA_LOCATION>SIllust.ginfo",
            "<APPLICATIONDATA_LOCATION>SLayout.ginfo",
            "<APPLICATIONDATA_LOCATION>UAddres.ginfo",
            "<APPLICATIONDATA_LOCATION>UAlbum.ginfo",
            "<APPLICATIONDATA_LOCATION>UBackgr.ginfo",
            "<APPLICATIONDATA_LOCATION>UIllust.ginfo",
            "<APPLICATIONDATA_LOCATION>ULayout.ginfo",
        };

        // FgwCommonブロック
        public static readonly string[] FGC_TARGET_FILE_FGWCOMMON =
        {
            "<SYSTEM_LOCATION>FSAngoCOM.dll"
        };

        // SystemCommonブロック
        public static readonly string[] FGC_TARGET_FILE_SYSTEMCOMMON =
        {
            "<SYSTEM_LOCATION>mfc140u.dll",
            "<SYSTEM_LOCATION>msvcp140.dll",
            "<SYSTEM_LOCATION>vcruntime140.dll",
            "<SYSTEM_LOCATION>VSFlex8.ocx",
            "<SYSTEM_LOCATION>VSFlex8D.ocx",
            "<SYSTEM_LOCATION>VSFlex8L.ocx",
            "<SYSTEM_LOCATION>VSFlex8N.ocx",
            "<SYSTEM_LOCATION>VSFlex8U.ocx",
            "<SYSTEM_LOCATION>VSPpg8.dll",
            "<SYSTEM_LOCATION>VSStr8.ocx"
        };

        // SystemCommonブロック Win7専用
        public static readonly string[] FGC_TARGET_FILE_SYSTEMCOMMON_WIN7 =
        {
            "<SYSTEM_LOCATION>api-ms-win-core-file-l1-2-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-core-file-l2-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-core-localization-l1-2-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-core-processthreads-l1-1-1.dll",
            "<SYSTEM_LOCATION>api-ms-win-core-synch-l1-2-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-core-timezone-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-convert-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-environment-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-filesystem-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-heap-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-locale-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-math-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-multibyte-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-runtime-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-stdio-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-string-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-time-l1-1-0.dll",
            "<SYSTEM_LOCATION>api-ms-win-crt-utility-l1-1-0.dll",
            "<SYSTEM_LOCATION>mfc140u.dll",
            "<SYSTEM_LOCATION>msvcp140.dll",
            "<SYSTEM_LOCATION>ucrtbase.dll",
            "<SYSTEM_LOCATION>vcruntime140.dll",
            "<SYSTEM_LOCATION>VSFlex8.ocx",
            "<SYSTEM_LOCATION>VSFlex8D.ocx",
            "<SYSTEM_LOCATION>VSFlex8L.ocx",
            "<SYSTEM_LOCATION>VSFlex8N.ocx",
            "<SYSTEM_LOCATION>VSFlex8U.ocx",
            "<SYSTEM_LOCATION>VSPpg8.dll",
            "<SYSTEM_LOCATION>VSStr8.ocx"
        };
        // ------------------------------------------------------------------------

        // チェック対象レジストリ一覧 ---------------------------------------------------
        // FgwHklmKeyブロック
        public static readonly string[] FGC_TARGET_REGISTRY_FGWHKLMKEY =
        {
            "<REGISTRY_BASE_NAME>",
            "<REGISTRY_BASE_NAME>CalendarInfo",
            "<REGISTRY_BASE_NAME>Environment",
            "<REGISTRY_BASE_NAME>Renkei_File",
            "<REGISTRY_BASE_NAME>Setup",
            "<REGISTRY_BASE_NAME>TelInsideDic",
            "<REGISTRY_BASE_NAME>Update",
            "<REGISTRY_BASE_NAME>UserInfo"
        };
        // ------------------------------------------------------------------------
    }
}
