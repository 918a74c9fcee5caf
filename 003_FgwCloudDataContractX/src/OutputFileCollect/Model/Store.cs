/*
 * One Store element of a StoreList, with all values as attributes; linkURL and thumbnailFileName
 * are kept as plain text, with no URL or path check.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class Store
    {
        [XmlAttribute( "id" )]
        public int id { get; set; }
        [XmlAttribute( "order" )]
        public int order { get; set; }
        [XmlAttribute( "thumbnailFileName" )]
        public string thumbnailFileName { get; set; }
        [XmlAttribute( "name" )]
        public string name { get; set; }
        [XmlAttribute( "linkURL" )]
        public string linkURL { get; set; }
    }
}
