using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fggetsubscriptioninfo.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGGetSubscriptionInfo
    {
        /// <summary>
        /// シリアル番号
        /// </summary>
		[DataMemberAttribute()]
        public string serial { get; set; }

        /// <summary>
        /// ライセンスキー
        /// </summary>
		[DataMemberAttribute()]
        public string key { get; set; }

    }
}
