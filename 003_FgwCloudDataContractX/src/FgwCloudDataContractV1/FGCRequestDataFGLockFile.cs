using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// DataContractV1電文の FGC_REQ_DATA_FG_LOCK_FILE 構造体と同等のクラス
    /// </summary>
    [DataContract()]
    public class FGCRequestDataFGLockFile
    {
        /// <summary>
        /// Tokenメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string Token { get; set; }

        /// <summary>
        /// FileTypeメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string FileType { get; set; }

        /// <summary>
        /// FileNameメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string FileName { get; set; }
    }
}
