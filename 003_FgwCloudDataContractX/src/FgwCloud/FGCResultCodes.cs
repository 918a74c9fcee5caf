namespace FgwCloud
{
	/// <summary>
	/// Return codes of the FGCMode*/FGCApi* methods in FGCProcess.AccountApiAndCache.cs; they become the exit code.
	/// </summary>
	public enum FGCProcessingReturnCode
	{
		eFGCRESERR_NONE = 0,                     //正常終了
		eFGCRESERR_USER_CANCEL = 1,              //ユーザーキャンセル
		eFGCRESERR_BAD_PARAMETER = 101,          //製品情報・パラメーター不正
		eFGCRESERR_HTTP_ACTIVITY = 102,          //通信・処理エラー
		eFGCRESERR_ALREADY_RUN = 103,            //呼び出し側の準備ができていない
		eFGCRESERR_HTTP_REQUEST = 106,           //オフライン
		/// <summary>
		/// Product version, edition or platform could not be read (support tool package send).
		/// Same code as the other product-information failures.
		/// </summary>
		eFGCPRODUCT_INFORMATION_FAILED = 101,
	}

	/// <summary>
	/// Results of the cloud address jobs in FGCProcess.CloudAddressBooks.cs.
	/// </summary>
	public enum FGCResultCode
	{
		COMMON_EXCEPTION_OCCURRED = 102,         //例外発生
		COMMON_UPLOADLIMIT_ADDRESSLIST = 107,    //住所録のアップロード上限
	}

	/// <summary>
	/// Results of the restore and layout jobs in FGCProcess.Restore.cs.
	/// </summary>
	public enum FGC_PROCESSRESULT
	{
		FGC_APP_CANCEL = 1,                      //ユーザーキャンセル
		FGC_APP_ERROR = 102,                     //処理エラー
		FGC_UPLOADLIMIT_EXCEEDED = 107,          //アップロード上限
		FGC_NOSELECTFILE = 108,                  //ファイル未選択
	}

	/// <summary>
	/// Modes of FGCProcess.AsyncDownloadFile; the numbers are the case labels of
	/// AsyncDownloadFileRun (4 = server records, 5 = server layouts).
	/// </summary>
	public enum FGC_ASYNCDOWNLOADMODE
	{
		FGC_ASYNCMODE_ADDRESSRESTORE = 4,
		FGC_ASYNCMODE_LAYOUTRESTORE = 5,
	}

	/// <summary>
	/// HTTP method argument of FGCHttpUtil.httpRequest.
	/// </summary>
	public enum HTTP_METHOD
	{
		eMETHOD_GET = 0,
		eMETHOD_POST = 1,
	}

	/// <summary>
	/// Form type argument of FGCHttpUtil.httpRequest. The low byte says what the body is;
	/// eFORMTYPE_NMK is a flag OR-ed onto it.
	/// </summary>
	public enum HTTP_AUTH_TYPE
	{
		eFORMTYPE_JSON = 0,                      //JSON本文（またはクエリのみ）
		eFORMTYPE_BINARY = 1,                    //バイナリファイル
		eFORMTYPE_FILELIST = 2,                  //ファイルリスト
		eFORMTYPE_NETPRINT = 3,                  //ネットプリント登録（JSON＋ファイル）
		/// <summary>
		/// The caller reads no JSON reply (status only): on an error status the reply text is
		/// returned in message.
		/// </summary>
		eFORMTYPE_NMK = 0x100,
	}

	/// <summary>
	/// Folder ids for FGCFgwDirectoryUtil.GetFgwSpecialFolder used by the cache clear.
	/// </summary>
	public enum ENUM_FGW_FOLDER
	{
		eFGW_FOLDER_COMMONDATA = FGCCommonProductInfo.FGWCOMMON_DOWNLOADS,
		eFGW_FOLDER_COMMONSDATA = FGCCommonProductInfo.FGWCOMMON_DOWNLOADS_GROUPINFOLIST,
		eFGW_FOLDER_TEMP = FGCCommonProductInfo.FGWUSER_DOWNLOADS,
	}

	/// <summary>
	/// Constants of the cloud jobs.
	/// </summary>
	public static class FGCConst
	{
		// GetFgwSpecialFolder の特殊フォルダID
		public const int FGC_SPECIALFOLDER_LAYOUT = FGCCommonProductInfo.FGWCOMMON_DOWNLOADS_GROUPINFOLIST;
		public const int FGC_SECIALFOLDER_THUMBNAIL = FGCCommonProductInfo.FGWCOMMON_SYSTEM_ICONS;
		public const int FGC_SPECIALFOLDER_ADDRESS = FGCCommonProductInfo.FGWUSER_FILELIST;
		public const int FGC_SPECIALFOLDER_ADDRESS_FILES = FGCCommonProductInfo.FGWUSER_RECORDLIST;

		/// <summary>
		/// Key of FGCStringUtil.Encode for the SubscriptionInfo registry value; the maintenance
		/// path (FGCModeSubscriptionOfMaintenance) decodes the value with the same key, the one
		/// the older FGCProcessV2 used there.
		/// </summary>
		public const string SUBSCRIPTIONINFO_ENCODEKEY = "YOUR_DECODE_KEY";
	}

	/// <summary>
	/// Status of the file lock calls (fglockfile / fgunlockfile) and the record sync.
	/// </summary>
	public static class FgwCloudControlCode
	{
		public const int FGCFGW_STATUS_SUCCESS = 0;
	}

	/// <summary>
	/// Names of the store and contents download jobs (FGCProcess.Modes.cs imports them with
	/// using static).
	/// </summary>
	public static class FGCStoreUtil
	{
		public enum FGCRESULT
		{
			RES_OK = 0,
			RES_FILE_ERR = 102,
			RES_OFFLINE = 106,
		}

		/// <summary>
		/// Group types; equal to FgcXmlAnalyzer.GROUPTYPE_*.
		/// </summary>
		public enum FGCGroupType
		{
			GROUPTYPE_DOWNLOAD = FgcXmlAnalyzer.GROUPTYPE_DOWNLOADCONTENTS,
		}

		/// <summary>
		/// subscriptionstatus of fggetsubscriptioninfo.
		/// </summary>
		public enum FGCSubscriptionStatus
		{
			SUBSCRIPTION_OK = 0,
		}

		public static class FGCFileListHandler
		{
			/// <summary>
			/// Thumbnail kinds; the group type whose file list holds the thumbnails.
			/// </summary>
			public enum THUM_TYPES
			{
				TYPE_STORE = FgcXmlAnalyzer.GROUPTYPE_STORE,
				TYPE_DOWNLOAD = FgcXmlAnalyzer.GROUPTYPE_DOWNLOADCONTENTS,
			}
		}
	}
}

namespace FgwCloudApi
{
	/// <summary>
	/// Result of the cloud API calls (FGCApi* methods return 0 on success).
	/// </summary>
	public static class FgwCloudApiResultType
	{
		public const int RESULTTYPE_SUCCESS = 0;
	}
}
