/*
 * Root of a RecordList document, with format and date attributes at list level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot( "RecordList" )]
    public class RecordList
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
        /// RecordListAttribute and Record children both lie directly under the root with no
        /// wrapper, and each element of the matching name adds one entry to its list.
        /// </summary>
        [XmlElement( "RecordListAttribute" )]
        public List<RecordListAttribute> RecordListAttribute {
            get; set;
        }
        [XmlElement( "Record" )]
        public List<Record> Record {
            get; set;
        }
    }
}
