/*
 * Synchronizes local data with a cloud service: the record files behind each address book, layout
 * files, store thumbnails and downloadable-content thumbnails. Each sync method reads a local XML
 * list file and the server's copy of it, and asks FgcXmlAnalyzer to compare them into instruction
 * lists of files to delete, download or upload. It then carries out those transfers in batches of
 * pdtContainer.ASYNC_LIMIT and finally replaces the local list. SyncCloudRecord also holds a
 * server lock on the record list for the whole run and converts between the address book file and
 * per-record files through a temporary directory. Public methods return a status code; any
 * exception adds its message to lstResMessages and yields 102.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization.Json;
using Ionic.Zlib;
using Ionic.Zip;

namespace FgcManagerX
{
	/// <summary>
	/// ファイル操作後の状態情報
	/// </summary>
	public partial class FGCProcess
	{

		//-----------------------------------------------------------
		// 操作対象を住所録とするメソッド群
		//-----------------------------------------------------------

		/// <summary>
		/// 指定住所録との同期メソッドです
		/// </summary>
		/// <param name="strFgaFileName">住所録ファイル名</param>
		/// <param name="strToken">トークン</param>
		/// <param name="dtStart">処理開始時刻</param>
		public int SyncCloudRecord(FgwCloud.FGCXmlAddressListReader list, string strFgaFileName, string strToken, string strCloudAddressDirectory, string strTempDirectory, DateTime dtStart, bool IsNew)
		{
			// Starts as success; each failing API call returns its own status straight away, so
			// the caller sees the first failure.
			int ret = FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;
			// The record list name is derived from the address list and the address book name; its
			// local copy sits in the address special folder.
			string strRecordListName = GetAddressRecordListName(list, strFgaFileName, false);
			string strRecordListFullPath = FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FgwCloud.FGCFgwDirectoryUtil.FgwDirectoryFolderTypeNo.E_FOLDER_ADDRESS, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strRecordListName;

			string strFgaFileFullPath = strCloudAddressDirectory + "\\" + strFgaFileName;

			// recClient, recClientLentCopy and recNext are all read from the same local list file
			// further down; only recServer comes from the download.
			FgwCloud.FGCXmlRecordListReader recClient = new FgwCloud.FGCXmlRecordListReader();
			FgwCloud.FGCXmlRecordListReader recClientLentCopy = new FgwCloud.FGCXmlRecordListReader();
			FgwCloud.FGCXmlRecordListReader recServer = new FgwCloud.FGCXmlRecordListReader();
			FgwCloud.FGCXmlRecordListReader recNext = new FgwCloud.FGCXmlRecordListReader();

			FgwCloud.FgcUserDataInstruction instRecord = new FgwCloud.FgcUserDataInstruction();

			// dtStart is sent as the lock request time so the server's reply can be measured
			// against it in the stale-lock check below.
			FgwCloud.FGCParamInfo infoDownLoadRecord = new FgwCloud.FGCParamInfo();
			infoDownLoadRecord.strToken = strToken;
			infoDownLoadRecord.strFileType = "recordlist";
			infoDownLoadRecord.strFileName = strRecordListName;
			infoDownLoadRecord.fgcLckVal.dtLockReqTime = dtStart;

			// Only true while this method holds the lock, so the finally block releases a lock it
			// took and never one it failed to get.
			bool bLocked = false;
			try
			{
				// A non-success status returns before bLocked is set, so nothing is unlocked in
				// finally.
				ret = FGCApiLockFile(ref infoDownLoadRecord, infoDownLoadRecord.strFileType);
				if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
				{
					return ret;
				}

				if(!infoDownLoadRecord.fgcLckVal.bLockSuccess)
				{
					// 自分がロックされているプロセスを起動した時間
					TimeSpan span = infoDownLoadRecord.fgcLckVal.dtLockReqTime - infoDownLoadRecord.fgcLckVal.dtLockResTime;
					// span is our request time minus dtLockResTime from the server's reply. If it
					// exceeds nTimeOut seconds the lock is treated as stale, force-unlocked, and
					// requested once more; e.g. with nTimeOut 600 and a span of 900 seconds the
					// forced path is taken, with a span of 300 the user is told to wait.
					if(span.TotalSeconds > infoDownLoadRecord.fgcLckVal.nTimeOut)
					{
						infoDownLoadRecord.fgcLckVal.bForciblyUnLock = true;
						FGCApiUnLockFile(ref infoDownLoadRecord, infoDownLoadRecord.strFileType);
						ret = FGCApiLockFile(ref infoDownLoadRecord, infoDownLoadRecord.strFileType);
						if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
						{
							return ret;
						}
						if(!infoDownLoadRecord.fgcLckVal.bLockSuccess)
						{
							MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
							// A lock still held after the retry is reported to the user but
							// returns success, so callers do not treat it as an error; nothing has
							// been synchronized.
							return FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;
						}
					}
					else
					{
						// Lock held by someone else within the timeout: same message and same
						// success return as above.
						MessageBox.Show("ファイルがロックされています。\r\nしばらく待ってから再度実行してください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Information);
						// ファイルがロックされている
						return FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;
					}
				}
				// From here on the finally block must release the lock on every exit path.
				bLocked = true;
				FgwCloud.FGCParamInfo infoDownload = new FgwCloud.FGCParamInfo();
				infoDownload.strDirectory = TEMPDIR;
				infoDownload.strToken = strToken;
				infoDownload.strFileType = "recordlist";
				infoDownload.strFileName = strRecordListName;

				// TEMPDIR is joined to the file name without a separator, unlike the other paths
				// built here with "\\".
				infoDownload.strFilePath = TEMPDIR + strRecordListName;
				// With a local list present its updateDate is sent as dtSyncTime. The text must
				// match "yyyy-MM-dd HH:mm:ss:fff" (colon before milliseconds) or ParseExact throws
				// and the method returns 102.
				bool bLocalExist = File.Exists(strRecordListFullPath);
				if(bLocalExist)
				{
					FgwCloud.FGCXmlRecordListReader recClientTime = new FgwCloud.FGCXmlRecordListReader();
					recClientTime.readFile(strRecordListFullPath);
					infoDownload.dtSyncTime = DateTime.ParseExact(recClientTime.ofcmRecordList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
				}
				ret = FGCApiDownloadFileList(ref infoDownload);

				if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
				{
					return ret;
				}

				// A downloaded list seeds a missing local list; with no download the local list is
				// copied to the temp path so the server reader below still has a file and sees the
				// same content as the client.
				if(File.Exists(infoDownload.strFilePath))
				{
					if(!bLocalExist)
					{
						FgwCloud.FGCFileIOUtil.Copy(infoDownload.strFilePath, strRecordListFullPath, false);
					}
				}
				else
				{
					FgwCloud.FGCFileIOUtil.Copy(strRecordListFullPath, infoDownload.strFilePath, false);
				}

				// クライアント(住所録とセットになったリストファイル)
				recClient.readFile(strRecordListFullPath);
				// サーバー
				recServer.readFile(infoDownload.strFilePath);
				// クライアント(住所録リストファイルのローカルリストファイル：住所録ごとに存在するリスト。このファイルが作成されたときの住所録のユーザーデータの状態を保持)
				recClientLentCopy.readFile(strRecordListFullPath);
				// クライアント（全ての住所録リスト）
				recNext.readFile(strRecordListFullPath);

				// 更新情報を取得する
				// JSONへ変換したファイル名を生成
				// 変更点を強制的に反映するため、レコードリストのローカル動機前のタイミングで存在判定。
				string jsonPath = F2JExportRecordUpdateDate(strFgaFileFullPath, strTempDirectory);

				// The JSON written by F2JExportRecordUpdateDate is deserialized from the raw
				// stream and merged into recClient, so record changes made in the address book
				// since the last sync are reflected before the comparison.
				DataContractJsonSerializer jsonSer
					= new DataContractJsonSerializer(typeof(FgwDBDataContractSqlite.FGCCloudCvtSyncData));
				FgwDBDataContractSqlite.FGCCloudCvtSyncData jsonData = new FgwDBDataContractSqlite.FGCCloudCvtSyncData();
				UTF8Encoding uft8 = new UTF8Encoding(false);            //BOMなし
				StreamReader sr = new StreamReader(jsonPath, uft8);
				FgwCloud.FgcXmlAnalyzer.UpdateRecordFileList((FgwDBDataContractSqlite.FGCCloudCvtSyncData)jsonSer.ReadObject(sr.BaseStream), ref recClient, pdtContainer.FGCLOUD_RECORDFILE_EXT_SERVER);
				sr.Close();


				// recClient now carries the merged current state, while recClientLentCopy still
				// holds the list as last written, giving CompareRecordList a base to tell local
				// from server changes; the resulting list is built into recNext.
				instRecord = FgwCloud.FgcXmlAnalyzer.CompareRecordList(recClient.ofcmRecordList, recServer.ofcmRecordList, recClientLentCopy.ofcmRecordList, ref recNext);
				// No instructions means nothing to do: the method returns success, finally
				// releases the lock, and the local list is left untouched.
				if(instRecord == null)
				{
					return ret;
				}

				// The new list is stamped with dtStart in the same format that the parse above
				// expects on the next run.
				recNext.ofcmRecordList.updateDate = dtStart.ToString("yyyy-MM-dd HH:mm:ss:fff");

				// listInfo is shared by every transfer phase below; each phase empties it before
				// the next begins.
				List<FgwCloud.FGCParamInfo> listInfo = new List<FgwCloud.FGCParamInfo>();

				FgwCloud.FGCParamInfo infoRecord = new FgwCloud.FGCParamInfo();
				infoRecord.strToken = strToken;
				infoRecord.strFileType = "record";

				// ①[サーバ]ファイル削除
				List<FgwCloud.FGCFiles> listFgcFiles = new List<FgwCloud.FGCFiles>();
				// All server deletions go out in a single request built from the instruction's
				// names.
				foreach(String strRecord in instRecord.strServerFileDelete)
				{
					FgwCloud.FGCFiles fgcFiles = new FgwCloud.FGCFiles();
					fgcFiles.filename = strRecord;
					fgcFiles.filetype = "record";
					listFgcFiles.Add(fgcFiles);
				}
				infoRecord.lstFiles = listFgcFiles;
				FGCApiDeleteFile(ref infoRecord);

				// ②[サーバ > クライアント]コピー
				foreach(String strRecord in instRecord.strServerFileDownload)
				{
					FgwCloud.FGCParamInfo paramInfoDownload = new FgwCloud.FGCParamInfo();
					paramInfoDownload.strToken = strToken;
					paramInfoDownload.strFileType = "record";
					paramInfoDownload.strFileName = strRecord;

					paramInfoDownload.strDirectory = strTempDirectory;
					paramInfoDownload.strFilePath = strTempDirectory + "\\" + strRecord;
					listInfo.Add(paramInfoDownload);

					// An equality test is enough because the list is emptied after every batch and
					// so never grows past the limit.
					if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
					{
						ret = AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
						if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
						{
							return ret;
						}
						listInfo.RemoveRange(0, listInfo.Count);
					}
				}

				// Sends the remainder that did not fill a whole batch.
				if(listInfo.Count > 0)
				{
					ret = AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
					if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
					{
						return ret;
					}
					listInfo.RemoveRange(0, listInfo.Count);
				}


				// ③[新規サーバ > クライアント]コピー
				foreach(String strRecord in instRecord.strServerFileNewDownload)
				{
					FgwCloud.FGCParamInfo paramInfoDownload = new FgwCloud.FGCParamInfo();
					paramInfoDownload.strToken = strToken;
					paramInfoDownload.strFileType = "record";
					paramInfoDownload.strFileName = strRecord;

					paramInfoDownload.strDirectory = strTempDirectory;
					paramInfoDownload.strFilePath = strTempDirectory + "\\" + strRecord;
					listInfo.Add(paramInfoDownload);

					if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
					{
						ret = AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
						if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
						{
							return ret;
						}
						listInfo.RemoveRange(0, listInfo.Count);
					}
				}
				if(listInfo.Count > 0)
				{
					ret = AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_ADDRESSRECORD);
					if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
					{
						return ret;
					}
					listInfo.RemoveRange(0, listInfo.Count);
				}

				// ④[作成&上書き]ファイル
				if(instRecord.strServerFileNewDownload.Count + instRecord.strServerFileDownload.Count + instRecord.strLocalFileDelete.Count > 0)
				{
					// 上書きの場合のみFGAが存在していると思われる。
					CorrectAddressInfo(Path.Combine(strTempDirectory, Path.GetFileNameWithoutExtension(strFgaFileFullPath) + pdtContainer.FGCLOUD_RECORDFILE_EXT_LOCAL), recNext);

					// A missing address book is created from the temp directory's contents; an
					// existing one is updated from the three instruction lists.
					if(!File.Exists(strFgaFileFullPath))
					{
						// FGA自体が存在していなかった場合は、FGAファイルを作成する。F2Jの作成&上書きの上位ルーチンを利用してFGAの作成を行う(コモンファイル作成&上書きの箇所が余分であるが割り切る)。
						J2FCreateFile(strTempDirectory, strFgaFileFullPath);
					}
					else
					{
						J2FUpdateFile(instRecord.strServerFileNewDownload, instRecord.strServerFileDownload, instRecord.strLocalFileDelete, strTempDirectory, strFgaFileFullPath);
					}
				}

				// テンポラリを削除しておく（F2Jで作成したファイルは取ってある）
				foreach(string sPath in Directory.GetFiles(strTempDirectory))
				{
					// Attributes are reset so read-only files can be deleted; clearing the
					// directory here, before the export below, keeps the exported upload files
					// from being removed.
					File.SetAttributes(sPath, FileAttributes.Normal);
					FgwCloud.FGCFileIOUtil.Delete(sPath);
				}

				// ⑤[クライアント > サーバ]コピー
				List<string> strTempPath = F2JExportFile(instRecord.strLocalFileUpload, strTempDirectory, strFgaFileFullPath);
				foreach(string path in strTempPath)
				{
					FgwCloud.FGCParamInfo paramInfoUpload = new FgwCloud.FGCParamInfo();
					paramInfoUpload.strToken = strToken;
					paramInfoUpload.strFileType = "record";
					paramInfoUpload.strFileName = Path.GetFileName(path);
					paramInfoUpload.strFilePath = path;
					paramInfoUpload.strDirectory = Path.GetDirectoryName(path);
					listInfo.Add(paramInfoUpload);
					// Uploads are batched the same way as the downloads above.
					if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
					{
						ret = AsyncUploadFile(listInfo.ToArray(), UPOLOADDMODE_BINARYFILE_ADDRESSRECORD);
						if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
						{
							return ret;
						}
						listInfo.RemoveRange(0, listInfo.Count);
					}
				}
				if(listInfo.Count > 0)
				{
					ret = AsyncUploadFile(listInfo.ToArray(), UPOLOADDMODE_BINARYFILE_ADDRESSRECORD);
					if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
					{
						return ret;
					}
					listInfo.RemoveRange(0, listInfo.Count);
				}


				//--------------------------------
				//  一番最後に同期処理の判定に関
				//  連するファイルを更新する。
				//--------------------------------
				// 更新により、ローカルファイルを書き換えるので属性を外す(ローカルリストファイル)
				if(File.Exists(strRecordListFullPath))
				{
					// The local list is rewritten only after every transfer has succeeded; an
					// earlier failing return keeps the old list, so the next run computes the same
					// differences again.
					File.SetAttributes(strRecordListFullPath, FileAttributes.Normal);
					FgwCloud.FGCFileIOUtil.Delete(strRecordListFullPath);
				}
				// 更新したリストファイル（ローカルリストファイル）を書き込む
				recNext.writeFile(strRecordListFullPath);

				// クラウド更新日時「updateDate」をAPIメソッドで上書きするため、Repositoryに存在し、不要となったローカルの住所録リストファイルを削除する
				if(File.Exists(infoDownload.strFilePath))
				{
					// The temporary server copy of the list is no longer needed once recNext has
					// been written.
					File.SetAttributes(infoDownload.strFilePath, FileAttributes.Normal);
					FgwCloud.FGCFileIOUtil.Delete(infoDownload.strFilePath);
				}

				// ロックを解除してからリストファイルを更新する
				FGCApiUnLockFile(ref infoDownLoadRecord, infoDownLoadRecord.strFileType);
				bLocked = false;

				FgwCloud.FGCParamInfo infoUpdateList = new FgwCloud.FGCParamInfo();
				infoUpdateList.strDirectory = FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FgwCloud.FGCFgwDirectoryUtil.FgwDirectoryFolderTypeNo.E_FOLDER_ADDRESS, pdtContainer.PRODUCT_VERSION_FGW, true);
				infoUpdateList.strFileName = strRecordListName;
				infoUpdateList.strFilePath = strRecordListFullPath;
				infoUpdateList.strToken = strToken;
				infoUpdateList.strFileType = "recordlist";
				infoUpdateList.dtSyncTime = dtStart;
				// The new local list is uploaded with dtStart as its sync time, matching the
				// updateDate written into recNext.
				ret = FGCApiUpdateFileList(ref infoUpdateList);
				if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
				{
					return ret;
				}
			}
			catch(Exception e)
			{
				lstResMessages.Add(e.Message);
				// Any exception, including a failed date parse or file operation, is recorded and
				// reported as 102; finally still releases the lock.
				return 102;
			}
			finally
			{
				// 処理期間中ロックされている場合はファイルの排他処理をはずす
				if(bLocked)
				{
					// Reached on every early return taken while the lock is held.
					FGCApiUnLockFile(ref infoDownLoadRecord, infoDownLoadRecord.strFileType);
				}
			}

			return FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;
		}



		/// <summary>
		/// 排他ロックを取得できるかどうかで、ファイルがロックされているかを判定します
		/// </summary>
		/// <param name="path">ファイルパス</param>
		private bool IsFileLocked(string path)
		{
			// Opens the file for read and write with FileShare.None; any exception, including a
			// missing file or denied access as well as a sharing violation, is reported as locked.
			FileStream stream = null;
			try
			{
				// ここで書き込みアクセスして排他ロックを取得する
				stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			}
			catch
			{
				// 失敗したら、常にロックされていると判定
				return true;
			}
			finally
			{
				// The stream is closed at once, so the answer reflects only the moment of the
				// check.
				if(stream != null)
				{
					stream.Close();
				}
			}
			// ファイルがロックされていない
			return false;
		}

		/// <summary>
		/// コモンJSONファイルの値を補正する
		/// </summary>
		/// <param name="strCommonJson">JSON化されたコモン情報</param>
		/// <param name="recList">FGAリスト情報</param>
		void CorrectAddressInfo(string strCommonJson, FgwCloud.FGCXmlRecordListReader recList)
		{
			// Reads the common JSON written for the address book and keeps SysInfo.RecordCount
			// equal to the number of records in the given list.
			DataContractJsonSerializer jsonSer
				= new DataContractJsonSerializer(typeof(FgwDBDataContractSqlite.FGCCloudCvtAddressInfo));
			FgwDBDataContractSqlite.FGCCloudCvtAddressInfo jsonData = new FgwDBDataContractSqlite.FGCCloudCvtAddressInfo();
			UTF8Encoding uft8 = new UTF8Encoding(false);
			StreamReader sr = new StreamReader(strCommonJson, uft8);
			jsonData = (FgwDBDataContractSqlite.FGCCloudCvtAddressInfo)jsonSer.ReadObject(sr.BaseStream);
			sr.Close();

			bool isChanged = false;
			// For example a JSON count of 120 against 118 list records sets the count to 118 and
			// rewrites the file; equal counts leave the file untouched.
			if(recList.ofcmRecordList.Record.Count != jsonData.SysInfo.RecordCount)
			{
				jsonData.SysInfo.RecordCount = recList.ofcmRecordList.Record.Count;
				isChanged = true;
			}

			if(!isChanged)
			{
				// 差分なし
				return;
			}

			// The old file is deleted and a new one created, so the rewritten JSON holds only the
			// serialized object.
			if(File.Exists(strCommonJson))
			{
				FgwCloud.FGCFileIOUtil.Delete(strCommonJson);
			}
			FileStream fs = new FileStream(strCommonJson, System.IO.FileMode.Create);
			try
			{
				jsonSer.WriteObject(fs, jsonData);
			}
			finally
			{
				fs.Close();
			}
		}


		/// <summary>
		/// 指定住所録を削除するメソッドです
		/// </summary>
		/// <param name="list">住所録リスト</param>
		/// <param name="strAddrFileNames">住所録ファイル名</param>
		/// <param name="strToken">トークン</param>
		public int DeleteAllRecord(FgwCloud.FGCXmlAddressListReader list, List<String> strAddrFileNames, string strToken)
		{
			// Stays success unless an exception occurs; the delete call's status is not assigned
			// to it.
			int ret = FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;
			try
			{
				string strRecordListName = "";
				FgwCloud.FGCParamInfo infoDelete = new FgwCloud.FGCParamInfo();
				infoDelete.strToken = strToken;

				// Each address book name adds its record list to one request, so every list is
				// deleted with the single call below; an empty name list still makes that call
				// with no files.
				foreach(string strAddrFileName in strAddrFileNames)
				{
					strRecordListName = GetAddressRecordListName(list, strAddrFileName, false);
					string strRecordListFullPath = FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FgwCloud.FGCFgwDirectoryUtil.FgwDirectoryFolderTypeNo.E_FOLDER_ADDRESS, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strRecordListName;

					FgwCloud.FGCParamInfo infoDownLoadRecord = new FgwCloud.FGCParamInfo();
					infoDownLoadRecord.strToken = strToken;
					infoDownLoadRecord.strFileType = "recordlist";
					infoDownLoadRecord.strFileName = strRecordListName;

					FgwCloud.FGCFiles fgcFilesDelete = new FgwCloud.FGCFiles();
					fgcFilesDelete.filename = strRecordListName;
					fgcFilesDelete.filetype = "recordlist";

					// lstFiles is used as created by the FGCParamInfo constructor.
					infoDelete.lstFiles.Add(fgcFilesDelete);
				}

				FGCApiDeleteFile(ref infoDelete);
			}
			catch(Exception e)
			{
				lstResMessages.Add(e.Message);
				ret = 102;
			}

			return ret;
		}


		/// <summary>
		/// 同期をとるのメソッドです
		/// </summary>
		public int SyncCloudLayoutGroup(FgwCloud.FGCParamInfo infoList, string strFileListName, string strTargetDirectory, string strLocalFileList, ref FgwCloud.FGCParamInfo fgcInfo, ref FgwCloud.FGCXmlLayoutListReader listUsrLyt, ref bool bUpdate, bool bNoDownload = false)
		{
			// listInfo is shared by the upload and download phases, each of which empties it after
			// its last batch.
			int ret = FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;

			List<FgwCloud.FGCParamInfo> listInfo = new List<FgwCloud.FGCParamInfo>();
			try
			{
				FgwCloud.FgcUserDataInstruction inst = new FgwCloud.FgcUserDataInstruction();
				FgwCloud.FGCXmlLayoutListReader listClient = new FgwCloud.FGCXmlLayoutListReader();
				// The local list must exist here, and its updateDate must match the exact format
				// or the method returns 102.
				listClient.readFile(strLocalFileList);
				infoList.dtSyncTime = DateTime.ParseExact(listClient.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);

				ret = FGCApiDownloadFileList(ref infoList);

				if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
				{
					return ret;
				}

				// サーバーファイル
				FgwCloud.FGCXmlLayoutListReader listServer = new FgwCloud.FGCXmlLayoutListReader();
				// Without a downloaded file the local list stands in for the server list.
				if(File.Exists(infoList.strFilePath))
				{
					listServer.readFile(infoList.strFilePath);
				}
				else
				{
					listServer.readFile(strLocalFileList);
				}

				FgwCloud.FGCXmlLayoutListReader listNext = new FgwCloud.FGCXmlLayoutListReader();
				listNext.readFile(strLocalFileList);
				// listUsrLyt is the caller's current list, listServer the server's and listNext
				// the local list file; the merged result is written into listClient.
				inst = FgwCloud.FgcXmlAnalyzer.CompareLayoutFileList(listUsrLyt.ofcmLayoutList, listServer.ofcmLayoutList, listNext.ofcmLayoutList, ref listClient);
				if(inst == null)
				{
					// Returns 1 when there is no instruction, and nothing is transferred.
					return 1;
				}

				// The merged list keeps the later of the caller's and the server's update dates.
				if(DateTime.ParseExact(listUsrLyt.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null) > DateTime.ParseExact(listServer.ofcmLayoutList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null))
				{
					listClient.ofcmLayoutList.updateDate = listUsrLyt.ofcmLayoutList.updateDate;
				}
				else
				{
					listClient.ofcmLayoutList.updateDate = listServer.ofcmLayoutList.updateDate;
				}

				// クライアント削除
				foreach(String strClient in inst.strLocalFileDelete)
				{
					// Deletion targets the local-extension form of the name; its ".fgt" companion
					// is removed only when that main file existed.
					string strLocDelete = strTargetDirectory + "\\" + Path.GetFileNameWithoutExtension(strClient) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
					if(File.Exists(strLocDelete))
					{
						File.SetAttributes(strLocDelete, FileAttributes.Normal);
						FgwCloud.FGCFileIOUtil.Delete(strLocDelete);
						string strUsrData = strLocDelete + ".fgt";
						if(File.Exists(strUsrData))
						{
							File.SetAttributes(strUsrData, FileAttributes.Normal);
							FgwCloud.FGCFileIOUtil.Delete(strUsrData);
						}
					}
				}

				// サーバーアップロード
				foreach(String strClient in inst.strLocalFileUpload)
				{
					FgwCloud.FGCParamInfo infoUp = new FgwCloud.FGCParamInfo();

					infoUp.strToken = fgcInfo.strToken;
					infoUp.strFileType = "layout";
					infoUp.strDirectory = strTargetDirectory;
					infoUp.strFileName = strClient;
					infoUp.strFilePath = strTargetDirectory + "\\" + strClient;

					listInfo.Add(infoUp);

					if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
					{
						AsyncUploadFile(listInfo.ToArray(), UPOLOADDMODE_BINARYFILE_LAYOUT);
						listInfo.Clear();
					}
				}

				if(listInfo.Count > 0)
				{
					AsyncUploadFile(listInfo.ToArray(), UPOLOADDMODE_BINARYFILE_LAYOUT);
					listInfo.Clear();
				}

				// サーバー削除
				FgwCloud.FGCParamInfo infoDelete = new FgwCloud.FGCParamInfo();
				infoDelete.strToken = fgcInfo.strToken;
				infoDelete.strFileType = "layout";
				infoDelete.strDirectory = strTargetDirectory;

				List<FgwCloud.FGCFiles> listFgcFiles = new List<FgwCloud.FGCFiles>();
				// Server deletions are sent as one request.
				foreach(String strServer in inst.strServerFileDelete)
				{
					FgwCloud.FGCFiles fgcFiles = new FgwCloud.FGCFiles();
					fgcFiles.filename = strServer;
					fgcFiles.filetype = "layout";
					listFgcFiles.Add(fgcFiles);
				}
				infoDelete.lstFiles = listFgcFiles;
				FGCApiDeleteFile(ref infoDelete);

				// クライアントダウンロード
				foreach(String strServer in inst.strServerFileDownload)
				{
					// Only names with the server layout extension are downloaded; a ".fgt"
					// companion of the local file is deleted first.
					if(Path.GetExtension(strServer).Equals(FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_SERVER))
					{
						string strLocDelete = strTargetDirectory + "\\" + Path.GetFileNameWithoutExtension(strServer) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL + ".fgt";
						if(File.Exists(strLocDelete))
						{
							File.SetAttributes(strLocDelete, FileAttributes.Normal);
							FgwCloud.FGCFileIOUtil.Delete(strLocDelete);
						}

						FgwCloud.FGCParamInfo infoDownload = new FgwCloud.FGCParamInfo();

						infoDownload.strToken = fgcInfo.strToken;
						infoDownload.strFileType = "layout";
						infoDownload.strDirectory = strTargetDirectory;
						infoDownload.strFileName = strServer;
						infoDownload.strFilePath = strTargetDirectory + "\\" + strServer;

						listInfo.Add(infoDownload);
						if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
						{
							AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_LAYOUT);
							listInfo.Clear();
						}
					}
				}
				if(listInfo.Count > 0)
				{
					AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_LAYOUT);
					listInfo.Clear();
				}

				// Entries needing no change are still downloaded when their local file is missing,
				// which fetches files that never arrived locally.
				foreach(String strServer in inst.strDoNothing)
				{
					FgwCloud.FGCParamInfo infoDownload = new FgwCloud.FGCParamInfo();
					infoDownload.strToken = fgcInfo.strToken;
					infoDownload.strFileType = "layout";
					infoDownload.strDirectory = strTargetDirectory;
					if(Path.GetExtension(strServer).Equals(FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_SERVER))
					{
						// 既にダウンロードされていない場合はダウンロードする
						if(!File.Exists(strTargetDirectory + "\\" + Path.GetFileNameWithoutExtension(strServer) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL))
						{
							string strLocDelete = strTargetDirectory + "\\" + Path.GetFileNameWithoutExtension(strServer) + pdtContainer.FGCLOUD_LAYOUTFILE_EXT_LOCAL + ".fgt";
							if(File.Exists(strLocDelete))
							{
								File.SetAttributes(strLocDelete, FileAttributes.Normal);
								FgwCloud.FGCFileIOUtil.Delete(strLocDelete);
							}

							infoDownload.strFileName = strServer;
							infoDownload.strFilePath = strTargetDirectory + "\\" + strServer;
							listInfo.Add(infoDownload);
							if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
							{
								AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_LAYOUT);
								listInfo.Clear();
							}
						}
					}
				}
				if(listInfo.Count > 0)
				{
					AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE_LAYOUT);
					listInfo.Clear();
				}

				// bUpdate reports whether the comparison asked for any change; strDoNothing
				// entries are not counted.
				if(inst.strLocalFileDelete.Count + inst.strLocalFileUpload.Count + inst.strServerFileDelete.Count + inst.strServerFileDownload.Count + inst.strServerFileNewDownload.Count > 0)
				{
					bUpdate = true;
				}
				else
				{
					bUpdate = false;
				}

				// Hands the merged list back to the caller through the ref parameter.
				listUsrLyt.ofcmLayoutList = listClient.ofcmLayoutList;
			}
			catch(Exception e)
			{
				lstResMessages.Add(e.Message);
				ret = 102;
			}
			return ret;
		}


		/// <summary>
		/// システムストアとアプリケーションストアを同期するのメソッドです
		/// </summary>
		public int SyncSystemStoreGroup(FgwCloud.FGCParamInfo infoList, string strFileListName, string strTargetDirectory, string strLocalFileList, ref FgwCloud.FGCParamInfo fgcInfo)
		{
			int ret = FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;

			List<FgwCloud.FGCParamInfo> listInfo = new List<FgwCloud.FGCParamInfo>();
			try
			{
				FgwCloud.FGCXmlStoreListReader listClient = new FgwCloud.FGCXmlStoreListReader();
				FgwCloud.FGCXmlStoreListReader listServer = new FgwCloud.FGCXmlStoreListReader();

				// The local list is optional here; without one no sync time is sent.
				bool bLocalExist = File.Exists(strLocalFileList);
				if(bLocalExist)
				{
					FgwCloud.FGCXmlStoreListReader listTimer = new FgwCloud.FGCXmlStoreListReader();
					listTimer.readFile(strLocalFileList);
					infoList.dtSyncTime = DateTime.ParseExact(listTimer.ofcmStoreList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
				}
				ret = FGCApiDownloadStoreFile(ref infoList);

				if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
				{
					return ret;
				}

				if(File.Exists(infoList.strFilePath))
				{
					listServer.readFile(infoList.strFilePath);
				}
				else
				{
					listServer.readFile(strLocalFileList);
				}

				// Without a local list the downloaded list is used as the client list.
				if(bLocalExist)
				{
					listClient.readFile(strLocalFileList);
				}
				else
				{
					listClient.readFile(infoList.strFilePath);
				}

				// The analyzer picks the store files to fetch for this store id, given what is
				// already in the target directory.
				List<string> lstDown = FgwCloud.FgcXmlAnalyzer.GetDownLoadStoreFileNameLists(listServer.ofcmStoreList, fgcInfo.strStoreId, strTargetDirectory);
				foreach(String strServer in lstDown)
				{
					FgwCloud.FGCParamInfo infoDownload = new FgwCloud.FGCParamInfo();

					// Store downloads carry the store id instead of a token.
					infoDownload.strFileType = "thumb";
					infoDownload.strDirectory = strTargetDirectory;
					infoDownload.strFileName = strServer;
					infoDownload.strFilePath = strTargetDirectory + "\\" + strServer;
					infoDownload.nStoreId = infoList.nStoreId;
					listInfo.Add(infoDownload);
					if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
					{
						AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_STOREFILE);
						listInfo.RemoveRange(0, listInfo.Count);
					}
				}
				if(listInfo.Count > 0)
				{
					AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_STOREFILE);
					listInfo.RemoveRange(0, listInfo.Count);
				}

				// The downloaded list replaces the local one and its temporary copy is removed.
				if(File.Exists(infoList.strFilePath))
				{
					if(bLocalExist)
					{
						File.SetAttributes(strLocalFileList, FileAttributes.Normal);
						FgwCloud.FGCFileIOUtil.Delete(strLocalFileList);
					}
					FgwCloud.FGCFileIOUtil.Copy(infoList.strFilePath, strLocalFileList, false);
					FgwCloud.FGCFileIOUtil.Delete(infoList.strFilePath);
				}

				//更新
				//StoreファイルのVersion更新処理
				FgwCloud.FgcXmlAnalyzer.ConvertOldVersionStoreList(listServer.ofcmStoreList, FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FgwCloud.FGCFgwDirectoryUtil.FgwDirectoryFolderTypeNo.E_FOLDER_THUMBNAIL_STORE, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + fgcInfo.strFileName, FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder(FgwCloud.FGCCommonProductInfo.FGWCOMMON_SYSTEM_LAYOUTS, pdtContainer.PRODUCT_VERSION_FGW, true));
			}
			catch(Exception e)
			{
				lstResMessages.Add(e.Message);
				ret = 102;
			}
			return ret;
		}

		/// <summary>
		/// システムダウンロードファイルを同期するのメソッドです
		/// </summary>
		public int SyncSystemDownloadContentsGroup(FgwCloud.FGCParamInfo infoList, string strFileListName, string strTargetDirectory, string strLocalFileList, ref FgwCloud.FGCParamInfo fgcInfo)
		{
			int ret = FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS;

			List<FgwCloud.FGCParamInfo> listInfo = new List<FgwCloud.FGCParamInfo>();
			try
			{
				FgwCloud.FgcContentsInstruction instContents = new FgwCloud.FgcContentsInstruction();
				FgwCloud.FGCXmlInstallerListReader listClient = new FgwCloud.FGCXmlInstallerListReader();
				FgwCloud.FGCXmlInstallerListReader listServer = new FgwCloud.FGCXmlInstallerListReader();

				// Same optional local list and fallback handling as the store sync above.
				bool bLocalExist = File.Exists(strLocalFileList);
				if(bLocalExist)
				{
					FgwCloud.FGCXmlInstallerListReader listTimer = new FgwCloud.FGCXmlInstallerListReader();
					listTimer.readFile(strLocalFileList);
					infoList.dtSyncTime = DateTime.ParseExact(listTimer.ofcmInstallerList.updateDate, "yyyy-MM-dd HH:mm:ss:fff", null);
				}
				ret = FGCApiDownloadFileList(ref infoList);

				if(ret != FgwCloud.FgwCloudControlCode.FGCFGW_STATUS_SUCCESS)
				{
					return ret;
				}

				if(File.Exists(infoList.strFilePath))
				{
					listServer.readFile(infoList.strFilePath);
				}
				else
				{
					listServer.readFile(strLocalFileList);
				}

				if(bLocalExist)
				{
					listClient.readFile(strLocalFileList);
				}
				else
				{
					listClient.readFile(infoList.strFilePath);
				}

				// A null instruction ends the method with success, leaving the local list
				// unchanged.
				instContents = FgwCloud.FgcXmlAnalyzer.CompareInstallerFileList(listClient.ofcmInstallerList, listServer.ofcmInstallerList);
				if(instContents == null)
				{
					return ret;
				}

				//追加されたサムネイルファイル群をダウンロード
				string dlType = "";
				string dlTypeOld = "";
				// The list type selects the file type sent to the server and the subfolder used
				// locally; any other type leaves both empty.
				switch(fgcInfo.strFileType)
				{
					case "dlclayoutlist":
						dlType = "dlclayout-thumb";
						dlTypeOld = "Layout";
						break;
					case "dlcbackgroundlist":
						dlType = "dlcbackground-thumb";
						dlTypeOld = "Backgr";
						break;
					case "dlcillustlist":
						dlType = "dlcillust-thumb";
						dlTypeOld = "Illust";
						break;
				}

				//不要なサムネイルファイル
				foreach(String str in instContents.lstDeleteThumb)
				{
					// Thumbnails no longer listed are deleted from the subfolder when present.
					string strLocDelete = strTargetDirectory + "\\" + dlTypeOld + "\\" + str;
					if(File.Exists(strLocDelete))
					{
						File.SetAttributes(strLocDelete, FileAttributes.Normal);
						FgwCloud.FGCFileIOUtil.Delete(strLocDelete);
					}
				}

				// The thumbnails go into a Layout, Backgr or Illust subfolder, which must exist first.
				if(!Directory.Exists(strTargetDirectory + "\\" + dlTypeOld))
				{
					FgwCloud.FGCDirectoryIOUtil.CreateDirectory(strTargetDirectory + "\\" + dlTypeOld);
				}

				//新規サムネイルファイル
				foreach(String str in instContents.lstDownloadThumb)
				{
					FgwCloud.FGCParamInfo infoDownload = new FgwCloud.FGCParamInfo();
					infoDownload.strToken = fgcInfo.strToken;
					infoDownload.strFileType = dlType;
					infoDownload.strDirectory = strTargetDirectory + "\\" + dlTypeOld;
					infoDownload.strFileName = str;
					infoDownload.strFilePath = infoDownload.strDirectory + "\\" + str;
					listInfo.Add(infoDownload);
					if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
					{
						AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE);
						listInfo.RemoveRange(0, listInfo.Count);
					}
				}
				if(listInfo.Count > 0)
				{
					AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE);
					listInfo.RemoveRange(0, listInfo.Count);
				}

				//前バージョンから存在する、もしくはダウンロード失敗したサムネイルファイル
				foreach(String str in instContents.lstDoNothingThumb)
				{
					FgwCloud.FGCParamInfo infoDownload = new FgwCloud.FGCParamInfo();
					infoDownload.strToken = fgcInfo.strToken;
					infoDownload.strFileType = dlType;
					infoDownload.strDirectory = strTargetDirectory + "\\" + dlTypeOld;
					if(!File.Exists(infoDownload.strDirectory + "\\" + str))
					{
						infoDownload.strFileName = str;
						infoDownload.strFilePath = infoDownload.strDirectory + "\\" + str;
						listInfo.Add(infoDownload);
						if(listInfo.Count == pdtContainer.ASYNC_LIMIT)
						{
							AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE);
							listInfo.RemoveRange(0, listInfo.Count);
						}
					}
				}
				if(listInfo.Count > 0)
				{
					AsyncDownloadFile(listInfo.ToArray(), DOWNLOADMODE_BINARYFILE);
					listInfo.RemoveRange(0, listInfo.Count);
				}

				// The downloaded list replaces the local one only after the thumbnail transfers.
				if(File.Exists(infoList.strFilePath))
				{
					if(bLocalExist)
					{
						File.SetAttributes(strLocalFileList, FileAttributes.Normal);
						FgwCloud.FGCFileIOUtil.Delete(strLocalFileList);
					}
					FgwCloud.FGCFileIOUtil.Copy(infoList.strFilePath, strLocalFileList, false);
					FgwCloud.FGCFileIOUtil.Delete(infoList.strFilePath);
				}

				//更新
				//fgcファイルのVersion更新処理
				FgwCloud.FgcXmlAnalyzer.ConvertOldVersionDownloadFileList(listServer.ofcmInstallerList, FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FgwCloud.FGCFgwDirectoryUtil.FgwDirectoryFolderTypeNo.E_FOLDER_THUMBNAIL_STORE, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + fgcInfo.strFileName);
			}
			catch(Exception e)
			{
				lstResMessages.Add(e.Message);
				ret = 102;
			}
			return ret;
		}

		/// <summary>
		/// 指定住所録を削除するメソッドです
		/// </summary>
		/// <param name="strRecordFileName">住所録ファイル名</param>
		/// <param name="strToken">トークン</param>
		public int SyncCloudAddressDelete(string strRecordFileName, string strToken)
		{
			// Builds a single-file delete request for the given name with file type "recordlist".
			FgwCloud.FGCParamInfo infoDelete = new FgwCloud.FGCParamInfo();
			infoDelete.lstFiles = new List<FgwCloud.FGCFiles>();
			FgwCloud.FGCFiles fgcFilesDelete = new FgwCloud.FGCFiles();
			fgcFilesDelete.filename = strRecordFileName;
			fgcFilesDelete.filetype = "recordlist";
			infoDelete.lstFiles.Add(fgcFilesDelete);

			infoDelete.strFileName = strRecordFileName;
			infoDelete.strToken = strToken;

			// The local copy is deleted whatever the server returned, and that server status is
			// what the method returns.
			int ret = FGCApiDeleteFile(ref infoDelete);

			//ローカル削除
			string strLocalPath = FgwCloud.FGCFgwDirectoryUtil.GetFgwSpecialFolder((int)FgwCloud.FGCFgwDirectoryUtil.FgwDirectoryFolderTypeNo.E_FOLDER_ADDRESS, pdtContainer.PRODUCT_VERSION_FGW, true) + "\\" + strRecordFileName;
			// The local file sits in the address special folder under the same name.
			if(File.Exists(strLocalPath))
			{
				File.SetAttributes(strLocalPath, FileAttributes.Normal);
				FgwCloud.FGCFileIOUtil.Delete(strLocalPath);
			}

			// The request's file list is emptied before returning.
			infoDelete.lstFiles.Clear();

			return ret;
		}
	}
}
