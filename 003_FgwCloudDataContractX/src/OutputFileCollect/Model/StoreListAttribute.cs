/*
 * Holds one StoreListAttribute element whose storeId is kept as text, not as a number.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class StoreListAttribute
    {
        [XmlAttribute( "storeId" )]
        public string storeId {
            get; set;
        }
    }
}
