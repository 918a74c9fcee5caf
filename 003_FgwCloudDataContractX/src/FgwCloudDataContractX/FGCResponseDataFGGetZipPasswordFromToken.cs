using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fggetzippassword.cgi レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGGetZipPasswordFromToken
    {
        /// <summary>
        /// Zipパスワード
        /// </summary>
		[DataMemberAttribute()]
        public string password { get; set; }

        /// <summary>
        /// 処理状態
        /// </summary>
		[DataMemberAttribute()]
        public int status { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
		[DataMemberAttribute()]
        public string message { get; set; }
    }
}
