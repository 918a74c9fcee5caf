using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgdlstorefile.cgi REST(application/json)リクエストデータ
    /// 【E3】企業情報指定ファイル（DL）
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGDownloadStoreFile
    {
        /// <summary>
        /// 企業情報ID
        /// </summary>
		[DataMemberAttribute()]
        public int storeid { get; set; }

        /// <summary>
        /// 【E3】企業情報指定ファイル
        /// - cvt_ext_devicesettings
        /// - target_ext_addressbook
        /// </summary>
		[DataMemberAttribute()]
        public string filetype { get; set; }

        /// <summary>
        /// 対象ファイルファイル名
        /// </summary>
		[DataMemberAttribute()]
        public string filename { get; set; }

    }
}
