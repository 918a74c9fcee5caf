/*
 * Turns command-line switches into one numeric API code and then runs the matching FGCProcess
 * call. The constructor splits each argument at its first colon and stores any switch value
 * (token, shared-memory and mutex names, file name, file path, directory) in one FGCParamInfo. It
 * then picks the code and the debug and no-alert flags from the switch names. Run must come after
 * it because it reads only that stored state. Run shows an optional debug notice, checks the
 * server time unless /NOALERT is given, and stops on a positive result; otherwise it dispatches on
 * the code and returns the called method's result, or 99 for a code with no case.
 */
using System;
using System.Net.Security;
using System.Windows.Forms;
using System.IO.Compression;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using FgwDBDataContractSqlite;
using FgwCloudSupportToolDataContract;
using FgwCloud;

namespace FgcManagerV1
{
	public class FGCManager
	{
		/// <summary>
		/// Filled by the constructor's argument loop and then handed unchanged to whichever
		/// FGCProcess method Run selects, so every switch value reaches the API call through this
		/// one object; its nApi member holds the chosen code.
		/// </summary>
		private FGCParamInfo fgcInfo = new FGCParamInfo();
		/// <summary>
		/// Set by /DEBUG. It makes Run show a notice before the time check and a box listing the
		/// inputs before each API call, and it is also passed to FGCProcess.
		/// </summary>
		private bool bDebug = false;
		/// <summary>
		/// Nothing in this class assigns it after this initializer, so it stays false here; it only
		/// adds a line to the debug notice and is passed to FGCProcess.
		/// </summary>
		private bool bLocal = false;
		/// <summary>
		/// Set by /NOALERT. When it is true, Run skips the server-time check, nRet starts at 0, and
		/// the selected API always runs.
		/// </summary>
		private bool bNoalert = false;

		public FGCManager(string[] strCmds)
		{
			// Every argument, up to its first colon, is appended with no separator, so switch
			// values are left out. The flag tests below search this
			// joined text, so a flag is found wherever it appears in it, whichever argument it
			// came from.
			string strparam = "";

			// All arguments are read before any code is chosen, so their order does not matter,
			// except when two of them fill the same field: the later one overwrites the earlier.
			foreach (string strcmd in strCmds)
			{
				// For "/FILE:C:\work\a.dat", Split(':')[0] is "/FILE", so only that part joins
				// strparam; an argument with no colon joins whole.
				strparam += strcmd.Split(':')[0];
				// IndexOf finds the switch anywhere in the argument, not only at its start.
				// Because of the else-if chain, one argument fills at most one field, the first
				// match in this order.
				if (strcmd.IndexOf("/TOKEN:") != -1)					//認証トークン取得用の認証
				{
					// The length is Length minus the colon index minus one, which is the rest of
					// the string, so any later colons stay in the value; "/TOKEN:" alone gives an
					// empty token.
					fgcInfo.strToken = strcmd.Substring(strcmd.IndexOf(':') + 1, strcmd.Length - strcmd.IndexOf(':') - 1);
				} else if (strcmd.IndexOf("/MEM:") != -1)				//共有メモリ名
				{
					// Trim('"') strips double quotes from both ends only, so a name given in
					// quotes is stored without them, while quotes inside it stay.
					fgcInfo.strShmName = strcmd.Substring(strcmd.IndexOf(':') + 1, strcmd.Length - strcmd.IndexOf(':') - 1).Trim('"');
				}
				else if (strcmd.IndexOf("/MUTEX:") != -1)			//共有メモリミューテックス
                {
					fgcInfo.strShmMutexName = strcmd.Substring(strcmd.IndexOf(':') + 1, strcmd.Length - strcmd.IndexOf(':') - 1);
				}
				else if (strcmd.IndexOf("/FNAME:") != -1)           //ファイル名
                {
					fgcInfo.strFileName = strcmd.Substring(strcmd.IndexOf(':') + 1, strcmd.Length - strcmd.IndexOf(':') - 1);
				}
				else if (strcmd.IndexOf("/FILE:") != -1)            //ファイル
				{
					// The path keeps its drive colon: "/FILE:C:\work\a.dat" gives C:\work\a.dat,
					// and the part after the last backslash, a.dat, replaces any earlier /FNAME
					// value. With no backslash, LastIndexOf returns -1, so +1 gives 0 and the
					// whole path becomes the name.
					fgcInfo.strFilePath = strcmd.Substring(strcmd.IndexOf(':') + 1, strcmd.Length - strcmd.IndexOf(':') - 1);

					//パスの中からファイル名を抜き出す
					fgcInfo.strFileName = fgcInfo.strFilePath.Substring(fgcInfo.strFilePath.LastIndexOf('\\') + 1);
				} else if (strcmd.IndexOf("/DIR:") != -1)              //ディレクトリ
				{
					fgcInfo.strDirectory = strcmd.Substring(strcmd.IndexOf(':') + 1, strcmd.Length - strcmd.IndexOf(':') - 1);
				}
			}

			// Top-level switches are tested in this fixed order and the first match wins, so with
			// both /AUTH and /DL present the code is 0. Inside a branch the type switch picks the
			// code: "/DL" "/FLT" "/LAYT" joins to /DL/FLT/LAYT and gives 401. A code of -1 falls
			// to Run's default case.
			if (strparam.IndexOf("/AUTH") != -1)                      //認証
			{
				fgcInfo.nApi = 0;
			}
			else if (strparam.IndexOf("/TIME") != -1)                 //サーバー時刻取得
			{
				fgcInfo.nApi = 900;
			}
			else if (strparam.IndexOf("/UP") != -1)                   //アップロード
			{
				// Under /UP, /FLT selects the list uploads 200 to 203; without /FLT only /ADDR is
				// recognised here, and it gives 100.
				if (strparam.IndexOf("/FLT") != -1)                   //フリクションファイル
				{
					if (strparam.IndexOf("/ADDR") != -1)              //住所業ファイルリスト
					{
						fgcInfo.nApi = 200;
					}
					else if (strparam.IndexOf("/LAYT") != -1)         //レイアウトの一括リスト
					{
						fgcInfo.nApi = 201;
					}
					else if (strparam.IndexOf("/BKGR") != -1)         //背景の一括リスト
					{
						fgcInfo.nApi = 202;
					}
					else if (strparam.IndexOf("/IMG") != -1)          //イラストの一括リスト
					{
						fgcInfo.nApi = 203;
					}
					else
					{
						fgcInfo.nApi = -1;
					}
				}
				else if (strparam.IndexOf("/ADDR") != -1)             //住所業ファイル
				{
					fgcInfo.nApi = 100;
				}
			}
			else if (strparam.IndexOf("/DL") != -1)                   //ダウンロード
			{
				if (strparam.IndexOf("/FLT") != -1)                   //フリクションファイル
				{
					if (strparam.IndexOf("/ADDR") != -1)              //住所業ファイルリスト
					{
						fgcInfo.nApi = 400;
					}
					else if (strparam.IndexOf("/LAYT") != -1)         //レイアウトの一括リスト
					{
						fgcInfo.nApi = 401;
					}
					else if (strparam.IndexOf("/BKGR") != -1)         //背景の一括リスト
					{
						fgcInfo.nApi = 402;
					}
					else if (strparam.IndexOf("/IMG") != -1)          //イラストの一括リスト
					{
						fgcInfo.nApi = 403;
					}
					else if (strparam.IndexOf("/PAY1") != -1)         //コンテンツ購入用情報ファイル
					{
						fgcInfo.nApi = 404;
					}
					else
					{
						fgcInfo.nApi = -1;
					}
				}
				else if (strparam.IndexOf("/THUMB") != -1)            //サムネイル
				{
					if (strparam.IndexOf("/LAYT") != -1)              //レイアウト
					{
						fgcInfo.nApi = 800;
					}
					else if (strparam.IndexOf("/BKGR") != -1)         //背景
					{
						fgcInfo.nApi = 801;
					}
					else if (strparam.IndexOf("/IMG") != -1)          //イラスト
					{
						fgcInfo.nApi = 802;
					}
					else if (strparam.IndexOf("/PAY1") != -1)         //コンテンツ購入
					{
						fgcInfo.nApi = 803;
					}
					else
					{
						fgcInfo.nApi = -1;
					}
				}
				else if (strparam.IndexOf("/ADDR") != -1)             //住所業ファイル
				{
					// strFileName was filled by /FNAME or /FILE in the loop, which has already
					// finished. A non-empty name selects 300, the single address-file download; an
					// empty one selects 304, the download of several address files.
					if (fgcInfo.strFileName.Length > 0)
					{
						fgcInfo.nApi = 300;
					}
					else
					{
						fgcInfo.nApi = 304;
					}
				}
				else if (strparam.IndexOf("/LAYT") != -1)             //レイアウトの単体ファイル
				{
					fgcInfo.nApi = 301;
				}
				else if (strparam.IndexOf("/BKGR") != -1)             //背景の単体ファイル
				{
					fgcInfo.nApi = 302;
				}
				else if (strparam.IndexOf("/IMG") != -1)              //イラストの単体ファイル
				{
					fgcInfo.nApi = 303;
				}
				else
				{
					fgcInfo.nApi = -1;
				}
			}

			else if (strparam.IndexOf("/LOCK") != -1)                 //ロック
			{
				// Under /LOCK, /U chooses unlock (600) over lock (500), and both need /ADDR or the
				// code is -1. This is a substring test on the joined text, so any switch whose
				// name starts with /U also matches.
				if (strparam.IndexOf("/U") != -1)                     //ロック解除
				{
					if (strparam.IndexOf("/ADDR") != -1)              //住所業ファイル
					{
						fgcInfo.nApi = 600;
					}
					else
					{
						fgcInfo.nApi = -1;
					}
				}
				else if (strparam.IndexOf("/ADDR") != -1)             //住所業ファイル
				{
					fgcInfo.nApi = 500;
				}
				else
				{
					fgcInfo.nApi = -1;
				}
			}
			else if (strparam.IndexOf("/DEL") != -1)			      //削除
			{
				if (strparam.IndexOf("/ADDR") != -1)                  //住所業ファイル
				{
					fgcInfo.nApi = 700;
				}
				else
				{
					fgcInfo.nApi = -1;
				}
			}
			else
			{
				fgcInfo.nApi = -1;
			}

			//デバッグ
			if (strparam.IndexOf("/DEBUG") != -1)
			{
				// /DEBUG and /NOALERT are tested apart from the code choice, so they combine with
				// any API switch.
				bDebug = true;
			}

			//ノーアラート
			if (strparam.IndexOf("/NOALERT") != -1)
			{
				bNoalert = true;
			}
		}

		/// <summary>
		/// Returns the time check's result when it is positive; otherwise it returns the chosen API
		/// method's result, or 99 when nApi matches no case.
		/// </summary>
		public int Run()
		{
			//デバッグモードの通知
			if (bDebug == true)
			{

				string strmode = "FgwCloud.exeは以下のモードで実行されています。\r\n";
				strmode += "　・デバッグモード\r\n";
				if (bLocal == true)
				{
					strmode += "　・ローカルモード\r\n";
				}
				MessageBox.Show(strmode);
			}

			//APIの設定
			FGCProcess fgcExec = new FGCProcess(bLocal,bDebug);
			// Stays 0 when the time check is skipped, so the test below then lets the API run.
			int nRet = 0;

			//時刻確認
			if (bNoalert == false)
			{
				// Only codes 404 and 803 pass true to FGCApiGetTime; every other code, -1
				// included, passes false.
				switch (fgcInfo.nApi)
				{
					case 404:
					case 803:
						nRet = fgcExec.FGCApiGetTime(true);			            //コンテンツ購入系は強制ロック
						break;
					default:
						nRet = fgcExec.FGCApiGetTime(false);
						break;
				}
			}
			// Only a positive value stops here; a zero or negative result from the time check goes
			// on to the API call.
			if (nRet > 0)									//NGならリターン
			{
				return nRet;
			}

			//API別の実行
			string strtext = "";
			// Each case first shows its inputs when bDebug is set, in a message box that blocks
			// until it is closed. It then stores the API's result in nRet.
			switch (fgcInfo.nApi)
			{
				case 0:                      //認証
					if (bDebug == true)
					{
						strtext += "API：認証\r\n";
						strtext += "共有メモリ名：" + fgcInfo.strShmName + "\r\n";
						strtext += "共有メモリミューテックス名：" + fgcInfo.strShmMutexName + "\r\n";
						MessageBox.Show(strtext);
					}

					//トークンなしでAPI実行
					nRet = fgcExec.FGCApiAuth(fgcInfo);

					break;
				case 900:                       //サーバー時刻取得
					if (bDebug == true)
					{
						strtext += "API：サーバー時間取得\r\n";
						MessageBox.Show(strtext);
					}
					// Unless /NOALERT was given, the server time was already fetched once above
					// with the same false argument, so this case calls FGCApiGetTime a second
					// time.
					nRet = fgcExec.FGCApiGetTime(false);
					break;
				case 100:             //ファイルのアップロード（住所録）
					if (bDebug == true)
					{
						strtext += "API：ファイルのアップロード\r\n";
						strtext += "種別：住所録ファイル\r\n";
						strtext += "アップロード対象ファイル：" + fgcInfo.strFilePath + "\r\n";
						strtext += "アップロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiUploadAddressFile(fgcInfo);
					break;
				case 200:         //ファイルのアップロード（住所録リスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのアップロード\r\n";
						strtext += "種別：住所録ファイルリスト\r\n";
						strtext += "アップロード対象ファイル：" + fgcInfo.strFilePath + "\r\n";
						strtext += "アップロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiUploadAddressFileList(fgcInfo);
					break;
				case 201:          //ファイルのアップロード（レイアウトリスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのアップロード\r\n";
						strtext += "種別：レイアウトファイルリスト\r\n";
						strtext += "アップロード対象ファイル：" + fgcInfo.strFilePath + "\r\n";
						strtext += "アップロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiUploadLayoutFileList(fgcInfo);
					break;
				case 202:      //ファイルのアップロード（背景リスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのアップロード\r\n";
						strtext += "種別：背景ファイルリスト\r\n";
						strtext += "アップロード対象ファイル：" + fgcInfo.strFilePath + "\r\n";
						strtext += "アップロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiUploadBackGroundFileList(fgcInfo);
					break;
				case 203:          //ファイルのアップロード（イラストリスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのアップロード\r\n";
						strtext += "種別：イラストファイルリスト\r\n";
						strtext += "アップロード対象ファイル：" + fgcInfo.strFilePath + "\r\n";
						strtext += "アップロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiUploadIllustFileList(fgcInfo);
					break;
				case 300:           //ファイルのダウンロード（住所録）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：住所録ファイル\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadAddressFile(fgcInfo);
					break;
				case 304:          //ファイルのダウンロード（住所録の複数ファイルダウンロード）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：住所録ファイルの複数ファイルダウンロード\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					// This case is reached only with an empty file name, so its debug text lists
					// only the folder and the token.
					nRet = fgcExec.FGCApiDownloadAddressFiles(fgcInfo);
					break;
				case 301:            //ファイルのダウンロード（レイアウトファイル）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：レイアウト素材インストーラー\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadLayoutFile(fgcInfo);
					break;
				case 302:        //ファイルのダウンロード（背景ファイル）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：背景素材インストーラー\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadBackGroundFile(fgcInfo);
					break;
				case 303:            //ファイルのダウンロード（イラストファイル）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：イラスト素材インストーラー\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadIllustFile(fgcInfo);
					break;
				case 400:       //ファイルのダウンロード（住所録リスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：住所録ファイルリスト\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadAddressFileList(fgcInfo);
					break;
				case 401:        //ファイルのダウンロード（レイアウトリスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：レイアウト素材ファイルリスト\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadLayoutFileList(fgcInfo);
					break;
				case 402:    //ファイルのダウンロード（背景リスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：背景素材ファイルリスト\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadBackGroundFileList(fgcInfo);
					break;
				case 403:        //ファイルのダウンロード（イラストリスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：イラスト素材ファイルリスト\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadIllustFileList(fgcInfo);
					break;
				case 404:          //ファイルのダウンロード（コンテンツ購入用情報ファイル）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：コンテンツ購入用情報ファイル\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "ダウンロード対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadPay1InfoList(fgcInfo);
					break;
				case 500:               //ファイルのロック（住所業）
					if (bDebug == true)
					{
						strtext += "API：ファイルのロック\r\n";
						strtext += "種別：住所録ファイル\r\n";
						strtext += "ロック対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiLockAddressFile(fgcInfo);
					break;
				case 600:             //ファイルのロック解除（住所業）
					if (bDebug == true)
					{
						strtext += "API：ファイルのロック解除\r\n";
						strtext += "種別：住所録ファイル\r\n";
						strtext += "ロック解除対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiUnLockAddressFile(fgcInfo);
					break;
				case 700:            //ファイルの削除（住所業）
					if (bDebug == true)
					{
						strtext += "API：ファイルの削除\r\n";
						strtext += "種別：住所録ファイル\r\n";
						strtext += "削除対象ファイル名：" + fgcInfo.strFileName + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDeleteAddressFile(fgcInfo);
					break;
				case 800:     //サムネイルのダウンロード（レイアウト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：レイアウト素材の全サムネイル\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadLayoutThumbnail(fgcInfo);
					break;
				case 801:      //サムネイルのダウンロード（背景）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：背景素材の全サムネイル\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadBackGroundThumbnail(fgcInfo);
					break;
				case 802:     //サムネイルのダウンロード（イラスト）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：イラスト素材全サムネイル\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadIllustThumbnail(fgcInfo);
					break;
				case 803:     //サムネイルのダウンロード（コンテンツ購入系）
					if (bDebug == true)
					{
						strtext += "API：ファイルのダウンロード\r\n";
						strtext += "種別：コンテンツ購入の商品サムネイル\r\n";
						strtext += "ダウンロード先フォルダー：" + fgcInfo.strDirectory + "\r\n";
						strtext += "認証トークン：" + fgcInfo.strToken + "\r\n";
						MessageBox.Show(strtext);
					}
					nRet = fgcExec.FGCApiDownloadPay1Thumbnail(fgcInfo);
					break;
				default:
					if (bDebug == true)
					{
						strtext += "API：なし\r\n";
						strtext += "種別：不正なパラメーター\r\n";
						MessageBox.Show(strtext);
					}
					// 99 marks any nApi value without a case, such as the -1 set by the
					// constructor.
					nRet = 99;
					break;
			}

			return nRet;
		}
	}
}
