/*
 * Uploads one image file to the user's Facebook account as a photo with a comment and a privacy
 * choice. The constructor stores its arguments, builds the upload file name from the layout name
 * and image type, creates the FacebookClient from the access token and subscribes to its
 * PostCompleted event. On load the privacy combo box is filled. An upload click reads the whole
 * file into memory, builds a dynamic payload with optional privacy JSON, sets IsUploading and
 * posts it, while a timer creeps the progress bar forward. The completion handler reaches the
 * controls through Invoke with the stored delegates, and NotifyUpdateComplete restores the form,
 * clears IsUploading and closes it on success.
 */
using Facebook;
using FacebookUploader.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Windows.Forms;

namespace FacebookUploader
{
    /// <summary>
    /// メインフォーム
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Facebook APIクライアント
        /// </summary>
        private FacebookClient FacebookClient { set; get; }

        /// <summary>
        /// レイアウト名
        /// </summary>
        private string LayoutName { get; set; }

        /// <summary>
        /// 画像タイプ
        /// </summary>
        private string ImageType { get; set; }

        /// <summary>
        /// 画像ファイルパス
        /// </summary>
        private string ImageFilePath { get; set; }

        /// <summary>
        /// アップロードファイル名
        /// </summary>
        private string UploadFileName { get; set; }

        /// <summary>
        /// アクセストークン
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// アップロード状態
        /// </summary>
        private bool IsUploading { get; set; }

        /// <summary>
        /// 画像リンクURL
        /// </summary>
        private Uri ImageLinkUrl { get; set; }

        /// <summary>
        /// delegate
        /// </summary>
        private DelegateNotifyUpdateComplete NotifyUpdateCompleteMethod { get; set; }
        /// <summary>
        /// Delegate-typed holders, set in the constructor, so the completion handler can pass them
        /// to Invoke with their arguments.
        /// </summary>
        private DelegateAppendLogText AppendLogTextMethod { get; set; }
        private DelegateShowMessageBox ShowMessageBoxMethod { get; set; }

        /// <summary>
        /// Delegate
        /// </summary>
        private delegate void DelegateNotifyUpdateComplete(bool bSuccessed);
        /// <summary>
        /// These signatures must match the arguments given to Invoke; a mismatch fails only when
        /// Invoke runs.
        /// </summary>
        private delegate void DelegateAppendLogText(string message);
        private delegate DialogResult DelegateShowMessageBox(string message);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="layoutName">レイアウト名</param>
        /// <param name="imageType">画像タイプ</param>
        /// <param name="imageFilePath">画像ファイルパス</param>
        /// <param name="accessToken">アクセストークン</param>
        public MainForm(string layoutName, string imageType, string imageFilePath, string accessToken)
        {
            InitializeComponent();

            LayoutName = layoutName;
            ImageType = imageType;
            ImageFilePath = imageFilePath;
            AccessToken = accessToken;
            // Wrapped in a delegate so it can be passed to Invoke with its bool argument.
            NotifyUpdateCompleteMethod = new DelegateNotifyUpdateComplete(NotifyUpdateComplete);
            // Each message gets a CRLF so entries land on separate lines of the multiline log box.
            AppendLogTextMethod = (string message) =>
            {
                this.logTextBox.AppendText(message + "\r\n");
            };

            ShowMessageBoxMethod = (string message) =>
            {
                return MessageBox.Show(message);
            };

            // For example, layout "A" and type "jpeg" give "A.jpeg"; the same type later forms the
            // content type "image/jpeg".
            UploadFileName = string.Format("{0}.{1}", LayoutName, ImageType);
            FacebookClient = null;
            IsUploading = false;

            // 画像プレビューの表示
            this.photoPreviewPixtureBox.ImageLocation = ImageFilePath;

            // Facebook APIクライアント生成
            FacebookClient = new FacebookClient(AccessToken);
            // Subscribed once for the form's lifetime; success, cancel and error are told apart in
            // FileUpload_PostCompleted.
            FacebookClient.PostCompleted += FileUpload_PostCompleted;
        }

        #region イベントハンドラ
        /// <summary>
        /// Any exception while building the form shows a generic message and closes it.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                InitForm();
            }
            catch(Exception)
            {
                ShowMessageBoxMethod("エラーが発生しました");
                // IsUploading is still false during load, so FormClosing lets this close go
                // through.
                this.Close();        
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Cancels any request still pending when the form goes away.
            if (FacebookClient != null)
            {
                // アップロードをキャンセル
                FacebookClient.CancelAsync();
            }
            // ImageLinkUrl is set only when the checkbox was checked and the link lookup
            // succeeded, so the browser opens only then.
            if (browserDisplayCheckBox.Checked && ImageLinkUrl != null)
            {
                Process.Start(ImageLinkUrl.ToString());
            }
        }

        /// <summary>
        /// プログレスバーのタイマ処理
        /// </summary>
        private void progressBarTimer_Tick(object sender, EventArgs e)
        {
            // プログレスバーをゆっくり増やす
            UpdateProgressBar(this.progressBar.Value + 1);
        }

        /// <summary>
        /// アップロードボタンのクリック処理
        /// </summary>
        private void uploadButton_Click(object sender, EventArgs e)
        {
            // The bar is reset, the timer started and the inputs disabled before the file is read;
            // the catch blocks undo all three through NotifyUpdateComplete(false).
            try
            {
                // 初期化
                UpdateProgressBar(0);

                // プログレスバーのタイマを開始
                this.progressBarTimer.Start();

                // フォーム上のコントールを無効化
                SetControls(false);

                // ログ表示
                string logMessge = string.Format("アップロードを開始します。[{0}]", UploadFileName);
                AppendLogTextMethod(logMessge);

                // 画像ファイルの読み込み
                byte[] fileData = null;
                FileInfo fileInfo = new FileInfo(ImageFilePath);
                // The whole file is loaded into one byte array before anything is sent.
                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    // The array is sized to the full stream length.
                    fileData = new byte[fileStream.Length];
                    fileStream.Read(fileData, 0, fileData.Length);
                }

                // FacebookMediaObject作成
                FacebookMediaObject mediaObject = new FacebookMediaObject()
                {
                    FileName = UploadFileName,
                    ContentType = string.Format("image/{0}", ImageType)
                };
                mediaObject.SetValue(fileData);

                // 送信データ作成
                dynamic uploadData = new ExpandoObject();
                // The comment text is sent as the photo's name field.
                uploadData.name = commentTextBox.Text;
                uploadData.souce = mediaObject;

                // プライバシー設定データ作成
                dynamic privacy = null;
                // The item is one placed by InitForm or contextMenuStrip_Click; its exact runtime
                // type decides which privacy form is built.
                object privacyItem = privacySettingComboBox.SelectedItem;
                if (privacyItem.GetType() == typeof(PrivacyMenuItem))
                {
                    privacy = new ExpandoObject();
                    // For example, EVERYONE sends value "EVERYONE".
                    privacy.value = ((PrivacyMenuItem)privacyItem).PrivacySetting.ToString();
                }
                else if (privacyItem.GetType() == typeof(FriendListMenuItem))
                {
                    privacy = new ExpandoObject();
                    // A friend list maps to CUSTOM with allow set to that list's ID.
                    privacy.value = PrivacySetting.CUSTOM.ToString();
                    privacy.allow = ((FriendListMenuItem)privacyItem).ID;
                }

                // プライバシー設定データを付加
                if (privacy != null)
                {
                    // Privacy goes as a JSON string, not a nested object; if the item matches
                    // neither type, no privacy field is sent.
                    uploadData.privacy = ExpandoJSONConverter.SerializeToJson(privacy);
                }

                // Facebook API 処理
                IsUploading = true;
                // IsUploading is set just before posting, so FormClosing refuses to close until
                // NotifyUpdateComplete clears it.
                FacebookClient.PostTaskAsync("/v2.9/me/photos", uploadData);
            }
            catch(IOException)
            {
                // Cancels any request, then restores controls, timer and bar directly, since the
                // click runs on the UI thread.
                FacebookClient.CancelAsync();
                NotifyUpdateCompleteMethod(false);
                string logMessge = string.Format("アップロードに失敗しました。[{0}]", UploadFileName);
                AppendLogTextMethod(logMessge);
                // An IOException here comes from opening or reading the image file.
                ShowMessageBoxMethod("ファイルがありません");
            }
            catch(Exception)
            {
                FacebookClient.CancelAsync();
                NotifyUpdateCompleteMethod(false);
                string logMessge = string.Format("アップロードに失敗しました。[{0}]", UploadFileName);
                AppendLogTextMethod(logMessge);
                ShowMessageBoxMethod("エラーが発生しました");
            }
        }

        /// <summary>
        /// ファイルアップロード完了イベント
        /// </summary>
        private void FileUpload_PostCompleted(object sender, FacebookApiEventArgs e)
        {
            // Three outcomes are handled: success, user cancel and error; each ends with
            // NotifyUpdateComplete so the form is re-enabled.
            string logMessge;

            // キャンセルで無い場合、エラーか判定
            if (!e.Cancelled && e.Error == null)
            {
                // アップロードした画像へのリンクURLを取得する
                if (browserDisplayCheckBox.Checked)
                {
                    // The link is looked up only when the user asked to see the photo in a
                    // browser.
                    try
                    {
                        // The post result carries the new photo's id, which the Get below asks for
                        // with fields=link.
                        dynamic result = e.GetResultData();
                        dynamic linkQuery = new ExpandoObject();
                        linkQuery.fields = "link";
                        // URLを取得
                        var photoResponse = FacebookClient.Get(string.Format("/v2.9/{0}", result.id), linkQuery);
                        // Kept for MainForm_FormClosed, which opens it.
                        ImageLinkUrl = new Uri(photoResponse.link);
                    }
                    catch (Exception)
                    {
                        // Without a link the upload still completes and no browser is opened.
                        ImageLinkUrl = null;
                    }
                }

                // ログ表示
                logMessge = string.Format("アップロード完了しました。[{0}]", UploadFileName);
                // Invoke runs the log append on the thread that owns the form.
                Invoke(AppendLogTextMethod, logMessge);

                // 更新完了通知
                Invoke(NotifyUpdateCompleteMethod, true);
            }
            else
            {
                // A cancel only logs; an error also shows a message box.
                if (e.Cancelled)
                {
                    // ログ表示
                    logMessge = string.Format("アップロードをキャンセルしました。");
                    Invoke(AppendLogTextMethod, logMessge);

                    // 更新完了通知
                    Invoke(NotifyUpdateCompleteMethod, false);
                }
                else
                {
                    // ログ表示
                    logMessge = string.Format("アップロードに失敗しました。[{0}]", UploadFileName);
                    Invoke(AppendLogTextMethod, logMessge);

                    // The message box is shown through Invoke too, so it is owned by the UI
                    // thread.
                    Invoke(ShowMessageBoxMethod, "通信でエラーが発生しました");

                    // 更新完了通知
                    Invoke(NotifyUpdateCompleteMethod, false);
                }
            }
        }

        /// <summary>
        /// キャンセルボタンのクリック処理
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // アップロードをキャンセル
            FacebookClient.CancelAsync();
        }
        /// <summary>
        /// 公開設定のメニュークリック処理
        /// </summary>
        private void contextMenuStrip_Click(object sender, EventArgs e)
        {
            // メニューで押された項目を、コンボボックスに設定する。
            if (((ToolStripItem)sender).Tag != null &&
                ((ToolStripItem)sender).Tag is MenuItemBase)
            {
                // The list is replaced by the single chosen item and selected, so
                // uploadButton_Click reads it as SelectedItem.
                this.privacySettingComboBox.Items.Clear();
                this.privacySettingComboBox.Items.Add(((ToolStripItem)sender).Tag);
                this.privacySettingComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// フォーム終了時の処理
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While an upload is pending, any close request is refused.
            if (IsUploading)
            {
                e.Cancel = true;
            }            
        }
        #endregion

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void InitForm()
        {
            // プログレスバーの上限を設定する
            this.progressBar.Maximum = 100;
            // The 0 to 100 range matches the 100 set on success and the upper bound checked in
            // UpdateProgressBar.
            this.progressBar.Minimum = 0;
            UpdateProgressBar(0);
            SetControls(true);

            // レイアウト名を表示
            layoutTextBox.Text = LayoutName;

            // アップロードの公開設定
            var privacyItemList = new List<MenuItemBase>();
            // Name is the text shown in the combo box; list order decides the default chosen
            // below.
            privacyItemList.Add(new PrivacyMenuItem { PrivacySetting = PrivacySetting.EVERYONE, Name = "公開" });
            privacyItemList.Add(new PrivacyMenuItem { PrivacySetting = PrivacySetting.ALL_FRIENDS, Name = "友達" });
            privacyItemList.Add(new PrivacyMenuItem { PrivacySetting = PrivacySetting.SELF, Name = "自分のみ" });

            // Facebookの日本語の取得
            dynamic paramLocale = new ExpandoObject();
            paramLocale.locale = "ja_JP";

            // プライバシー設定のメニューを生成
            privacySettingComboBox.Items.Clear();
            foreach (var itemData in privacyItemList)
            {
                privacySettingComboBox.Items.Add(itemData);
            }
            // The first item, EVERYONE, is the default selection.
            privacySettingComboBox.SelectedIndex = 0;

            commentTextBox.Focus();
        }

        /// <summary>
        /// コントロール設定
        /// </summary>
        /// <param name="bEnabled">有効にする場合は true</param>
        private void SetControls(bool bEnabled)
        {
            // The cancel button is left out, so it stays usable during an upload.
            this.uploadButton.Enabled = bEnabled;
            this.commentTextBox.Enabled = bEnabled;
            this.privacySettingComboBox.Enabled = bEnabled;
            this.browserDisplayCheckBox.Enabled = bEnabled;
        }

        /// <summary>
        /// 更新完了
        /// </summary>
        /// <param name="bSuccessed">成功した場合は true</param>
        private void NotifyUpdateComplete(bool bSuccessed)
        {
            // プログレスバーの増加を停止
            this.progressBarTimer.Stop();
            // Success fills the bar; failure or cancel resets it to zero.
            int progress = 0;

            // コントロール編集
            SetControls(true);
            if (bSuccessed)
            {
                progress = 100;
            }
            else
            {
                // 失敗は初期化
                progress = 0;
            }

            UpdateProgressBar(progress);
            // Cleared before the Close below so FormClosing lets it proceed.
            IsUploading = false;

            // 成功時はメッセージを表示して終了
            if (bSuccessed)
            {
                // After the message box the form closes, and FormClosed then opens the photo link
                // if one was fetched.
                MessageBox.Show("アップロードに成功しました。筆ぐるめに戻ります。");
                this.Close();
            }
        }

        /// <summary>
        /// プログレスバーの更新
        /// </summary>
        /// <param name="iPercent">進捗率</param>
        private void UpdateProgressBar(int iPercent)
        {
            // Values above Maximum are ignored, so the timer's +1 per tick stops at the top: at
            // 100 a tick asks for 101, which is skipped, and the bar stays full.
            if (iPercent <= this.progressBar.Maximum)
            {
                this.progressBar.Value = iPercent;
            }
        }
    }
}
