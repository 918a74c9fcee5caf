/*
 * A fixed-size dialog built in code shows the caller's message above a masked input box. OK copies
 * the typed text into strPass and closes with DialogResult.OK; Cancel or Esc closes with
 * DialogResult.Cancel and leaves strPass empty.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FgwCloud
{
	/// <summary>
	/// Asks for the password of an address book. OK gives the text in strPass; the callers pad it
	/// to 16 characters, so at most 16 can be entered.
	/// </summary>
	public class PasswordEditDlg : Form
	{
		/// <summary>
		/// Applied as the text box's MaxLength, which stops both typing and pasting beyond this
		/// many characters.
		/// </summary>
		public const int PASSWORD_MAXLENGTH = 16;

		public string strPass = "";

		private Label labelMessage;
		private TextBox textPass;
		private Button buttonOK;
		private Button buttonCancel;

		public PasswordEditDlg(string strMessage)
		{
			this.Text = FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD + " - パスワードの入力";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(420, 150);

			labelMessage = new Label();
			labelMessage.Text = strMessage;
			labelMessage.Location = new Point(12, 12);
			// The label is sixty pixels tall, which leaves room for several lines of the caller's
			// message.
			labelMessage.Size = new Size(396, 60);

			textPass = new TextBox();
			textPass.UseSystemPasswordChar = true;
			textPass.MaxLength = PASSWORD_MAXLENGTH;
			textPass.Location = new Point(12, 78);
			textPass.Size = new Size(396, 23);

			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.Location = new Point(252, 112);
			buttonOK.Size = new Size(75, 26);
			buttonOK.Click += (s, e) =>
			{
				// The text is copied exactly as typed, without trimming, so leading and trailing
				// spaces become part of the password.
				strPass = textPass.Text;
				this.DialogResult = DialogResult.OK;
			};

			buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(333, 112);
			buttonCancel.Size = new Size(75, 26);

			this.Controls.Add(labelMessage);
			this.Controls.Add(textPass);
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			// Enter runs the OK handler and Esc triggers Cancel.
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
		}
	}
}
