/*
 * Holds the parameters for one run. It defines the MODE_ values that nApi is compared with, the
 * API_ kind codes, and a mutable record of tokens, paths, credentials, subscription data, and
 * nested registration and lock values. The constructor and clear() bring the record to nearly the
 * same defaults, but they differ in a few fields. Some properties are touched by neither, so they
 * keep whatever a caller last set.
 */
using System;
using System.Collections.Generic;

namespace FgwCloud
{
	/// <summary>
	/// The constructor allocates the nested status and lock objects, while clear() only resets the
	/// ones already present, so references held elsewhere stay valid.
	/// </summary>
	public class FGCParamInfo
	{

		//処理モード
		public const int MODE_ERROR = -1;               //処理モード：不正
		public const int MODE_AUTH = 0;                 //処理モード：認証
		public const int MODE_INIT = 1;                 //処理モード：初期化（互換）
		public const int MODE_ADDR_INIT = 2;            //処理モード：住所管理初期化
		public const int MODE_ADDR_DL = 3;              //処理モード：「住所管理」ダウンロード
		public const int MODE_ADDRS_DL = 4;             //処理モード：複数「住所管理」ダウンロード
		public const int MODE_ADDR_UP = 5;              //処理モード：「住所管理」アップロード
		public const int MODE_ADDR_DEL = 6;             //処理モード：「住所管理」削除
		public const int MODE_LYT_DL = 7;               //処理モード：「レイアウト」ダウンロード
		public const int MODE_LYT_UP = 8;               //処理モード：「レイアウト」アップロード
		public const int MODE_LYT_DEL = 9;              //処理モード：「レイアウト」削除
		public const int MODE_STORE_DL = 10;            //処理モード：出力キューへのダウンロード
		public const int MODE_PRINT = 11;               //処理モード：「住所管理」印刷済み
		public const int MODE_GROUP_OPEN = 12;          //処理モード：グループを開く
		public const int MODE_DLC_INIT = 13;            //処理モード：V2用地図初期化
		public const int MODE_DLC_DL = 14;              //処理モード：ディレクトリ単位のダウンロード
		public const int MODE_OLDAPI_V1 = 15;           //処理モード：v1用パラメーター→v3用に変換して実行
		/// <summary>
		/// DECODE, NULL, CLEAR and ENCODE are the modes FGCMain.Run lets through without any
		/// network or server check.
		/// </summary>
		public const int MODE_DECODE = 16;              //処理モード：起動パラメーター解析
		public const int MODE_NULL = 17;                //処理モード：実行不可
		public const int MODE_CLEAR = 18;               //処理モード：解除処理
		/// <summary>
		/// NETPRINT is 50, outside the contiguous 0 to 29 run the other modes fill, and it is
		/// listed before SUBSCRIPTIONINFO even though its value is higher.
		/// </summary>
		public const int MODE_NETPRINT = 50;            //処理モード：ネットプリントでの印刷
		/// <summary>
		/// In FGCMain this is the only mode that can still proceed when the server check fails, and
		/// only if FGCFgwModuleUtil.IsSubscription() is true.
		/// </summary>
		public const int MODE_SUBSCRIPTIONINFO = 19;	//処理モード：サブスクリプション情報
		public const int MODE_ENCODE = 20;				//処理モード：起動パラメータ生成
		public const int MODE_REGISTSTATUS = 21;		//処理モード：ユーザ/製品の登録状態確認
		public const int MODE_ALLDOWNLOAD = 22;			//処理モード：一括ダウンロード
		/// <summary>
		/// Program.Main enters its resident loop only for RESIDENT_START, and RunResident treats
		/// RESIDENT_END as the command that ends that loop.
		/// </summary>
		public const int MODE_RESIDENT_START = 23;			//処理モード：常駐モード開始
		public const int MODE_RESIDENT_END = 24;		//処理モード：常駐モード終了
		public const int MODE_SUPPORTTOOL = 25;			//処理モード：予約投稿ツール起動
        public const int MODE_UPDATE = 26;			//処理モード：アップデート可能情報取得
        public const int MODE_CHKINFO = 27;         //処理モード：重要なお知らせ情報取得
        public const int MODE_POPUPURL = 28;        //処理モード：ポップアップURL表示原理価
        public const int MODE_POPUPURL_NOCHK = 29;  //処理モード：ポップアップURL表示原理価(次回から表示するのチェックボックスなし
        //API種別
        public const int API_ERROR = -1;                     //API種別：不正
		public const int API_AUTH = 0;                       //API種別：認証
		public const int API_UPLOAD_FILE_ADDRESS = 100;      //API種別：ファイルアップロード（住所管理）
		public const int API_UPLOAD_FILE_FILELIST_ADDRESS = 200;      //API種別：ファイルアップロード（ファイルリスト用ファイル・アドレス名簿）
		public const int API_UPLOAD_FILE_FILELIST_LAYOUT = 201;      //API種別：ファイルアップロード（ファイルリスト用ファイル・レイアウト）
		public const int API_UPLOAD_FILE_FILELIST_BACKGROUND = 202;      //API種別：ファイルアップロード（ファイルリスト用ファイル・ビジネス背景）
		public const int API_UPLOAD_FILE_FILELIST_ILLUST = 203;      //API種別：ファイルアップロード（ファイルリスト用ファイル・ビジネスイラスト）
		public const int API_DOWNLOAD_FILE_ADDRESS = 300;    //API種別：ファイルダウンロード（住所管理）
		public const int API_DOWNLOAD_FILE_LAYOUT = 301;     //API種別：ファイルダウンロード（レイアウト）
		public const int API_DOWNLOAD_FILE_BACKGROUND = 302; //API種別：ファイルダウンロード（背景）
		public const int API_DOWNLOAD_FILE_ILLUST = 303;     //API種別：ファイルダウンロード（イラスト）
		public const int API_DOWNLOAD_FILE_ADDRESSFILES = 304;     //API種別：ファイルダウンロード（複数住所管理）
		public const int API_DOWNLOAD_FILE_FILELIST_ADDRESS = 400; //API種別：ファイルダウンロード（ファイルリスト用ファイル・アドレス名簿）
		public const int API_DOWNLOAD_FILE_FILELIST_LAYOUT = 401; //API種別：ファイルダウンロード（ファイルリスト用ファイル・レイアウト）
		public const int API_DOWNLOAD_FILE_FILELIST_BACKGROUND = 402; //API種別：ファイルダウンロード（ファイルリスト用ファイル・ビジネス背景）
		public const int API_DOWNLOAD_FILE_FILELIST_ILLUST = 403; //API種別：ファイルダウンロード（ファイルリスト用ファイル・ビジネスイラスト）
		public const int API_DOWNLOAD_FILE_FILELIST_PAY1 = 404; //API種別：ファイルダウンロード（ファイルリスト用ファイル・年賀状）
		public const int API_LOCK_FILE_ADDRESS = 500;        //API種別：ファイルロック
		public const int API_UNLOCK_FILE_ADDRESS = 600;      //API種別：ファイルロック解除
		public const int API_DELETE_FILE_ADDRESS = 700;      //API種別：ファイルデリート
		public const int API_DOWNLOAD_FILE_THUMBNAIL_LAYOUT = 800;    //API種別：サムネイルファイルダウンロード（レイアウト）(v2用)
		public const int API_DOWNLOAD_FILE_THUMBNAIL_BACKGROUND = 801;    //API種別：サムネイルファイルダウンロード（ビジネス背景）
		public const int API_DOWNLOAD_FILE_THUMBNAIL_ILLUST = 802;    //API種別：サムネイルファイルダウンロード（ビジネスイラスト）
		public const int API_DOWNLOAD_FILE_THUMBNAIL_PAY1 = 803;    //API種別：サムネイルファイルダウンロード（年賀状）
		public const int API_TIME = 900;					 //API種別：サーバ時刻情報取得
		public const int API_CHECK_REGISTSTATUS = 1000;		//API種別：ユーザ/製品の登録状態確認
		/// <summary>
		/// Its value of 999 falls between API_TIME (900) and API_CHECK_REGISTSTATUS (1000), though
		/// it is listed last.
		/// </summary>
		public const int API_NOTHING = 999;					//API種別：サーバ通信不要（印刷済み通知）

		public FGCParamInfo() {
			// -1 equals both MODE_ERROR and API_ERROR.
			this.nApi = -1;
			this.strToken = "";
			this.strShmName = "";
			this.strShmMutexName = "";
			this.strFileName = "";
			this.strFilePath = "";
			this.strServerFileUrl = "";
			this.strDirectory = "";
			this.strGroupInfo = "";
			this.nStoreId = 0;
			this.nPrintCount = 0;
			this.strId = "";
			this.strPw = "";
			this.strAddrPass = "";
			this.strEmail = "";
			this.strUserIdentifer = "";
			this.strSerial = "";
			// -1 is the reset value both here and in clear().
			this.nSubscriptionStatus = -1;
			this.dtSubscriptionLimitDate = DateTime.MinValue;
			// The registration flags all start false.
			this.fgcStatus = new FGCUserRegistStatus();
			this.fgcStatus.bUserRegist = false;
			this.fgcStatus.bProductRegist = false;
			this.fgcStatus.bCloudEnable = false;
			this.fgcLckVal = new FGCLockValue();
			this.fgcLckVal.bLockSuccess = false;
			this.fgcLckVal.bForciblyUnLock = false;
			// new DateTime() equals DateTime.MinValue, which is the value clear() assigns, so both
			// paths leave the same lock times.
			this.fgcLckVal.dtLockReqTime = new DateTime();
			this.fgcLckVal.dtLockResTime = new DateTime();
			this.fgcLckVal.nTimeOut = 0;
			this.strExeCmdLine = "";
			this.bFGurume = false;
			this.strDeviceName = "";
		   this.strExtended = "";
		}
		/// <summary>
		/// Unlike the constructor, this stamps dtSyncTime with the current time, resets strStoreId,
		/// and empties lstFiles. It leaves strFileType, strApiVersion, strBaseCmdLine,
		/// strRequestVersion, nOutPutType and strURL unchanged.
		/// </summary>
		public void clear()
		{
			// DateTime.Now is local time. The constructor never sets this field, so before a
			// clear() it holds default(DateTime).
			this.dtSyncTime = DateTime.Now;
			this.nApi = -1;
			this.strToken = "";
			this.strShmName = "";
			this.strShmMutexName = "";
			this.strFileName = "";
			this.strFilePath = "";
			this.strServerFileUrl = "";
			this.strDirectory = "";
			this.strGroupInfo = "";
			// The constructor leaves strStoreId null, so it reads "" only after clear().
			this.strStoreId = "";
			this.nStoreId = 0;
			this.nPrintCount = 0;
			this.strId = "";
			this.strPw = "";
			// RemoveRange(0, Count) empties the existing list in place, so other holders of the
			// same instance see it empty. A null list stays null, because nothing here ever
			// allocates one.
			if(this.lstFiles != null)this.lstFiles.RemoveRange(0, this.lstFiles.Count);
			this.strAddrPass = "";
			this.strEmail = "";
			this.strUserIdentifer = "";
			this.strSerial = "";
			this.nSubscriptionStatus = -1;
			this.dtSubscriptionLimitDate = DateTime.MinValue;
			// The null checks matter only if a caller has replaced these objects with null through
			// their setters.
			if(this.fgcStatus != null)
			{
				this.fgcStatus.bUserRegist = false;
				this.fgcStatus.bProductRegist = false;
				this.fgcStatus.bCloudEnable = false;
			}
			if(this.fgcLckVal != null)
			{
				this.fgcLckVal.bLockSuccess = false;
				this.fgcLckVal.bForciblyUnLock = false;
				this.fgcLckVal.dtLockReqTime = DateTime.MinValue;
				this.fgcLckVal.dtLockResTime = DateTime.MinValue;
				this.fgcLckVal.nTimeOut = 0;
			}
			this.strExeCmdLine = "";
			this.bFGurume = false;
			this.strDeviceName = "";
		   this.strExtended = "";
		}
		/// <summary>
		/// Holds a MODE_ value: FGCMain and Program compare it only against MODE_ constants.
		/// </summary>
		public int nApi{get;set;}
		public string strToken{get;set;}
		public string strShmName{get;set;}
		public string strShmMutexName{get;set;}
		public string strFileName{get;set;}
		public string strFilePath{get;set;}
		public string strServerFileUrl{get;set;}
		public string strDirectory{get;set;}
		/// <summary>
		/// Neither the constructor nor clear() touches this property, so it stays null until set.
		/// </summary>
		public string strFileType{get;set;}
		public DateTime dtSyncTime{get;set;}
		public string strGroupInfo{get;set;}
		public int nStoreId{get;set;}
		public string strStoreId { get; set; }
		public int nPrintCount{get;set;}
		/// <summary>
		/// Never allocated in this class: it stays null until a caller assigns a list.
		/// </summary>
		public List<FGCFiles> lstFiles { get; set; }
		public string strId{get;set;}
		public string strPw{get;set;}
		public string strApiVersion { get; set; }
		/// <summary>
		/// Not reset by the constructor or clear().
		/// </summary>
		public string[] strBaseCmdLine { get; set; }
		public string strAddrPass { get; set; }
		public string strEmail { get; set; }
		public string strUserIdentifer { get; set; }
		public string strRequestVersion { get; set; }
		public string strSerial { get; set; }
		public int nOutPutType { get; set; }
		public int nSubscriptionStatus { get; set; }
		public DateTime dtSubscriptionLimitDate { get; set; }
		public FGCUserRegistStatus fgcStatus { get; set; }
		public FGCLockValue fgcLckVal { get; set; }
		public string strExeCmdLine{get;set;}
		public bool bFGurume { get; set; }
		public string strDeviceName { get; set; }
		public string strExtended { get; set; }
		public string strURL { get; set; }
	}
	/// <summary>
	/// One file entry in lstFiles, a type string paired with a name.
	/// </summary>
	public class FGCFiles
	{
		public string filetype { get; set; }
		public string filename { get; set; }
	}
	public class FGCUserRegistStatus
	{
		public bool bUserRegist { get; set; }
		public bool bProductRegist { get; set; }
		public bool bCloudEnable { get; set; }
	}
	/// <summary>
	/// The constructor and clear() both reset every field to false, DateTime.MinValue or 0.
	/// </summary>
	public class FGCLockValue
	{
		public bool bLockSuccess { get; set; }
		public bool bForciblyUnLock { get; set; }
		public DateTime dtLockReqTime { get; set; }
		public DateTime dtLockResTime { get; set; }
		public int nTimeOut { get; set; }
	}

}
