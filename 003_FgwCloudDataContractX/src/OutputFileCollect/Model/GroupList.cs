/*
 * Root of a GroupList document: list-level attributes, then GroupListAttribute and top-level Group
 * children, each as repeated elements directly under the root; deeper groups hang off
 * Group.SubGroup.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot("GroupList")]
    public class GroupList
    {
        [XmlAttribute("formatVersion")]
        public string formatVersion { get; set; }
        [XmlAttribute("createDate")]
        public string createDate { get; set; }
        [XmlAttribute("updateDate")]
        public string updateDate { get; set; }
        [XmlElement("GroupListAttribute")]
        public List<GroupListAttribute> GroupListAttribute { get; set; }
        [XmlElement("Group")]
        public List<Group> Group { get; set; }
    }
}
