/*
 * One Installer entry within InstallerList, with every property stored as an attribute of the
 * element.
 */
using System.Xml.Serialization;

namespace OutputFileCollect.Model
{
    public class Installer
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
        [XmlAttribute( "thumbnailFileName" )]
        public string thumbnailFileName {
            get; set;
        }
        [XmlAttribute( "name" )]
        public string name {
            get; set;
        }
        /// <summary>
        /// isDownload is a string, so its text passes through as written rather than being parsed
        /// to a bool; if the attribute is absent it reads as null.
        /// </summary>
        [XmlAttribute( "isDownload" )]
        public string isDownload {
            get; set;
        }
        [XmlAttribute( "updateDate" )]
        public string updateDate {
            get; set;
        }
    }
}
