/*
 * Maps one Group element, with its attributes held as properties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class Group
    {
        [XmlAttribute("id")]
        public int id { get; set; }
        [XmlAttribute("name")]
        public string name { get; set; }
        [XmlAttribute("order")]
        public int order { get; set; }
        [XmlAttribute("type")]
        public string type { get; set; }
        [XmlAttribute("readPriority")]
        public string readPriority { get; set; }
        [XmlAttribute("icon")]
        public string icon { get; set; }
        [XmlAttribute("path")]
        public string path { get; set; }
        [XmlAttribute("fileListName")]
        public string fileListName { get; set; }
        /// <summary>
        /// Nested Group elements inside a Group fill this list, so one type describes a tree of any
        /// depth, and XmlSerializer reads and writes it recursively.
        /// </summary>
        [XmlElement("Group")]
        public List<Group> SubGroup { get; set; }
    }
}
