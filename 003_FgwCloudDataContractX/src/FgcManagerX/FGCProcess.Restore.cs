/*
 * Restores address books and layouts from cloud backups and keeps the cloud layout group list in
 * step with local changes. Each restore downloads a list file, lets the user tick entries in
 * RestoreDlg, fetches the chosen files in batches through AsyncDownloadFile, and clears its
 * temporary files in a finally block. When bOldConvert is set, each list and file download goes
 * through a second FGCProcess built with 25 instead of this one. RunCloudLayoutGroup waits until
 * server time passes the list's update time, locks the layout list on the server, updates the
 * entry for one file, syncs, unlocks, then uploads the list. Failures come back as int codes;
 * exceptions become FGC_APP_ERROR with the message added to lstResMessages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;

using FgwCloud;
using FgwCloudApi;
using FgwCloudProductInfo;
using OutputFileCollect;
using OutputFileCollect.Model;
using System.Linq;

namespace FgcManagerX
{
	public partial class FGCProcess
	{
		/// <summary>
		/// Restores selected address books into the cloud folder in fgcInfo.strDirectory. It
		/// downloads the address list, optionally merges in V1 entries, and shows the dialog. For
		/// each non-V1 pick it then downloads the record list and every record file, and rebuilds
		/// the address file. Returns 0 on success, the first failing API code, or an
		/// FGC_PROCESSRESULT value for cancel, empty selection or exception.
		/// </summary>
		public int RunDownloadAddressRestore( ref FGCParamInfo     fgcInfo , bool bOldConvert = false, bool bIsV1Restore = false )
		{
			int nRes = 0;
			string strTempPath = "";
			string sCloudDir = "";

			// Downloaded address list in TEMPDIR; the finally block deletes it on every exit path.
			string strCloudLocalAddressPath = Path.Combine( TEMPDIR , this.GetAddressFileListName() );

			// Declared outside the loop so the finally block can delete the record list named by
			// its last strFilePath.
			FGCParamInfo paramGetAddressFileList = new FGCParamInfo();
			
			// Only used when bIsV1Restore is set.
			FgcManagerV1.FGCProcess fgcV1 = new FgcManagerV1.FGCProcess(false, false);

			// 一時フォルダを後でクリアさせない
			var fgc25 = new FGCProcess(false, 25);
			fgc25.SetClearTempDirectory(false);

			try
			{
				//住所録の設定からファイルを取得
				FGCParamInfo fgcAddressFileList =new FGCParamInfo();
				fgcAddressFileList.strDirectory = Path.GetDirectoryName( strCloudLocalAddressPath );
				fgcAddressFileList.strFileName = Path.GetFileName( strCloudLocalAddressPath );
				fgcAddressFileList.strFilePath = strCloudLocalAddressPath;
				fgcAddressFileList.strToken     = fgcInfo.strToken;
				fgcAddressFileList.strFileType = "addresslist";
				// Target folder for the rebuilt address files; a name clash there gets a numbered
				// suffix further down.
				sCloudDir = fgcInfo.strDirectory; //クラウドフォルダ
				// Whichever object downloaded the list is also used for the record lists and
				// record files below, so one restore never mixes the two.
				if (bOldConvert)
				{
					nRes = fgc25.FGCApiDownloadFileList( ref fgcAddressFileList ); 
				}
				else
				{
					nRes = this.FGCApiDownloadFileList( ref fgcAddressFileList ); 
				}
				
				// Any non-success code is returned as is; nothing has been written to the cloud
				// folder yet.
				if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
				{
					// リターンを設定
					return nRes;
				}

				//パラメータ変更
				string sLocalAddressFilePath = FGCFgwDirectoryUtil.GetFgwSpecialFolder( 15 , pdtContainer.PRODUCT_VERSION_FGW ,true )+"\\FgcFileList_Address.ginfo"; 

				// Parsed cloud list; V1 entries are appended to its ofcmAddressList so that one
				// converted list feeds the dialog.
				FgwCloud.FGCXmlAddressListReader xmlAddressListCloudReader = new FgwCloud.FGCXmlAddressListReader();
				xmlAddressListCloudReader.readFile(fgcAddressFileList.strFilePath);

				#region V1のコード
				// V1 entries come from an INI-style list with a Count key and keys Item1..ItemN,
				// which are read into Address models.
				if (bIsV1Restore)
				{
					var paramUpload = new FGCParamInfo()
					{
						nApi = 400,
						strDirectory = TEMPDIR,
						strFileName = "FgcFileList_Address.ginfo",
						strFilePath = TEMPDIR + "FgcFileList_Address.ginfo",
						strToken = fgcInfo.strToken
					};

					fgcV1.FGCApiDownloadAddressFileList(paramUpload);
					// 'リストファイルを取得する'
					// 'リストファイルをAPIで取得する'
					strTempPath = paramUpload.strFilePath;

					// 'ファイル数を取得する'
					// 'ファイル数分、以下を繰り返し'
					uint lLen = FGCIniFileUtil.GetProfileInt("FgcAddressFileList", "Count", paramUpload.strFilePath, 0);

					// Keys are 1-based, so i = 0 reads "Item1" and a Count of 3 reads Item1 to
					// Item3; a Count of 0 adds nothing.
					for (int i = 0; i < lLen; i++)
					{
						string sKey = "Item" + (i + 1);
						var sRet = new ArrayList();
						var obsAddress = new OutputFileCollect.Model.Address();

						// Each item is a CSV value; fields 0, 1, 3, 4, 5 and 6 are used and field
						// 2 is skipped. A line with fewer than seven fields throws, and the outer
						// catch turns that into FGC_APP_ERROR.
						sRet = new ArrayList(FGCIniFileUtil.GetCsvValue(FGCIniFileUtil.GetProfileString("FgcAddressFileList", sKey, paramUpload.strFilePath, "")).Split(FGCIniFileUtil.CSV_SEPARATOR));
						obsAddress.name = sRet[0].ToString();
						obsAddress.fileName = sRet[1].ToString();
						// Int32.Parse throws on a non-numeric icon or record count; the restore
						// then ends with FGC_APP_ERROR.
						obsAddress.icon = Int32.Parse(sRet[3].ToString());
						obsAddress.recordCount = Int32.Parse(sRet[4].ToString());
						// Converts from second precision to the list's millisecond format, so the
						// stored time always ends in ":000".
						obsAddress.createDate = DateTime.ParseExact(sRet[5].ToString(), "yyyy/MM/dd HH:mm:ss", null).ToString( "yyyy-MM-dd HH:mm:ss:fff");  //作成日時
						obsAddress.updateDate = DateTime.ParseExact(sRet[6].ToString(), "yyyy/MM/dd HH:mm:ss", null).ToString( "yyyy-MM-dd HH:mm:ss:fff"); //更新日時
						// The value 23 is what the two selection loops test in
						// arrSelectFileProductVersions to split V1 picks from the rest.
						obsAddress.createVersion = 23;
						obsAddress.createPlatform = "windows";
						// Passing true here differs from the false used for non-V1 picks in the
						// second loop.
						obsAddress.recordListName = GetAddressRecordListName(xmlAddressListCloudReader, obsAddress.fileName, true);
						obsAddress.serverSyncStartDate = DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss:fff");  //サーバ同期開始時刻
						
						// Added after the list was read from file, so only the in-memory list
						// handed to the converter contains the V1 entries.
						xmlAddressListCloudReader.ofcmAddressList.Address.Add(obsAddress);
					}

				}
				#endregion

				//住所録の設定からファイルを取得
				
				FgcXmlAnalyzer.ConvertOldVersionAddressFileList(xmlAddressListCloudReader.ofcmAddressList, sLocalAddressFilePath, -1);
				//リカバリダイアログを表示
				RestoreDlg restoreDlg = new RestoreDlg(sLocalAddressFilePath, true);

				restoreDlg.StartPosition = FormStartPosition.CenterScreen;
				// Only the dialog caption and prompt depend on bOldConvert.
				if (bOldConvert)
				{
					restoreDlg.InitDlgText("筆ぐるめクラウドツール - 旧バージョンのクラウド住所録データを移行", "筆ぐるめ " + 30.ToString() + " のクラウド住所録へ移行する住所録にチェックを入れてください。");
				}
				else
				{
					restoreDlg.InitDlgText("筆ぐるめクラウドツール - クラウドへバックアップした住所録を戻す", "バックアップから戻す住所録にチェックを入れてください。");
				}

				// On cancel or an empty selection, the finally block still deletes the downloaded
				// list files.
				if (DialogResult.OK != restoreDlg.ShowDialog())
				{
					restoreDlg.Dispose();
					return (int)FGC_PROCESSRESULT.FGC_APP_CANCEL;
				}

				if (restoreDlg.arrSelectFileNames.Count == 0)
				{
					restoreDlg.Dispose();
					return (int)FGC_PROCESSRESULT.FGC_NOSELECTFILE;
				}

				// nCount indexes arrSelectFileProductVersions in step with arrSelectFileNames, so
				// every path through each loop, including continue, must increment it exactly
				// once.
				int nCount = 0;

				#region V1のコード
				// First pass: only picks whose product version is 23 are downloaded, one file at a
				// time, through the V1 API.
				if (bIsV1Restore)
				{
					foreach (string _sLFileName in restoreDlg.arrSelectFileNames)
					{
						if (!(int.Parse(restoreDlg.arrSelectFileProductVersions[nCount].ToString()) == 23))
						{
							nCount++;
							continue;
						}

						//住所録をAPIで取得する
						FGCParamInfo fgcDownload = new FGCParamInfo();
						fgcDownload.strToken = fgcInfo.strToken;
						fgcDownload.strFileName = _sLFileName;
						fgcDownload.strFileType = fgcInfo.strFileType;
						fgcDownload.strDirectory = fgcInfo.strDirectory;

						// Any result above RESULTTYPE_SUCCESS stops the whole restore, and the
						// value returned is the code from this call.
						nRes = fgcV1.FGCApiDownloadAddressFile(fgcDownload);
						if (nRes > (int)FgwCloudApiResultType.RESULTTYPE_SUCCESS)
						{
							return nRes;
						}
						nCount++;
					}
				}
				#endregion

				// Second pass over the same selection, so the index restarts at 0.
				nCount = 0;

				//データ-式ファイルを作成する
				foreach (string fileName in restoreDlg.arrSelectFileNames)
				{
					// Version-23 picks were handled by the first pass and are skipped here.
					if (int.Parse(restoreDlg.arrSelectFileProductVersions[nCount].ToString()) == 23)
					{
						nCount++;
						continue;
					}

					FgcUserDataInstruction fgcPropAddress = new FgcUserDataInstruction();
					// The record list name comes from the cloud list entry, not from the address
					// file name.
					var cLocalFileName = this.GetAddressRecordListName(xmlAddressListCloudReader, fileName, false);
					// Both names must be bare file names because they are concatenated onto
					// TEMPDIR and strTempPath; a rejected pick is skipped without an error code.
					if (!IsPlainFileName(fileName) || !IsPlainFileName(cLocalFileName))
					{
						nCount++;
						continue;
					}
					
					//データ一式をダウンロードする
					paramGetAddressFileList.strDirectory = TEMPDIR ;
					// The same parameter object is reused for every pick, so only the last record
					// list path is left for the finally block.
					paramGetAddressFileList.strToken     = fgcInfo.strToken;
					paramGetAddressFileList.strFileType	 = "recordlist";
					paramGetAddressFileList.strFileName  = cLocalFileName;
					paramGetAddressFileList.strFilePath  = TEMPDIR + cLocalFileName;
					if (bOldConvert)
					{
						nRes = fgc25.FGCApiDownloadFileList(ref paramGetAddressFileList);
					}
					else
					{
						nRes = FGCApiDownloadFileList(ref paramGetAddressFileList);
					}
					// A failed record list download ends the whole restore with that code; earlier
					// picks stay restored.
					if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
					{
						// リターンを設定
						return nRes;
					}

					// The record list names the server-side record files that make up this address
					// book.
					FGCXmlRecordListReader   xmlRecordListReader = new FGCXmlRecordListReader();
					xmlRecordListReader.readFile(paramGetAddressFileList.strFilePath);


					//サーバ上に存在するデータファイルを取得する
					fgcPropAddress.strServerFileNewDownload = FgcXmlAnalyzer.GetAllRecordFile(xmlRecordListReader.ofcmRecordList,pdtContainer.FGCLOUD_RECORDFILE_EXT_SERVER);
					
					// Pending downloads, sent in batches of pdtContainer.ASYNC_LIMIT.
					List<FGCParamInfo > DownloadParamList = new List<FGCParamInfo>();
					// One working folder per address book, named after the file without its
					// extension, e.g. "home.fga" uses TEMPDIR + "home".
					strTempPath = TEMPDIR + System.IO.Path.GetFileNameWithoutExtension(fileName);

					if (!Directory.Exists(strTempPath)) 
					{
						FGCDirectoryIOUtil.CreateDirectory(strTempPath);
					}
					//Download or CreateFile
					foreach (string fileAddress in fgcPropAddress.strServerFileNewDownload)
					{
							// Record names with path parts are dropped silently and do not count
							// toward a batch.
							if (!IsPlainFileName(fileAddress)) continue;

							FGCParamInfo fgcAsyncDownload = new FGCParamInfo();
							fgcAsyncDownload.strToken       =  fgcInfo.strToken;
							fgcAsyncDownload.strFileType    = "record";
							fgcAsyncDownload.strFileName    = fileAddress;
							fgcAsyncDownload.strDirectory   = strTempPath;
							fgcAsyncDownload.strFilePath    =  strTempPath +"\\" + fileAddress;

							DownloadParamList.Add( fgcAsyncDownload );

							// With a limit of 10 and 23 record files, batches of 10 and 10 go out
							// here and the last 3 go out after the loop.
							if( DownloadParamList.Count == pdtContainer.ASYNC_LIMIT )
							{
								if (bOldConvert)
								{
									nRes = fgc25.AsyncDownloadFile( DownloadParamList.ToArray() , (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_ADDRESSRESTORE );
								}
								else
								{
									nRes = AsyncDownloadFile((DownloadParamList.ToArray()), (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_ADDRESSRESTORE);
								}
								if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
								{
									return nRes;
								}
								
								// Empties the batch so the next ASYNC_LIMIT entries start a fresh
								// one.
								DownloadParamList.RemoveRange( 0 , DownloadParamList.Count );
							}
					}

					// Sends the remainder smaller than ASYNC_LIMIT; nothing is sent when the count
					// divided evenly.
					if( DownloadParamList.Count > 0 )
					{
						if (bOldConvert)
						{
							nRes = fgc25.AsyncDownloadFile(DownloadParamList.ToArray(), (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_ADDRESSRESTORE);
						}
						else
						{
							nRes = AsyncDownloadFile(DownloadParamList.ToArray(), (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_ADDRESSRESTORE);
						}
						if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
						{
							return nRes;
						}

						DownloadParamList.RemoveRange( 0 , DownloadParamList.Count );
					}

					//ローカルにファイルがあるか
					var cLocalAddressFilePath = sCloudDir +"\\"+ fileName;
					// Avoids overwriting an existing address file. If "home.fga" and "home_01.fga"
					// exist, "home_02.fga" is used. If all of _01 to _99 exist, the original path
					// is kept.
					if ( File.Exists(cLocalAddressFilePath) )
					{
						string strExtLocalAddressFilePath = "";
						for (int j = 1; j < 100; j++)
						{
							strExtLocalAddressFilePath = sCloudDir + "\\" + Path.GetFileNameWithoutExtension(fileName) + string.Format("_{0:D2}", j) + ".fga";
							if ( !File.Exists(strExtLocalAddressFilePath) )
							{
								cLocalAddressFilePath = strExtLocalAddressFilePath;
								break;
							}
						}
					}
					

					//"データ一式を作成する
					if (bOldConvert)
					{
						// Old-convert path: fixes the local record file against the record list,
						// builds the address file inside the working folder, then copies it out
						// with overwrite false.
						CorrectAddressInfo( System.IO.Path.Combine(strTempPath , Path.GetFileNameWithoutExtension(fileName) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL), xmlRecordListReader );
						fgc25.J2FCreateFile( strTempPath , Path.Combine(strTempPath , fileName) );
						//住所録ファイルをコピーする
						FGCFileIOUtil.Copy( System.IO.Path.Combine(strTempPath , fileName) , cLocalAddressFilePath , false );
					}
					else
					{
						// The normal path builds the address file straight at its final location.
						J2FCreateFile(strTempPath, cLocalAddressFilePath);
					}
					

					//一時ディレクトリを削除する
					if (System.IO.Directory.Exists(strTempPath) )
					{
						// Attributes are reset first because File.Delete refuses read-only files.
						foreach (string fList in System.IO.Directory.GetFiles(strTempPath))
						{
							System.IO.File.SetAttributes(fList, FileAttributes.Normal);
							FGCFileIOUtil.Delete(fList);
						}
						
						// The working folder is removed per pick, so only the last one can be left
						// for the finally block.
						FGCDirectoryIOUtil.Delete(strTempPath, true);
					}
					// Removes this pick's record list before the next pick reuses the same
					// parameter object.
					if (File.Exists(paramGetAddressFileList.strFilePath))
					{
						System.IO.File.SetAttributes(paramGetAddressFileList.strFilePath, FileAttributes.Normal);
						FGCFileIOUtil.Delete(paramGetAddressFileList.strFilePath);
					}
					nCount++;
				}

				//後処理
				restoreDlg.Dispose();


			}
			catch (Exception e)
			{
				// The exception text is kept for the caller and the code stays generic.
				lstResMessages.Add(e.Message);
				return (int)FGC_PROCESSRESULT.FGC_APP_ERROR;
			}
			finally
			{
				
				// Runs on every return, including cancel and the early API error returns.
				if (File.Exists(strCloudLocalAddressPath))
				{
					FGCFileIOUtil.Delete(strCloudLocalAddressPath);
				}
				if (File.Exists(Path.Combine(TEMPDIR, "FgcFileList_Address.ginfo")))
				{
					FGCFileIOUtil.Delete(Path.Combine(TEMPDIR, "FgcFileList_Address.ginfo"));
				}
				
				//エラーにより処理を抜けた時片付ける
				if (Directory.Exists(strTempPath))
				{
					// strTempPath still names the folder of the pick that was in progress when an
					// error stopped the loop; after a V1-only run it holds a file path, so
					// Directory.Exists is false.
					foreach (string fTemp in Directory.GetFiles(strTempPath))
					{
						System.IO.File.SetAttributes(fTemp, FileAttributes.Normal);
						FGCFileIOUtil.Delete(fTemp);
					}
					
					FGCDirectoryIOUtil.Delete(strTempPath, true);
				}

				if(File.Exists(paramGetAddressFileList.strFilePath))
				{
					FGCFileIOUtil.Delete(paramGetAddressFileList.strFilePath);
				}
			}
			
			//正常終了
			return 0;

		}



		// ---------------------------------------------------------------------------
		// メッセージ   ： クラウドレイアウトのリストアに伴うメソッド
		// パラメータ   ： 
		// ---------------------------------------------------------------------------
		public int RunDownloadLayoutRestore( ref FGCParamInfo     fgcInfo , bool bOldConvert = false)
		{
			// Restores layouts into fgcInfo.strDirectory. It downloads the layout list, downloads
			// every server layout not already present locally, shows the dialog, then deletes
			// every file in that folder the user did not tick. Returns 0, the list download code,
			// FGC_APP_CANCEL, FGC_NOSELECTFILE or FGC_APP_ERROR.
			int nRes = 0;
			string localFileName =  this.GetLayoutFileListName();

			try
			{
				// Built inside try so a failure in the constructor is reported as FGC_APP_ERROR.
				var fgc25 = new FGCProcess(this.bDebug, 25);
				fgc25.SetClearTempDirectory(false);
				
				// 'レイアウト一覧を取得する'
				FGCParamInfo fgcLLayoutFileList = new FGCParamInfo();
				fgcLLayoutFileList.strDirectory = fgcInfo.strDirectory;
				fgcLLayoutFileList.strFileName = localFileName;
				// The list is written into the target folder itself; the finally block deletes it.
				fgcLLayoutFileList.strFilePath = Path.Combine(fgcInfo.strDirectory, localFileName );
				fgcLLayoutFileList.strToken = fgcInfo.strToken;
				fgcLLayoutFileList.strFileType = "layoutlist";
				string sCloudDir = fgcInfo.strDirectory; //クラウドフォルダ

				if (bOldConvert)
				{
					nRes = fgc25.FGCApiDownloadFileList( ref fgcLLayoutFileList );
				}
				else
				{
					nRes = this.FGCApiDownloadFileList(ref fgcLLayoutFileList);
				}

				if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
				{
					return nRes;
				}

				// クラウドレイアウト一覧のオブジェクトを生成
				FGCXmlLayoutListReader	xmlLayoutListCloudReader = new FGCXmlLayoutListReader();
				FgcUserDataInstruction fgcPropAddress = new FgcUserDataInstruction();
				// クラウドレイアウト一覧をロード
				xmlLayoutListCloudReader.readFile(fgcLLayoutFileList.strFilePath);
				// Server file names of all layouts in the cloud list.
				fgcPropAddress.strServerFileDownload = FgcXmlAnalyzer.GetAllLayoutFile(xmlLayoutListCloudReader.ofcmLayoutList);
				
				List<FGCParamInfo > layoutDlParamList = new List<FGCParamInfo>();
				foreach(string fileAddress in fgcPropAddress.strServerFileDownload)
				{
					// Names with path parts are skipped because they are concatenated onto
					// sCloudDir.
					if (!IsPlainFileName(fileAddress)) continue;

					// V2レイアウトのみ実行するように変更
					if (!Path.GetExtension(fileAddress).Equals(FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_SERVER)) continue;

					FGCParamInfo  fgcLayoutDownload = new FGCParamInfo();
					fgcLayoutDownload.strToken = fgcInfo.strToken;
					fgcLayoutDownload.strFileType    = "layout";
					fgcLayoutDownload.strDirectory   = sCloudDir;

					//既に存在しているファイルはダウンロードしない。（リカバリで削除を考慮していないために、オリジナルが壊れる）
					if (File.Exists(sCloudDir + "\\" + Path.GetFileNameWithoutExtension(fileAddress) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL))
					{
					    continue;
					}

					fgcLayoutDownload.strFileName    = fileAddress;
					// Layouts download directly into the target folder, not a temporary one.
					fgcLayoutDownload.strFilePath    =  sCloudDir +"\\" + fileAddress;

					layoutDlParamList.Add( fgcLayoutDownload );

					// Same batching as the address restore, flushing at ASYNC_LIMIT and again
					// after the loop for the remainder.
					if( layoutDlParamList.Count == pdtContainer.ASYNC_LIMIT )
					{
						if (bOldConvert)
						{
							fgc25.AsyncDownloadFile(layoutDlParamList.ToArray(), (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_LAYOUTRESTORE);
						}
						else
						{
							AsyncDownloadFile(layoutDlParamList.ToArray(), (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_LAYOUTRESTORE);
						}

						layoutDlParamList.Clear();
					}
				}

				if( layoutDlParamList.Count > 0 )
				{
					if (bOldConvert)
					{
						fgc25.AsyncDownloadFile(layoutDlParamList.ToArray(), (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_LAYOUTRESTORE);
					}
					else
					{
						AsyncDownloadFile(layoutDlParamList.ToArray(), (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_LAYOUTRESTORE);
					}

					layoutDlParamList.Clear();
				}

				//リカバリダイアログを表示
				var restoreDlg = new RestoreDlg( null, true, true);
				// The dialog gets the folder and the downloaded list and builds its choices from
				// them.
				restoreDlg.SetTargetDirectory( sCloudDir );
				restoreDlg.InitLayoutList( fgcLLayoutFileList.strFilePath );

				restoreDlg.StartPosition = FormStartPosition.CenterScreen;
				if (bOldConvert)
				{
					restoreDlg.InitDlgText("筆ぐるめクラウドツール - 旧バージョンのクラウドレイアウトデータを移行", "筆ぐるめ " + 30.ToString() + " のクラウドレイアウトへ移行するレイアウトにチェックを入れてください。");
				}
				else
				{
					restoreDlg.InitDlgText("筆ぐるめクラウドツール - クラウドへバックアップしたレイアウトを戻す", "バックアップから戻すレイアウトにチェックを入れてください。");
				}

				if (DialogResult.OK != restoreDlg.ShowDialog())
				{
					restoreDlg.Dispose();
					return (int)FGC_PROCESSRESULT.FGC_APP_CANCEL;
				}

				if (restoreDlg.arrSelectFileNames.Count == 0)
				{
					restoreDlg.Dispose();
					return (int)FGC_PROCESSRESULT.FGC_NOSELECTFILE;
				}

				// Removes every file in the folder whose name matches no selection, using
				// case-sensitive Equals, including files this run did not download.
				foreach (var lFileName in Directory.GetFiles(sCloudDir))
				{
					var deleteFlag = true;

					foreach (var sFileName in restoreDlg.arrSelectFileNames)
					{
						if (Path.GetFileName(lFileName).Equals(sFileName))
						{
							deleteFlag = false;
							break;
						}
					}

					if (deleteFlag)
					{
						//選択されなかったファイルを削除する
						FGCFileIOUtil.Delete(lFileName);
					}
				}

			}
			catch (Exception e)
			{
				// Downloaded layouts and any deletions done before the exception stay in place.
				lstResMessages.Add(e.Message);
				return (int)FGC_PROCESSRESULT.FGC_APP_ERROR;
			}
			finally
			{
				// 一時的に作成した、レイアウトファイルリストのログを削除する
				var cLocalLayoutFilePath = Path.Combine(fgcInfo.strDirectory, localFileName);

				// Also runs after cancel or an empty selection, when the dialog step left the list
				// behind.
				if (File.Exists(cLocalLayoutFilePath))
				{
					FGCFileIOUtil.Delete(cLocalLayoutFilePath);
				}
			}

			//正常終了
			return 0;
		}

		/// <summary>
		/// Records one layout file in the cloud layout group list under a server lock. For
		/// RUNMODE_LAYOUT_UPDATE it adds or refreshes the entry for fgcInfo.strFileName; for
		/// RUNMODE_LAYOUT_DELETE it passes the end flag to UpdateLayoutFileList. It then syncs
		/// through SyncCloudLayoutGroup and uploads the list. Returns 0 on success and also when
		/// the user declines a retry or the lock is held; otherwise it returns an API or
		/// FGC_PROCESSRESULT code.
		/// </summary>
		public int RunCloudLayoutGroup( ref FGCParamInfo     fgcInfo , int nMode, bool bNoDownload = false)
		{
			int    nRes = 0;
			// True only while the server lock is held, so the finally block unlocks exactly once.
			bool bLckFlg = false;

			// ロック解除時用パラメータ
			FGCParamInfo tmpFgcInfo = new FGCParamInfo();

			// Used first for the download into TEMPDIR and later, with new paths, for the upload.
			FGCParamInfo fgcLayoutFileList = new FGCParamInfo();

			String strLayoutFileList = "";
			try
			{
				// Writes into the caller's object through ref before the group lookup that reads
				// it.
				fgcInfo.strGroupInfo = "%USER_CLOUDLAYOUTS%\\" + pdtContainer.FGWUSER_LAYOUTFILE_DIRECTORYNAME;
				FgcGroupInfo cGroupInfo = new FgcGroupInfo();
				this.GetGroupInfo( "%USER_CLOUDLAYOUTS%", fgcInfo , ref cGroupInfo );
				strLayoutFileList = cGroupInfo.strFileListName;
				
				// Local copy of the group list; it is rewritten at the end and uploaded from here.
				String strAppLayoutListFile = FGCFgwDirectoryUtil.GetFgwSpecialFolder( 14 , pdtContainer.PRODUCT_VERSION_FGW ,true )+"\\"+strLayoutFileList; 
				String strLayoutRootFolder  = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath(cGroupInfo.strGroupPath,pdtContainer.PRODUCT_VERSION_FGW);

				//ローカルにレイアウト一覧が存在しているか
				var localLayoutGroupExists = true;
				// Decides both whether a sync time is sent with the download and whether the
				// download seeds the local list.
				if (System.IO.File.Exists(strAppLayoutListFile))
				{
					localLayoutGroupExists = true;
				}
				else
				{
					localLayoutGroupExists = false;
				}
				
				// クラウドレイアウト一覧をダウンロードする
				fgcLayoutFileList.strDirectory = TEMPDIR;
				fgcLayoutFileList.strFileName = strLayoutFileList;
				fgcLayoutFileList.strFilePath = TEMPDIR + strLayoutFileList;
				fgcLayoutFileList.strToken = fgcInfo.strToken;
				fgcLayoutFileList.strFileType = "layoutlist";
				// With a local list, its updateDate is sent as dtSyncTime; without one, dtSyncTime
				// keeps its default.
				if (localLayoutGroupExists)
				{
					var xmlGroupLyoutListReader = new FGCXmlLayoutListReader();
					xmlGroupLyoutListReader.readFile(strAppLayoutListFile);
					

					fgcLayoutFileList.dtSyncTime = DateTime.ParseExact(xmlGroupLyoutListReader.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
				}
				

				// Any non-zero code ends here, before any lock is taken.
				nRes = FGCApiDownloadFileList(ref fgcLayoutFileList);
				if( nRes != 0 ){ return nRes; }
				//レイアウト一覧のロード

				//ローカルにレイアウトグループが無ければクラウドレイアウトグループを反映する
				if (System.IO.File.Exists(fgcLayoutFileList.strFilePath) && !localLayoutGroupExists) FGCFileIOUtil.Copy(fgcLayoutFileList.strFilePath, strAppLayoutListFile, false);

				// クラウド内レイアウト一覧のオブジェクトを生成
				var xmlLayoutListCloudReader = new FGCXmlLayoutListReader();
				// クラウド内レイアウト一覧をロード
				xmlLayoutListCloudReader.readFile( strAppLayoutListFile );

				// ダウンロードした最新クラウドレイアウトリスト
				DateTime dtServerSynchTime = FGCApiGetTime();

				// default(DateTime) is how FGCApiGetTime reports failure here and in the loops
				// below.
				if (dtServerSynchTime == default(DateTime) )
				{
					// サーバー時刻取得失敗
					return (int)FGC_PROCESSRESULT.FGC_APP_ERROR;
				}

				// クラウド内レイアウト一覧
				var xmlLayoutListCurrentCloudReader = new FGCXmlLayoutListReader();

				// ダウンロードしたファイルから比較対象を読み込むように（最終的には排他チェックが無くなるため）
				if (System.IO.File.Exists(fgcLayoutFileList.strFilePath))
				{
					// Prefers the freshly downloaded list for the time check and falls back to the
					// local list when no file came back.
					xmlLayoutListCurrentCloudReader.readFile(fgcLayoutFileList.strFilePath);
				}
				else
				{
					xmlLayoutListCurrentCloudReader.readFile(strAppLayoutListFile);
				}

				// Polls up to FGC_COMMON_GET_TIME_RETRY_COUNT times, sleeping between polls, until
				// the list's updateDate is earlier than server time. If it never is, the user may
				// start another full round (Yes) or stop with 0 (No).
				while (true)
				{ // サーバークラウドとの時間差を比較して待つ。
					for(int i = 0; i < FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
					{
						var productionLayoutTime = DateTime.ParseExact(xmlLayoutListCurrentCloudReader.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
						if(productionLayoutTime.CompareTo(dtServerSynchTime) < 0)
						{
							break;
						}

						Thread.Sleep(FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_INTERVAL);

						dtServerSynchTime = FGCApiGetTime();
						if( dtServerSynchTime == default(DateTime) )
						{
							// サーバー時刻取得失敗
							return (int)FGC_PROCESSRESULT.FGC_APP_ERROR;
						}
					}

					var productionLayoutTime2 = DateTime.ParseExact(xmlLayoutListCurrentCloudReader.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
					// Still not earlier after all retries; this is the case that reaches the
					// prompt.
					if(productionLayoutTime2.CompareTo(dtServerSynchTime) >= 0)
					{ // 現在時刻より前の時刻にならなかった。同期異常。
						if(DialogResult.Yes == System.Windows.Forms.MessageBox.Show("クラウドレイアウトの更新ができませんでした。\r\n再度実行しますか？", "筆ぐるめクラウドツール", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
						{	// 続行
							continue;
						}
						else
						{	// 中断 処理なし
							return 0;
						}
					}
					break;
				}

				// The local list is stamped with the server time that passed the check.
				xmlLayoutListCloudReader.ofcmLayoutList.updateDate = dtServerSynchTime.ToString("yyyy-MM-dd HH:mm:ss:fff");

				if (System.IO.File.Exists(fgcLayoutFileList.strFilePath))
				{
					// ローカルクラウドレイアウト一覧のオブジェクトを生成し、ダウンロードファイルからロードする
					var xmlLayoutListLocalCloudReader = new FGCXmlLayoutListReader();
					// Repairs a downloaded list that has no layouts and a createDate equal to
					// DateTime.MinValue by writing and uploading the local list.
					xmlLayoutListLocalCloudReader.readFile(fgcLayoutFileList.strFilePath);
					// 内容が無かったら、修正（稀にリカバリ時にレコードが無くなる個所の修正）
					if (xmlLayoutListLocalCloudReader.ofcmLayoutList.Layout.Count == 0)
					{
						// ParseExact throws on an empty or malformed createDate, which surfaces as
						// FGC_APP_ERROR.
						if (DateTime.ParseExact(xmlLayoutListLocalCloudReader.ofcmLayoutList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == default(DateTime))
						{
							if (DateTime.ParseExact(xmlLayoutListCloudReader.ofcmLayoutList.createDate, "yyyy-MM-dd HH:mm:ss:fff", null) == default(DateTime))
							{
								xmlLayoutListCloudReader.ofcmLayoutList.createDate = dtServerSynchTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
								xmlLayoutListCloudReader.ofcmLayoutList.updateDate = dtServerSynchTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
							}
							
							// The local list is written before the upload because the upload reads
							// strAppLayoutListFile.
							xmlLayoutListCloudReader.writeFile(strAppLayoutListFile);

							FGCParamInfo fgcUplaodLayoutListFileParam = new FGCParamInfo();
							fgcUplaodLayoutListFileParam.strDirectory = FGCFgwDirectoryUtil.GetFgwSpecialFolder(14 , pdtContainer.PRODUCT_VERSION_FGW ,true );
							fgcUplaodLayoutListFileParam.strFileName = strLayoutFileList;
							fgcUplaodLayoutListFileParam.strFilePath = strAppLayoutListFile;
							fgcUplaodLayoutListFileParam.strToken = fgcInfo.strToken;
							fgcUplaodLayoutListFileParam.strFileType = "layoutlist";
							fgcUplaodLayoutListFileParam.dtSyncTime = dtServerSynchTime;

							// Runs before the lock is taken, so this upload is not covered by it.
							nRes = this.FGCApiUpdateFileList(ref fgcUplaodLayoutListFileParam);
							if (nRes != 0)
							{
								return nRes;
							}
						}
					}
				}
				
	//Ontime表の"レイアウトグループロック取得"チェックなので、ロックをかける
		tmpFgcInfo.strToken = fgcInfo.strToken;
		// The lock targets the group list file, using the server time as the request time.
		tmpFgcInfo.strFileType = "layoutlist";
		tmpFgcInfo.strFileName = strLayoutFileList;
		tmpFgcInfo.fgcLckVal.dtLockReqTime = dtServerSynchTime;
		// A non-success code is returned before bLckFlg is set, so nothing is unlocked.
		nRes = this.FGCApiLockFile( ref tmpFgcInfo, tmpFgcInfo.strFileType );
		if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
		{
			return nRes;
		}

		// Lock refused: when the gap between request and response times is over nTimeOut seconds,
		// it force-unlocks and tries once more. With nTimeOut 60, a 90-second gap forces it and a
		// 30-second gap shows the message at once.
		if( tmpFgcInfo.fgcLckVal.bLockSuccess == false ) 
		{
			//タイムアウト判定
			if( ( ( tmpFgcInfo.fgcLckVal.dtLockReqTime - tmpFgcInfo.fgcLckVal.dtLockResTime ).TotalSeconds) > tmpFgcInfo.fgcLckVal.nTimeOut )
			{
				// 強制解除してリトライ
				tmpFgcInfo.fgcLckVal.bForciblyUnLock = true;
				FGCApiUnLockFile( ref tmpFgcInfo ,tmpFgcInfo.strFileType );
				nRes = this.FGCApiLockFile( ref tmpFgcInfo ,tmpFgcInfo.strFileType );
				if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
				{
					return nRes;
				}
				if( tmpFgcInfo.fgcLckVal.bLockSuccess == false )
				{
					System.Windows.Forms.MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。" ,"筆ぐるめクラウドツール",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Asterisk);
					// Returns 0 after the message, so the caller cannot tell this from success by
					// the code alone.
					return 0;
				}
			}
			else 
			{
				System.Windows.Forms.MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。" ,"筆ぐるめクラウドツール",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Asterisk);
				return 0;
			}
		}
				
				// From here on, any return or exception unlocks in the finally block.
				bLckFlg = true;
		//モードに応じた更新処理
				
				//更新の場合
		var updateProcessEndFlag = false;
		// Only delete mode sets this flag; UpdateLayoutFileList receives it both times it is
		// called.
		if(nMode == FGCProcess.RUNMODE_LAYOUT_DELETE)
		{
			updateProcessEndFlag = true;
		}

				// Replaced on the next line by the lookup result.
				var fgcAddlayout = new OutputFileCollect.Model.Layout();

				//更新モード
				fgcAddlayout = FgcXmlAnalyzer.GetLayoutFromFileName( xmlLayoutListCloudReader.ofcmLayoutList,System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName)+pdtContainer.FGCLOUD_LAYOUTFILE_EXT_SERVER, pdtContainer.PRODUCT_VERSION_FGW);

				// An empty fileName from the lookup means the layout is not in the list yet.
				if( nMode == FGCProcess.RUNMODE_LAYOUT_UPDATE )
				{
					// 新規の場合
					if (fgcAddlayout.fileName == "")
					{
						// クラウド内ファイル数上限数チェックを行う
						if (fgcAddlayout.fileName == "" && xmlLayoutListCloudReader.ofcmLayoutList.Layout.Count >= pdtContainer.FGCLOUD_UPLOADLIMIT_LAYOUT)
						{
							// At the upload limit the user may save a copy elsewhere; either
							// answer returns FGC_UPLOADLIMIT_EXCEEDED without uploading.
							var sMessageStr = "ファイルのアップロード数が上限に達しているため、" + fgcInfo.strFileName + "をクラウドにアップロードできません。\r\n"
								+ "ファイルを他のフォルダーへ保存してください。\r\n"
								+ "「キャンセル」を選択すると" + fgcInfo.strFileName + "を削除して終了します。";
							if (System.Windows.Forms.DialogResult.OK == System.Windows.Forms.MessageBox.Show(sMessageStr, "筆ぐるめクラウドツール",MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question))
							{
								System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
								saveFileDialog1.FileName = fgcInfo.strFileName;
								saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
								saveFileDialog1.Filter = "筆ぐるめレイアウトファイル(*.fgl)|*.fgl";
								saveFileDialog1.FilterIndex = 1;
								saveFileDialog1.Title = "保存先を選択してください。";
								saveFileDialog1.RestoreDirectory = true;

								if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
								{
									if (File.Exists(saveFileDialog1.FileName))
									{
										// The copy below does not overwrite, so an existing target
										// is deleted first.
										FGCFileIOUtil.Delete(saveFileDialog1.FileName);
									}
									// Copies from the group's local layout folder.
									FGCFileIOUtil.Copy(strLayoutRootFolder + "\\" + fgcInfo.strFileName, saveFileDialog1.FileName, false);
								}
							}
							return (int)FGC_PROCESSRESULT.FGC_UPLOADLIMIT_EXCEEDED;

						}

						// A new entry gets identical create and update times from the server
						// clock.
						fgcAddlayout.createDate = dtServerSynchTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
						fgcAddlayout.updateDate = dtServerSynchTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
						// Keeps the base name and swaps in the server extension, e.g. "card.fgl"
						// becomes "card" + FGCLOUD_LAYOUTFILE_EXT_SERVER.
						fgcAddlayout.fileName = System.IO.Path.GetFileNameWithoutExtension(fgcInfo.strFileName) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_SERVER;

					}
					   // 自動変換での更新
					fgcAddlayout.serverSyncStartDate = dtServerSynchTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
					// Existing and new entries both get the server time as their sync start and
					// update time.
					fgcAddlayout.updateDate = dtServerSynchTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
				}
				
				// The entry goes into the in-memory list before the sync, so SyncCloudLayoutGroup
				// sees it.
				FgcXmlAnalyzer.UpdateLayoutFileList( fgcAddlayout, ref xmlLayoutListCloudReader, updateProcessEndFlag);

				Boolean bUploadFlag = true;
				// The sync can clear bUploadFlag, which skips the final upload.
				nRes = this.SyncCloudLayoutGroup(fgcLayoutFileList, strLayoutFileList, strLayoutRootFolder, strAppLayoutListFile,  ref fgcInfo, ref xmlLayoutListCloudReader, ref bUploadFlag,bNoDownload);
				if( nRes != 0 ){ return nRes; }

				// サーバー時刻取得
				DateTime svrLayoutGroupTime  = FGCApiGetTime();
				//'比較してダメだったらリトライ
				for (int i = 0; i < FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_COUNT; i++)
				{ // ダウンロードした最新のレイアウトリストを比較して、もし同じであれば、サーバークラウドとの時間差を絶対に確かなものにする。
					// Each retry refreshes dtServerSynchTime, while svrLayoutGroupTime keeps the
					// value read just before the loop.
					if (svrLayoutGroupTime.CompareTo(dtServerSynchTime) > 0) break;

					System.Threading.Thread.Sleep(FGCCommonProductInfo.FGC_COMMON_GET_TIME_RETRY_INTERVAL);

					dtServerSynchTime = FGCApiGetTime();
				}

				// ループで終われなかったら、リトライ
				if(svrLayoutGroupTime.CompareTo(dtServerSynchTime) <= 0 ) 
				{
					var productionLayoutGroupTime = DateTime.ParseExact(xmlLayoutListCloudReader.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
					svrLayoutGroupTime = productionLayoutGroupTime.AddSeconds(1);
				}

				// The finish time is written to the entry only when it is still in the list after
				// the sync.
				if (nMode == RUNMODE_LAYOUT_UPDATE)
				{
					//更新の場合
					foreach (OutputFileCollect.Model.Layout objLayout in xmlLayoutListCloudReader.ofcmLayoutList.Layout)
					{
						//要素を検索、対象が新規の場合
						if (objLayout.fileName.Equals(fgcAddlayout.fileName))
						{
							fgcAddlayout.serverSyncFinishDate = svrLayoutGroupTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
							FgcXmlAnalyzer.UpdateLayoutFileList(fgcAddlayout, ref xmlLayoutListCloudReader, updateProcessEndFlag);
							break;
						}
					}
				}
				
				// The file is deleted and fully rewritten from the in-memory list.
				if (System.IO.File.Exists(strAppLayoutListFile))
				{
					FGCFileIOUtil.Delete(strAppLayoutListFile);
				}

				xmlLayoutListCloudReader.writeFile( strAppLayoutListFile );
				
				//ダウンロードしたファイルを削除する
				FGCFileIOUtil.Delete( fgcLayoutFileList.strFilePath );

		//Ontime表の"レイアウトグループロック解除"チェックなので、ロック解除をかける
		nRes = this.FGCApiUnLockFile( ref tmpFgcInfo ,tmpFgcInfo.strFileType );
		// On failure bLckFlg stays true, so the finally block tries to unlock again.
		if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
		{
			return nRes;
		}

		// Cleared so the finally block does not unlock a second time.
		bLckFlg = false;

				// The upload happens after the unlock and carries svrLayoutGroupTime as its sync
				// time.
				if( bUploadFlag)
				{
					fgcLayoutFileList.strDirectory = System.IO.Path.GetDirectoryName( strAppLayoutListFile );
					fgcLayoutFileList.strFileName = System.IO.Path.GetFileName( strAppLayoutListFile );
					fgcLayoutFileList.strFilePath = strAppLayoutListFile;
					fgcLayoutFileList.strToken = fgcInfo.strToken;
					fgcLayoutFileList.strFileType = "layoutlist";
					fgcLayoutFileList.dtSyncTime = svrLayoutGroupTime;
					nRes = this.FGCApiUpdateFileList(ref fgcLayoutFileList);
				if( nRes != FgwCloudApiResultType.RESULTTYPE_SUCCESS )
				{
					return nRes;
				}
				}

			
			}
			catch (Exception e)
			{
				// If the lock is held, the finally block still releases it.
				lstResMessages.Add(e.Message);
				return (int)FGC_PROCESSRESULT.FGC_APP_ERROR;
			}
			finally
			{
				// ロックをかけていたら解除する
				if (bLckFlg)
				{
					// Its result is ignored, since the method is already returning.
					FGCApiUnLockFile(ref tmpFgcInfo, tmpFgcInfo.strFileType);
				}

				// 一時的に作成したレイアウトリストのログを削除する
				var tempFileName = this.TEMPDIR + strLayoutFileList;
				// Removes the downloaded list copy in TEMPDIR when the normal path did not already
				// delete it.
				if (File.Exists(tempFileName))
				{
					FGCFileIOUtil.Delete(tempFileName);
				}

			}

			//ここまで来たら処理終了
			return 0;
		}
		/// <summary>
		/// True only for a bare file name. "a.fga" passes; "", ".", ".." and "sub\\a.fga" fail
		/// because the path separators are in GetInvalidFileNameChars. The final comparison rejects
		/// anything from which GetFileName would strip a directory part.
		/// </summary>
		private static bool IsPlainFileName(string name)
		{
			if (string.IsNullOrEmpty(name) || name == "." || name == "..") return false;
			if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return false;
			return name == Path.GetFileName(name);
		}

		/// <summary>
		/// Runs one batch of downloads, waits for it, and maps a timeout or any counted error to
		/// FGC_APP_ERROR. The restore callers pass only non-empty batches, which the fgcInfo[0]
		/// read needs.
		/// </summary>
		public int AsyncDownloadFile(FGCParamInfo[] fgcInfo, int nMode)
		{
			// For the two restore modes, GetPInfo3 is first called with "userfile" and the first
			// entry's token.
			if (nMode == (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_ADDRESSRESTORE || nMode == (int)FGC_ASYNCDOWNLOADMODE.FGC_ASYNCMODE_LAYOUTRESTORE)
			{
				GetPInfo3("userfile", fgcInfo[0].strToken);
			}
			
			// Reset before each batch so errors are counted per batch.
			nAsyncDownloadErrorCount = 0;
			// Waits at most one minute per file in the batch, e.g. 5 files give 300000 ms; past
			// that the call returns an error without the task finishing.
			if (!this.AsyncDownloadFileRun( fgcInfo , nMode ).Wait(fgcInfo.Length * 60000))
			{
				return (int)FGC_PROCESSRESULT.FGC_APP_ERROR;
			}

			// The task may finish within the wait and still have recorded failures; any count
			// above 0 is an error.
			if (nAsyncDownloadErrorCount > 0)
			{
				return (int)FGC_PROCESSRESULT.FGC_APP_ERROR;
			}

			// Success is reported with the same code the callers compare against.
			return (int)FgwCloudApiResultType.RESULTTYPE_SUCCESS;
		}
	}
}
