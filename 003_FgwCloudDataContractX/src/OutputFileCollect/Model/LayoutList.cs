/*
 * Root of a LayoutList document. It holds its format and date attributes and the Layout children,
 * which appear as repeated elements directly under the root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot( "LayoutList" )]
    public class LayoutList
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
        [XmlElement( "Layout" )]
        public List<Layout> Layout {
            get; set;
        }
    }
}
