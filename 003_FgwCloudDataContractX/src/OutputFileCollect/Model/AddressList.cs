/*
 * Root type of an AddressList XML document. It holds three list-level attributes plus Address
 * children, which the XmlElement mapping places directly under the root with no wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot( "AddressList" )]
    public class AddressList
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
        [XmlElement( "Address" )]
        public List<Address> Address {
            get; set;
        }
    }
}
