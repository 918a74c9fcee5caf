/*
 * Shows a code-built modal dialog that lists the address books or layouts the caller may restore
 * and reports which ones the user checked. The constructor fixes the mode and builds the controls.
 * InitLayoutList and SetTargetDirectory only store paths that OnLoad reads, so they count only if
 * called before the form loads. OnLoad fills lstItems from one of two loaders and then adds one
 * list entry per item in the same order, so a list index is also an lstItems index. OK copies the
 * checked items' file names and versions into the public ArrayLists and closes with
 * DialogResult.OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FgwCloud
{
	/// <summary>
	/// Lets the user pick the address books or layouts to bring back from the cloud.
	/// Address books come from the list file strListPath (INI section [FgcAddressFileList],
	/// lines "name","file","",icon,count,"created","updated","version"); layouts from the layout
	/// list XML given to InitLayoutList, limited to those whose local file is in the target
	/// directory. After OK, arrSelectFileNames holds the checked file names and
	/// arrSelectFileProductVersions their product versions (address books).
	/// </summary>
	public class RestoreDlg : Form
	{
		public ArrayList arrSelectFileNames = new ArrayList();
		public ArrayList arrSelectFileProductVersions = new ArrayList();

		private readonly string strListPath;
		/// <summary>
		/// When false, OnOK reports "0" for every checked item, whatever version was read.
		/// </summary>
		private readonly bool bProductVersion;
		/// <summary>
		/// Chooses both the loader used by OnLoad and the dialog's title and message texts.
		/// </summary>
		private readonly bool bLayout;
		private string strLayoutListPath;
		/// <summary>
		/// Null or empty turns off the local-file filter in LoadLayouts, so every layout with a
		/// file name is listed.
		/// </summary>
		private string strTargetDirectory;

		// 一覧の項目（表示名, ファイル名, 製品バージョン）
		private readonly List<string[]> lstItems = new List<string[]>();

		private Label labelMessage;
		private CheckedListBox listFiles;
		private Button buttonAll;
		private Button buttonNone;
		private Button buttonOK;
		private Button buttonCancel;

		public RestoreDlg(string strListPath, bool bProductVersion, bool bLayout = false)
		{
			this.strListPath = strListPath;
			this.bProductVersion = bProductVersion;
			this.bLayout = bLayout;

			this.Text = bLayout ? FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD + " - レイアウトを戻す" : FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD + " - 住所録を戻す";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(460, 340);

			labelMessage = new Label();
			labelMessage.Text = bLayout ? "戻すレイアウトにチェックを入れてください。" : "戻す住所録にチェックを入れてください。";
			labelMessage.Location = new Point(12, 12);
			labelMessage.Size = new Size(436, 36);

			listFiles = new CheckedListBox();
			listFiles.CheckOnClick = true;
			listFiles.Location = new Point(12, 52);
			listFiles.Size = new Size(436, 230);

			buttonAll = new Button();
			buttonAll.Text = "すべて選択";
			buttonAll.Location = new Point(12, 298);
			buttonAll.Size = new Size(90, 26);
			buttonAll.Click += (s, e) => SetAllChecked(true);

			buttonNone = new Button();
			buttonNone.Text = "すべて解除";
			buttonNone.Location = new Point(108, 298);
			buttonNone.Size = new Size(90, 26);
			buttonNone.Click += (s, e) => SetAllChecked(false);

			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.Location = new Point(292, 298);
			buttonOK.Size = new Size(75, 26);
			// OK uses a click handler instead of a DialogResult property, so the selection lists
			// are filled before the dialog closes.
			buttonOK.Click += (s, e) => OnOK();

			buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			// Setting DialogResult on the button closes the modal dialog with Cancel without a
			// handler, and the public lists stay as they were.
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(373, 298);
			buttonCancel.Size = new Size(75, 26);

			this.Controls.Add(labelMessage);
			this.Controls.Add(listFiles);
			this.Controls.Add(buttonAll);
			this.Controls.Add(buttonNone);
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			this.CancelButton = buttonCancel;
		}

		public void InitDlgText(string strTitle, string strMessage)
		{
			this.Text = strTitle;
			labelMessage.Text = strMessage;
		}

		public void InitLayoutList(string strLayoutListPath)
		{
			this.strLayoutListPath = strLayoutListPath;
		}

		public void SetTargetDirectory(string strDirectory)
		{
			this.strTargetDirectory = strDirectory;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Both lists are cleared together so that indexes in listFiles keep matching lstItems.
			lstItems.Clear();
			listFiles.Items.Clear();
			try
			{
				if (bLayout)
				{
					LoadLayouts();
				}
				else
				{
					LoadAddressBooks();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("一覧を読み込めませんでした。\r\n" + ex.Message, FGCCommonProductInfo.FGC_COMMON_PRODUCT_NAME_FGWCLOUD, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// The items are added after the try, so entries read before a loader threw still
			// appear in the list.
			foreach (string[] item in lstItems)
			{
				listFiles.Items.Add(item[0], false);
			}
		}

		private void LoadAddressBooks()
		{
			if (string.IsNullOrEmpty(strListPath) || !File.Exists(strListPath))
			{
				return;
			}
			uint nCount = FGCIniFileUtil.GetProfileInt("FgcAddressFileList", "Count", strListPath, 0);
			// Reads the keys Item1 through ItemN, with N being the Count value; a missing or empty
			// entry is skipped and does not end the loop.
			for (int i = 1; i <= nCount; i++)
			{
				string strLine = FGCIniFileUtil.GetProfileString("FgcAddressFileList", "Item" + i.ToString(), strListPath, "");
				if (strLine.Length == 0)
				{
					continue;
				}
				string[] arrFields = FGCIniFileUtil.GetCsvValue(strLine).Split(FGCIniFileUtil.CSV_SEPARATOR);
				// An entry without a file name is dropped, since the file name is what OnOK hands
				// back to the caller.
				if (arrFields.Length < 2 || arrFields[1].Length == 0)
				{
					continue;
				}
				string strDisplay = arrFields[0];
				if (arrFields.Length > 6 && arrFields[6].Length > 0)
				{
					strDisplay += "  （更新日時：" + arrFields[6] + "）";
				}
				string strVersion = "0";
				if (arrFields.Length > 7)
				{
					int nVersion;
					// Only the part before the first dot is parsed: "3.0.1" gives "3", while "abc"
					// or an empty field leaves "0".
					if (int.TryParse(arrFields[7].Split('.')[0], out nVersion))
					{
						strVersion = nVersion.ToString();
					}
				}
				// Slot 1 (file) and slot 2 (version) are the indexes that OnOK reads.
				lstItems.Add(new string[] { strDisplay, arrFields[1], strVersion });
			}
		}

		private void LoadLayouts()
		{
			if (string.IsNullOrEmpty(strLayoutListPath) || !File.Exists(strLayoutListPath))
			{
				return;
			}
			FGCXmlLayoutListReader reader = new FGCXmlLayoutListReader();
			reader.readFile(strLayoutListPath);
			if (reader.ofcmLayoutList == null || reader.ofcmLayoutList.Layout == null)
			{
				return;
			}
			// Sorts the reader's list in place; List.Sort is not stable, so layouts with equal
			// order may end up in either relative order.
			reader.ofcmLayoutList.Layout.Sort((a, b) => a.order.CompareTo(b.order));
			foreach (OutputFileCollect.Model.Layout layout in reader.ofcmLayoutList.Layout)
			{
				if (string.IsNullOrEmpty(layout.fileName))
				{
					continue;
				}
				// Only the base name of the listed file is kept and the local extension is
				// appended; this local name is both shown and returned.
				string strLocalName = Path.GetFileNameWithoutExtension(layout.fileName) + FgwCloudProductInfo.FGCProductInfoUtil.FGCLOUD_LAYOUTFILE_EXT_LOCAL;
				// The path is joined with a backslash, and a layout is listed only if its local
				// file exists in the target directory.
				if (!string.IsNullOrEmpty(strTargetDirectory) && !File.Exists(strTargetDirectory + "\\" + strLocalName))
				{
					continue;
				}
				string strDisplay = strLocalName;
				if (!string.IsNullOrEmpty(layout.updateDate))
				{
					strDisplay += "  （更新日時：" + layout.updateDate + "）";
				}
				// The created version is stored as text; OnOK passes it on only when
				// bProductVersion is set.
				lstItems.Add(new string[] { strDisplay, strLocalName, layout.createVersion.ToString() });
			}
		}

		private void SetAllChecked(bool bChecked)
		{
			for (int i = 0; i < listFiles.Items.Count; i++)
			{
				listFiles.SetItemChecked(i, bChecked);
			}
		}

		private void OnOK()
		{
			arrSelectFileNames.Clear();
			arrSelectFileProductVersions.Clear();
			// CheckedIndices are positions in listFiles, which are the same positions in lstItems;
			// an OK with nothing checked returns two empty lists.
			foreach (int nIndex in listFiles.CheckedIndices)
			{
				arrSelectFileNames.Add(lstItems[nIndex][1]);
				arrSelectFileProductVersions.Add(bProductVersion ? lstItems[nIndex][2] : "0");
			}
			// Setting DialogResult on a form shown modally closes it.
			this.DialogResult = DialogResult.OK;
		}
	}
}
