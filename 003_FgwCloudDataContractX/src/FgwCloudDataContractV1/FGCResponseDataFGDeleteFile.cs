using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// DataContractV1電文の FGC_RES_DATA_FG_DELETE_FILE 構造体と同等のクラス
    /// </summary>
    [DataContract()]
    public class FGCResponseDataFGDeleteFile
    {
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
