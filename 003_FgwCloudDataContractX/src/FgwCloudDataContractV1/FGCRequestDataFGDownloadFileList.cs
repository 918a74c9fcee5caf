using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// DataContractV1電文の FGC_REQ_DATA_FG_DOWNLOAD_FILE_LIST 構造体と同等のクラス
    /// </summary>
    [DataContract()]
    public class FGCRequestDataFGDownloadFileList
    {
        /// <summary>
        /// Tokenメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string Token { get; set; }

        /// <summary>
        /// ListTypeメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string ListType { get; set; }
    }
}
