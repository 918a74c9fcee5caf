/*
 * Wraps a cloud service's HTTP API for one product version. The constructor makes a per-instance
 * temporary folder, reads the product edition from the registry and copies server, key, extension
 * and command settings into pdtContainer from one of three product-info classes chosen by version.
 * Each API method checks IsOnLine and sends a request through FGCHttpUtil.httpRequest to
 * SERVERADDRESS plus APIVERSION. Failures become integer codes (2 for the authorization cases
 * shown, 102 for general errors, 106 offline), and their messages are appended to lstResMessages,
 * which no shown code ever clears. FGCApiAuth stores the token in fgcInfo.strToken, where the
 * download methods read it, and hands it to another process through a named mutex and shared
 * memory. The finalizer restores the cursor and deletes the temporary folder unless
 * SetClearTempDirectory(false) was called.
 */
namespace FgcManagerX
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using System.Windows.Forms;
	using System.Net;
	using System.Security.Cryptography;
	using System.Web;
	using FgwCloudPrint;
	using FgwCloud;
	using FgwCloudProductInfo;
	using System.IO.MemoryMappedFiles;
	using ExternalProcess;
	using PrintLocalComFB;
	using FgwCloudDataContractX;
	using System.Threading;
	using System.Linq;

	public partial class FGCProcess
	{
		// -------------------------------------------------------------
		//    定数
		// -------------------------------------------------------------
		/// <summary>
		/// アドレスレコード初期設定
		/// </summary>
		public const int RUNMODE_ADDRESS_INIT = 1;
		/// <summary>
		/// アドレスレコード更新
		/// </summary>
		public const int RUNMODE_ADDRESS_UPDATE = 2;
		/// <summary>
		/// アドレスレコード取得
		/// </summary>
		public const int RUNMODE_ADDRESS_DOWNLOAD = 3;
		/// <summary>
		/// アドレスレコード削除
		/// </summary>
		public const int RUNMODE_ADDRESS_DELETE = 4;
		/// <summary>
		/// レイアウト情報初期設定
		/// </summary>
		public const int RUNMODE_LAYOUT_INIT = 11;
		/// <summary>
		/// レイアウト情報更新
		/// </summary>
		public const int RUNMODE_LAYOUT_UPDATE = 12;
		/// <summary>
		/// レイアウト情報削除
		/// </summary>
		public const int RUNMODE_LAYOUT_DELETE = 13;

		/// <summary>
		/// ダウンロードモード（ファイル一覧）
		/// </summary>
		public const int DOWNLOADMODE_FILELIST = 1;
		/// <summary>
		/// ダウンロードモード（グループ一覧）
		/// </summary>
		public const int DOWNLOADMODE_GROUPLIST = 2;
		/// <summary>
		/// ダウンロードモード（バイナリファイル）
		/// </summary>
		public const int DOWNLOADMODE_BINARYFILE = 3;
		/// <summary>
		/// ダウンロードモード（アドレスレコードファイル）
		/// </summary>
		public const int DOWNLOADMODE_BINARYFILE_ADDRESSRECORD = 4;
		/// <summary>
		/// ダウンロードモード（レイアウトファイル）
		/// </summary>
		public const int DOWNLOADMODE_BINARYFILE_LAYOUT = 5;
		/// <summary>
		/// ダウンロードモード（ストアファイル）
		/// </summary>
		public const int DOWNLOADMODE_STOREFILE = 6;

		/// <summary>
		/// アップロードモード（ファイル一覧）
		/// </summary>
		public const int UPOLOADDMODE_FILELIST = 1;
		/// <summary>
		/// アップロードモード（アドレスレコードファイル）
		/// </summary>
		public const int UPOLOADDMODE_BINARYFILE_ADDRESSRECORD = 2;
		/// <summary>
		/// アップロードモード（レイアウトファイル）
		/// </summary>
		public const int UPOLOADDMODE_BINARYFILE_LAYOUT = 3;
		
		// -------------------------------------------------------------
		//    変数
		// -------------------------------------------------------------
		private bool bDebug;						// FGCManagerXから渡された、デバッグブレイク設定値
		private bool bClearTempDirectory = true;	// 同期処理後テンポラリディレクトリを削除するかどうか
        /// <summary>
        /// The constructor appends a four-character random suffix and a trailing backslash to this
        /// value, so after construction it names this instance's own folder, not the shared base.
        /// </summary>
        public string TEMPDIR = System.IO.Path.GetTempPath() + "FgwCloud\\FGC";	// テンポラリディレクトリ
		private Cursor oldCursor;					// マウスカーソルの履歴
		public string strAddrP = "";
		private int nAsyncDownloadErrorCount;
		private int nAsyncUploadErrorCount;
		/// <summary>
		/// The constructor reads n1 and n2 pairwise by index and passes each pair to
		/// FGCPhraseUtil.GetCh to build p; the loop is bounded by n1.Length, so n2 must be at least
		/// as long.
		/// </summary>
		private int[] n1 = new int[] { 9, 7, 1, 4, 1, 2, 4, 7 };
		private int[] n2 = new int[] { 2, 0, 2, 0, 1, 2, 1, 1 };
		private string p = "";
		/// <summary>
		/// Filled once by the constructor and read by every API method for the server address, API
		/// version, edition, time tolerance and version number.
		/// </summary>
		private FGCProductInfoContainer pdtContainer = new FGCProductInfoContainer();
		private string strP3 = "";

		// ------------------------------------------------------------------
		//    メンバ変数
		// ------------------------------------------------------------------
		public List<string>		lstResMessages = new List<string>();

		// ------------------------------------------------------------------------------------------
		//    コンストラクタ（デバッグブレイクフラグ、製品バージョンの2つを引数に持つ）
		// ------------------------------------------------------------------------------------------
		public FGCProcess(bool debug, int version = 30)
		{
            // The current cursor is saved so the finalizer can put it back; the wait cursor set
            // next stays until then, not just for the constructor.
            oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            this.bDebug = debug;

            // ------------------------------------------------------------------
            //    テンポラリディレクトリパス設定
            // ------------------------------------------------------------------
            System.Random r = new System.Random();
			// Each pass appends one of 36 characters, giving 36^4 = 1,679,616 possible suffixes,
			// so a base ending in "\FgwCloud\FGC" becomes something like "\FgwCloud\FGC7QK2\" and
			// separate instances usually get separate folders.
			for (int i = 0; i < 4; i++)
			{
				TEMPDIR = TEMPDIR + "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[r.Next("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)];
			}
			// The trailing backslash lets callers join file names directly; the finalizer trims it
			// again before testing whether the folder exists.
			TEMPDIR += "\\";
			// The folder is created up front, so it exists before any API method runs.
			FGCDirectoryIOUtil.CreateDirectory(TEMPDIR);

			// ------------------------------------------------------------------
			//    付録情報の設定
			// ------------------------------------------------------------------
			for (int idx = 0; idx < this.n1.Length; idx++)
			this.p += FGCPhraseUtil.GetCh(this.n1[idx], this.n2[idx]);

			// ------------------------------------------------------------------
			//    製品情報設定
			// ------------------------------------------------------------------
			pdtContainer.PRODUCT_VERSION_FGW = version;
			// The lookup runs first with the fourth argument true and, only if that yields the -1
			// default, again with false; if both return -1 the edition stays -1 and FGCApiAuth
			// refuses to run, returning 101.
			pdtContainer.PRODUCT_EDITION_FGW = FGCRegistryUtil.GetRegValueInt("Setup", "EditionCode", version, true, -1);
			if (pdtContainer.PRODUCT_EDITION_FGW == -1)
				pdtContainer.PRODUCT_EDITION_FGW = FGCRegistryUtil.GetRegValueInt("Setup", "EditionCode", version, false, -1);


            // Versions 24 and 25 take settings from their own product-info classes; every other
            // value, including the default 30, uses FgwCloudProductInfo. ASYNC_LIMIT and the two
            // upload limits are set to the same literals (10, 10, 20) in all three branches rather
            // than read from those classes.
            switch (version)
			{
                //FG24
				case 24:
                    pdtContainer.TIMESPAN = FgwCloudProductInfoV24.FGCProductInfoUtil.TIMESPAN;
                    pdtContainer.TIMEOUT = FgwCloudProductInfoV24.FGCProductInfoUtil.TIMEOUT;
                    pdtContainer.ISENCRYPTION = FgwCloudProductInfoV24.FGCProductInfoUtil.ISENCRYPTION;
                    pdtContainer.ISDEBUG = FgwCloudProductInfoV24.FGCProductInfoUtil.ISDEBUG;
                    pdtContainer.ASYNC_LIMIT = 10;
                    pdtContainer.FGCLOUD_UPLOADLIMIT_ADDRESS = 10;                  // FG24のみ
                    pdtContainer.FGCLOUD_UPLOADLIMIT_LAYOUT = 20;                   // FG24のみ
                    pdtContainer.SERVERADDRESS = FgwCloudProductInfoV24.FGCProductInfoUtil.SERVERADDRESS;
                    pdtContainer.SERVERADDRESS_NETPRINT = FgwCloudProductInfoV24.FGCProductInfoUtil.SERVERADDRESS_NETPRINT;
                    pdtContainer.KEY = FgwCloudProductInfoV24.FGCProductInfoUtil.KEY;
                    pdtContainer.IV = FgwCloudProductInfoV24.FGCProductInfoUtil.IV;
                    pdtContainer.APIVERSION = FgwCloudProductInfoV24.FGCProductInfoUtil.APIVERSION;
                    pdtContainer.FGCLOUD_RECORDFILE_EXT_SERVER = FgwCloudProductInfoV24.FGCProductInfoUtil.FGCLOUD_RECORDFILE_EXT_SERVER;
                    pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL = FgwCloudProductInfoV24.FGCProductInfoUtil.FGCLOUD_RECORDFILE_EXT_LOCAL;
                    pdtContainer.FGCLOUD_LAYOUTFILE_EXT_SERVER = FgwCloudProductInfoV24.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_SERVER;
                    pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL = FgwCloudProductInfoV24.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
                    pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME = FgwCloudProductInfoV24.FGCProductInfoUtil.FGW_AUTOCONTENTSUPDATE_REGVALUENAME;
                    pdtContainer.FGWUSER_ADDRESSFILE_DIRECTORYNAME = FgwCloudProductInfoV24.FGCProductInfoUtil.FGWUSER_ADDRESSFILE_DIRECTORYNAME;
                    pdtContainer.FGWUSER_LAYOUTFILE_DIRECTORYNAME = FgwCloudProductInfoV24.FGCProductInfoUtil.FGWUSER_LAYOUTFILE_DIRECTORYNAME;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMD = FgwCloudProductInfoV24.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_CMD;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMDEXPT = FgwCloudProductInfoV24.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_CMDEXPT;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_SYNC = FgwCloudProductInfoV24.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_SYNC;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_J2F = FgwCloudProductInfoV24.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_J2F;
                    break;
                //FG25
				case 25:
                    pdtContainer.TIMESPAN = FgwCloudProductInfoV25.FGCProductInfoUtil.TIMESPAN;
                    pdtContainer.TIMEOUT = FgwCloudProductInfoV25.FGCProductInfoUtil.TIMEOUT;
                    pdtContainer.ISENCRYPTION = FgwCloudProductInfoV25.FGCProductInfoUtil.ISENCRYPTION;
                    pdtContainer.ISDEBUG = FgwCloudProductInfoV25.FGCProductInfoUtil.ISDEBUG;
                    pdtContainer.ASYNC_LIMIT = 10;
                    pdtContainer.FGCLOUD_UPLOADLIMIT_ADDRESS = 10;                  // FG24のみ
                    pdtContainer.FGCLOUD_UPLOADLIMIT_LAYOUT = 20;                   // FG24のみ
                    pdtContainer.SERVERADDRESS = FgwCloudProductInfoV25.FGCProductInfoUtil.SERVERADDRESS;
                    pdtContainer.SERVERADDRESS_NETPRINT = FgwCloudProductInfoV25.FGCProductInfoUtil.SERVERADDRESS_NETPRINT;
                    pdtContainer.KEY = FgwCloudProductInfoV25.FGCProductInfoUtil.KEY;
                    pdtContainer.IV = FgwCloudProductInfoV25.FGCProductInfoUtil.IV;
                    pdtContainer.APIVERSION = FgwCloudProductInfoV25.FGCProductInfoUtil.APIVERSION;
                    pdtContainer.FGCLOUD_RECORDFILE_EXT_SERVER = FgwCloudProductInfoV25.FGCProductInfoUtil.FGCLOUD_RECORDFILE_EXT_SERVER;
                    pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL = FgwCloudProductInfoV25.FGCProductInfoUtil.FGCLOUD_RECORDFILE_EXT_LOCAL;
                    pdtContainer.FGCLOUD_LAYOUTFILE_EXT_SERVER = FgwCloudProductInfoV25.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_SERVER;
                    pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL = FgwCloudProductInfoV25.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
                    pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME = FgwCloudProductInfoV25.FGCProductInfoUtil.FGW_AUTOCONTENTSUPDATE_REGVALUENAME;
                    pdtContainer.FGWUSER_ADDRESSFILE_DIRECTORYNAME = FgwCloudProductInfoV25.FGCProductInfoUtil.FGWUSER_ADDRESSFILE_DIRECTORYNAME;
                    pdtContainer.FGWUSER_LAYOUTFILE_DIRECTORYNAME = FgwCloudProductInfoV25.FGCProductInfoUtil.FGWUSER_LAYOUTFILE_DIRECTORYNAME;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMD = FgwCloudProductInfoV25.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_CMD;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMDEXPT = FgwCloudProductInfoV25.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_CMDEXPT;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_SYNC = FgwCloudProductInfoV25.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_SYNC;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_J2F = FgwCloudProductInfoV25.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_J2F;
                    break;
                // FG30
				default:
                    pdtContainer.TIMESPAN = FgwCloudProductInfo.FGCProductInfoUtil.TIMESPAN;
                    pdtContainer.TIMEOUT = FgwCloudProductInfo.FGCProductInfoUtil.TIMEOUT;
                    pdtContainer.ISENCRYPTION = FgwCloudProductInfo.FGCProductInfoUtil.ISENCRYPTION;
                    pdtContainer.ISDEBUG = FgwCloudProductInfo.FGCProductInfoUtil.ISDEBUG;
                    pdtContainer.ASYNC_LIMIT = 10;
                    pdtContainer.FGCLOUD_UPLOADLIMIT_ADDRESS = 10;                  // FG24のみ
                    pdtContainer.FGCLOUD_UPLOADLIMIT_LAYOUT = 20;                   // FG24のみ
                    pdtContainer.SERVERADDRESS = FgwCloudProductInfo.FGCProductInfoUtil.SERVERADDRESS;
                    pdtContainer.SERVERADDRESS_NETPRINT = FgwCloudProductInfo.FGCProductInfoUtil.SERVERADDRESS_NETPRINT;
                    pdtContainer.KEY = FgwCloudProductInfo.FGCProductInfoUtil.KEY;
                    pdtContainer.IV = FgwCloudProductInfo.FGCProductInfoUtil.IV;
                    pdtContainer.APIVERSION = FgwCloudProductInfo.FGCProductInfoUtil.APIVERSION;
                    pdtContainer.FGCLOUD_RECORDFILE_EXT_SERVER = FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_RECORDFILE_EXT_SERVER;
                    pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL = FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_RECORDFILE_EXT_LOCAL;
                    pdtContainer.FGCLOUD_LAYOUTFILE_EXT_SERVER = FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_SERVER;
                    pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL = FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
                    pdtContainer.FGW_AUTOCONTENTSUPDATE_REGVALUENAME = FgwCloudProductInfo.FGCProductInfoUtil.FGW_AUTOCONTENTSUPDATE_REGVALUENAME;
                    pdtContainer.FGWUSER_ADDRESSFILE_DIRECTORYNAME = FgwCloudProductInfo.FGCProductInfoUtil.FGWUSER_ADDRESSFILE_DIRECTORYNAME;
                    pdtContainer.FGWUSER_LAYOUTFILE_DIRECTORYNAME = FgwCloudProductInfo.FGCProductInfoUtil.FGWUSER_LAYOUTFILE_DIRECTORYNAME;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMD = FgwCloudProductInfo.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_CMD;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_CMDEXPT = FgwCloudProductInfo.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_CMDEXPT;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_SYNC = FgwCloudProductInfo.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_SYNC;
                    pdtContainer.FGWCLOUDCONVERTER_COMMAND_J2F = FgwCloudProductInfo.FGCProductInfoUtil.FGWCLOUDCONVERTER_COMMAND_J2F;
                    break;
            }
        }

		// ------------------------------------------------------------------------------------------
		//    デストラクタ
		// ------------------------------------------------------------------------------------------
		~FGCProcess()
		{
			// This runs only when the garbage collector finalizes the object, so the cursor
			// restore and folder deletion are not tied to the caller's last API call.
			Cursor.Current = oldCursor;

			if (bClearTempDirectory == true)
			{
                // This deletes only this instance's TEMPDIR, leaving folders created by other
                // instances in place. Call
                // SetClearTempDirectory(false) to keep it.
                String tempPath = TEMPDIR.TrimEnd('\\');
                // The existence test means a folder that is already gone is passed over without
                // calling DeleteCache.
                if (System.IO.Directory.Exists(tempPath))
                {
                    DeleteCache(tempPath, false);
                }
            }
        }

        // ------------------------------------------------------------------------------------------
        //    テンポラリディレクトリクリアフラグのセット
        //    引数：b：テンポラリディレクトリを削除するかどうか
        // ------------------------------------------------------------------------------------------
        public void SetClearTempDirectory(bool b)
		{
			// Only takes effect if called before the instance is finalized, since the finalizer
			// reads the flag at that moment.
			bClearTempDirectory = b;
		}

		// ----------------------------------------------------------------
		//    ＦＧＣクラウド　認証API
		//    引数：認証情報
		//    　　・ID
		//    　　・パスワード
		//    　　・共有メモリのミューテックス名
		//    　　・共有メモリ名
		//    戻値：int：0:success 0以外:error
		// ----------------------------------------------------------------
		//  API name = fgauth
		// ----------------------------------------------------------------
		public int FGCApiAuth(ref FGCParamInfo fgcInfo)
		{
			// With no connection the method returns 106 before building or sending anything.
			if (this.IsOnLine(true, "") == false)
				return 106;

			string apiToken = "";
			DataContractJsonSerializer reqSerializer;
			DataContractJsonSerializer resSerializer;
			FGCRequestDataFGAuth reqInfo;
			FGCResponseDataFGAuth resInfo;
			int platform;

			try
			{
				reqSerializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGAuth));
				resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGAuth));
				reqInfo = new FGCRequestDataFGAuth();
				resInfo = new FGCResponseDataFGAuth();

				// The edition read in the constructor is reused here; -1 means neither registry
				// lookup found a value.
				platform = pdtContainer.PRODUCT_EDITION_FGW;
				if (platform < 0)
				{
					MessageBox.Show("製品情報が正しくありません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return 101;
				}

				// ----------------------------------------------------------------
				//    FGAuth
				// ----------------------------------------------------------------
				string strMessage = "";
				//認証情報設定
				reqInfo.mail = fgcInfo.strId;
				reqInfo.password = fgcInfo.strPw;
				// The platform is fixed to "windows", while version and edition come from
				// pdtContainer.
				reqInfo.platform = "windows";
				reqInfo.productversion = pdtContainer.PRODUCT_VERSION_FGW;
				reqInfo.edition = platform;
				//認証（サーバーリクエスト送信）
				HttpStatusCode httpStatus = (HttpStatusCode)0;
				// The request is serialized to JSON in memory and rewound to position 0 so the
				// reader starts at the beginning; it goes as a stream with mode argument 1 and an
				// empty form body.
				MemoryStream reqStream = new MemoryStream();
				reqSerializer.WriteObject(reqStream, reqInfo);
				reqStream.Position = 0;
				StreamReader streamReader = new StreamReader(reqStream);
				MemoryStream resStream = FGCHttpUtil.httpRequest(
					pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION,
					"fgauth", "", 1, 0,
					ref httpStatus, ref strMessage, streamReader, "", null);
				// The request reader and buffer are released as soon as httpRequest returns, since
				// the call has already consumed them.
				streamReader.Close();
				reqStream.Dispose();

				// A null stream means no response came back at all and yields 102, which sets it
				// apart from an HTTP failure (4).
				if (resStream == null)
					return 102;

				if (FGCHttpUtil.IsRequestOK(httpStatus) == false)
				{
					// For 400 and 500 a warning shows the numeric status (GetHashCode on the enum
					// returns its integer, e.g. 400) and nothing goes into lstResMessages; any
					// other failing status has its JSON body read, and the server's message
					// replaces the transport message only when it is non-empty.
					if (HttpStatusCode.BadRequest == httpStatus
					|| HttpStatusCode.InternalServerError == httpStatus)
					{
						MessageBox.Show("認証に失敗しました。"
						+ "(" + httpStatus.GetHashCode().ToString() + ")", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						//通信エラー処理
						resInfo = (FGCResponseDataFGAuth)resSerializer.ReadObject(resStream);
						if (resInfo.message.Length > 0)
							strMessage = resInfo.message;
						resStream.Dispose();
						lstResMessages.Add(strMessage);
					}
					// Every non-success status ends here with 4, whichever branch ran.
					return 4;
				}

				//成功処理
				resInfo = (FGCResponseDataFGAuth)resSerializer.ReadObject(resStream);
				// The token is written into fgcInfo before the handoff below, so strToken is
				// already set even if the method later returns 103.
				apiToken = resInfo.token;
				resStream.Dispose();

				fgcInfo.strToken = apiToken;
			}
			catch (Exception ex)
			{
				// Only the HTTP and JSON steps are inside this handler and map to 102; exceptions
				// from the mutex and shared-memory code below reach the caller.
				lstResMessages.Add(ex.Message);
				return 102;
			}

			// The mutex is opened or created by name. Getting it at once with a zero timeout means
			// no other process holds it, which the code treats as the receiver not being ready, so
			// it releases the mutex and returns 103.
			Mutex shmMutex = new Mutex(false, fgcInfo.strShmMutexName);
			if (shmMutex.WaitOne(0, false))
			{
				shmMutex.ReleaseMutex();
				MessageBox.Show("認証情報を受け渡す準備ができていません。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 103;
			}

			// The shared memory must already exist, since OpenExisting does not create it; the
			// token is written from the start of the view, and disposing the writer flushes it
			// before 0 is returned.
			using (MemoryMappedViewStream shmStream = MemoryMappedFile.OpenExisting(fgcInfo.strShmName).CreateViewStream())
			{
				using (StreamWriter shmWriter = new StreamWriter(shmStream))
				{
					shmWriter.Write(apiToken);
				}; // using (StreamWriter shmWriter = new StreamWriter(shmStream))
			}; // using (MemoryMappedViewStream shmStream = MemoryMappedFile.OpenExisting(fgcInfo.strShmName).CreateViewStream())

			return 0;
		}

		// ----------------------------------------------------------------
        //    ＦＧＣクラウド　時刻取得API
        //    引数：無し
        //    戻値：時刻
        // ----------------------------------------------------------------
        //  API name = fggettime
        // ----------------------------------------------------------------
        public DateTime FGCApiGetTime()
		{
			// The default DateTime is returned on every failure path, so callers tell failure
			// apart by comparing with new DateTime().
			DateTime dt = new DateTime();

			if (this.IsOnLine(true, "") == false)
				return dt;

			try
			{
				DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetTime));
				FGCResponseDataFGGetTime resInfo = new FGCResponseDataFGGetTime();

				// Request
				HttpStatusCode httpStatus = (HttpStatusCode)0;
				String strMessage = "";
				// No form body and no request stream are sent; mode argument 0 is used.
				MemoryStream resStream = FGCHttpUtil.httpRequest(
						    pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION,
						    "fggettime", "", 0, 0, ref httpStatus, ref strMessage, null, "", null);
				if (resStream == null)
				{
					return dt;
				}

				// The body is parsed before the status check, so an error response must also fit
				// the time contract or the exception handler returns the default value. On
				// success, day and detailtime are joined and parsed exactly as "yyyy/MM/dd
				// HH:mm:ss:fff", with a colon before the milliseconds; a value in any other shape
				// also ends in the default.
				resInfo = (FGCResponseDataFGGetTime)resSerializer.ReadObject(resStream);

				if (FGCHttpUtil.IsRequestOK(httpStatus) == false)
				{
					//エラー処理
					if (resInfo.message.Length > 0)
						strMessage = resInfo.message;
					resStream.Dispose();
					lstResMessages.Add(strMessage);
					return dt;
				}

				// 時刻の変換
				dt = DateTime.ParseExact((resInfo.day + " " + resInfo.detailtime), "yyyy/MM/dd HH:mm:ss:fff", null);

				resStream.Dispose();
			}
			catch (Exception ex)
			{
				lstResMessages.Add(ex.Message);
				return dt;
			}

			return dt;
		}

		// ----------------------------------------------------------------
		//    ＦＧＣクラウド　時刻取得と比較API
		//    引数：処理を続行するかどうかのフラグ
		//    戻値：0:success 2:認証失敗 102:そのほかのエラー 105:キャンセル
		// ----------------------------------------------------------------
		//  API name = fggettime
		// ----------------------------------------------------------------
		public int FGCApiGetTimeAndCompare(bool bContinue = false)
		{
			// Offline returns 0, the same as success, so the clock check is skipped without any
			// warning.
			if (this.IsOnLine(true, "") == false)
				return 0;

			try
			{
				DataContractJsonSerializer resSerializer = new DataContractJsonSerializer(typeof(FGCResponseDataFGGetTime));
				FGCResponseDataFGGetTime resInfo = new FGCResponseDataFGGetTime();

				HttpStatusCode httpStatus = (HttpStatusCode)0;
				String strMessage = "";
				MemoryStream resStream = FGCHttpUtil.httpRequest(
						    pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION,
						    "fggettime", "", 0, 0, ref httpStatus, ref strMessage, null, "", null);
				if (resStream == null)
				{
					return 102;
				}

                // As in FGCApiGetTime, the body is parsed before the status is checked, so an
                // unparseable error body ends in the catch and returns 102.
                resInfo = (FGCResponseDataFGGetTime)resSerializer.ReadObject(resStream);

				if (FGCHttpUtil.IsRequestOK(httpStatus) == false)
				{
					//エラー処理
					if (resInfo.message.Length > 0)
						strMessage = resInfo.message;
					resStream.Dispose();
					lstResMessages.Add(strMessage);
					// Response statuses 1, 2 and 3 map to 2; any other failing status maps to 102.
					if (resInfo.status == 1 || resInfo.status == 2 || resInfo.status == 3)
						return 2;
					else
						return 102;
				}

				// 時刻合わせ
				DateTime srvDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Parse(resInfo.day + " " + resInfo.time), FGCTimeZoneUtil.GetJapanTimeZone());
				// The server's day and time fields, not detailtime, are parsed under the current
				// culture and read as Japan time, and the local clock is also converted to UTC, so
				// both sides are compared on one basis.
				DateTime cliDate = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);

				// One of the two spans is negative, so testing both against TIMESPAN is the same
				// as testing the absolute gap: with a clock 600 seconds fast, cstime is +600 s and
				// sctime is -600 s, and the warning fires whenever TIMESPAN is 600 or less.
				TimeSpan cstime = (cliDate - srvDate);
				TimeSpan sctime = (srvDate - cliDate);

				// The registry flag is set before any dialog, so it is recorded whether or not the
				// user later continues.
				if (cstime.TotalSeconds >= pdtContainer.TIMESPAN || sctime.TotalSeconds >= pdtContainer.TIMESPAN)
				{
					// -----------------------------------------------------------------
					//   時刻不一致の警告表示をレジストリに記録する
					// -----------------------------------------------------------------
					FGCRegistryUtil.SetRegValueInt("Environment", "FgcDisplayedAlert", pdtContainer.PRODUCT_VERSION_FGW, 1);
					// With bContinue true the user only acknowledges the warning and the method
					// goes on to return 0.
					if (bContinue == true)
					{
						// -----------------------------------------------------------------
						//    連続使用時には、続行を選択させたら終了する
						// -----------------------------------------------------------------
						MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n"
							+ "時刻が正しくないままお使いいただくと、表示内容に不整合が起きる\r\n"
							+ "可能性があります。\r\n"
							+ "お使いのパソコンの時刻を合わせてください。",
							"筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					}
					else
					{
						// NOのときのみ終了（キャンセルを戻し値として戻す）
						DialogResult dResult = MessageBox.Show("お使いのパソコンの時刻が正しくありません。\r\n"
							+ "時刻が正しくないままお使いいただくと、表示内容に不整合が起きる可能性が\r\n"
							+ "あります。\r\n"
							+ "続行しますか？",
							"筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						// Only "No" returns 105; "Yes" falls through and the method returns 0 as
						// if the clocks matched.
						if (DialogResult.No == dResult)
						{
							return 105;
						}
					}
				}

				resStream.Dispose();
			}
			catch (Exception ex)
			{
				// Parse and conversion errors land here too and return 102.
				lstResMessages.Add(ex.Message);
				return 102;
			}

			return 0;
		}

		// ----------------------------------------------------------------
		//    ＦＧＣクラウド　ファイルリスト取得API
		//    引数：ファイル名、同期日、ローカルファイル格納ディレクトリ
		//    戻値：int：0:success 0以外:error
		// ----------------------------------------------------------------
		//  API name = fgdownloadfilelist
		// ----------------------------------------------------------------
		private int FGCApiDownloadFileList(ref FGCParamInfo fgcInfo)
		{
			// Offline is reported as 106, as in FGCApiAuth.
			if (this.IsOnLine(true, "") == false)
				return 106;

			try
			{
				// Request
				HttpStatusCode httpStatus = (HttpStatusCode)0;
				string strMessage = "";
				UTF8Encoding utf8 = new UTF8Encoding();
				string strRequestBody = "";
				// A default DateTime in dtSyncTime selects the filename-only request; otherwise
				// the sync moment is added, e.g. 14:05:09.123 gives synctime "140509123" alongside
				// the yyyyMMdd day. Only the file name is URL-encoded; the token and list type are
				// inserted as they are.
				if (fgcInfo.dtSyncTime == new DateTime())
				{
					//指定ファイルだけを対象とする
					strRequestBody =
						"token=" + fgcInfo.strToken +
						"&listtype=" + fgcInfo.strFileType +
						"&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, utf8);
				}
				else
				{
					//更新分格納ディレクトリのファイルの同期日以降の更新日付を持つファイルを対象
					strRequestBody =
						"token=" + fgcInfo.strToken +
						"&listtype=" + fgcInfo.strFileType +
						"&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, utf8) +
						"&syncday=" + fgcInfo.dtSyncTime.ToString("yyyyMMdd") +
						"&synctime=" + fgcInfo.dtSyncTime.ToString("HHmmssfff");
				}

				// The parameters go as a form body with mode argument 0 and no request stream.
				MemoryStream resStream = FGCHttpUtil.httpRequest(
					pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION,
					"fgdownloadfilelist", strRequestBody,
					0, 0,
					ref httpStatus, ref strMessage, null, "", null);
				if (resStream == null)
					return 102;

				if (FGCHttpUtil.IsRequestOK(httpStatus) == false)
				{
					//通信エラー処理
					resStream.Dispose();
					lstResMessages.Add(strMessage);
					// 401 maps to 2 and every other failing status to 102; the transport message
					// is recorded even when it is empty.
					if (httpStatus == HttpStatusCode.Unauthorized)
						return 2;
					else
						return 102;
				}

				//サイズが0のファイルは作成しない
				if (resStream.Length == 0)
				{
					// An empty response returns 0 without creating or touching the local file, so
					// a caller cannot tell from the return code alone whether a file was written.
					resStream.Dispose();
					return 0;
				}

				//転送データから自動アップデート用ファイルを作成
				byte[] baFile = resStream.ToArray();
				// FileMode.Create replaces any file of the same name; a missing strDirectory
				// raises an exception that the handler turns into 102.
				FileStream fs = new FileStream((fgcInfo.strDirectory + "\\" + fgcInfo.strFileName), FileMode.Create, FileAccess.ReadWrite);
				fs.Write(baFile, 0, baFile.Length);
				fs.Close();
				resStream.Dispose();
			}
			catch (Exception ex)
			{
				// File and stream errors are reported the same way as request errors, as 102.
				lstResMessages.Add(ex.Message);
				return 102;
			}

			return 0;
		}

		// ----------------------------------------------------------------
		//    ＦＧＣクラウド　ファイルDL2 API
		//    引数：同期用ファイル名
		//    戻値：int：0:success 0以外:error
		// ----------------------------------------------------------------
		//  API name = fgdownloadbinaryfile
		// ----------------------------------------------------------------
		private int FGCApiDownloadBinaryFile2(ref FGCParamInfo fgcInfo)
		{
            // IsOnLine gets false as its first argument here and in FGCApiDownloadBinaryFile,
            // while the other API methods pass true.
            if (this.IsOnLine(false, "") == false)
				return 106;

			try
			{
				//request body
				DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(FGCRequestDataFGDownloadBinaryFile));
				FGCRequestDataFGDownloadBinaryFile dataFGDownloadBinaryFile = new FGCRequestDataFGDownloadBinaryFile();
				// Request
				HttpStatusCode httpStatus = (HttpStatusCode)0;
				String strMessage = "";
				UTF8Encoding utf8 = new UTF8Encoding();

                // The same three fields go into both a JSON request stream and a URL-encoded form
                // body, and both are passed to httpRequest with mode argument 1.
                dataFGDownloadBinaryFile.filename = fgcInfo.strFileName;
				dataFGDownloadBinaryFile.filetype = fgcInfo.strFileType;
				dataFGDownloadBinaryFile.token = fgcInfo.strToken;

				MemoryStream reqStream = new MemoryStream();
				serializer.WriteObject(reqStream, dataFGDownloadBinaryFile);
				reqStream.Position = 0;
				StreamReader sr = new StreamReader(reqStream);

				string strRequestBody =
					"token=" + fgcInfo.strToken +
					"&filetype=" + fgcInfo.strFileType +
					"&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, utf8);

				MemoryStream resStream = FGCHttpUtil.httpRequest(
					pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION,
					"fgdownloadbinaryfile", strRequestBody,
					1, 0,
					ref httpStatus, ref strMessage, sr, "", null);
				if (resStream == null)
					return 102;

				if (FGCHttpUtil.IsRequestOK(httpStatus) == false)
				{
					//エラー処理
					resStream.Dispose();
					// 401 returns 2 only when the transport gave a non-empty message; otherwise
					// the result is 102 and nothing is added to lstResMessages.
					if (strMessage != "")
					{
						lstResMessages.Add(strMessage);
						if (httpStatus == HttpStatusCode.Unauthorized)
							return 2;
					}
					return 102;
				}

				//サイズが0のファイルは作成しない
				if (resStream.Length == 0)
				{
					// As in the list download, an empty body counts as success and leaves any
					// existing local file untouched.
					resStream.Dispose();
					return 0;
				}

				//転送データから自動アップデート用バイナリファイルを作成
				FileStream fsBinaryFile = new FileStream((fgcInfo.strDirectory + "\\" + fgcInfo.strFileName), FileMode.Create, FileAccess.ReadWrite);
				// The whole response buffer is written in one call to strDirectory\strFileName,
				// replacing any earlier file.
				fsBinaryFile.Write(resStream.ToArray(), 0, resStream.ToArray().Length);
				fsBinaryFile.Close();
				resStream.Dispose();
			}
			catch (Exception ex)
			{
				lstResMessages.Add(ex.Message);
				return 102;
			}

            // This log line is reached only after a file was written; errors and empty responses
            // return earlier without logging.
            FGCLogUtil.WriteLog("Process:", "ADF End");
			return 0;
		}

		// ----------------------------------------------------------------
		//    ＦＧＣクラウド　ファイルDL API
		//    引数：API情報
		//    戻値：int：0:success 0以外:error
		// ----------------------------------------------------------------
		//  API name = fgdownloadbinaryfile
		// ----------------------------------------------------------------
		private int FGCApiDownloadBinaryFile(ref FGCParamInfo fgcInfo, bool bAsync = false)
		{
			// Unlike FGCApiDownloadBinaryFile2, this version sends only the form body, with mode
			// argument 0 and no JSON stream.
			if (this.IsOnLine(false, "") == false)
				return 106;

			try
			{
				// Request
				HttpStatusCode httpStatus = (HttpStatusCode)0;
				string strMessage = "";
				UTF8Encoding utf8 = new UTF8Encoding();

				string strRequestBody =
						"token=" + fgcInfo.strToken +
						"&filetype=" + fgcInfo.strFileType +
						"&filename=" + HttpUtility.UrlEncode(fgcInfo.strFileName, utf8);

				MemoryStream resStream = FGCHttpUtil.httpRequest(
					pdtContainer.SERVERADDRESS + pdtContainer.APIVERSION,
					"fgdownloadbinaryfile", strRequestBody,
					0, 0,
					ref httpStatus, ref strMessage, null, "", null);
				if (resStream == null)
					return 102;

				if (FGCHttpUtil.IsRequestOK(httpStatus) == false)
				{
					//通信エラー処理
					resStream.Dispose();
					// 401 is reported as 2 only when a transport message exists; a failure with no
					// message returns 102 and records nothing.
					if (strMessage != "")
					{
						lstResMessages.Add(strMessage);
						if (httpStatus == HttpStatusCode.Unauthorized)
							return 2;
					}
					return 102;
				}

				//サイズが0のファイルは作成しない
				if (resStream.Length == 0)
				{
					// A zero-length response returns 0 without creating a file.
					resStream.Dispose();
					return 0;
				}

				//転送データから自動アップデート用バイナリファイルを作成
				byte[] baFile = resStream.ToArray();
				// FileMode.Create overwrites any existing file of the same name in strDirectory.
				FileStream fsBinaryFile = new FileStream((fgcInfo.strDirectory + "\\" + fgcInfo.strFileName), FileMode.Create, FileAccess.ReadWrite);
				fsBinaryFile.Write(baFile, 0, baFile.Length);
				fsBinaryFile.Close();
				resStream.Dispose();
				File.Exists((fgcInfo.strDirectory + "\\" + fgcInfo.strFileName));
			}
			catch (Exception ex)
			{
				// Write and request exceptions are both recorded in lstResMessages and reported as
				// 102.
				lstResMessages.Add(ex.Message);
				return 102;
			}

			return 0;
		}
	}
}
