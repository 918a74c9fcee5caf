using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// FGCRequestDataFGCheckAvailable REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGCheckAvailable
    {
        /// <summary>
        /// チェック要素配列情報
        /// </summary>
		[DataMemberAttribute()]
        public FGCSubDataResponseCheckAvailable[] result { get; set; }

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
