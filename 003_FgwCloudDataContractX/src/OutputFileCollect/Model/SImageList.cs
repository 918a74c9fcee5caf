/*
 * Root of an SImageList document, with format and date attributes at list level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot( "SImageList" )]
    public class SImageList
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
        /// SImageListAttribute and SImage children both sit directly under the root element with no
        /// wrapper; each element of the matching name adds one entry to its list.
        /// </summary>
        [XmlElement( "SImageListAttribute" )]
        public List<SImageListAttribute> SImageListAttribute {
            get; set;
        }
        [XmlElement( "SImage" )]
        public List<SImage> SImage {
            get; set;
        }
    }
}
