using System.ComponentModel;

namespace FacebookUploader
{
    partial class MainForm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナーのサポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.logTextBox = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.uploadButton = new System.Windows.Forms.Button();
            this.photoPreviewPixtureBox = new System.Windows.Forms.PictureBox();
            this.commentLabel = new System.Windows.Forms.Label();
            this.commentTextBox = new System.Windows.Forms.TextBox();
            this.progressBarTimer = new System.Windows.Forms.Timer(this.components);
            this.privacySettingComboBox = new System.Windows.Forms.ComboBox();
            this.privacySettingLabel = new System.Windows.Forms.Label();
            this.layoutLabel = new System.Windows.Forms.Label();
            this.layoutTextBox = new System.Windows.Forms.TextBox();
            this.browserDisplayCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.photoPreviewPixtureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // logTextBox
            // 
            this.logTextBox.AcceptsReturn = true;
            this.logTextBox.AcceptsTab = true;
            this.logTextBox.Location = new System.Drawing.Point(12, 192);
            this.logTextBox.MaxLength = 0;
            this.logTextBox.Multiline = true;
            this.logTextBox.Name = "logTextBox";
            this.logTextBox.ReadOnly = true;
            this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.logTextBox.Size = new System.Drawing.Size(511, 67);
            this.logTextBox.TabIndex = 7;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 277);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(511, 23);
            this.progressBar.TabIndex = 8;
            // 
            // uploadButton
            // 
            this.uploadButton.Enabled = false;
            this.uploadButton.Location = new System.Drawing.Point(448, 306);
            this.uploadButton.Name = "uploadButton";
            this.uploadButton.Size = new System.Drawing.Size(75, 23);
            this.uploadButton.TabIndex = 5;
            this.uploadButton.Text = "アップロード";
            this.uploadButton.UseVisualStyleBackColor = true;
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(367, 306);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // photoPreviewPixtureBox
            // 
            this.photoPreviewPixtureBox.BackColor = System.Drawing.SystemColors.Window;
            this.photoPreviewPixtureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.photoPreviewPixtureBox.Location = new System.Drawing.Point(12, 12);
            this.photoPreviewPixtureBox.Name = "photoPreviewPixtureBox";
            this.photoPreviewPixtureBox.Size = new System.Drawing.Size(165, 165);
            this.photoPreviewPixtureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.photoPreviewPixtureBox.TabIndex = 12;
            this.photoPreviewPixtureBox.TabStop = false;
            // 
            // commentLabel
            // 
            this.commentLabel.AutoSize = true;
            this.commentLabel.Location = new System.Drawing.Point(201, 46);
            this.commentLabel.Name = "commentLabel";
            this.commentLabel.Size = new System.Drawing.Size(38, 12);
            this.commentLabel.TabIndex = 1;
            this.commentLabel.Text = "コメント";
            // 
            // commentTextBox
            // 
            this.commentTextBox.Location = new System.Drawing.Point(195, 68);
            this.commentTextBox.Multiline = true;
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.commentTextBox.Size = new System.Drawing.Size(328, 109);
            this.commentTextBox.TabIndex = 0;
            // 
            // progressBarTimer
            // 
            this.progressBarTimer.Tick += new System.EventHandler(this.progressBarTimer_Tick);
            // 
            // privacySettingComboBox
            // 
            this.privacySettingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.privacySettingComboBox.FormattingEnabled = true;
            this.privacySettingComboBox.Location = new System.Drawing.Point(395, 42);
            this.privacySettingComboBox.Name = "privacySettingComboBox";
            this.privacySettingComboBox.Size = new System.Drawing.Size(132, 20);
            this.privacySettingComboBox.TabIndex = 3;
            // 
            // privacySettingLabel
            // 
            this.privacySettingLabel.AutoSize = true;
            this.privacySettingLabel.Location = new System.Drawing.Point(328, 46);
            this.privacySettingLabel.Name = "privacySettingLabel";
            this.privacySettingLabel.Size = new System.Drawing.Size(61, 12);
            this.privacySettingLabel.TabIndex = 2;
            this.privacySettingLabel.Text = "プライバシー";
            // 
            // layoutLabel
            // 
            this.layoutLabel.AutoSize = true;
            this.layoutLabel.Location = new System.Drawing.Point(201, 15);
            this.layoutLabel.Name = "layoutLabel";
            this.layoutLabel.Size = new System.Drawing.Size(61, 12);
            this.layoutLabel.TabIndex = 9;
            this.layoutLabel.Text = "レイアウト名";
            // 
            // layoutTextBox
            // 
            this.layoutTextBox.Location = new System.Drawing.Point(301, 12);
            this.layoutTextBox.Name = "layoutTextBox";
            this.layoutTextBox.ReadOnly = true;
            this.layoutTextBox.Size = new System.Drawing.Size(226, 19);
            this.layoutTextBox.TabIndex = 10;
            // 
            // browserDisplayCheckBox
            // 
            this.browserDisplayCheckBox.AutoSize = true;
            this.browserDisplayCheckBox.Location = new System.Drawing.Point(13, 306);
            this.browserDisplayCheckBox.Name = "browserDisplayCheckBox";
            this.browserDisplayCheckBox.Size = new System.Drawing.Size(159, 16);
            this.browserDisplayCheckBox.TabIndex = 4;
            this.browserDisplayCheckBox.Text = "アップロード後ブラウザで表示";
            this.browserDisplayCheckBox.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(535, 336);
            this.Controls.Add(this.browserDisplayCheckBox);
            this.Controls.Add(this.layoutTextBox);
            this.Controls.Add(this.layoutLabel);
            this.Controls.Add(this.privacySettingComboBox);
            this.Controls.Add(this.privacySettingLabel);
            this.Controls.Add(this.commentTextBox);
            this.Controls.Add(this.commentLabel);
            this.Controls.Add(this.logTextBox);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.uploadButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.photoPreviewPixtureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "筆ぐるめ - はがきアップロード";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.photoPreviewPixtureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TextBox logTextBox;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button uploadButton;
        private System.Windows.Forms.PictureBox photoPreviewPixtureBox;
        private System.Windows.Forms.Label commentLabel;
        private System.Windows.Forms.TextBox commentTextBox;
        private System.Windows.Forms.Timer progressBarTimer;
        private System.Windows.Forms.ComboBox privacySettingComboBox;
        private System.Windows.Forms.Label privacySettingLabel;
        private System.Windows.Forms.Label layoutLabel;
        private System.Windows.Forms.TextBox layoutTextBox;
        private System.Windows.Forms.CheckBox browserDisplayCheckBox;
        private System.Windows.Forms.Button cancelButton;
    }
}
