using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgdlbinary.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGDownloadBinaryFile
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// ファイル種別
        /// - cvt_address_data / 【FGWクラウド】変換指示ファイル(編集データ)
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
