/*
 * Describes one Address element for XmlSerializer, with every property mapped to an XML attribute
 * of that element rather than to a child element; AddressList collects these as repeated children.
 * The date fields are strings, so their text is read and written exactly as it appears, with no
 * date parsing or format check.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class Address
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
        [XmlAttribute( "recordListName" )]
        public string recordListName {
            get; set;
        }
        [XmlAttribute( "name" )]
        public string name {
            get; set;
        }
        /// <summary>
        /// The int attributes such as recordCount must hold integer text when read, or
        /// deserialization throws; if one is absent it stays at 0.
        /// </summary>
        [XmlAttribute( "recordCount" )]
        public int recordCount {
            get; set;
        }
        [XmlAttribute( "icon" )]
        public int icon {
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
        [XmlAttribute( "serverSyncStartDate" )]
        public string serverSyncStartDate {
            get; set;
        }
        [XmlAttribute( "serverSyncFinishDate" )]
        public string serverSyncFinishDate {
            get; set;
        }
        [XmlAttribute( "createPlatform" )]
        public string createPlatform {
            get; set;
        }
        [XmlAttribute( "createVersion" )]
        public int createVersion {
            get; set;
        }
    }
}
