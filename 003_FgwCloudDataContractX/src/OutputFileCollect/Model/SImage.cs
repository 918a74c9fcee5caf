/*
 * One SImage element within SImageList, with its id, order, fileName and updateDate held as
 * attributes; updateDate stays unparsed text.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class SImage
    {
        [XmlAttribute( "id" )]
        public int id {
            get; set;
        }
        [XmlAttribute( "order" )]
        public int order {
            get; set;
        }
        [XmlAttribute( "fileName" )]
        public string fileName {
            get; set;
        }
        [XmlAttribute( "updateDate" )]
        public string updateDate {
            get; set;
        }
    }
}
