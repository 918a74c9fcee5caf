/*
 * Each subclass binds one OutputFileCollect.Model root type to the shared root field. readFile
 * fills that field from an XML file, and writeFile serializes it back. The typed property lets
 * callers read, replace or build the root between those calls, so a list can be loaded, edited and
 * saved through one reader instance.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using OutputFileCollect.Model;

namespace FgwCloud
{
	/// <summary>
	/// Reads and writes one list file of the OutputFileCollect.Model classes with XmlSerializer.
	/// </summary>
	public abstract class FGCXmlListReader<T> where T : class
	{
		/// <summary>
		/// Static fields of a generic class exist once per closed type, so there is one serializer
		/// for each T, built once and shared by every reader of that list type.
		/// </summary>
		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

		/// <summary>
		/// Null until readFile succeeds or the subclass property assigns it; writeFile serializes
		/// whatever this holds.
		/// </summary>
		protected T root;

		/// <summary>
		/// Loads the list; a missing or malformed file throws.
		/// </summary>
		public void readFile(string strPath)
		{
			// FileShare.Read lets other readers open the file at the same time, but the open fails
			// while another process holds it for writing.
			using (FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				root = (T)serializer.Deserialize(fs);
			}
		}

		/// <summary>
		/// Writes the list as UTF-8 XML, replacing the file.
		/// </summary>
		public void writeFile(string strPath)
		{
			// append is false, so an existing file is truncated; UTF8Encoding(false) writes no
			// byte-order mark.
			using (StreamWriter sw = new StreamWriter(strPath, false, new UTF8Encoding(false)))
			{
				serializer.Serialize(sw, root);
			}
		}
	}

	public class FGCXmlAddressListReader : FGCXmlListReader<AddressList>
	{
		public AddressList ofcmAddressList { get { return root; } set { root = value; } }
	}

	public class FGCXmlRecordListReader : FGCXmlListReader<RecordList>
	{
		public RecordList ofcmRecordList { get { return root; } set { root = value; } }
	}

	public class FGCXmlLayoutListReader : FGCXmlListReader<LayoutList>
	{
		public LayoutList ofcmLayoutList { get { return root; } set { root = value; } }
	}

	public class FGCXmlGroupListReader : FGCXmlListReader<GroupList>
	{
		public GroupList ofcmGroupList { get { return root; } set { root = value; } }
	}

	public class FGCXmlStoreListReader : FGCXmlListReader<StoreList>
	{
		public StoreList ofcmStoreList { get { return root; } set { root = value; } }
	}

	public class FGCXmlInstallerListReader : FGCXmlListReader<InstallerList>
	{
		public InstallerList ofcmInstallerList { get { return root; } set { root = value; } }
	}

	public class FGCXmlSImageListReader : FGCXmlListReader<SImageList>
	{
		public SImageList ofcmSImageList { get { return root; } set { root = value; } }
	}

	public class FGCXmlSLayoutListReader : FGCXmlListReader<SLayoutList>
	{
		public SLayoutList ofcmSLayoutList { get { return root; } set { root = value; } }
	}
}
