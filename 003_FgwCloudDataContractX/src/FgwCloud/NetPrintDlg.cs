/*
 * One form serves two roles in sequence. First it is shown modally for entry: OnOK checks the
 * address format and the matching confirmation, then stores the address in strEMail and closes
 * with OK. The caller then reads strEMail and passes true to ShowWaitDlg on the same instance,
 * which hides every input and shows only the wait label, modelessly. Passing false hides it again
 * once the caller's registration work ends.
 */
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FgwCloud
{
	/// <summary>
	/// Net print reservation: asks for the mail address the reservation number is sent to
	/// (entered twice). After OK the caller shows the same form as a wait screen with
	/// ShowWaitDlg(true) while it registers the file, and ShowWaitDlg(false) at the end.
	/// </summary>
	public class NetPrintDlg : Form
	{
		/// <summary>
		/// Stays empty until OnOK accepts an address, so it is only meaningful after ShowDialog
		/// returns OK; it holds the trimmed first field.
		/// </summary>
		public string strEMail = "";

		private Label labelMessage;
		private Label labelMail;
		private Label labelMailConfirm;
		private TextBox textMail;
		private TextBox textMailConfirm;
		private Label labelWait;
		private Button buttonOK;
		private Button buttonCancel;

		public NetPrintDlg()
		{
			this.Text = FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD + " - ネットプリント";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(420, 170);

			labelMessage = new Label();
			labelMessage.Text = "プリント予約番号を受け取るメールアドレスを入力してください。";
			labelMessage.Location = new Point(12, 12);
			labelMessage.Size = new Size(396, 20);

			labelMail = new Label();
			labelMail.Text = "メールアドレス";
			labelMail.Location = new Point(12, 48);
			labelMail.AutoSize = true;
			textMail = new TextBox();
			textMail.Location = new Point(150, 44);
			textMail.Size = new Size(258, 23);

			labelMailConfirm = new Label();
			labelMailConfirm.Text = "メールアドレス（確認）";
			labelMailConfirm.Location = new Point(12, 82);
			labelMailConfirm.AutoSize = true;
			textMailConfirm = new TextBox();
			textMailConfirm.Location = new Point(150, 78);
			textMailConfirm.Size = new Size(258, 23);

			// Sits over the input area and starts hidden; ShowWaitDlg swaps it in, so the wait
			// screen needs no second form.
			labelWait = new Label();
			labelWait.Text = "プリント予約を登録しています。しばらくお待ちください。";
			labelWait.Location = new Point(12, 70);
			labelWait.Size = new Size(396, 20);
			labelWait.TextAlign = ContentAlignment.MiddleCenter;
			labelWait.Visible = false;

			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.Location = new Point(252, 130);
			buttonOK.Size = new Size(75, 26);
			// OK has no DialogResult of its own, so a rejected entry leaves the dialog open; only
			// OnOK sets DialogResult, after both checks pass.
			buttonOK.Click += (s, e) => OnOK();

			buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			// A button's DialogResult closes a modal form and returns Cancel without any handler.
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(333, 130);
			buttonCancel.Size = new Size(75, 26);

			this.Controls.Add(labelMessage);
			this.Controls.Add(labelMail);
			this.Controls.Add(textMail);
			this.Controls.Add(labelMailConfirm);
			this.Controls.Add(textMailConfirm);
			this.Controls.Add(labelWait);
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
		}

		private void OnOK()
		{
			string strMail = textMail.Text.Trim();
			if (!Regex.IsMatch(strMail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
			{
				MessageBox.Show("メールアドレスを正しく入力してください。", FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Both fields are trimmed, so spaces at the ends alone do not count as a mismatch.
			if (strMail != textMailConfirm.Text.Trim())
			{
				MessageBox.Show("確認用のメールアドレスが一致しません。", FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			strEMail = strMail;
			// Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// true: shows this form, without the inputs, as a modeless wait screen; false: hides it.
		/// </summary>
		public void ShowWaitDlg(bool bShow)
		{
			if (bShow)
			{
				labelMessage.Visible = false;
				labelMail.Visible = false;
				labelMailConfirm.Visible = false;
				textMail.Visible = false;
				textMailConfirm.Visible = false;
				buttonOK.Visible = false;
				buttonCancel.Visible = false;
				labelWait.Visible = true;
				// With no control box and no visible Cancel button, the user cannot close the wait
				// screen; only ShowWaitDlg(false) removes it.
				this.ControlBox = false;
				this.Cursor = Cursors.WaitCursor;
				// Show returns at once; Refresh repaints immediately, so the wait text appears
				// even while the calling thread is busy and not processing paint messages.
				this.Show();
				this.Refresh();
			}
			else
			{
				this.Cursor = Cursors.Default;
				this.Hide();
			}
		}
	}
}
