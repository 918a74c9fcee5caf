using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// fgauth.cgi REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGAuth
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string Token { get; set; }

        /// <summary>
        /// 処理状態
        /// </summary>
		[DataMemberAttribute()]
        public int Status { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
		[DataMemberAttribute()]
        public string Message { get; set; }
    }
}
