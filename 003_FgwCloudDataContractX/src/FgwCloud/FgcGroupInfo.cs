using System.Collections.Generic;

namespace FgwCloud
{
	/// <summary>
	/// One group of the group lists: its type (FgcXmlAnalyzer.GROUPTYPE_*), file list, local
	/// folder and list type.
	/// </summary>
	public class FgcGroupInfo
	{
		public int nGroupType;                  // グループ種別
		public string strFileListName = "";     // ファイル一覧名
		public string strGroupPath = "";        // グループのフォルダ
		public string strListType = "";         // 一覧の種別（listtype）
	}

	/// <summary>
	/// What a user-data sync (address records, layouts) has to do, file names per action.
	/// </summary>
	public class FgcUserDataInstruction
	{
		public List<string> strDoNothing = new List<string>();              // 処理なし
		public List<string> strLocalFileDelete = new List<string>();        // ローカル削除
		public List<string> strLocalFileUpload = new List<string>();        // アップロード
		public List<string> strServerFileDelete = new List<string>();       // サーバー削除
		public List<string> strServerFileDownload = new List<string>();     // ダウンロード（更新）
		public List<string> strServerFileNewDownload = new List<string>();  // ダウンロード（新規）
	}

	/// <summary>
	/// What a contents sync has to do with the contents files and their thumbnails.
	/// </summary>
	public class FgcContentsInstruction
	{
		public List<string> lstDelete = new List<string>();
		public List<string> lstDeleteThumb = new List<string>();
		public List<string> lstDoNothing = new List<string>();
		public List<string> lstDoNothingThumb = new List<string>();
		public List<string> lstDownload = new List<string>();
		public List<string> lstDownloadThumb = new List<string>();
	}
}
