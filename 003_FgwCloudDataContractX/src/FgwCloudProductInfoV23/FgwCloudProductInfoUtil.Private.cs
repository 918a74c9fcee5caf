using FgwCloud;
using System.Windows.Forms;

namespace FgwCloudProductInfoV23
{
    /// <summary>
    /// プロダクトユーティリティ
    /// </summary>
    public static class FGCProductInfoUtil
    {
        /// <summary>
        /// 製品バージョン
        /// </summary>
        public const int PRODUCT_VERSION_FGW = 23;

        /// <summary>
        /// サーバーアドレス
        /// </summary>
        public static readonly string SERVERADDRESS =
            FGCStringUtil.Decode(
                FGCRegistryUtil.GetRegValueString("Environment", "FgcServerURL", PRODUCT_VERSION_FGW, true, 
                    FGCRegistryUtil.GetRegValueString("Environment", "FgcServerURL", 30, true, "sMWRQdSUicbYWJ/5A1QpbO3ntglCaTvMnSFg2br5IT7mCSQDaUlxe761m/6c+Mnw")
                ), "X9JVfhLdlyVnL76X");

        /// <summary>
        /// APIのバージョン
        ///   1.0
        /// </summary>
        public static readonly string APIVERSION = FGCRegistryUtil.GetRegValueString("Environment", "FgcApiVersion", PRODUCT_VERSION_FGW, true, "v1.0");

        /// <summary>
        /// 時間誤差にて許容する時間(単位：秒)
        /// </summary>
        public static readonly int TIMESPAN = FGCRegistryUtil.GetRegValueInt("Environment", "FgcTimeSpanPermissible", PRODUCT_VERSION_FGW, true, 300);

        // NOTE: サムネイルファイル名
        /// <summary>
        /// レイアウトテンプレート表示に使用するサムネイルファイルの圧縮ファイル名
        /// </summary>
        public static readonly string THUMBNAILZIP_FILENAME_LAYOUT = FGCRegistryUtil.GetRegValueString("Environment", "FgcThumbnailZipFileNameLayout", PRODUCT_VERSION_FGW, true, "Fgw23LayoutThumbnails.zip");

        /// <summary>
        /// 背景テンプレート表示に使用するサムネイルファイルの圧縮ファイル名
        /// </summary>
        public static readonly string THUMBNAILZIP_FILENAME_BACKGROUND = FGCRegistryUtil.GetRegValueString("Environment", "FgcThumbnailZipFileNameBackGround", PRODUCT_VERSION_FGW, true, "Fgw23BackGroundThumbnails.zip");

        /// <summary>
        /// イラストテンプレート表示に使用するサムネイルファイルの圧縮ファイル名
        /// </summary>
        public static readonly string THUMBNAILZIP_FILENAME_ILLUST = FGCRegistryUtil.GetRegValueString("Environment", "FgcThumbnailZipFileNameIllust", PRODUCT_VERSION_FGW, true, "Fgw23IllustThumbnails.zip");

        /// <summary>
        /// 機能ストア1表示に使用するサムネイルファイルの圧縮ファイル名
        /// </summary>
        public static readonly string THUMBNAILZIP_FILENAME_STORE1 = FGCRegistryUtil.GetRegValueString("Environment", "FgcThumbnailZipFileNameStore1", PRODUCT_VERSION_FGW, true, "Fgw23IllustThumbnails.zip");
    }
}
