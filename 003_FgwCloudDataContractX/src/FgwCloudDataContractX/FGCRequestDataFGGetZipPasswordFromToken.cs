using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fggetzippassword.cgiリクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGGetZipPasswordFromToken
    {
        /// <summary>
        /// トークン文字列
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// ファイル種別
        /// - target_output_data / 【FGWクラウド】住所印刷データ
        /// - output_print（住所印刷データの場合のみ、通知できる）
        /// </summary>
		[DataMemberAttribute()]
        public string filetype { get; set; }

    }
}
