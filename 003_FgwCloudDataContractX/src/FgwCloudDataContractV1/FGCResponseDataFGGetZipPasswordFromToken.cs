using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// DataContractV1電文の FGC_RES_DATA_FG_GET_ZIP_PASSWORD_FROM_TOKEN 構造体と同等のクラス
    /// </summary>
    [DataContract()]
    public class FGCResponseDataFGGetZipPasswordFromToken
    {
        /// <summary>
        /// Passwordメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string Password { get; set; }
        /// <summary>
        /// Statusメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public int Status { get; set; }
        /// <summary>
        /// Messageメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string Message { get; set; }
    }
}
