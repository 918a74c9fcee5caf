/*
 * Runs a bulk download of content for up to three categories (layouts, backgrounds, illustrations)
 * chosen by check boxes. DownloadClick checks that at least one box is ticked, locks the controls
 * and starts the BackgroundWorker. DownloadMainProc_DoWork reads one group list XML per ticked
 * category, sums their group counts into progressBarMaximum, then calls ContentsDownload for each
 * category in a fixed order. ContentsDownload walks the groups and subgroups, fetches the matching
 * ones with FGCProcess.ContentsGroupOpen and reports one progress step per group. The UI thread
 * writes bOnCancel and the worker reads it between groups.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace FgwCloud
{
    /// <summary>
    /// 素材一括ダウンロードフォームのデータクラス
    /// </summary>
    public partial class DownloadAllContents : Form
    {
        /// <summary>
        /// Passed by ref to every ContentsGroupOpen call, so any value a call assigns carries over
        /// to the next group and category.
        /// </summary>
        public FGCParamInfo fgcInfo; //サーバーアクセスパラメータ情報クラス

        /// <summary>
        /// Holds 100 only until DoWork replaces it with the summed group count; the bar's Maximum
        /// is synced to it in DownloadMainProc_ProgressChanged.
        /// </summary>
        private int progressBarMaximum = 100; //プログレスバーMAX値
        /// <summary>
        /// Set by CancelCliock on the UI thread and polled by the worker before each group and
        /// subgroup; nothing in this form resets it to false.
        /// </summary>
        private bool bOnCancel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DownloadAllContents()
        {
            InitializeComponent();

            // Keeps the dialog above other windows while the worker runs and any result message
            // boxes appear.
            TopMost = true;
        }

        /// <summary>
        /// キャンセルボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelCliock(object sender, EventArgs e)
        {
            // While the worker is busy, a cancel click only raises the flag; the current
            // ContentsGroupOpen call still finishes, and RunWorkerCompleted then closes the form.
            if (DownloadMainProc.IsBusy) //ダウンロード中
            {
                bOnCancel = true;

                //Downloadを中断する
                return;
            }

            // When no download is running, the click closes the dialog at once with Cancel.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// ダウンロードボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadClick(object sender, EventArgs e)
        {
            //チェックボックスが1つももチェックされていないか？
            if (checkLayout.Checked == false &&
                checkBackground.Checked == false &&
                checkIllustration.Checked == false)
            {
                // No category is selected, so the worker is never started and the controls stay
                // enabled.
                MessageBox.Show("ダウンロードする素材にチェックを入れてください。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.None);

                return;
            }

            //コントロールを使用不可に
            DownLoad.Enabled = false;
            // Disabled so a second click cannot call RunWorkerAsync while busy, which throws
            // InvalidOperationException. Re-enabled only after a run that was neither cancelled nor failed.
            checkLayout.Enabled = false;
            checkBackground.Enabled = false;
            checkIllustration.Enabled = false;

            // Resets the bar for a new run; its Maximum still holds the previous run's value until
            // the first progress report arrives.
            this.progressBar1.Value = 0;    //プログレスバーの値を0に設定

            DownloadMainProc.RunWorkerAsync(); // BackgroundWorker プロセス開始
        }

        #region Download
        /// <summary>
        /// メインプロセス開始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DownloadMainProc_DoWork(object sender, DoWorkEventArgs e)
        {
            //GroupListの読み込みとプログレスバーのMAX値を置く
            int cntGroup = 0;
            // Every group list path is the user folder joined with a backslash and the name built
            // by GetGroupFileName.
            string strFilePath, strFileName;
            string strFGUserPath;

            // One folder lookup serves all three categories.
            strFGUserPath = FGCFgwDirectoryUtil.GetFgwSpecialFolder(1, 30, true);  //ユーザー設定機能 0:システム設定機能
            FGCXmlGroupListReader listContentsLayout = new FGCXmlGroupListReader();
            if (checkLayout.Checked == true)
            {
                strFileName = GetGroupFileName("slayout");
                strFilePath = strFGUserPath + "\\" + strFileName;
                listContentsLayout.readFile(strFilePath);
                cntGroup += listContentsLayout.ofcmGroupList.Group.Count;
            }

            FGCXmlGroupListReader listContentsBackground = new FGCXmlGroupListReader();
            if (checkBackground.Checked == true)
            {
                strFileName = GetGroupFileName("sbackground");
                strFilePath = strFGUserPath + "\\" + strFileName;
                listContentsBackground.readFile(strFilePath);
                cntGroup += listContentsBackground.ofcmGroupList.Group.Count;
            }

            FGCXmlGroupListReader listContentsIllustration = new FGCXmlGroupListReader();
            if (checkIllustration.Checked == true)
            {
                strFileName = GetGroupFileName("sillust");
                strFilePath = strFGUserPath + "\\" + strFileName;
                listContentsIllustration.readFile(strFilePath);
                cntGroup += listContentsIllustration.ofcmGroupList.Group.Count;
            }

            // Example: 3 layout groups plus 5 background groups give a maximum of 8, and one
            // report per group fills the bar exactly.
            progressBarMaximum = cntGroup;   //プログレスバーMAX値

            //Downloadを行う
            if (checkLayout.Checked == true && bOnCancel == false)
            {
                // Cancellation is checked between categories as well, so a cancel during layouts
                // skips backgrounds and illustrations entirely.
                ContentsDownload(listContentsLayout, "%SYSTEM_LAYOUTS%", "slayoutlist");
            }
            if (checkBackground.Checked == true && bOnCancel == false)
            {
                ContentsDownload(listContentsBackground, "%SYSTEM_BACKGROUNDS%", "sbackgroundlist");
            }
            if (checkIllustration.Checked == true && bOnCancel == false)
            {
                ContentsDownload(listContentsIllustration, "%SYSTEM_ILLUSTS%", "sillustlist");
            }
        }

        /// <summary>
        /// GroupListのファイル名取得
        /// </summary>
        /// <returns></returns>
        public string GetGroupFileName(string strFileType)
        {
            // レジストリキーよりEditionCodeを取得
            // ローカルマシンのレジストリキーの"Setup"以下のEditionCodeを取得
            int EditionCode = FGCRegistryUtil.GetRegValueInt("Setup", "EditionCode", 30, true, -1);
            // -1 is the default returned when the value is absent, which triggers the second
            // lookup; if that also fails, -1 is still used.
            if (EditionCode == -1)
            {
                // ローカルマシンのレジストリキーから取得できない場合はカレントユーザーのレジストリキーを参照する
                EditionCode = FGCRegistryUtil.GetRegValueInt("Setup", "EditionCode", 30, false, -1);
            }

            // Example: EditionCode 5 and type "slayout" give
            // "GroupList_windows_30_05_slayout.xml"; an EditionCode of -1 formats as "-01".
            return "GroupList_windows_" + 30.ToString() + "_" + string.Format("{0:D2}", EditionCode) + "_" + strFileType + ".xml";
        }

        /// <summary>
        /// Downloadを行う
        /// </summary>
        /// <param name="listContents"></param>
        /// <param name="strEnvType"></param>
        public void ContentsDownload(FGCXmlGroupListReader listContents, string strEnvType, string strListType)
        {

            Application.DoEvents();

            String strGroupPath;
            String strGroupFileName;
            // A new FGCProcess is created for each category, so each call to this method uses its
            // own instance.
            FgcManagerX.FGCProcess FgcProcManager = new FgcManagerX.FGCProcess(true, 30);
            // The run's own FGCProcess clears the temp folder; this one, once collected, would
            // otherwise empty it while the next category's list files are still in use.
            FgcProcManager.SetClearTempDirectory(false);
            // The outer loop reports exactly one progress step per group, on every path except the
            // cancel returns, so the total matches the count summed in DoWork.
            for (int nCnt = 0; listContents.ofcmGroupList.Group.Count > nCnt; nCnt++)
            {
                //キャンセルが押された
                if (bOnCancel == true)
                {
                    return;
                }

                //フォルダーグループパすを"%"と"%"で切る
                strGroupPath = listContents.ofcmGroupList.Group[nCnt].path;
                // Substring takes a start and a length, so a path starting with the token works:
                // "%SYSTEM_LAYOUTS%\x" gives start 0 and length 16, which yields
                // "%SYSTEM_LAYOUTS%". A path without "%" makes IndexOf return -1, Substring
                // throws, and the error reaches RunWorkerCompleted as e.Error.
                if (strGroupPath.Substring(strGroupPath.IndexOf("%"), strGroupPath.LastIndexOf("%") + 1) != strEnvType)
                {
                    //プログレスバーの値を加算
                    DownloadMainProc.ReportProgress(1);
                    // A group that belongs to another category is still counted, so the bar can
                    // reach its maximum.
                    continue;
                }

                //グループ情報の取得
                strGroupFileName = listContents.ofcmGroupList.Group[nCnt].fileListName;

                //下記よりパスは自動で指定される
                if (strGroupFileName == "")
                {
                    //プログレスバーの値を加算
                    DownloadMainProc.ReportProgress(1);
                    // An empty file list name skips the group but still reports its step.
                    continue;
                }

                //Downloadのパスをレジストリより取得
                strGroupPath = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath(strGroupPath, 30);    //1:ユーザー設定

                //とりあえずダウンロードする
                FgcProcManager.ContentsGroupOpen(ref fgcInfo, strGroupPath, strGroupFileName, 1, strListType);

                //SubGroupの処理
                if (listContents.ofcmGroupList.Group[nCnt].SubGroup.Count <= 0)
                {
                    //プログレスバーの加算
                    DownloadMainProc.ReportProgress(1);
                    // A group without subgroups reports its step here, after its own download.
                    continue;
                }

                //SubGroupのファイルのダウンロードを行う
                for (int nSubCnt = 0; listContents.ofcmGroupList.Group[nCnt].SubGroup.Count > nSubCnt; nSubCnt++)
                {
                    //キャンセルが押された
                    if (bOnCancel == true)
                    {
                        return;
                    }

                    //フォルダーグループパすを"%"と"%"で切る
                    strGroupPath = listContents.ofcmGroupList.Group[nCnt].SubGroup[nSubCnt].path;
                    // Subgroups use the same token filter, but skipped subgroups do not report
                    // progress; only their parent group counts.
                    if (strGroupPath.Substring(strGroupPath.IndexOf("%"), strGroupPath.LastIndexOf("%") + 1) != strEnvType)
                    {
                        continue;
                    }

                    //グループ情報の取得
                    strGroupFileName = listContents.ofcmGroupList.Group[nCnt].SubGroup[nSubCnt].fileListName;

                    //下記よりパスは自動で指定される
                    if (strGroupFileName == null)
                    {
                        // Only a null name skips a subgroup here.
                        continue;
                    }

                    //Downloadのパスをレジストリより取得
                    strGroupPath = FGCFgwDirectoryUtil.GetFgwSpecialFolderFromEnvironmentInPath(strGroupPath, 30);    //1:ユーザー設定

                    //Downloadを行う
                    FgcProcManager.ContentsGroupOpen(ref fgcInfo, strGroupPath, strGroupFileName, 1, strListType);
                }
                // One step for the whole group, however many subgroups it had.
                DownloadMainProc.ReportProgress(1); //プログレスバーの加算
                // Checked after reporting, so a group that is cut short by cancel is still
                // counted.
                if (bOnCancel == true)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// メインプロセス終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DownloadMainProc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //処理終了
            if (e.Error != null)
            {
                // ダイアログを表示
                MessageBox.Show(this, "ダウンロード中にエラーが発生しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (bOnCancel == false)
            {
                // ダイアログを表示
                MessageBox.Show(this, "ダウンロードが完了しました。", "筆ぐるめクラウドツール", MessageBoxButtons.OK, MessageBoxIcon.None);

                //コントロールを使用可に
                DownLoad.Enabled = true;
                checkLayout.Enabled = true;
                checkBackground.Enabled = true;
                checkIllustration.Enabled = true;
            }

            // Reached on completion, on error and on cancel; the dialog always closes with Cancel,
            // after the completion message only when neither cancelled nor failed.
            DialogResult = DialogResult.Cancel;

        }
        #endregion

        /// <summary>
        /// プログレスバーステップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DownloadMainProc_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // プログレスバー最大値設定
            if (progressBar1.Maximum != progressBarMaximum)
            {
                // The Maximum is applied lazily here because the worker sets progressBarMaximum
                // before its first ReportProgress call.
                progressBar1.Maximum = progressBarMaximum;
            }

            // プログレスバーの値を更新
            progressBar1.Value += e.ProgressPercentage;
        }
    }
}
