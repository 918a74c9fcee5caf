/*
 * Declares the data-contract shapes for drive item JSON. Each DataMember Name is the exact JSON
 * key that is read or written, so a property can be renamed freely but changing a Name changes
 * which key is matched.
 */
#pragma warning disable 1591
using System.Runtime.Serialization;

namespace PelviTo
{
    // JSON Serialize用のクラス
    [DataContract]
    public class SDData_createdBy
    {
        /// <summary>
        /// Nested, so its full type name is SDData_createdBy.user; the outer class declares no
        /// members of its own.
        /// </summary>
        [DataContract]
        public class user
        {
            [DataMember(Name = "displayName")]
            public string displayName { get; set; }
            [DataMember(Name = "id")]
            public string id { get; set; }
        }
    }

    [DataContract]
    public class SDData_parentReference
    {
        [DataMember(Name = "driveId")]
        public string driveId { get; set; }
        [DataMember(Name = "driveType")]
        public string driveType { get; set; }
    }

    public class SDData_folder
    {
        [DataMember(Name = "childCount")]
        public string childCount { get;  set; }
    }

    [DataContract]
    public class SDData_SharedWith
    {
        [DataMember(Name = "access")]
        public string access { get; set; }
    }

    [DataContract]
    public class SDData_File: SDData_Base
    {
        [DataMember(Name = "size")]
        public long size { get; set; }
        [DataMember(Name = "comments_count")]
        public int comments_count { get; set; }
        [DataMember(Name = "comments_enabled")]
        public bool comments_enabled { get; set; }
        [DataMember(Name = "is_embeddable")]
        public bool is_embeddable { get; set; }

        /// <summary>
        /// The key is matched literally, including the leading "@" and the dots.
        /// </summary>
        [DataMember(Name = "@microsoft.graph.downloadUrl")]
        public string downloadUrl { get; set; }
        /// <summary>
        /// Returns name, which comes from SDData_Base, so a control that lists these objects shows
        /// the file name.
        /// </summary>
        public override string ToString()
        {
            return this.name;
        }
    }

}
