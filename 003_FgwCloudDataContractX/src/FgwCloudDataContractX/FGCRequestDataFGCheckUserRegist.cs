using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgcheckuserregist.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGCheckUserRegist
    {
        /// <summary>
        /// メールアドレス
        /// </summary>
		[DataMemberAttribute()]
        public string mail { get; set; }

        /// <summary>
        /// プラットフォーム
        /// </summary>
		[DataMemberAttribute()]
        public string platform { get; set; }

        /// <summary>
        /// バージョン
        /// </summary>
		[DataMemberAttribute()]
        public int productversion { get; set; }

        /// <summary>
        /// エディション
        /// </summary>
		[DataMemberAttribute()]
        public int edition { get; set; }

    }
}
