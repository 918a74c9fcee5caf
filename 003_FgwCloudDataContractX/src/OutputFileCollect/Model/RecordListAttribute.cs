/*
 * Carries a single attribute, baseAddrFileName, which is read and written as plain text.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class RecordListAttribute
    {
        [XmlAttribute( "baseAddrFileName" )]
        public string baseAddrFileName {
            get; set;
        }
    }
}
