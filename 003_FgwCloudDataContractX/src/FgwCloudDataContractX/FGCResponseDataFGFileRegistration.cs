using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// FGCRequestDataFGFileRegistration REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGFileRegistration
    {
        /// <summary>
        /// アクセスURL
        /// </summary>
		[DataMemberAttribute()]
        public string access_url { get; set; }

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
