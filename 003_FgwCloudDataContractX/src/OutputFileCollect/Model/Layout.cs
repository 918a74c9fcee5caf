/*
 * One Layout element of a LayoutList, mapped attribute by attribute.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class Layout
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
        /// <summary>
        /// createDate, updateDate and the two server sync dates are plain strings, so whatever date
        /// format the XML uses is kept as it is, and no order between these dates is checked.
        /// </summary>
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
        /// <summary>
        /// createVersion is an int attribute: if it is absent it reads as 0, and non-numeric text
        /// makes deserialization throw.
        /// </summary>
        [XmlAttribute( "createVersion" )]
        public int createVersion {
            get; set;
        }
    }
}
