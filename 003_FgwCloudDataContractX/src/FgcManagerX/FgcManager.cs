/*
 * Turns command-line switches into one operating mode plus its parameters, then runs that mode
 * through an FGCProcess object and returns its integer status. The constructor must run first: it
 * fills the shared fgcInfo object and the flag fields that Run and RunOfMaintenance_Subscription
 * later read. Run may first compare a server timestamp when online, then dispatch by fgcInfo.nApi,
 * passing fgcInfo by reference to the chosen handler. Afterwards it shows any messages the process
 * gathered, with duplicates removed. RunOfMaintenance_Subscription is a narrower dispatcher for
 * two modes, with no online check and no message display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Web;
using Microsoft.Win32;
using Ionic.Zip;
using FgwCloud;

namespace FgcManagerX
{
	/// <summary>
	/// Every mode decision is stored in fgcInfo.nApi by the constructor; the two run methods only
	/// read it. bDebug is reassigned at the start of both run methods, so its value from the
	/// constructor is not what they use.
	/// </summary>
	public class FGCManager
	{
		#region フィールド
		// デバッグフラグ
		bool bDebug = false;
		//アラートオフフラグ
		bool bNoalert = false;
		//FGC実行時パラメーター情報
		public FGCParamInfo fgcInfo = new FGCParamInfo();
		#endregion

		#region コンストラクタ
		/// <summary>
		/// Each argument is handled twice. It is matched against value switches to fill fgcInfo,
		/// then reduced and appended to strCmdLine for the mode checks after the loop. Value checks
		/// use IndexOf, not StartsWith, so a switch text anywhere inside an argument matches. The
		/// else-if order decides which switch an argument counts as. Both /ID: and /VALUE: write
		/// strId, so the later argument wins.
		/// </summary>
		public FGCManager(string[] strCmds)
		{
			// All arguments are joined with no separator, each without its value except where a
			// check below reads it, so the mode checks match a switch name from any argument.
			string strCmdLine = "";
			fgcInfo.nApi = FGCManagerApi.FGCMAPI_NONE;
			foreach (string strPara in strCmds)
			{
				// Example: "/FILE:C:\a\b.txt" adds "/FILE:" and "/DL" adds "/DL".
				// "/SERVICETYPE:NETPRINT" and "/RESIDENT:START" are kept whole so the later checks
				// can match their values.
				strCmdLine += (strPara.IndexOf(':') == -1 || strPara.StartsWith("/SERVICETYPE:") || strPara.StartsWith("/RESIDENT:")) ? strPara : strPara.Substring(0, strPara.IndexOf(':') + 1);
				// Values are taken from after the first colon to the end, so later colons stay.
				// For example, "/FILE:C:\x\y.doc" gives "C:\x\y.doc". The two-argument Substring
				// here returns the same text as Substring(start).
				if (strPara.IndexOf("/TOKEN:") != -1)
				{
					//認証トークン
					fgcInfo.strToken = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/MEM:") != -1)
				{
					//共有メモリ名
					fgcInfo.strShmName = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1).Trim('"');
				}
				else if (strPara.IndexOf("/MUTEX:") != -1)
				{
					//共有メモリミューテックス名
					fgcInfo.strShmMutexName = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/ID:") != -1)
				{
					//ユーザーID
					fgcInfo.strId = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/PW:") != -1)
				{
					//ユーザーパスワード
					fgcInfo.strPw = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/FNAME:") != -1)
				{
					//ファイル名
					fgcInfo.strFileName = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/FILE:") != -1)
				{
					//ファイルパス
					//'\'込みなのでファイル名とディレクトリをセットしておく
					fgcInfo.strFilePath = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
					// The name is whatever follows the last backslash: "C:\x\y.doc" gives "y.doc".
					// With no backslash, LastIndexOf returns -1 and the whole path is used. This
					// overwrites an earlier /FNAME: value, and a later /FNAME: overwrites it.
					fgcInfo.strFileName = fgcInfo.strFilePath.Substring(fgcInfo.strFilePath.LastIndexOf('\\') + 1);
				}
				else if (strPara.IndexOf("/DIR:") != -1)
				{
					//ディレクトリパス
					fgcInfo.strDirectory = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/GROUP:") != -1)
				{
					//グループ情報
					fgcInfo.strGroupInfo = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/STORE:") != -1)
				{
					//コンテンツ購入サイトID
					fgcInfo.strStoreId = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
					// "ContentStore12" becomes 12. If the rest is not an integer, int.Parse throws
					// a FormatException that nothing here catches, so construction fails. /COUNT:
					// and /OUTPUTTYPE: parse the same way.
					fgcInfo.nStoreId = int.Parse(fgcInfo.strStoreId.Replace("ContentStore", ""));
				}
				else if (strPara.IndexOf("/COUNT:") != -1)
				{
					//印刷部数
					fgcInfo.nPrintCount = int.Parse(strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1));
				}
				else if (strPara.IndexOf("/V:") != -1)
				{
					//FGCマネージャーのバージョン
					fgcInfo.strApiVersion = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/VALUE:") != -1)
				{
					//デコードする文字列
					fgcInfo.strId = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/ADDRPW:") != -1)
				{
					//住所録パスワード
					fgcInfo.strAddrPass = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
					// Only the ASCII space character is removed. For example, "ab c" becomes
					// "abc"; tabs and other whitespace stay.
					fgcInfo.strAddrPass = fgcInfo.strAddrPass.Replace(" ", "");
				}
				else if (strPara.IndexOf("/EMAIL:") != -1)
				{
					//メールアドレス
					fgcInfo.strEmail = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/SERIAL:") != -1)
				{
					//消耗品管理のシリアルコード
					fgcInfo.strSerial = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/OUTPUTTYPE:") != -1)
				{
					//印刷種別
					fgcInfo.nOutPutType = int.Parse(strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1));
				}
				else if (strPara.IndexOf("/DEVICENAME:") != -1)
				{
					//デバイス名
					fgcInfo.strDeviceName = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/EXTENDED:") != -1)
				{
					//拡張情報
					fgcInfo.strExtended = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
				else if (strPara.IndexOf("/URL:") != -1)
				{
					//URL
					fgcInfo.strURL = strPara.Substring(strPara.IndexOf(':') + 1, strPara.Length - strPara.IndexOf(':') - 1);
				}
			}

			// Top-level mode checks run in this order and the first hit wins. For example, a line
			// with both "/AUTH" and "/INIT" becomes the auth mode. If nothing matches, nApi keeps
			// FGCMAPI_NONE, set before the loop.
			if (strCmdLine.IndexOf("/AUTH") != -1)
			{
				//共有メモリ情報を取得して認証処理を行う
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_GET_AUTH;
			}
			else if (strCmdLine.IndexOf("/INIT") != -1)
			{
				//アドレス情報を取得するかどうかで分ける
				if (strCmdLine.IndexOf("/ADDR") != -1)
				{
					//初期化処理
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_INIT_WITH_ADDR;
				}
				else
				{
					//初期化処理
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_INIT;
				}
			}
			else if (strCmdLine.IndexOf("/UP") != -1)
			{
				// Under /UP only /ADDR or /LYT picks a mode. With neither, nApi stays FGCMAPI_NONE
				// and strFileType is left unset.
				if (strCmdLine.IndexOf("/ADDR") != -1)
				{
					//住所録ファイルのアップロードモード
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_ADDR_UPLOAD;
					fgcInfo.strFileType = "address";
				}
				else if (strCmdLine.IndexOf("/LYT") != -1)
				{
					//レイアウトファイルのアップロードモード
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_LYT_UPLOAD;
					fgcInfo.strFileType = "layout";
				}
			}
			else if (strCmdLine.IndexOf("/DL") != -1)
			{
				//住所録ファイルのダウンロードモードの場合は複数実装ある
				if (strCmdLine.IndexOf("/ADDR") != -1)
				{
					fgcInfo.strFileType = "address";
					if (strCmdLine.IndexOf("/FNAME:") != -1)
					{
						//ファイル名が指定されているときは単一ファイルのダウンロード
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_ADDR_DOWNLOAD;
					}
					else
					{
						//ファイル名が指定されていなければ一括ダウンロード
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_ADDR_DOWNLOAD_ALL;
					}
				}
				else if (strCmdLine.IndexOf("/LYT") != -1)
				{
					//レイアウトファイルのダウンロードモード
					fgcInfo.strFileType = "layout";
					// strFileType tells the handler which kind of cloud file to fetch; it is
					// shared with the /UP and /DEL branches.
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_LYT_DOWNLOAD;
				}
				else if (strCmdLine.IndexOf("/STORE:") != -1)
				{
					//コンテンツ購入サイト用ファイルのダウンロードモード
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_STORE_DOWNLOAD;
					// /FLT is checked before /THUMB, so a line with both gets the "list" file
					// type. /THUMB alone replaces the store mode with FGCMAPI_DUMMY, which Run
					// skips. With neither, the mode stays store download and strFileType is not
					// set.
					if (strCmdLine.IndexOf("/FLT") != -1)
					{
						//FLT
						fgcInfo.strFileType = "list";
					}
					else if (strCmdLine.IndexOf("/THUMB") != -1)
					{
						///FLT/THUMB
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DUMMY;
					}
				}
				else if (strCmdLine.IndexOf("/LAYT") != -1)
				{
					// /LAYT, /BKGR and /IMG share one three-way pattern. /FLT selects the list
					// download with a "...list" file type. /THUMB alone selects FGCMAPI_DUMMY.
					// Otherwise the content download is chosen with the plain type, here
					// "dlclayout".
					if (strCmdLine.IndexOf("/FLT") != -1)
					{
						//ダウンロードコンテンツ情報ファイルのダウンロードモード（種別がレイアウト情報のもの）
						fgcInfo.strFileType = "dlclayoutlist";
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DLC_LIST_DOWNLOAD;
					}
					else if (strCmdLine.IndexOf("/THUMB") != -1)
					{
						///FLT/THUMBはありえないので無効モードにする
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DUMMY;
					}
					else
					{
						//ダウンロードコンテンツファイルのダウンロードモード（種別がレイアウト情報のもの）
						fgcInfo.strFileType = "dlclayout";
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DLC_DOWNLOAD;
					}
				}
				else if (strCmdLine.IndexOf("/BKGR") != -1)
				{
					// Same three-way choice as /LAYT, with the background file types.
					if (strCmdLine.IndexOf("/FLT") != -1)
					{
						//ダウンロードコンテンツ情報ファイルのダウンロードモード（種別が背景のもの）
						fgcInfo.strFileType = "dlcbackgroundlist";
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DLC_LIST_DOWNLOAD;
					}
					else if (strCmdLine.IndexOf("/THUMB") != -1)
					{
						///FLT/THUMBはありえないので無効モードにする
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DUMMY;
					}
					else
					{
						//ダウンロードコンテンツファイルのダウンロードモード（種別が背景のもの）
						fgcInfo.strFileType = "dlcbackground";
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DLC_DOWNLOAD;
					}
				}
				else if (strCmdLine.IndexOf("/IMG") != -1)
				{
					// Same three-way choice as /LAYT, with the illustration file types.
					if (strCmdLine.IndexOf("/FLT") != -1)
					{
						//ダウンロードコンテンツ情報ファイルのダウンロードモード（種別がイラストのもの）
						fgcInfo.strFileType = "dlcillustlist";
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DLC_LIST_DOWNLOAD;
					}
					else if (strCmdLine.IndexOf("/THUMB") != -1)
					{
						///FLT/THUMBはありえないので無効モードにする
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DUMMY;
					}
					else
					{
						//ダウンロードコンテンツファイルのダウンロードモード（種別がイラストのもの）
						fgcInfo.strFileType = "dlcillust";
						fgcInfo.nApi = FGCManagerApi.FGCMAPI_DLC_DOWNLOAD;
					}
				}
			}
			else if (strCmdLine.IndexOf("/DEL") != -1)
			{
				// Delete follows the /UP rule: /ADDR before /LYT, and neither leaves FGCMAPI_NONE.
				if (strCmdLine.IndexOf("/ADDR") != -1)
				{
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_ADDR_DELETE;
					fgcInfo.strFileType = "address";
				}
				else if (strCmdLine.IndexOf("/LYT") != -1)
				{
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_LYT_DELETE;
					fgcInfo.strFileType = "layout";
				}
			}
			else if (strCmdLine.IndexOf("/PRINT") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_PRINT_INFO_SEND;
			}
			else if (strCmdLine.IndexOf("/OPEN") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_CONTENTS_GROUP_OPEN;
			}
			else if (strCmdLine.IndexOf("/V:") != -1)
			{
				// The version must equal "1.0" exactly. Any other value leaves FGCMAPI_NONE. The
				// cloned raw arguments are later handed unchanged to FgcManagerV1.FGCManager,
				// which parses them itself.
				if (fgcInfo.strApiVersion == "1.0")
				{
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_LOAD_V1API;
					//v1.0対応
					fgcInfo.strBaseCmdLine = (string[])strCmds.Clone();
				}
			}
			else if (strCmdLine.IndexOf("/DECODE") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_DECODE;
			}
			else if (strCmdLine.IndexOf("/ENCODE") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_ENCODE;
			}
			else if (strCmdLine.IndexOf("/CLEAR") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_CLEAR;
			}
			else if (strCmdLine.IndexOf("/NETPRINT") != -1)
			{
				if (strCmdLine.IndexOf("/SERVICETYPE:NETPRINT") != -1)
				{
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_NETPRINT;
				}
			}
			else if (strCmdLine.IndexOf("/SUBSCRIPTIONINFO") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_GET_SUBSCRIPTION_INFO;
			}
			else if (strCmdLine.IndexOf("/REGISTSTATUS") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_GET_REGIST_STATUS;
			}
			else if (strCmdLine.IndexOf("/RESIDENT:START") != -1)
			{
				// Run has no case for the resident start or end modes. They reach the default
				// branches of both of its switches.
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_RESIDENT_START;
			}
			else if (strCmdLine.IndexOf("/RESIDENT:END") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_RESIDENT_END;
			}
			else if (strCmdLine.IndexOf("/ALLDOWNLOAD") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_ALL_CONTENTS_DOWNLOAD;
			}
			else if (strCmdLine.IndexOf("/SUPPORTTOOL") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_SUPPORTTOOL_START;
			}
			else if (strCmdLine.IndexOf("/CHKUPDATE") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_UPDATE_CHECK;
			}
			else if (strCmdLine.IndexOf("/CHKINFO") != -1)
			{
				fgcInfo.nApi = FGCManagerApi.FGCMAPI_CHK_INFO;
			}
			else if (strCmdLine.IndexOf("/POPUPURL") != -1)
			{
				//フォアグラウンドチェックなしの時
				if (strCmdLine.IndexOf("/NOCHK") != -1)
				{
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_POPUPURL_NOFORECHK;
				}
				else
				{
					fgcInfo.nApi = FGCManagerApi.FGCMAPI_POPUPURL;
				}
			}
			// /FGURUME, /DEBUG and /NOALERT are checked outside the mode chain, so they combine
			// with any mode.
			if (strCmdLine.IndexOf("/FGURUME") != -1)
			{
				//筆ぐる用起動フラグ
				fgcInfo.bFGurume = true;
			}

			// Run and RunOfMaintenance_Subscription reassign bDebug from
			// FGCCommonProductInfo.IsDebug(), which replaces this value before either of them
			// reads it.
			if (strCmdLine.IndexOf("/DEBUG") != -1)
			{
				//デバッグフラグ
				bDebug = true;
			}

			if (strCmdLine.IndexOf("/NOALERT") != -1)
			{
				//アラートオフフラグ
				bNoalert = true;
			}

			//コマンドラインを保持しておく
			fgcInfo.strExeCmdLine = string.Concat(strCmds);

		}
		#endregion

		/// <summary>
		/// Steps in order: set the debug flag, run an optional timestamp comparison, return early
		/// if it fails, show the debug dialog, dispatch the mode, show the gathered messages and
		/// the debug text, then return. The return value is the handler's status, or 0 when no
		/// handler runs.
		/// </summary>
		public int Run()
		{
			if (FGCCommonProductInfo.IsDebug())
			{
				bDebug = true;
			}
			else
			{
				bDebug = false;
			}

			// The process object collects user-facing messages in lstResMessages during the
			// handler call; Run reads them after the dispatch.
			FGCProcess fgcProcess = new FGCProcess(bDebug, 30);

			// Starting at 0 means that when offline, or when /NOALERT is set, the timestamp
			// comparison is skipped and dispatch always happens.
			int nRet = 0;

			//特定のモード以外の時
			if (bNoalert == false && fgcProcess.IsOnLine(false, "") == true)
			{
				switch (fgcInfo.nApi)
				{
					case FGCManagerApi.FGCMAPI_GET_AUTH:
					case FGCManagerApi.FGCMAPI_CONTENTS_GROUP_OPEN:
					case FGCManagerApi.FGCMAPI_PRINT_INFO_SEND:
					case FGCManagerApi.FGCMAPI_NONE:
					case FGCManagerApi.FGCMAPI_CLEAR:
					case FGCManagerApi.FGCMAPI_DECODE:
					case FGCManagerApi.FGCMAPI_ENCODE:
					case FGCManagerApi.FGCMAPI_GET_REGIST_STATUS:
					case FGCManagerApi.FGCMAPI_ALL_CONTENTS_DOWNLOAD:
					case FGCManagerApi.FGCMAPI_GET_SUBSCRIPTION_INFO:
					case FGCManagerApi.FGCMAPI_SUPPORTTOOL_START:
					case FGCManagerApi.FGCMAPI_UPDATE_CHECK:
					case FGCManagerApi.FGCMAPI_NETPRINT:
					case FGCManagerApi.FGCMAPI_CHK_INFO:
					case FGCManagerApi.FGCMAPI_POPUPURL:
					case FGCManagerApi.FGCMAPI_POPUPURL_NOFORECHK:
						break;
					//起動時初期化処理
					case FGCManagerApi.FGCMAPI_INIT:
					// Only INIT and STORE_DOWNLOAD pass true. Every other mode not listed above
					// passes false, including INIT_WITH_ADDR, the address, layout and DLC modes,
					// DUMMY, LOAD_V1API and the resident modes.
					case FGCManagerApi.FGCMAPI_STORE_DOWNLOAD:
						nRet = fgcProcess.FGCApiGetTimeAndCompare(true);
						break;
					default:
						nRet = fgcProcess.FGCApiGetTimeAndCompare(false);
						break;
				}
			}

			//更新チェック中だったら終了
			if (nRet != 0)
			{
				// Any nonzero comparison result ends Run before the mode handler runs.
				// lstResMessages is not shown on this path.
				return nRet;
			}

			//実行条件によって処理を分岐
			string strDBGMsg = "";
			if (bDebug)
			{
				// The modal dialog shows the raw joined arguments and blocks until closed, before
				// any handler runs.
				DebugDlg debugDlg = new DebugDlg(fgcInfo.strExeCmdLine);
				debugDlg.ShowDialog();
			}
			switch (fgcInfo.nApi)
			{
				case FGCManagerApi.FGCMAPI_GET_AUTH:
					if (bDebug)
					{
						strDBGMsg = "モード：認証\r\n";
						strDBGMsg += "共有メモリ名：" + this.fgcInfo.strShmName + "\r\n";
						strDBGMsg += "共有メモリミューテックス名：" + this.fgcInfo.strShmMutexName + "\r\n";
						strDBGMsg += "ID：" + this.fgcInfo.strId + "\r\n";
						strDBGMsg += "PW：" + this.fgcInfo.strPw + "\r\n";
					}
					nRet = fgcProcess.FGCModeAuth(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_INIT:
					if (bDebug)
					{
						strDBGMsg = "モード：起動時初期化処理\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeInit(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_INIT_WITH_ADDR:
					if (bDebug)
					{
						strDBGMsg = "モード：クラウド住所録初期化処理\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeAddrInit(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_ADDR_DOWNLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：住所録ファイルのダウンロード\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
						strDBGMsg += "住所録パスワード：" + this.fgcInfo.strAddrPass + "\r\n";
					}
					nRet = fgcProcess.FGCModeAddrDownload(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_ADDR_DOWNLOAD_ALL:
					if (bDebug)
					{
						strDBGMsg = "モード：住所録ファイルの一括ダウンロード\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "保存先：" + this.fgcInfo.strDirectory + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeAddrDownloads(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_ADDR_UPLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：住所録ファイルのアップロード\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
						strDBGMsg += "住所録パスワード：" + this.fgcInfo.strAddrPass + "\r\n";
					}
					nRet = fgcProcess.FGCModeAddrUpload(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_ADDR_DELETE:
					if (bDebug)
					{
						strDBGMsg = "モード：住所録ファイルの削除\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeAddrDelete(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_LYT_DOWNLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：レイアウトファイルのダウンロード\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeLytDownload(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_LYT_UPLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：レイアウトファイルのアップロード\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeLytUpload(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_LYT_DELETE:
					if (bDebug)
					{
						strDBGMsg = "モード：レイアウトファイルの削除\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeLytDelete(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_PRINT_INFO_SEND:
					if (bDebug)
					{
						strDBGMsg = "モード：印刷情報送信\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "印刷枚数：" + this.fgcInfo.nPrintCount.ToString() + "\r\n";
						strDBGMsg += "印刷種別：" + this.fgcInfo.nOutPutType.ToString() + "\r\n";
						strDBGMsg += "デバイス名：" + this.fgcInfo.strDeviceName + "\r\n";
						strDBGMsg += "拡張情報：" + this.fgcInfo.strExtended + "\r\n";
					}
					nRet = fgcProcess.FGCModePrintInfoSend(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_STORE_DOWNLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：コンテンツ購入サイト用ファイルのダウンロード\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "保存先：" + this.fgcInfo.strDirectory + "\r\n";
					}
					nRet = fgcProcess.FGCModeStoreDownload(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_CONTENTS_GROUP_OPEN:
					if (bDebug)
					{
						strDBGMsg = "モード：コンテンツグループオープン\r\n";
						strDBGMsg += "グループ情報：" + this.fgcInfo.strGroupInfo + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeContentsGroupOpen(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_DLC_DOWNLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：ダウンロードコンテンツのダウンロード\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeContentsDownload(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_DLC_LIST_DOWNLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：ダウンロードコンテンツのグループ更新\r\n";
						strDBGMsg += "種別：" + this.fgcInfo.strFileType + "\r\n";
						strDBGMsg += "対象ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeContentsDownloadGroupUpdate(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_DUMMY:
					if (bDebug)
					{
						strDBGMsg = "モード：なし\r\n";
						strDBGMsg += "種別：処理を行わない \r\n";
					}
					break;
				case FGCManagerApi.FGCMAPI_LOAD_V1API:
					if (fgcInfo.strApiVersion == "1.0")
					{
						FgcManagerV1.FGCManager fgcMgr = new FgcManagerV1.FGCManager(fgcInfo.strBaseCmdLine);
						nRet = fgcMgr.Run();
					}
					break;
				case FGCManagerApi.FGCMAPI_DECODE:
					if (bDebug)
					{
						strDBGMsg = "モード：文字列デコードモード\r\n";
						strDBGMsg += "共有メモリ名：" + this.fgcInfo.strShmName + "\r\n";
						strDBGMsg += "共有メモリミューテックス名：" + this.fgcInfo.strShmMutexName + "\r\n";
						strDBGMsg += "対象文字列：" + this.fgcInfo.strId + "\r\n";
					}
					nRet = fgcProcess.FGCModeDecode(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_ENCODE:
					if (bDebug)
					{
						strDBGMsg = "モード：文字列エンコードモード\r\n";
						strDBGMsg += "共有メモリ名：" + this.fgcInfo.strShmName + "\r\n";
						strDBGMsg += "共有メモリミューテックス名：" + this.fgcInfo.strShmMutexName + "\r\n";
						strDBGMsg += "対象文字列：" + this.fgcInfo.strId + "\r\n";
					}
					nRet = fgcProcess.FGCModeEncode(ref fgcInfo);
					break;

				// Reached when no mode switch matched, or a sub-switch such as /UP without /ADDR
				// or /LYT left the default.
				case FGCManagerApi.FGCMAPI_NONE:
					if (bDebug)
					{
						strDBGMsg = "モード：なし\r\n";
						strDBGMsg += "種別：何もしない\r\n";
					}
					nRet = 0;
					break;
				case FGCManagerApi.FGCMAPI_CLEAR:
					if (bDebug)
					{
						strDBGMsg = "モード：キャッシュクリア\r\n";
					}
					// Cache clearing takes no parameters from fgcInfo.
					nRet = fgcProcess.FGCModeClear();
					break;
				case FGCManagerApi.FGCMAPI_NETPRINT:
					if (bDebug)
					{
						strDBGMsg = "モード：ネットプリント\r\n";
						strDBGMsg += "ファイル名：" + this.fgcInfo.strFileName + "\r\n";
						strDBGMsg += "ファイルフルパス：" + this.fgcInfo.strFilePath + "\r\n";
						strDBGMsg += "メールアドレス：" + this.fgcInfo.strEmail + "\r\n";
						strDBGMsg += "ユーザー識別子：" + this.fgcInfo.strUserIdentifer + "\r\n";
					}
					nRet = fgcProcess.FGCModeNetPrint(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_GET_SUBSCRIPTION_INFO:
					if (bDebug)
					{
						strDBGMsg = "モード：サブスクリプション有効／無効チェック\r\n";
						strDBGMsg += "シリアル：" + this.fgcInfo.strSerial + "\r\n";
					}
					nRet = fgcProcess.FGCModeSubscriptionInfo(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_GET_REGIST_STATUS:
					if (bDebug)
					{
						strDBGMsg = "モード：ユーザー登録状態確認\r\n";
						strDBGMsg += "共有メモリ名：" + this.fgcInfo.strShmName + "\r\n";
						strDBGMsg += "共有メモリミューテックス名：" + this.fgcInfo.strShmMutexName + "\r\n";
						strDBGMsg += "ID：" + this.fgcInfo.strId + "\r\n";
					}
					nRet = fgcProcess.FGCModeCheckRegistStatus(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_ALL_CONTENTS_DOWNLOAD:
					if (bDebug)
					{
						strDBGMsg = "モード：素材の一括ダウンロード\r\n";
						strDBGMsg += "認証トークン：" + this.fgcInfo.strToken + "\r\n";
					}
					nRet = fgcProcess.FGCModeDownloadAllContents(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_SUPPORTTOOL_START:
					if (bDebug)
					{
						strDBGMsg = "モード：サポートコード取得\r\n";
					}
					nRet = fgcProcess.FGCModeSupportTool();
					break;
				case FGCManagerApi.FGCMAPI_UPDATE_CHECK:
					if (bDebug)
					{
						strDBGMsg = "モード：アップデート確認\r\n";
					}
					nRet = fgcProcess.FGCUpdateCheck();
					break;
				case FGCManagerApi.FGCMAPI_CHK_INFO:
					if (bDebug)
					{
						strDBGMsg = "モード：お知らせ確認\r\n";
						strDBGMsg += "URL：" + this.fgcInfo.strURL + "\r\n";
					}
					nRet = fgcProcess.FGCInfoCheck(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_POPUPURL:
				case FGCManagerApi.FGCMAPI_POPUPURL_NOFORECHK:
					if (bDebug)
					{
						strDBGMsg = "モード：ポップアップ表示\r\n";
						strDBGMsg += "URL：" + this.fgcInfo.strURL + "\r\n";
					}

					//チェック後ポップアップにかかわらずOKなら終了、NGなら処理中断のダイアログ表示
					PopUpDlg popUpDlg = new PopUpDlg();
					// NOFORECHK passes false as the second Init argument and POPUPURL passes true.
					// This is the only difference between the two modes here.
					if (fgcInfo.nApi == FGCManagerApi.FGCMAPI_POPUPURL_NOFORECHK)
					{
						popUpDlg.Init(fgcInfo.strURL, false);
					}
					else
					{
						popUpDlg.Init(fgcInfo.strURL, true);
					}
					// Result codes: 0 when getCheck returns true after the dialog closes, 1 when
					// it returns false, and 99 if showing the dialog or reading the check throws.
					try
					{
						popUpDlg.ShowDialog();
						if (popUpDlg.getCheck())
						{
							nRet = 0;
						}
						else
						{
							nRet = 1;
						}
					}
					catch
					{
						nRet = 99;
					}
					break;

				// Covers the resident start and end modes and any other value without a case. All
				// of them return 0.
				default:
					if (bDebug)
					{
						strDBGMsg = "モード：なし\r\n";
						strDBGMsg += "種別：不正なパラメーター\r\n";
					}
					nRet = 0;
					break;
			}

			//メッセージを表示する
			if (fgcProcess.lstResMessages.Count > 0)
			{
				// Messages come from whichever handler ran, or from the comparison if it added any
				// and returned 0.
				ShowMessage(fgcProcess.lstResMessages);
			}

			// Shown even when strDBGMsg is empty, for example in the v1 case.
			if (bDebug == true)
			{
				//デバッグ用
				MessageBox.Show(strDBGMsg);
			}

			return nRet;
		}


		/// <summary>
		/// エラーメッセージ出力【ダイアログ ノンモードレス】
		/// </summary>
		public void ShowMessage(List<string> lstMessage)
		{
			// Duplicates are removed keeping first-occurrence order. ["A","B","A"] shows "A", then
			// "B". string.Equals compares ordinally and is case-sensitive, so "a" and "A" both
			// appear. A null list throws at ToArray; Run calls this only when Count > 0.
			List<string> lstResponse = new List<string>();

			//同じメッセージはひとつにする
			foreach (string strMessage in lstMessage.ToArray())
			{

				// Each message is compared with every one kept so far, which is quadratic in the
				// message count.
				bool bFind = false;
				foreach (string strInList in lstResponse.ToArray())
				{
					// The inner loop keeps going after a match; bFind only ever goes from false to
					// true.
					if (strInList.Equals(strMessage))
						bFind = true;
				}

				if (!bFind)
				{
					lstResponse.Add(strMessage);
				}
			}
			// Each message opens its own modal warning box. The next box appears only after the
			// previous one is closed.
			foreach (string strMessage in lstResponse.ToArray())
			{
				MessageBox.Show(strMessage, "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		}

		/// <summary>
		/// A second entry point over the same parsed fgcInfo. It handles only DECODE and
		/// GET_SUBSCRIPTION_INFO, with no online or timestamp check, and it does not show
		/// lstResMessages. Unlike Run, the debug text appears before the handler runs.
		/// </summary>
		public int RunOfMaintenance_Subscription()
		{
			int nRet = 0;

			if (FGCCommonProductInfo.IsDebug())
			{
				bDebug = true;
			}
			else
			{
				bDebug = false;
			}

			FGCProcess fgcProcess = new FGCProcess(bDebug, 30);
			string strDBGMsg = "";
			switch (fgcInfo.nApi)
			{
				case FGCManagerApi.FGCMAPI_DECODE:
					if (bDebug)
					{
						strDBGMsg = "モード：文字列デコードモード（メンテナンス）\r\n";
						strDBGMsg += "共有メモリ名：" + this.fgcInfo.strShmName + "\r\n";
						strDBGMsg += "共有メモリミューテックス名：" + this.fgcInfo.strShmMutexName + "\r\n";
						strDBGMsg += "対象文字列：" + this.fgcInfo.strId + "\r\n";
						MessageBox.Show(strDBGMsg);
					}
					// Same decode handler as Run uses, so decode acts the same through both entry
					// points.
					nRet = fgcProcess.FGCModeDecode(ref fgcInfo);
					break;
				case FGCManagerApi.FGCMAPI_GET_SUBSCRIPTION_INFO:
					if (bDebug)
					{
						strDBGMsg = "モード：サブスクリプション有効／無効チェック（メンテナンス）\r\n";
						strDBGMsg += "シリアル：" + this.fgcInfo.strSerial + "\r\n";
						MessageBox.Show(strDBGMsg);
					}
					// Uses the maintenance subscription handler, not the FGCModeSubscriptionInfo
					// call Run makes for the same mode.
					nRet = fgcProcess.FGCModeSubscriptionOfMaintenance(ref fgcInfo);
					break;

				// Any other mode returns 0 without calling the process object.
				default:
					if (bDebug)
					{
						strDBGMsg = "モード：なし\r\n";
						strDBGMsg += "種別：不正なパラメーター\r\n";
						MessageBox.Show(strDBGMsg);
					}
					break;
			}

			// nRet is 0 unless one of the two handlers set it.
			return nRet;
		}
	}
}
