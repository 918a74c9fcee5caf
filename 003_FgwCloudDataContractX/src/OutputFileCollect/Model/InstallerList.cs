/*
 * Root of an InstallerList document, with format and date attributes at list level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    [XmlRoot( "InstallerList" )]
    public class InstallerList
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
        /// InstallerListAttribute and Installer elements both sit directly under the root with no
        /// wrapper, and each element of the matching name adds one entry to its list. An absent
        /// string attribute such as formatVersion reads as null.
        /// </summary>
        [XmlElement( "InstallerListAttribute" )]
        public List<InstallerListAttribute> InstallerListAttribute {
            get; set;
        }
        [XmlElement( "Installer" )]
        public List<Installer> Installer {
            get; set;
        }
    }
}
