/*
 * Holds the attributes of one SLayoutListAttribute element; the three int attributes must be
 * numeric in the XML or reading throws, and an absent one reads as 0.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class SLayoutListAttribute
    {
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
        [XmlAttribute( "groupId" )]
        public int groupId {
            get; set;
        }
    }
}
