using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// FGCResponseDataFGCheckAvailable 使用可否情報レスポンス配列要素
    /// </summary>
    [DataContractAttribute()]
    public class FGCSubDataResponseCheckAvailable
    {
        /// <summary>
        /// 対象文字列
        /// </summary>
		[DataMemberAttribute()]
        public string function { get; set; }

        /// <summary>
        /// 使用可否
        /// </summary>
		[DataMemberAttribute()]
        public string enable { get; set; }

        /// <summary>
        /// 使用期限日
        /// </summary>
		[DataMemberAttribute()]
        public string limitdate { get; set; }
    }
}
