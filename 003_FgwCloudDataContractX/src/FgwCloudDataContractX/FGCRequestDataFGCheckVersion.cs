using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
	/// <summary>
	/// fgwcloud/v1/fgcheckversion.cgi REST(application/json)リクエストデータ
	/// </summary>
	[DataContractAttribute()]
    public class FGCRequestDataFGCheckVersion
    {
        /// <summary>
        /// プラットフォーム
        /// </summary>
		[DataMemberAttribute()]
        public string platform { get; set; }

        /// <summary>
        /// メジャーバージョン
        /// </summary>
		[DataMemberAttribute()]
        public string majorversion { get; set; }

        /// <summary>
        /// マイナーバージョン
        /// </summary>
		[DataMemberAttribute()]
        public string minorversion { get; set; }

    }
}
