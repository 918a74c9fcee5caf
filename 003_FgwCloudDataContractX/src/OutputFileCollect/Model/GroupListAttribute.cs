/*
 * Holds the attributes of one GroupListAttribute element under GroupList.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class GroupListAttribute
    {
        [XmlAttribute("type")]
        public string type { get; set; }
        /// <summary>
        /// groupCount is taken as written in the XML; nothing here compares it with the Group
        /// elements actually present.
        /// </summary>
        [XmlAttribute("groupCount")]
        public int groupCount { get; set; }
        [XmlAttribute("platform")]
        public string platform { get; set; }
        [XmlAttribute("productVersion")]
        public int productVersion { get; set; }
        [XmlAttribute("productEdition")]
        public int productEdition { get; set; }
    }
}
