/*
 * A data contract for a request that uploads one file, identified by type and name, with its
 * contents and a token.
 */
using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// FileData is a string member, so file contents travel in string form inside the serialized
    /// message.
    /// </summary>
    [DataContract()]
    public class FGCRequestDataFGUploadFile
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

        /// <summary>
        /// FileDataメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string FileData { get; set; }
    }
}
