// Stand-in for the suite's address-book file (.fga), shared by the FgwCloudConverter.exe and
// FgwAddrSysInfoChecker.exe stand-ins. The real format is not available; the stand-ins keep a
// book as UTF-8 text that a test can write and read directly:
//
//   FGA-STANDIN 1                       first non-blank line, required
//   PASSWORD=<text>                     optional; absent or empty = the book has no password
//   INFO=<one-line JSON>                optional; a FgwDBDataContractSqlite.FGCCloudCvtAddressInfo
//                                       (SysInfo: AddressBookName, CreateDate, LastUpdateDate as
//                                       yyyyMMddHHmmss, DispIconID, ...)
//   REC <ID> <one-line JSON>            one line per record; ID > 0; the JSON is free-form and is
//                                       exported verbatim as the record file. Its members
//                                       "RecCreateDate"/"RecLastUpdateDate" (yyyyMMddHHmmss) give
//                                       the record's dates for /SYNC.
//   # ...                               comment; blank lines are ignored
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using FgwDBDataContractSqlite;

namespace FgwCloudConverter
{
    internal class FgaBook
    {
        public const string Header = "FGA-STANDIN 1";
        public string Password = "";
        public FGCCloudCvtAddressInfo Info;
        public SortedDictionary<int, string> Records = new SortedDictionary<int, string>();

        public bool HasPassword { get { return Password.Length > 0; } }

        public static FgaBook Load(string path)
        {
            FgaBook book = new FgaBook();
            bool bHeader = false;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (!bHeader)
                {
                    if (line != Header) throw new InvalidDataException("not a stand-in address book: " + path);
                    bHeader = true;
                }
                else if (line.StartsWith("PASSWORD=")) book.Password = raw.Substring(raw.IndexOf('=') + 1);
                else if (line.StartsWith("INFO=")) book.Info = FromJson<FGCCloudCvtAddressInfo>(line.Substring(5));
                else if (line.StartsWith("REC "))
                {
                    string[] parts = line.Split(new[] { ' ' }, 3);
                    int id = int.Parse(parts[1]);
                    if (id <= 0 || parts.Length < 3) throw new InvalidDataException("bad record line: " + line);
                    book.Records[id] = parts[2].Trim();
                }
                else throw new InvalidDataException("unknown line: " + line);
            }
            if (!bHeader) throw new InvalidDataException("empty address book: " + path);
            return book;
        }

        public void Save(string path)
        {
            StringBuilder sb = new StringBuilder(Header + "\n");
            sb.Append("PASSWORD=" + Password + "\n");
            if (Info != null && Info.SysInfo != null) Info.SysInfo.RecordCount = Records.Count;
            if (Info != null) sb.Append("INFO=" + ToJson(Info) + "\n");
            foreach (KeyValuePair<int, string> rec in Records) sb.Append("REC " + rec.Key + " " + rec.Value + "\n");
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        public static T FromJson<T>(string json)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
        }

        public static string ToJson(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new DataContractJsonSerializer(obj.GetType()).WriteObject(ms, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
