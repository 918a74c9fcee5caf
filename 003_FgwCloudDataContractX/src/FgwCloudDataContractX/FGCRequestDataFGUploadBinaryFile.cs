using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgulbinary.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGUploadBinaryFile
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// ファイル種別
        /// - cvt_output_data / 【FGWクラウド】変換ファイル
        /// - target_export_data / 【FGWクラウド】抜粋アドレスファイル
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
