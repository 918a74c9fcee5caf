using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// FGCRequestDataFGGetSubscriptionInfo REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGGetSubscriptionInfo
    {
        /// <summary>
        /// サブスクリプション情報
        /// </summary>
		[DataMemberAttribute()]
        public string subscriptioncode { get; set; }

        /// <summary>
        /// サブスクリプション情報
        /// </summary>
		[DataMemberAttribute()]
        public int subscriptionstatus { get; set; }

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
