/*
 * Builds in code a fixed-size, centred dialog that shows the given command line in a read-only,
 * scrollable text box and closes with an OK button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FgwCloud
{
	/// <summary>
	/// Debug screen: shows the command line a job was started with before the job runs.
	/// </summary>
	public class DebugDlg : Form
	{
		private TextBox textCmdLine;
		private Button buttonOK;

		public DebugDlg(string strCmdLine)
		{
			this.Text = FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD + " - デバッグ";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize = new Size(480, 200);

			Label label = new Label();
			label.Text = "起動パラメーター：";
			label.Location = new Point(12, 12);
			label.AutoSize = true;

			textCmdLine = new TextBox();
			textCmdLine.Multiline = true;
			textCmdLine.ReadOnly = true;
			textCmdLine.ScrollBars = ScrollBars.Vertical;
			textCmdLine.Location = new Point(12, 32);
			textCmdLine.Size = new Size(456, 120);
			textCmdLine.Text = strCmdLine;

			buttonOK = new Button();
			buttonOK.Text = "OK";
			// DialogResult lets the button close a modal showing with OK without a click handler,
			// and AcceptButton makes Enter do the same.
			buttonOK.DialogResult = DialogResult.OK;
			// Within the 480x200 client area, the button's right edge at 393 + 75 = 468 lines up
			// with the text box's 12 + 456, and its bottom sits at 188.
			buttonOK.Location = new Point(393, 162);
			buttonOK.Size = new Size(75, 26);

			this.Controls.Add(label);
			this.Controls.Add(textCmdLine);
			this.Controls.Add(buttonOK);
			this.AcceptButton = buttonOK;
		}
	}
}
