namespace FgwCloud
{
    public static partial class FGCCommonProductInfo
    {
        /// <summary>
        /// Folder ids for FGCFgwDirectoryUtil.GetFgwSpecialFolder used by the cloud address jobs.
        /// </summary>
        public enum FGCSpecialFolder
        {
            FGC_SPECIALFOLDER_APPDATA_FGW = FGWUSER_FILELIST,       // アドレス一覧
            FGC_SPECIALFOLDER_SHARED_FGW = FGWUSER_FILELIST_OLD,    // FgcFileList_Address.ginfo
            FGC_SPECIALFOLDER_DOCUMENT_FGW = FGWUSER_RECORDLIST,    // レコード一覧
        }
    }
}
