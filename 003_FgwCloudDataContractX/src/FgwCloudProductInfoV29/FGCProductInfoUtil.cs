/*
 * Holds the cloud settings for product version 29. Some are fixed limits, extensions, folder names
 * and switch names; others are registry-backed values, namely the server addresses, IV, API
 * version and time limits, which are read with version 29 once, when the class is first used.
 * Static fields initialise in the order they are written, so the decoded strings and the
 * ISENCRYPTION-dependent extensions are set before any member is returned. Unlike the class in
 * FgwCloudProductInfo, it has no location tokens, check lists or ReplaceLocationString, so it
 * cannot expand entries into paths.
 */
using System;
using FgwCloud;

namespace FgwCloudProductInfoV29
{
    /// <summary>
    /// A failure in any static initializer, such as a registry read that throws, surfaces as a
    /// TypeInitializationException, and every later access to this class fails the same way.
    /// </summary>
    public static class FGCProductInfoUtil
    {
        /// <summary>
        /// This is passed as the version argument to every registry read below. That argument is
        /// the only input that differs from the matching reads in the version-30 class, whose
        /// subkeys, value names and last arguments are identical. As a const it is compiled into
        /// calling assemblies.
        /// </summary>
        public const int PRODUCT_VERSION_FGW = 29;
        public const int ASYNC_LIMIT = 10;

        /// <summary>
        /// These are the same 10 and 20 as in the version-30 class, and both are consts copied into
        /// callers at build time.
        /// </summary>
        public const int FGCLOUD_UPLOADLIMIT_ADDRESS = 10;
        public const int FGCLOUD_UPLOADLIMIT_LAYOUT = 20;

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
        /// With ISENCRYPTION at 1 the server record name ends in ".zip" while the local one ends in
        /// ".json"; only at 0 would both use ".json".
        /// </summary>
        public static readonly string FGCLOUD_RECORDFILE_EXT_LOCAL = ".json";
        /// <summary>
        /// This is evaluated during type initialisation, so it depends on ISENCRYPTION being
        /// declared above it, as it is here. At 1 this gives ".zip", and at 0 it gives ".fgl".
        /// </summary>
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_SERVER = (ISENCRYPTION == 1) ? ".zip" : ".fgl";
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_LOCAL = ".fgl";


        public static readonly string FGW_AUTOCONTENTSUPDATE_REGVALUENAME = "EnableContentsAutoUpdate";


        /// <summary>
        /// "FgcGroup05" for addresses and "FgcGroup005" for layouts differ only by one zero.
        /// Besides PRODUCT_VERSION_FGW, this pair is the only plain constant that differs from the
        /// version-30 class, which uses "FgcGroup06" and "FgcGroup006".
        /// </summary>
        public static readonly string FGWUSER_ADDRESSFILE_DIRECTORYNAME = "FgcGroup05";
        public static readonly string FGWUSER_LAYOUTFILE_DIRECTORYNAME = "FgcGroup005";

        /// <summary>
        /// The four switches match the version-30 class exactly, so the two classes only stay
        /// consistent if both are edited together.
        /// </summary>
        public static readonly string FGWCLOUDCONVERTER_COMMAND_CMD = "/CMDV3";
        public static readonly string FGWCLOUDCONVERTER_COMMAND_CMDEXPT = "/CMDEXPTV3";
        public static readonly string FGWCLOUDCONVERTER_COMMAND_SYNC = "/SYNCV3";
        public static readonly string FGWCLOUDCONVERTER_COMMAND_J2F = "/JR2FV3";
    }
}
