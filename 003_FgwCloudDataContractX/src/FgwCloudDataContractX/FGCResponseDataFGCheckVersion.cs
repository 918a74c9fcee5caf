using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
	/// <summary>
	/// FGCRequestDataFGCheckVersion REST(application/json)レスポンスデータ
	/// </summary>
	[DataContractAttribute()]
    public class FGCResponseDataFGCheckVersion
    {
        /// <summary>
        /// APIバージョン
        /// </summary>
		[DataMemberAttribute()]
        public string apiversion { get; set; }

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
