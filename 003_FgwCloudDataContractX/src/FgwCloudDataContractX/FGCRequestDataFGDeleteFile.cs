using System.Runtime.Serialization;

namespace FgwCloudDataContractX
{
    /// <summary>
    /// fgwcloud/v1/fgdelfile.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGDeleteFile
    {
        /// <summary>
        /// セッショントークン
        /// </summary>
		[DataMemberAttribute()]
        public string token { get; set; }

        /// <summary>
        /// 削除ファイル数
        /// </summary>
		[DataMemberAttribute()]
        public int count { get; set; }

        /// <summary>
        /// 削除ファイルリスト
        /// </summary>
		[DataMemberAttribute()]
        public FGCSubDataRequestFileDEL[] file { get; set; }

    }
}
