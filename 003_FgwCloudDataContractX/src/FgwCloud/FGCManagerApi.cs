namespace FgwCloud
{
	/// <summary>
	/// API modes that FgcManagerX.FGCManager sets in FGCParamInfo.nApi. Program and FGCMain test
	/// the same nApi against FGCParamInfo.MODE_*, so every value here equals its MODE_ value.
	/// They are const ints, because FGCManager uses them as case labels on an int.
	/// </summary>
	public static class FGCManagerApi
	{
		public const int FGCMAPI_GET_AUTH = FGCParamInfo.MODE_AUTH;                         //認証
		public const int FGCMAPI_INIT = FGCParamInfo.MODE_INIT;                             //起動時初期化
		public const int FGCMAPI_INIT_WITH_ADDR = FGCParamInfo.MODE_ADDR_INIT;              //クラウド住所録初期化
		public const int FGCMAPI_ADDR_DOWNLOAD = FGCParamInfo.MODE_ADDR_DL;                 //住所録ダウンロード
		public const int FGCMAPI_ADDR_DOWNLOAD_ALL = FGCParamInfo.MODE_ADDRS_DL;            //住所録一括ダウンロード
		public const int FGCMAPI_ADDR_UPLOAD = FGCParamInfo.MODE_ADDR_UP;                   //住所録アップロード
		public const int FGCMAPI_ADDR_DELETE = FGCParamInfo.MODE_ADDR_DEL;                  //住所録削除
		public const int FGCMAPI_LYT_DOWNLOAD = FGCParamInfo.MODE_LYT_DL;                   //レイアウトダウンロード
		public const int FGCMAPI_LYT_UPLOAD = FGCParamInfo.MODE_LYT_UP;                     //レイアウトアップロード
		public const int FGCMAPI_LYT_DELETE = FGCParamInfo.MODE_LYT_DEL;                    //レイアウト削除
		public const int FGCMAPI_STORE_DOWNLOAD = FGCParamInfo.MODE_STORE_DL;               //ストアファイルダウンロード
		public const int FGCMAPI_PRINT_INFO_SEND = FGCParamInfo.MODE_PRINT;                 //印刷情報送信
		public const int FGCMAPI_CONTENTS_GROUP_OPEN = FGCParamInfo.MODE_GROUP_OPEN;        //コンテンツグループオープン
		public const int FGCMAPI_DLC_LIST_DOWNLOAD = FGCParamInfo.MODE_DLC_INIT;            //ダウンロードコンテンツのグループ更新
		public const int FGCMAPI_DLC_DOWNLOAD = FGCParamInfo.MODE_DLC_DL;                   //ダウンロードコンテンツのダウンロード
		public const int FGCMAPI_LOAD_V1API = FGCParamInfo.MODE_OLDAPI_V1;                  //v1.0コマンド
		public const int FGCMAPI_DECODE = FGCParamInfo.MODE_DECODE;                         //デコード
		public const int FGCMAPI_NONE = FGCParamInfo.MODE_NULL;                             //何もしない
		public const int FGCMAPI_CLEAR = FGCParamInfo.MODE_CLEAR;                           //キャッシュクリア
		public const int FGCMAPI_GET_SUBSCRIPTION_INFO = FGCParamInfo.MODE_SUBSCRIPTIONINFO;//サブスクリプション情報
		public const int FGCMAPI_ENCODE = FGCParamInfo.MODE_ENCODE;                         //エンコード
		public const int FGCMAPI_GET_REGIST_STATUS = FGCParamInfo.MODE_REGISTSTATUS;        //登録状態確認
		public const int FGCMAPI_ALL_CONTENTS_DOWNLOAD = FGCParamInfo.MODE_ALLDOWNLOAD;     //素材の一括ダウンロード
		public const int FGCMAPI_RESIDENT_START = FGCParamInfo.MODE_RESIDENT_START;         //常駐開始
		public const int FGCMAPI_RESIDENT_END = FGCParamInfo.MODE_RESIDENT_END;             //常駐終了
		public const int FGCMAPI_SUPPORTTOOL_START = FGCParamInfo.MODE_SUPPORTTOOL;         //サポートツール
		public const int FGCMAPI_UPDATE_CHECK = FGCParamInfo.MODE_UPDATE;                   //アップデート確認
		public const int FGCMAPI_CHK_INFO = FGCParamInfo.MODE_CHKINFO;                      //お知らせ確認
		public const int FGCMAPI_POPUPURL = FGCParamInfo.MODE_POPUPURL;                     //ポップアップ表示
		public const int FGCMAPI_POPUPURL_NOFORECHK = FGCParamInfo.MODE_POPUPURL_NOCHK;     //ポップアップ表示（チェックなし）
		public const int FGCMAPI_NETPRINT = FGCParamInfo.MODE_NETPRINT;                     //ネットプリント
		/// <summary>
		/// Valid switches that run nothing (the /THUMB variants). It has no MODE_ value, so it
		/// takes API_NOTHING, which no MODE_ value uses.
		/// </summary>
		public const int FGCMAPI_DUMMY = FGCParamInfo.API_NOTHING;
	}
}
