/*
 * Root of an SLayoutList document, with format and date attributes at list level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot( "SLayoutList" )]
    public class SLayoutList
    {
        [XmlAttribute( "formatVersion" )]
        public string formatVersion {
            get; set;
        }
        [XmlAttribute( "createDate" )]
        public string createDate {
            get; set;
        }
        [XmlAttribute( "updateDate" )]
        public string updateDate {
            get; set;
        }
        /// <summary>
        /// SLayoutListAttribute and SLayout elements appear directly under the root with no
        /// wrapping element, and each element of the matching name adds one entry to its list.
        /// </summary>
        [XmlElement( "SLayoutListAttribute" )]
        public List<SLayoutListAttribute> SLayoutListAttribute {
            get; set;
        }
        [XmlElement( "SLayout" )]
        public List<SLayout> SLayout {
            get; set;
        }
    }
}
