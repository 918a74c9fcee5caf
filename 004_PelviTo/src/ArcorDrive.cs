/*
 * Shows a file list from a fixed backup folder on OneDrive and saves the chosen backups into a
 * local directory. The form signs in on Load and lists the folder on Shown through
 * GetFgwFolderWorker, which makes two chained requests: the drive root's children, then the
 * matched folder's children. The restore button starts DLFgwFileWorker, which downloads each
 * selected file as raw bytes, decodes `.txt` payloads from Base64 and writes every result as a
 * `.zip`. Every request goes through downloadRequestASync, whose WebClient callbacks fill an
 * SDRequestStatus and signal its Event while the worker polls it. SDLib holds the shared dialogs,
 * result codes and the JSON dispatch keyed by JsonResult.JsonKind.
 */
namespace PelviTo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Windows.Forms;

    /// <summary>
    /// Modal form whose outcome is read from Result after it closes; worker threads, WebClient
    /// callbacks and UI handlers all share _cancel and _result without locking.
    /// </summary>
    public class SDDownloader : Form
    {
        private System.Windows.Forms.ProgressBar PrBar;
        private System.Windows.Forms.Button BtnRestore;
        private System.Windows.Forms.Label LblText;
        private System.ComponentModel.BackgroundWorker GetFgwFolderWorker;
        private ListView FileList;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private System.ComponentModel.BackgroundWorker DLFgwFileWorker;
        private Timer SDTimer;
        private Button BtnCancel;
        /// <summary>
        /// Stays null when sign-in is declined; Shown then skips listing the folder.
        /// </summary>
        private LiveConnectSession _session = null;
        /// <summary>
        /// Raised by the cancel button or by declining an overwrite; downloadProgressChanged reads
        /// it to abort the active WebClient request, and it is cleared when a listing starts or a
        /// download batch ends.
        /// </summary>
        private bool _cancel = false;
        /// <summary>
        /// Local target folder, always kept with a trailing backslash so file names can be appended
        /// directly.
        /// </summary>
        private string _directory = "";
        private System.ComponentModel.IContainer components = null;

        private static string requestUrl => SDSettings.RequestUrl;

        /// <summary>
        /// Starts as CANCEL_FORM, so closing the form before any step finishes reports a cancelled
        /// form; later steps overwrite it with SUCCESS, CANCEL_SIGNIN or a negative error code.
        /// </summary>
        private int _result = SDLib.CANCEL_FORM;
        /// <summary>
        /// 処理結果
        /// </summary>
        public int Result
        {
            get { return _result; }
        }

        public  SDDownloader(string directory)
        {
            _directory = directory;
            // Normalises the path, e.g. "C:\out" becomes "C:\out\" and "C:\out\" stays unchanged;
            // an empty string throws here because index -1 is read.
            if(_directory[_directory.Length-1] != '\\') _directory += "\\";
            InitializeComponent();
        }


        //いわゆるイベントを用いた非 同期呼び出しパターンを使用する：
        //http://msdn.microsoft.com/ja-jp/library/7t2t8453(v=VS.80).aspx
        public void downloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Runs on a WebClient callback; a percentage outside the bar's range is ignored and
            // the previous value kept, so the polling loop never reports a value PrBar would
            // reject.
            SDRequestStatus rs = (SDRequestStatus)e.UserState;
            if (! (e.ProgressPercentage < PrBar.Minimum || PrBar.Maximum < e.ProgressPercentage))
                rs.Percent = e.ProgressPercentage;
            if (_cancel)
            {
                rs.Percent = 0;
                ((WebClient)sender).CancelAsync();
            }
        }

        /// <summary>
        /// Final callback for every request started by downloadRequestASync; each branch sets Event
        /// exactly once so the polling loop in the worker can stop waiting. Cancellation is checked
        /// before Error, so a cancelled request reports Cancel and not an error message. On success
        /// the bytes are handed to deserializeJsonData, which chooses the parse by
        /// rs.JsonResult.JsonKind.
        /// </summary>
        public void downloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            SDRequestStatus rs = (SDRequestStatus)e.UserState;
            if (e.Cancelled)
            {
                rs.Percent = 0; 
                rs.Cancel = true;
                rs.Event.Set();
            }
            else if (e.Error != null)
            {
                rs.Percent = 0;
                rs.ErrorMessage = e.Error.Message;
                rs.Event.Set();
            }
            else
            {
                // Jumping to the maximum shows completion even if the last progress event reported
                // less.
                rs.Percent = this.PrBar.Maximum;
                MemoryStream ms = new MemoryStream(e.Result);
                SDLib.deserializeJsonData(ms, rs.JsonResult);
                rs.Event.Set();
            }
        }

        /// <summary>
        /// Starts one authenticated GET and returns at once; the caller must wait on sdrs.Event
        /// before reading Percent, ErrorMessage, Cancel or JsonResult.
        /// </summary>
        private void downloadRequestASync(SDRequestStatus sdrs)
        {
            WebClient client = new WebClient();
            // Every request, including the per-file downloadUrl, carries the session's bearer
            // token, so _session must be set before any worker runs.
            client.Headers.Add("Authorization", "Bearer " + this._session.AccessToken);
            client.Encoding = System.Text.Encoding.UTF8;
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.downloadProgressChanged);
            client.DownloadDataCompleted += new DownloadDataCompletedEventHandler(this.downloadDataCompleted);
            // The status object is passed as the user token, which is how both callbacks find the
            // request they belong to.
            client.DownloadDataAsync(new Uri(sdrs.AccessPath), sdrs);
            return;
        }



        #region ダウンロード
        /// <summary>
        /// Listing only starts after the form is visible and only when Load obtained a session.
        /// </summary>
        private void SDDownloader_Shown(object sender, EventArgs e)
        {
            if (_session != null)
            {
                showFgwFolder();
            }
        }

        /// <summary>
        /// Resets the list and buttons and clears _cancel before a listing run; it is called from
        /// Shown and again from SDTimer_Tick after a download batch.
        /// </summary>
        private void showFgwFolder()
        {
            BtnRestore.Enabled = false;
            FileList.Items.Clear();
            BtnCancel.Enabled = false;
            PrBar.Enabled = true;
            _cancel = false;
            GetFgwFolderWorker.RunWorkerAsync();
        }

        private void SDDownloader_Load(object sender, EventArgs e)
        {
            
            // SignIn shows its own dialog and message; on null the form records CANCEL_SIGNIN and
            // asks to close.
            _session = SDLib.SignIn();
            if (_session == null)
            {
                _result = SDLib.CANCEL_SIGNIN;
                Close();
            }

            BtnRestore.Enabled = false;
            BtnCancel.Enabled = false;
            FileList.Enabled = false;
            PrBar.Enabled = false;
            _cancel = false;
            return;
        }

        // Background worker activity for getting Live SkyDrive "FGW" folder
        private void GetFgwFolderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread; everything it returns goes through e.Result to
            // GetFgwFolderWorker_RunWorkerCompleted, where null means failure and an SDFiles means
            // success.
            BackgroundWorker worker = (BackgroundWorker)sender;

            //アカウント情報を取得
            string accessPath = "me/drive/root/children";
            //ダウンロードするリソースのURI
            //http://msdn.microsoft.com/ja-jp/library/fz477dk4.aspx
            string uri = requestUrl + accessPath;
            // JsonKind 0 makes the completion callback parse the response as SDFolders.
            JsonResult jr = new JsonResult(0, null);
            SDRequestStatus sdrs = new SDRequestStatus(uri, jr, SDLib.LBL_GETTING_FGWFOLDER);

            // Reports once before the request so the label shows the step message at the starting
            // percentage.
            worker.ReportProgress(sdrs.Percent, sdrs.LblMessage);
            downloadRequestASync(sdrs);               

            while (true)
            {
                // Polls every 100 ms instead of blocking indefinitely, so progress from the
                // WebClient callback reaches the UI through ReportProgress while the request runs.
                if (sdrs.Event.WaitOne(100))
                    break;

                worker.ReportProgress(sdrs.Percent, sdrs.LblMessage);
            }

            // Network failure and an empty parse are handled apart: the first shows the error
            // text, the second only the generic message; both set ERROR_GETSKYDRIVEFOLDERS and
            // leave e.Result null.
            if (sdrs.ErrorMessage != "")
            {
                string mes = String.Format("OneDriveへのアクセスに失敗しました。\n{0}",sdrs.ErrorMessage);
                SDLib.ErrorMessage(mes);
                
                _result = SDLib.ERROR_GETSKYDRIVEFOLDERS;
                e.Result = null;
            }
            else if (sdrs.JsonResult.JsonObj == null)
            {
                SDLib.ErrorMessage("OneDriveへのアクセスに失敗しました。");
                _result = SDLib.ERROR_GETSKYDRIVEFOLDERS;
                e.Result = null;
            }
            else
            {
                // OneDriveスペース情報確保
                SDFolders skydrives = (SDFolders)sdrs.JsonResult.JsonObj;
                #region 筆ぐるめフォルダ情報取得
                // 筆ぐるめフォルダ情報を探す
                SDData_Base fgwfolder = null;
                for (int i = 0; i < skydrives.value.Count; i++)
                {
                    // Only an entry with the exact name that also carries a folder facet matches,
                    // so a plain file with the same name is skipped; the first match wins.
                    if (skydrives.value[i].name == "筆ぐるめバックアップ" && skydrives.value[i].folder != null)
                    {
                        fgwfolder = skydrives.value[i];
                        break;
                    }
                }
                if (fgwfolder == null)
                {
                    SDLib.ErrorMessage("「筆ぐるめバックアップ」フォルダーがOneDriveに見つかりませんでした。");

                    e.Result = null;
                    _result = SDLib.ERROR_FGWFOLDERNOTFOUND;
                    return;
                }

                // 筆ぐるめバックアップフォルダーのidで、ファイル情報取得要求
                string id = fgwfolder.id;
                int max = id.Length;
                // Drops a single trailing slash from the id, e.g. "ABC/" becomes "ABC", before it
                // is placed in the path.
                string fixed_id = (id[max - 1] == '/') ? id.Substring(0, max - 1) : id;
                string fgw_access_path =
                         "me/drive/items/" + fixed_id + "/children";
                string fgw_access_uri = requestUrl + fgw_access_path;
                // JsonKind 1 makes the second response parse as SDFiles.
                JsonResult jr2 = new JsonResult(1, null);
                SDRequestStatus sdrs2 =
                     new SDRequestStatus(fgw_access_uri, jr2, SDLib.LBL_OPENING_FGWFOLDER);

                downloadRequestASync(sdrs2);

                while (true)
                {
                    if (sdrs2.Event.WaitOne(100))
                        break;

                    worker.ReportProgress(sdrs2.Percent, sdrs2.LblMessage);
                }
                if (sdrs2.ErrorMessage != "")
                {
                    string mes= String.Format("「筆ぐるめバックアップ」フォルダーの展開に失敗しました。\n{0}", sdrs2.ErrorMessage);
                    SDLib.ErrorMessage(mes);
                    e.Result = null;
                    _result = SDLib.ERROR_GETFGWFILES;
                }
                else if (sdrs2.JsonResult.JsonObj == null)
                {
                    SDLib.ErrorMessage("「筆ぐるめバックアップ」フォルダーの展開に失敗しました。");
                    _result = SDLib.ERROR_GETFGWFILES;
                    e.Result = null;
                }
                else
                {
                    SDFiles fgwfilelist = (SDFiles)sdrs2.JsonResult.JsonObj;

                    
                    // The emptiness check uses the childCount reported in the first response, not
                    // the length of the list just received; int.Parse throws on a null or
                    // non-numeric value, which surfaces as e.Error in the completed handler.
                    if (int.Parse(fgwfolder.folder.childCount) == 0)
                    {
                        SDLib.ErrorMessage("「筆ぐるめバックアップ」フォルダー内にファイルが見つかりませんでした。");
                        _result = SDLib.ERROR_FGWFILESNOTFOUND;
                        e.Result = null;
                        return;
                    }

                    // Only this branch yields a non-null result, which is what lets the completed
                    // handler fill the list.
                    e.Result = fgwfilelist;
                }
                #endregion
            }

        }

        /// <summary>
        /// 筆ぐるめバックアップフォルダ表示作業中の進捗バー操作
        /// </summary>
        private void GetFgwFolderWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            //プログレスバーの進捗状況更新
            if (e.ProgressPercentage < PrBar.Minimum)
                PrBar.Value = PrBar.Minimum;
            else if (PrBar.Maximum < e.ProgressPercentage)
                PrBar.Value = PrBar.Maximum;
            else
                PrBar.Value = e.ProgressPercentage;

            // Clamping above keeps PrBar.Value in range, and the label shows the message with the
            // clamped value, e.g. "message 45%".
            string str = String.Format("{0} {1}%", (string)e.UserState,PrBar.Value);
            LblText.Text = str;
        }

        /// <summary>
        /// 筆ぐるめバックアップフォルダ表示作業中の終了作業
        /// </summary>
        private void GetFgwFolderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. An exception from DoWork is shown here and recorded as
            // ERROR_GETFGWFILES; any failure, which DoWork has already reported, closes the form
            // with the _result it set.
            this.BtnCancel.Enabled = false;
            this.PrBar.Enabled = false;
            if (e.Error != null)
            {
                SDLib.ErrorMessage(e.Error.Message);
                _result = SDLib.ERROR_GETFGWFILES;
            }
            if (e.Error != null || e.Result == null)
            {
                LblText.Text = "";
                Close();
            }
            else
            {
                LblText.Text = SDLib.LBL_OPENED_FGWFOLDER;
                BtnRestore.Enabled = false;
                FileList.Enabled = true;

                FileList.Items.Clear();
                SDFiles FgwFiles = (SDFiles)e.Result;
                // Each row keeps its SDData_File in Tag for BtnRestore_Click, and the second
                // column shows the modified time in local time as "yyyy-MM-dd HH:mm:ss"; a missing
                // or malformed lastModifiedDateTime throws here through UpdatedTime.
                for (int i=0;i< FgwFiles.value.Count;i++)
                {
                    SDData_File fileData = FgwFiles.value[i];
                    ListViewItem lvi = new ListViewItem(fileData.name);
                    lvi.Tag = fileData;
                    FileList.Items.Add(lvi);
                    lvi.SubItems.Add(fileData.UpdatedTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
        }

        /// <summary>
        /// Collects the selected rows, drops oversized files, asks for confirmation and hands the
        /// remainder to DLFgwFileWorker as an ArrayList of SDData_File.
        /// </summary>
        private void BtnRestore_Click(object sender, EventArgs e)
        {
            ArrayList selectedFiles = new ArrayList();

            foreach (ListViewItem item in FileList.SelectedItems)
            {
                selectedFiles.Add(item.Tag);
            }

            // 未選択なら中断
            if (selectedFiles.Count <= 0)
                return;

            //ファイルサイズチェック
            ArrayList listDL_Files = new ArrayList();
            listDL_Files.Clear();
            for (int i = 0; i < selectedFiles.Count; i++)
            {
                SDData_File dlFile = (SDData_File)selectedFiles[i];
                // MAX_BASE64_SIZE is 62914560 bytes (60 × 1024 × 1024); each larger file shows its
                // own warning and is left out, while the rest continue.
                if (dlFile.size > SDLib.MAX_BASE64_SIZE)
                {
                    SDLib.ErrorMessage(SDLib.CAUTION_MESSAGE_DL_FILESIZE);
                    continue;
                }
                listDL_Files.Add(dlFile);
            }
            // selectedFiles is refilled with only the files that passed the size check.
            selectedFiles.Clear();
            for (int i = 0; i < listDL_Files.Count; i++)
            {
                selectedFiles.Add(listDL_Files[i]);
            }
            // If every selected file was too large, nothing starts and the buttons stay as they
            // were.
            if (selectedFiles.Count == 0)
            {
                return;
            }

            string str=String.Format("選択したファイルのダウンロードを開始します。\nよろしいですか？");
            // Declining leaves the form idle with the selection intact.
            if (SDLib.ConfirmMessage(str) == DialogResult.No) return;

            // リストアボタン押下禁止
            BtnRestore.Enabled = false;

            //ファイルリスト取得無効化
            this.FileList.Enabled = false;

            //キャンセルボタン押下可能に
            BtnCancel.Enabled = true;

            PrBar.Enabled = true;

            // The cancel button is enabled only for this phase; cancellation works through
            // _cancel, since neither worker is set to support CancelAsync.
            DLFgwFileWorker.RunWorkerAsync(selectedFiles);

        }

        /// <summary>
        /// ダウンロード中バックグラウンド処理
        /// </summary>
        private void DLFgwFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // Downloads the files in order and returns {files requested, files written} for the
            // completed handler; a cancel stops the batch, while errors, unsupported extensions
            // and declined overwrites only skip one file.
            BackgroundWorker worker = (BackgroundWorker)sender;

            //  レポート 1 : バックアップ 開始 初期化中
            worker.ReportProgress(0, "ダウンロードの準備中です...");

            //ファイルダウンロード
            // let's just download this, and copy it to downloads directory
            ArrayList dlFiles = (ArrayList)e.Argument;
            // Counts only files actually written, so it can stay below dlFiles.Count after skips.
            int fileDownloaded = 0;
            for (int i = 0; i < dlFiles.Count; i++)
            {
                SDData_File dlFile = (SDData_File)dlFiles[i];
                string accessPath = dlFile.downloadUrl;
                string fileName = dlFile.name; // uploadするファイルはzipだけ
                // The saved name always takes a `.zip` extension, e.g. "backup.txt" becomes
                // "backup.zip".
                string savedFilename = Path.GetFileNameWithoutExtension(fileName) + ".zip";

                // JsonKind 99 makes the completion callback store the raw response bytes instead
                // of parsing JSON.
                JsonResult jr = new JsonResult(99, null);
                string mes = String.Format(SDLib.LBL_DOWNLOADING,fileName);
                SDRequestStatus sdrs = new SDRequestStatus(accessPath, jr, mes);
                downloadRequestASync(sdrs);

                // Same 100 ms polling as the listing, reporting this file's progress and message.
                while (true)
                {
                    if (sdrs.Event.WaitOne(100))
                        break;

                    worker.ReportProgress(sdrs.Percent, sdrs.LblMessage);
                }

                //キャンセルの場合
                if (sdrs.Cancel)
                {
                    SDLib.ErrorMessage("ダウンロードをキャンセルしました。");
                    break;
                }
                //エラーの場合
                else if (sdrs.ErrorMessage != "")
                {
                    string mes2 = String.Format("{0}のダウンロードに失敗しました。\n{1}", fileName, sdrs.ErrorMessage);
                    SDLib.ErrorMessage(mes2);
                    continue;
                }
                else if (sdrs.JsonResult.JsonObj == null)
                {
                    string mes2 = String.Format("{0}のダウンロードに失敗しました。",fileName);
                    SDLib.ErrorMessage(mes2);
                    continue;
                }
                
                // Reports 99 while the bytes are converted and written, and 100 after the write.
                worker.ReportProgress(99, sdrs.LblMessage);

                //  .txtであれば、zipファイルに置き換える
                byte[] bytes = (byte[])sdrs.JsonResult.JsonObj;
                byte[] data;
                string path = "";
                // Extension matching is exact and case-sensitive; a `.txt` body is read as UTF-8
                // Base64 text and decoded, a `.zip` body is written as is, and anything else is
                // skipped without a message or count.
                if (Path.GetExtension(fileName) == ".txt")
                {
                    //ファイルバイト配列のBase64 変換
                    string base64 = System.Text.Encoding.UTF8.GetString(bytes);
                    data = Convert.FromBase64String(base64);
                    path = _directory + savedFilename;
                }
                else if (Path.GetExtension(fileName) == ".zip")
                {
                    path = _directory + savedFilename;
                    data = bytes;
                }
                else continue;

                //上書きチェック
                if (File.Exists(path))
                {
                    // Declining an overwrite skips this file and also sets _cancel, so
                    // downloadProgressChanged aborts the next file's request once its first
                    // progress event arrives, ending the loop through the Cancel branch.
                    string str = String.Format("{0}はすでに存在します。上書きしますか？", path);
                    if (SDLib.ConfirmMessage(str) == DialogResult.No)
                    {
                        _cancel = true;
                        continue;
                    }
                }

                // Writes the whole file in one call; an IO exception ends DoWork and reaches the
                // completed handler as e.Error.
                System.IO.File.WriteAllBytes(path, data);
                fileDownloaded++;
                worker.ReportProgress(100, sdrs.LblMessage);
            }
            // e.g. two requested, one written gives {2, 1}, which drives the continue prompt in
            // DLFgwFileWorker_RunWorkerCompleted.
            int[] result = { dlFiles.Count, fileDownloaded };
            e.Result = result;
        }

        /// <summary>
        /// データダウンロード中進捗バー動作
        /// </summary>
        private void DLFgwFileWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            //プログレスバーの進捗状況更新
            if (e.ProgressPercentage < PrBar.Minimum)
                PrBar.Value = PrBar.Minimum;
            else if (PrBar.Maximum < e.ProgressPercentage)
                PrBar.Value = PrBar.Maximum;
            else
                PrBar.Value = e.ProgressPercentage;
            string str = "";
            // While cancelling, the percentage is dropped from the label because
            // downloadProgressChanged resets it to zero.
            if(!_cancel) str = String.Format("{0} {1}%", (string)e.UserState, PrBar.Value);
            else str = (string)e.UserState;
            LblText.Text = str;
        }


        /// <summary>
        /// バックグラウンド終了作業
        /// </summary>
        private void DLFgwFileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //キャンセルボタン禁止に
            BtnCancel.Enabled = false;
            this.PrBar.Enabled = false;
            // A worker exception is shown and then treated as {0, 0}, which falls through to the
            // reload path.
            if (e.Error != null) SDLib.ErrorMessage(e.Error.Message);
            int[] result = (e.Error != null) ? new int[] { 0, 0 } : (int[])e.Result;
            int dlcount = result[0];
            int actfileDownloaded = result[1];
            // The form closes with SUCCESS only when nothing cancelled and at least one file was
            // written; e.g. {3, 2} asks whether to continue, while {3, 3} closes without asking.
            if (!_cancel && actfileDownloaded > 0)
            {
                bool doContinue = true;
                if (actfileDownloaded < dlcount)
                {
                    string str = String.Format("{0}個のファイルをダウンロードしました。リストアを続けますか？", actfileDownloaded);
                    if (SDLib.ConfirmMessage(str) == DialogResult.No)
                    {
                        doContinue = false;
                    }
                }

                if (doContinue)
                {
                    _result = SDLib.SUCCESS;
                    Close();
                    return;
                }
            }

            // Every other outcome resets the progress state and reloads the folder listing,
            // leaving the form open for another try.
            _cancel = false;

            LblText.Text = "";
            PrBar.Value = 0;

            // With a 10 ms interval the reload begins on a later message-loop tick, after this
            // completion handler has returned.
            SDTimer.Enabled = true;
            SDTimer.Start();
        }

        /// <summary>
        /// One-shot: stops itself before starting the listing again.
        /// </summary>
        private void SDTimer_Tick(object sender, EventArgs e)
        {
            SDTimer.Stop();
            SDTimer.Enabled = false;
            showFgwFolder();
        }

        /// <summary>
        /// Only sets the flag; the running request is aborted on its next progress event, not
        /// immediately.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            _cancel = true;
        }


        /// <summary>
        /// Keeps the restore button enabled exactly while at least one row is selected.
        /// </summary>
        private void FileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool flag = false;
            if (FileList.SelectedItems.Count > 0) flag = true;
            BtnRestore.Enabled = flag;
        }
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the container, which owns SDTimer, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
 
        /// <summary>
        /// Builds the layout and wires every handler used above; both workers report progress,
        /// FileList allows a single selection, and SDTimer ticks every 10 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PrBar = new System.Windows.Forms.ProgressBar();
            this.BtnRestore = new System.Windows.Forms.Button();
            this.LblText = new System.Windows.Forms.Label();
            this.GetFgwFolderWorker = new System.ComponentModel.BackgroundWorker();
            this.FileList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.DLFgwFileWorker = new System.ComponentModel.BackgroundWorker();
            this.SDTimer = new System.Windows.Forms.Timer(this.components);
            this.BtnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // PrBar
            // 
            this.PrBar.Location = new System.Drawing.Point(12, 468);
            this.PrBar.Name = "PrBar";
            this.PrBar.Size = new System.Drawing.Size(374, 23);
            this.PrBar.TabIndex = 1;
            // 
            // BtnRestore
            // 
            this.BtnRestore.Location = new System.Drawing.Point(316, 417);
            this.BtnRestore.Name = "BtnRestore";
            this.BtnRestore.Size = new System.Drawing.Size(148, 23);
            this.BtnRestore.TabIndex = 2;
            this.BtnRestore.Text = "ダウンロード";
            this.BtnRestore.UseVisualStyleBackColor = true;
            this.BtnRestore.Click += new System.EventHandler(this.BtnRestore_Click);
            // 
            // LblText
            // 
            this.LblText.AutoSize = true;
            this.LblText.Location = new System.Drawing.Point(10, 453);
            this.LblText.Name = "LblText";
            this.LblText.Size = new System.Drawing.Size(35, 12);
            this.LblText.TabIndex = 3;
            this.LblText.Text = "label1";
            // 
            // GetFgwFolderWorker
            // 
            this.GetFgwFolderWorker.WorkerReportsProgress = true;
            this.GetFgwFolderWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.GetFgwFolderWorker_DoWork);
            this.GetFgwFolderWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.GetFgwFolderWorker_ProgressChanged);
            this.GetFgwFolderWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.GetFgwFolderWorker_RunWorkerCompleted);
            // 
            // FileList
            // 
            this.FileList.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.FileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.FileList.FullRowSelect = true;
            this.FileList.Location = new System.Drawing.Point(12, 12);
            this.FileList.MultiSelect = false;
            this.FileList.Name = "FileList";
            this.FileList.Size = new System.Drawing.Size(452, 399);
            this.FileList.TabIndex = 4;
            this.FileList.UseCompatibleStateImageBehavior = false;
            this.FileList.View = System.Windows.Forms.View.Details;
            this.FileList.SelectedIndexChanged += new System.EventHandler(this.FileList_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "名前";
            this.columnHeader1.Width = 312;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "更新日";
            this.columnHeader2.Width = 140;
            // 
            // DLFgwFileWorker
            // 
            this.DLFgwFileWorker.WorkerReportsProgress = true;
            this.DLFgwFileWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DLFgwFileWorker_DoWork);
            this.DLFgwFileWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.DLFgwFileWorker_ProgressChanged);
            this.DLFgwFileWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.DLFgwFileWorker_RunWorkerCompleted);
            // 
            // SDTimer
            // 
            this.SDTimer.Interval = 10;
            this.SDTimer.Tick += new System.EventHandler(this.SDTimer_Tick);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(392, 468);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(72, 23);
            this.BtnCancel.TabIndex = 5;
            this.BtnCancel.Text = "キャンセル";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // SDDownloader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(476, 503);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.FileList);
            this.Controls.Add(this.LblText);
            this.Controls.Add(this.BtnRestore);
            this.Controls.Add(this.PrBar);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SDDownloader";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "筆ぐるめ";
            this.Load += new System.EventHandler(this.SDDownloader_Load);
            this.Shown += new System.EventHandler(this.SDDownloader_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }

    /// <summary>
    /// Shared constants, message dialogs, sign-in and JSON dispatch used by SDDownloader; the
    /// result codes are SUCCESS 0, positive values for cancellations and negative values for
    /// errors.
    /// </summary>
    public static class SDLib
    {
        #region 定数定義
        // base64エンコード後のサイズ許容値
        public const int MAX_BASE64_SIZE = 62914560;

        /// <summary>
        /// ファイルサイズ超過文言
        /// </summary>
        public const string CAUTION_MESSAGE_FILESIZE = "一度に送信するファイルサイズが大きいです。ファイルを減らすなどして対応して下さい。";
        /// <summary>
        /// Shown once for each selected file over MAX_BASE64_SIZE in BtnRestore_Click.
        /// </summary>
        public const string CAUTION_MESSAGE_DL_FILESIZE = "ファイルサイズが大きすぎます。";

        /// <summary>
        /// ラベル「アップロードの準備中です...」
        /// </summary>
        public const string LBL_GETTING_READY_UPLOAD = "アップロードの準備中です...";

        /// <summary>
        /// ラベル「ダウンロードの準備中です...」
        /// </summary>
        public const string LBL_GETTING_READY_DOWNLOAD = "ダウンロードの準備中です...";

        /// <summary>
        /// ラベル「OneDriveを展開中です...」
        /// </summary>
        public const string LBL_OPENING_SKYDRIVE = "OneDriveを展開中です...";

        /// <summary>
        /// ラベル「「筆ぐるめバックアップ」フォルダーを取得中です...」
        /// </summary>
        public const string LBL_GETTING_FGWFOLDER = "「筆ぐるめバックアップ」フォルダーを取得中です...";

        /// <summary>
        /// ラベル「「筆ぐるめバックアップ」フォルダーを作成中です...」
        /// </summary>
        public const string LBL_MAKING_FGWFOLDER = "「筆ぐるめバックアップ」フォルダーを作成中です...";

        /// <summary>
        /// ラベル「「筆ぐるめバックアップ」フォルダーを展開中です...」
        /// </summary>
        public const string LBL_OPENING_FGWFOLDER = "「筆ぐるめバックアップ」フォルダーを展開中です...";

        /// <summary>
        /// ラベル「「筆ぐるめバックアップ」フォルダーの展開が終了しました。」
        /// </summary>
        public const string LBL_OPENED_FGWFOLDER = "「筆ぐるめバックアップ」フォルダーの展開が終了しました。";

        /// <summary>
        /// ラベル「{0}をアップロードしています...」
        /// </summary>
        public const string LBL_UPLOADING = "{0}をアップロードしています...";

        /// <summary>
        /// ラベル「{0}の設定を変更しています...」
        /// </summary>
        public const string LBL_RENAMING = "{0}の設定を変更しています...";

        /// <summary>
        /// ラベル「{0}をダウンロードしています...」
        /// </summary>
        public const string LBL_DOWNLOADING = "{0}をダウンロードしています...";

        /// <summary>
        /// リザルト「成功」
        /// </summary>
        public const int SUCCESS = 0;

        /// <summary>
        /// リザルト「サインインキャンセル」
        /// </summary>
        public const int CANCEL_SIGNIN = 99;

        /// <summary>
        /// リザルト「フォームキャンセル」
        /// </summary>
        public const int CANCEL_FORM = 1;

        /// <summary>
        /// リザルト「エラー：許容サイズオーバー」
        /// </summary>
        public const int ERROR_BASE64SIZEMAX = -1;

        /// <summary>
        /// リザルト「エラー：SkyDriveフォルダー取得失敗」
        /// </summary>
        public const int ERROR_GETSKYDRIVEFOLDERS = -2;

        /// <summary>
        /// リザルト「エラー：FGWフォルダー作成失敗」
        /// </summary>
        public const int ERROR_MAKEFGWFOLDER = -3;

        /// <summary>
        /// リザルト「エラー：FGWフォルダー取得失敗」
        /// </summary>
        public const int ERROR_GETFGWFILES = -4;

        /// <summary>
        /// リザルト「エラー：アップロード失敗」
        /// </summary>
        public const int ERROR_UPLOADFGWFILE = -5;

        /// <summary>
        /// リザルト「エラー：参考ファイルのURL変更失敗」
        /// </summary>
        public const int ERROR_RENAMEUPLOADEDFILE = -6;

        /// <summary>
        /// リザルト「エラー：FGWフォルダー不在」
        /// </summary>
        public const int ERROR_FGWFOLDERNOTFOUND = -7;

        /// <summary>
        /// リザルト「エラー：FGWフォルダー.zipファイル不在」
        /// </summary>
        public const int ERROR_FGWFILESNOTFOUND = -8;
        #endregion

        /// <summary>
        /// Blocking error dialog with the fixed caption; the workers call it directly and wait
        /// until it is dismissed.
        /// </summary>
        public static void ErrorMessage(string str)
        {
            MessageBox.Show(str, "筆ぐるめ",
                               System.Windows.Forms.MessageBoxButtons.OK,
                               System.Windows.Forms.MessageBoxIcon.Error);
        }

        public static void InfoMessage(string str)
        {
            MessageBox.Show(str, "筆ぐるめ",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Yes/No dialog; callers only test for No, so anything else counts as agreement.
        /// </summary>
        public static DialogResult ConfirmMessage(string str)
        {
            DialogResult ret = MessageBox.Show(str, "筆ぐるめ",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation);
            return ret;
        }

        /// <summary>
        /// Deletes the files directly inside the directory only; subdirectories and their contents
        /// are left in place.
        /// </summary>
        public static void ClearDirectory(string directory)
        {
            string[] files = Directory.GetFiles(directory);
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }
        }


        /// <summary>
        /// サインイン
        /// </summary>
        /// <returns>セッションまたはnull</returns>
        public static LiveConnectSession SignIn()
        {
            // The sign-in dialog's Session is returned only for an OK result; any other close
            // shows a message and returns null.
            SDSignIn frm = new SDSignIn();
            DialogResult ret = frm.ShowDialog();
            if (ret == DialogResult.OK)
            {
                return frm.Session;
            }
            else
            {
                ErrorMessage("サインインがキャンセルされました");
                return null;
            }
        }


        /// <summary>
        /// クエリ文字列の組み立て
        /// </summary>
        /// <param name="source">クエリ文字列元</param>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <returns>キーと値が追加されたクエリ文字列</returns>
        public static string pathAppend(string source, string key, string value)
        {
            // Uses "?" for the first parameter and "&" afterwards, with the value URL-encoded;
            // e.g. ("a?x=1", "k", "v w") gives "a?x=1&k=v+w".
            return source +
                (source.Contains("?") ? "&" : "?") +
                String.Format("{0}={1}", key, System.Web.HttpUtility.UrlEncode(value));
        }

        /// <summary>
        /// MemoryStreamのデータをデシリアライズし、指定のオブジェクトに保存
        /// </summary>
        /// <param name="ms">デシリアライズ対象メモリストリーム</param>
        /// <param name="jr">オブジェクト格納先JsonResult</param>
        public static void deserializeJsonData(MemoryStream ms, JsonResult jr)
        {
            // Chooses the target type by JsonKind: 0 SDFolders, 1 SDFiles, 2 SDUpload, 3
            // SDData_Base, 4 SDData_File, 5 SDResponseURL, and 99 the raw bytes with no parsing.
            if (jr.JsonKind == 0)
                jr.JsonObj = deserializeJsonFolders(ms);

            else if (jr.JsonKind == 1)
                jr.JsonObj = deserializeJsonFiles(ms);

            else if (jr.JsonKind == 2)
                jr.JsonObj = deserializeJsonUpload(ms);

            else if (jr.JsonKind == 3)
                jr.JsonObj = deserializeJsonFolder(ms);

            else if (jr.JsonKind == 4)
                jr.JsonObj = deserializeJsonFile(ms);

            else if (jr.JsonKind == 5)
                jr.JsonObj = deserializeJsonUrl(ms);

            else if (jr.JsonKind == 99)
                jr.JsonObj = ms.ToArray();

            // Any other kind leaves JsonObj as it was, which callers then see as a failed parse
            // when it is null.
            return;

        }

        /// <summary>
        /// MemoryStreamのデータをSDData_Fileオブジェクトに変換
        /// </summary>
        /// <param name="ms">データストリーム</param>
        /// <returns>デシリアライズされたSDData_File</returns>
        public static object deserializeJsonFile(MemoryStream ms)
        {
            // Each helper builds a serializer for one type and reads the whole stream from its
            // current position; malformed JSON throws, and inside the completion callback nothing
            // catches it.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SDData_File));
            return serializer.ReadObject(ms);
        }

        public static object deserializeJsonFiles(MemoryStream ms)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SDFiles));
            return serializer.ReadObject(ms);
        }

        public static object deserializeJsonFolders(MemoryStream ms)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SDFolders));
            return serializer.ReadObject(ms);
        }

        public static object deserializeJsonFolder(MemoryStream ms)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SDData_Base));
            return serializer.ReadObject(ms);
        }

        public static object deserializeJsonUpload(MemoryStream ms)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SDUpload));
            return serializer.ReadObject(ms);

        }
        public static object deserializeJsonUrl(MemoryStream ms)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SDResponseURL));
            return serializer.ReadObject(ms);
        }
    }

    /// <summary>
    /// Maps the "id" and "source" members of an upload response.
    /// </summary>
    [DataContract]
    public class SDUpload
    {
        [DataMember(EmitDefaultValue = true, Name = "id")]
        public string id { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "source")]
        public string source { get; set; }

        public SDUpload() : base()
        { }
    }

    /// <summary>
    /// Carries the "uploadUrl" member of a response.
    /// </summary>
    [DataContract]
    public class SDResponseURL
    {
        [DataMember(EmitDefaultValue = true, Name = "uploadUrl")]
        public string uploadUrl { get; set; }

        public SDResponseURL() : base()
        { }
    }

    /// <summary>
    /// Has no [DataContract], so the serializer maps the public "value" property to the response's
    /// "value" array by name.
    /// </summary>
    public class SDFolders
    {
        public List<SDData_Base> value { get; set; }

        public SDFolders() : base()
        { }
    }

    /// <summary>
    /// One drive entry; DataMember names tie each property to a JSON key, and members missing from
    /// the response stay at their defaults, e.g. folder is null for an entry without a folder
    /// facet.
    /// </summary>
    [DataContract]
    public class SDData_Base
    {
        [DataMember(EmitDefaultValue = true, Name = "id")]
        public string id { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "createdBy")]
        public SDData_createdBy createdBy { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "parent_id")]
        public string parent_id { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "count")]
        public int count { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "webUrl")]
        public string webUrl { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "folder")]
        public SDData_folder folder { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "shared_with")]
        public SDData_SharedWith shared_with { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "created_time")]
        public string created_time { get; set; }

        [DataMember(EmitDefaultValue = true, Name = "lastModifiedDateTime")]
        public string lastModifiedDateTime { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "name")]
        public string name { get; set; }

        /// <summary>
        /// Not a data member, so it is never read from JSON; it parses lastModifiedDateTime on
        /// every access and throws if that value is null or not a valid date.
        /// </summary>
        public DateTimeOffset UpdatedTime => DateTimeOffset.Parse(lastModifiedDateTime);
    }
    /// <summary>
    /// Like SDFolders, relies on implicit mapping of "value", here to SDData_File entries.
    /// </summary>
    public class SDFiles
    {
        public List<SDData_File> value { get; set; }

        public SDFiles() : base()
        { }
    }

    /// <summary>
    /// Maps "displayName" and "id" of a person object in a response.
    /// </summary>
    [DataContract]
    public class SDData_From
    {
        [DataMember(EmitDefaultValue = true, Name = "displayName")]
        public string displayName { get; set; }
        [DataMember(EmitDefaultValue = true, Name = "id")]
        public string id { get; set; }
        public SDData_From() : base()
        { }
    }

}
