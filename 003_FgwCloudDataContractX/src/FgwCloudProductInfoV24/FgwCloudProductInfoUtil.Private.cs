using System;
using System.Windows.Forms;
using FgwCloud;

namespace FgwCloudProductInfoV24
{
    /// <summary>
    /// プロダクトユーティリティ
    /// </summary>
    public static class FGCProductInfoUtil
    {
        /// <summary>
        /// 製品バージョン
        /// </summary>
        public const int PRODUCT_VERSION_FGW = 24;

        #region コンパイルオプション

        /// <summary>
        /// 暗号化オプション
        /// </summary>
        public static readonly int ISENCRYPTION =
#if DEBUG
            1;
#else   // RELEASE
            1;
#endif  // DEBUG

        /// <summary>
        /// デバッグオプション
        /// </summary>
        public static readonly int ISDEBUG =
#if DEBUG
            0;
#else   // RELEASE
            0;
#endif  // DEBUG

        #endregion // コンパイルオプション

        /// <summary>
        /// サーバーアドレス
        /// </summary>
        public static readonly string SERVERADDRESS =
            FGCStringUtil.Decode(
                FGCRegistryUtil.GetRegValueString("Environment", "FgcServerURL", PRODUCT_VERSION_FGW, true,
                    FGCRegistryUtil.GetRegValueString("Environment", "FgcServerURL", 30, true, "sMWRQdSUicbYWJ/5A1QpbO3ntglCaTvMnSFg2br5IT7mCSQDaUlxe761m/6c+Mnw")
                ), "X9JVfhLdlyVnL76X");

        public static readonly string SERVERADDRESS_NETPRINT =
            FGCStringUtil.Decode(
                FGCRegistryUtil.GetRegValueString("Environment", "FgcServerURL_NetPrint", PRODUCT_VERSION_FGW, true, "+Ph1jM0bebtbKduTACBgZQauGEuBhUJ7LgLN9GWqO40uiNHpIVsH+a7IJnam31MV")
                , "X9JVfhLdlyVnL76X");

        /// <summary>
        /// NOTE: クラウドに送るデータを暗号化する共通鍵
        /// </summary>
        public static readonly string KEY = FGCPInfo2Util.CreatePInfo2();

        /// <summary>
        /// NOTE: クラウド暗号化チェック用共通暗号化初期化ベクター
        /// </summary>
        public static readonly string IV = FGCStringUtil.Decode(FGCRegistryUtil.GetRegValueString("Environment", "FgcSubScriptionCheckCryptIv", PRODUCT_VERSION_FGW, true, "lRLM7E9MCRsNoEQfwiqlYagO4Z8XTV5tfLOpLTmDtjE="),
            "X9JVfhLdlyVnL76X");

        /// <summary>
        /// APIのバージョン
        /// </summary>
        public static readonly string APIVERSION = FGCRegistryUtil.GetRegValueString("Environment", "FgcApiVersion", PRODUCT_VERSION_FGW, true, "v2.0");

        /// <summary>
        /// 時間誤差にて許容する時間(単位：秒)
        /// </summary>
        public static readonly int TIMESPAN = FGCRegistryUtil.GetRegValueInt("Environment", "FgcTimeSpanPermissible", PRODUCT_VERSION_FGW, true, 300);

        /// <summary>
        /// HTTP通信におけるタイムアウトタイム(秒単位)
        /// </summary>
        public static readonly int TIMEOUT = FGCRegistryUtil.GetRegValueInt("Environment", "FgcTimeOut", PRODUCT_VERSION_FGW, true, 300);

        /// <summary>
        /// （ローカル→サーバ方向）1回に送信できるレコードの最大数
        /// </summary>
        public const int FGCLOUD_UPLOADLIMIT_ADDRESS = 10;

        /// <summary>
        /// （ローカル→サーバ方向）1回に送信できるLayoutファイルの最大数
        /// </summary>
        public const int FGCLOUD_UPLOADLIMIT_LAYOUT = 20;

        /// <summary>
        /// レコードファイルの拡張子(サーバ)
        /// </summary>
        public static readonly string FGCLOUD_RECORDFILE_EXT_SERVER = ISENCRYPTION == 1 ? ".zip" : ".json";

        /// <summary>
        /// レコードファイルの拡張子(クライアント)
        /// </summary>
        public static readonly string FGCLOUD_RECORDFILE_EXT_LOCAL = ".json";

        /// <summary>
        /// Layoutファイルの拡張子(サーバ)
        /// </summary>
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_SERVER = ISENCRYPTION == 1 ? ".zip" : ".fgl";

        /// <summary>
        /// Layoutファイルの拡張子(クライアント)
        /// </summary>
        public static readonly string FGCLOUD_LAYOUTFILE_EXT_LOCAL = ".fgl";

        /// <summary>
        /// コンテンツ自動同期の情報を保持するレジストリ値名
        /// </summary>
        public static readonly string FGW_AUTOCONTENTSUPDATE_REGVALUENAME = "EnableContentsAutoUpdate";

        /// <summary>
        /// 送受信するデータ（差分アドレスファイル）のディレクトリ名称
        /// </summary>
        public static readonly string FGWUSER_ADDRESSFILE_DIRECTORYNAME = "FgcGroup01";

        /// <summary>
        /// 送受信するデータ（共有Layoutファイル）のディレクトリ名称
        /// </summary>
        public static readonly string FGWUSER_LAYOUTFILE_DIRECTORYNAME = "FgcGroup001";

        /// <summary>
        /// クラウドコマンド-通常変換でのパラメータ
        /// </summary>
        public static readonly string FGWCLOUDCONVERTER_COMMAND_CMD = "/CMD";

        /// <summary>
        /// クラウドコマンド-例外変換でのパラメータ
        /// </summary>
        public static readonly string FGWCLOUDCONVERTER_COMMAND_CMDEXPT = "/CMDEXPT";

        /// <summary>
        /// クラウドコマンド-サンプルデータ保持フォルダ作成でのパラメータ
        /// </summary>
        public static readonly string FGWCLOUDCONVERTER_COMMAND_SYNC = "/SYNC";

        /// <summary>
        /// クラウドコマンド-変換でのパラメータ
        /// </summary>
        public static readonly string FGWCLOUDCONVERTER_COMMAND_J2F = "/JR2FV2";

        /// <summary>
        /// 非同期取得実行数上限
        /// </summary>
        public const int ASYNC_LIMIT = 10;
    }
}
