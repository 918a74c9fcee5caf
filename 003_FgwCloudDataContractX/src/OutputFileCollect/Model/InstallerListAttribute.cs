/*
 * Holds the attributes of one InstallerListAttribute element; type and platform stay raw text,
 * while productVersion and productEdition must be integers in the XML or reading fails.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class InstallerListAttribute
    {
        [XmlAttribute( "type" )]
        public string type {
            get; set;
        }
        [XmlAttribute( "platform" )]
        public string platform {
            get; set;
        }
        [XmlAttribute( "productVersion" )]
        public int productVersion {
            get; set;
        }
        [XmlAttribute( "productEdition" )]
        public int productEdition {
            get; set;
        }
    }
}
