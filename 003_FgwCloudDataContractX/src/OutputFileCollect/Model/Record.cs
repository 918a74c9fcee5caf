/*
 * One Record element of a RecordList: an integer recordId, the record's file name, and two dates
 * kept as raw strings, all stored as attributes.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class Record
    {
        [XmlAttribute( "recordId" )]
        public int recordId {
            get; set;
        }
        [XmlAttribute( "recordFileName" )]
        public string recordFileName {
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
    }
}
