using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgfileregistration.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGFileRegistration
    {
        /// <summary>
        /// メールアドレス
        /// </summary>
		[DataMemberAttribute()]
        public string email { get; set; }

        /// <summary>
        /// ユーザー固有の識別子
        /// FGCRequestDataFGCheckUserRegist　- FGCResponseDataFGCheckUserRegist.resultで取得できるuniquecode
        /// </summary>
		[DataMemberAttribute()]
        public string userIdentifer { get; set; }

    }
}
