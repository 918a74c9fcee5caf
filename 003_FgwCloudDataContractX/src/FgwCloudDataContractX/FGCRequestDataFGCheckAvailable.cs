using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgcheckavailable.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGCheckAvailable
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// チェック対象文字列 - null or empty は 設定不要
        /// </summary>
		[DataMemberAttribute()]
        public string function { get; set; }

    }
}
