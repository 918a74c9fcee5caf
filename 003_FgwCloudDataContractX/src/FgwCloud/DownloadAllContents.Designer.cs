namespace FgwCloud
{
    partial class DownloadAllContents
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.DownLoad = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.checkLayout = new System.Windows.Forms.CheckBox();
            this.checkBackground = new System.Windows.Forms.CheckBox();
            this.checkIllustration = new System.Windows.Forms.CheckBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.DownloadMainProc = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // DownLoad
            // 
            this.DownLoad.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.DownLoad.Location = new System.Drawing.Point(214, 148);
            this.DownLoad.Name = "DownLoad";
            this.DownLoad.Size = new System.Drawing.Size(101, 24);
            this.DownLoad.TabIndex = 4;
            this.DownLoad.Text = "ダウンロード";
            this.DownLoad.UseVisualStyleBackColor = true;
            this.DownLoad.Click += new System.EventHandler(this.DownloadClick);
            // 
            // Cancel
            // 
            this.Cancel.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.Cancel.Location = new System.Drawing.Point(321, 148);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(101, 24);
            this.Cancel.TabIndex = 4;
            this.Cancel.Text = "キャンセル";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.CancelCliock);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.label1.Location = new System.Drawing.Point(26, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(396, 15);
            this.label1.TabIndex = 2;
            this.label1.Text = "一括でダウンロードする素材の種類を選択して「ダウンロード」ボタンを押してください。";
            // 
            // checkLayout
            // 
            this.checkLayout.AutoSize = true;
            this.checkLayout.Checked = true;
            this.checkLayout.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkLayout.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.checkLayout.Location = new System.Drawing.Point(29, 37);
            this.checkLayout.Name = "checkLayout";
            this.checkLayout.Size = new System.Drawing.Size(70, 19);
            this.checkLayout.TabIndex = 3;
            this.checkLayout.Text = "レイアウト";
            this.checkLayout.UseVisualStyleBackColor = true;
            // 
            // checkBackground
            // 
            this.checkBackground.AutoSize = true;
            this.checkBackground.Checked = true;
            this.checkBackground.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBackground.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.checkBackground.Location = new System.Drawing.Point(29, 59);
            this.checkBackground.Name = "checkBackground";
            this.checkBackground.Size = new System.Drawing.Size(50, 19);
            this.checkBackground.TabIndex = 4;
            this.checkBackground.Text = "背景";
            this.checkBackground.UseVisualStyleBackColor = true;
            // 
            // checkIllustration
            // 
            this.checkIllustration.AutoSize = true;
            this.checkIllustration.Checked = true;
            this.checkIllustration.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkIllustration.Font = new System.Drawing.Font("Meiryo UI", 9F);
            this.checkIllustration.Location = new System.Drawing.Point(29, 81);
            this.checkIllustration.Name = "checkIllustration";
            this.checkIllustration.Size = new System.Drawing.Size(60, 19);
            this.checkIllustration.TabIndex = 5;
            this.checkIllustration.Text = "イラスト";
            this.checkIllustration.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(29, 106);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(393, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 6;
            // 
            // DownloadMainProc
            // 
            this.DownloadMainProc.WorkerReportsProgress = true;
            this.DownloadMainProc.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DownloadMainProc_DoWork);
            this.DownloadMainProc.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.DownloadMainProc_ProgressChanged);
            this.DownloadMainProc.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.DownloadMainProc_RunWorkerCompleted);
            // 
            // DownloadAllContents
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(453, 187);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.checkIllustration);
            this.Controls.Add(this.checkBackground);
            this.Controls.Add(this.checkLayout);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.DownLoad);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadAllContents";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "素材を一括ダウンロード";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button DownLoad;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkLayout;
        private System.Windows.Forms.CheckBox checkBackground;
        private System.Windows.Forms.CheckBox checkIllustration;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.BackgroundWorker DownloadMainProc;
    }
}
