namespace FgwCloud
{
    public static partial class FGCFgwDirectoryUtil
    {
        /// <summary>
        /// Folder ids for GetFgwSpecialFolder used by the record and store/download lists.
        /// </summary>
        public enum FgwDirectoryFolderTypeNo
        {
            E_FOLDER_THUMBNAIL_STORE = FGCCommonProductInfo.FGWCOMMON_DOWNLOADS_FILELIST,   // ストア・ダウンロードコンテンツのファイル一覧
            E_FOLDER_ADDRESS = FGCCommonProductInfo.FGWUSER_RECORDLIST,                     // レコード一覧
        }
    }
}
