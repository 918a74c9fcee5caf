/*
 * Shows a code-built modal sign-in form. Its OK handler rejects empty input and, when both fields
 * are filled, copies them into strM and strP and closes with OK. Cancel or Escape closes with
 * Cancel and leaves both fields unchanged.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FgwCloud
{
	/// <summary>
	/// Sign-in screen of the V1 cloud: mail address (strM) and password (strP). OK is accepted
	/// only when both are entered.
	/// </summary>
	public class UserAuthDlg : Form
	{
		public string strM = "";
		public string strP = "";

		private TextBox textMail;
		private TextBox textPass;
		private Button buttonOK;
		private Button buttonCancel;

		public UserAuthDlg()
		{
			this.Text = FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD + " - ログイン";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(380, 140);

			Label labelMail = new Label();
			labelMail.Text = "メールアドレス";
			labelMail.Location = new Point(12, 18);
			labelMail.AutoSize = true;
			textMail = new TextBox();
			textMail.Location = new Point(120, 14);
			textMail.Size = new Size(248, 23);

			Label labelPass = new Label();
			labelPass.Text = "パスワード";
			labelPass.Location = new Point(12, 52);
			labelPass.AutoSize = true;
			textPass = new TextBox();
			// Masks the typed password with the system password character.
			textPass.UseSystemPasswordChar = true;
			textPass.Location = new Point(120, 48);
			textPass.Size = new Size(248, 23);

			buttonOK = new Button();
			buttonOK.Text = "ログイン";
			buttonOK.Location = new Point(212, 100);
			buttonOK.Size = new Size(75, 26);
			buttonOK.Click += (s, e) =>
			{
				// The mail address is checked and stored trimmed, so one made only of spaces is
				// rejected. The password is not trimmed and is kept exactly as typed, spaces
				// included.
				if (textMail.Text.Trim().Length == 0 || textPass.Text.Length == 0)
				{
					MessageBox.Show("メールアドレスとパスワードを入力してください。", FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				strM = textMail.Text.Trim();
				strP = textPass.Text;
				this.DialogResult = DialogResult.OK;
			};

			buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(293, 100);
			buttonCancel.Size = new Size(75, 26);

			this.Controls.Add(labelMail);
			this.Controls.Add(textMail);
			this.Controls.Add(labelPass);
			this.Controls.Add(textPass);
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			// Makes Enter run the same validation as clicking the login button.
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
		}
	}
}
