using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// FGCRequestDataFGCheckUserRegist REST(application/json)レスポンスデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCResponseDataFGCheckUserRegist
    {
        /// <summary>
        /// 要素リスト
        /// </summary>
		[DataMemberAttribute()]
        public FGCSubDataResponseUserRegistStatus[] result { get; set; }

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

    /// <summary>
    /// FGCResponseDataFGCheckUserRegist.result
    /// </summary>
    [DataContractAttribute()]
    public class FGCSubDataResponseUserRegistStatus
    {
        /// <summary>
        /// 種別
        /// </summary>
		[DataMemberAttribute()]
        public string itemtype { get; set; }

        /// <summary>
        /// 認証可否
        /// </summary>
		[DataMemberAttribute()]
        public int enable { get; set; }

    }
}
