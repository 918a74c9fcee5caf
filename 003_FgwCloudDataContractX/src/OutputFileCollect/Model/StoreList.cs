/*
 * Root of a StoreList document, with format and date attributes at list level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot( "StoreList" )]
    public class StoreList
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
        /// StoreListAttribute and Store children both lie directly under the root with no wrapper;
        /// each element of the matching name adds one entry to its list.
        /// </summary>
        [XmlElement( "StoreListAttribute" )]
        public List<StoreListAttribute> StoreListAttribute {
            get; set;
        }
        [XmlElement( "Store" )]
        public List<Store> Store {
            get; set;
        }
    }
}
