/*
 * A data contract for a request that sends a token, a list type and a whole file list as one
 * string.
 */
using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// With no Name or Order set, DataContractSerializer uses the property names as element names
    /// and orders the members alphabetically.
    /// </summary>
    [DataContract()]
    public class FGCRequestDataFGUpdateFileList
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
        /// <summary>
        /// FileListメンバに対応するプロパティ
        /// </summary>
        [DataMember()]
        public string FileList { get; set; }
    }
}
