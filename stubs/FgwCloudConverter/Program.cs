// Stand-in for the suite's FgwCloudConverter.exe, which FgwCloud.exe starts from its own folder
// (FgcManagerX/FGCProcess.GroupsAndConversion.cs F2JExportFile, J2FCreateFile; FGCProcess.ConversionAndContentsSync.cs J2FUpdateFile,
// F2JExportAddressInfo, F2JExportRecordUpdateDate). Written from those callers only; the book it
// reads and writes is the plain text format described in FgaBook.cs.
//
// Switches (V3 names from FgwCloudProductInfo*, the older V24/V25 names are accepted as synonyms);
// <pw> is the optional last argument, the book password right-padded with spaces to 16 characters
// (compared with trailing spaces trimmed; ignored when the book has no password).
//
//   /CMDEXPTV3 (/CMDEXPT) <fga> <cmd.json> <dir> [<pw>]
//       cmd.json = FGCCloudCvtCmdExportData. Writes into <dir>: <base>.json (the address info,
//       FGCCloudCvtAddressInfo) when ExportAddressInfo is "true", and <base>_<ID:D5>.json (the
//       record JSON as stored) for each ExportRecord ID in the book (others are skipped).
//       <base> = the fga file name without extension. Callers judge by the files only.
//   /CMDV3 (/CMD) <fga> <cmd.json> <destFga> [<pw>]
//       cmd.json = FGCCloudCvtCmdData. Copies the book to <destFga>, replacing the address info
//       with UpdateAddressInfoFileName (if not ""), adding/replacing the records of the files in
//       AddRecord/UpdateRecord and removing DeleteRecord IDs. Callers judge by <destFga> existing.
//   /SYNCV3 (/SYNC) <fga> <dest.json> [<pw>]
//       Writes FGCCloudCvtSyncData: RecordCount and, per record, ID, RecCreateDate,
//       RecLastUpdateDate (yyyyMMddHHmmss). Callers judge by <dest.json> existing.
//   /JR2FV3 (/JR2FV2) <dir> <fga>
//       Builds a new book (no password) at <fga> from <dir>: every *_<5+ digits>.json is a record
//       with that ID; the address info is the other .json with a SysInfo (<fga base>.json first).
//       The caller tests the exit code (0 = built).
//
// A record file's ID is the number after the last "_" in its name, else its JSON member "ID".
// Exit codes: 0 done; 1 bad arguments or unreadable input (nothing written); 2 password missing or
// wrong (nothing written). Missing address-info dates/name are filled from the book file's time
// and name; the exported SysInfo.RecordCount is the number of records.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using FgwCloudConverterDataContract;
using FgwDBDataContractSqlite;

namespace FgwCloudConverter
{
    /// <summary>The members of a record's JSON that the converter reads; all others are kept verbatim.</summary>
    [DataContract]
    internal class RecordHead
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string RecCreateDate { get; set; }
        [DataMember] public string RecLastUpdateDate { get; set; }
    }

    internal static class Program
    {
        private static readonly Regex RecordFile = new Regex(@"_(\d{5,})\.json$", RegexOptions.IgnoreCase);

        private static int Main(string[] args)
        {
            try
            {
                switch (args.Length > 0 ? args[0].ToUpperInvariant() : "")
                {
                    case "/CMDEXPTV3": case "/CMDEXPT": return args.Length < 4 ? Usage() : Export(args);
                    case "/CMDV3": case "/CMD": return args.Length < 4 ? Usage() : Update(args);
                    case "/SYNCV3": case "/SYNC": return args.Length < 3 ? Usage() : Sync(args);
                    case "/JR2FV3": case "/JR2FV2": return args.Length < 3 ? Usage() : Create(args);
                }
                return Usage();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("FgwCloudConverter: " + e.Message);
                return 1;
            }
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: /CMDEXPTV3 fga cmd.json dir [pw] | /CMDV3 fga cmd.json destfga [pw] | /SYNCV3 fga dest.json [pw] | /JR2FV3 dir fga");
            return 1;
        }

        private static int Export(string[] a)
        {
            FgaBook book = Open(a[1], a, 4);
            if (book == null) return 2;
            FGCCloudCvtCmdExportData cmd = FgaBook.FromJson<FGCCloudCvtCmdExportData>(File.ReadAllText(a[2]));
            string strBase = BaseName(a[1]);
            if (string.Equals(cmd.ExportAddressInfo, "true", StringComparison.OrdinalIgnoreCase))
                Write(Join(a[3], strBase + ".json"), FgaBook.ToJson(InfoOf(book, a[1])));
            foreach (FGCCloudCvtCmdExportRecord rec in cmd.ExportRecord ?? new FGCCloudCvtCmdExportRecord[0])
            {
                string json;
                if (book.Records.TryGetValue(rec.ID, out json))
                    Write(Join(a[3], strBase + "_" + rec.ID.ToString("D5") + ".json"), json);
            }
            return 0;
        }

        private static int Update(string[] a)
        {
            FgaBook book = Open(a[1], a, 4);
            if (book == null) return 2;
            FGCCloudCvtCmdData cmd = FgaBook.FromJson<FGCCloudCvtCmdData>(File.ReadAllText(a[2]));
            if (!string.IsNullOrEmpty(cmd.UpdateAddressInfoFileName))
                book.Info = FgaBook.FromJson<FGCCloudCvtAddressInfo>(File.ReadAllText(cmd.UpdateAddressInfoFileName));
            foreach (FGCCloudCvtCmdAddRecord rec in cmd.AddRecord ?? new FGCCloudCvtCmdAddRecord[0])
                Import(book, rec.RecordFileName);
            foreach (FGCCloudCvtCmdUpdateRecord rec in cmd.UpdateRecord ?? new FGCCloudCvtCmdUpdateRecord[0])
                Import(book, rec.RecordFileName);
            foreach (FGCCloudCvtCmdDeleteRecord rec in cmd.DeleteRecord ?? new FGCCloudCvtCmdDeleteRecord[0])
                book.Records.Remove(rec.ID);
            book.Save(a[3]);
            return 0;
        }

        private static int Sync(string[] a)
        {
            FgaBook book = Open(a[1], a, 3);
            if (book == null) return 2;
            FGCCloudCvtAddressInfo info = InfoOf(book, a[1]);
            FGCCloudCvtSyncData data = new FGCCloudCvtSyncData();
            data.RecordCount = book.Records.Count;
            data.RecUpdateDate = new FGCCloudCvtSyncRecUpdateDate[book.Records.Count];
            int i = 0;
            foreach (var rec in book.Records)
            {
                RecordHead head = FgaBook.FromJson<RecordHead>(rec.Value);
                data.RecUpdateDate[i++] = new FGCCloudCvtSyncRecUpdateDate
                {
                    ID = rec.Key,
                    RecCreateDate = string.IsNullOrEmpty(head.RecCreateDate) ? info.SysInfo.CreateDate : head.RecCreateDate,
                    RecLastUpdateDate = string.IsNullOrEmpty(head.RecLastUpdateDate) ? info.SysInfo.LastUpdateDate : head.RecLastUpdateDate,
                };
            }
            Write(a[2], FgaBook.ToJson(data));
            return 0;
        }

        private static int Create(string[] a)
        {
            FgaBook book = new FgaBook();
            string strInfoName = (BaseName(a[2]) + ".json").ToLowerInvariant();
            foreach (string file in Directory.GetFiles(a[1], "*.json"))
            {
                if (RecordFile.IsMatch(file))
                {
                    Import(book, file);
                    continue;
                }
                FGCCloudCvtAddressInfo info;
                try { info = FgaBook.FromJson<FGCCloudCvtAddressInfo>(File.ReadAllText(file)); }
                catch (SerializationException) { continue; }
                if (info.SysInfo != null && (book.Info == null || Name(file).ToLowerInvariant() == strInfoName))
                    book.Info = info;
            }
            book.Save(a[2]);
            return 0;
        }

        /// <summary>Loads a book; null when it has a password and the given one (argument pwIndex) does not match.</summary>
        private static FgaBook Open(string path, string[] a, int pwIndex)
        {
            FgaBook book = FgaBook.Load(path);
            string strGiven = a.Length > pwIndex ? a[pwIndex] : "";
            if (book.HasPassword && book.Password.TrimEnd(' ') != strGiven.TrimEnd(' '))
            {
                Console.Error.WriteLine("FgwCloudConverter: wrong or missing password for " + path);
                return null;
            }
            return book;
        }

        private static void Import(FgaBook book, string file)
        {
            string json = File.ReadAllText(file).Replace('\r', ' ').Replace('\n', ' ').Trim();
            Match m = RecordFile.Match(file);
            int id = m.Success ? int.Parse(m.Groups[1].Value) : FgaBook.FromJson<RecordHead>(json).ID;
            if (id <= 0) throw new InvalidDataException("record file without an ID: " + file);
            book.Records[id] = json;
        }

        /// <summary>The book's address info with missing name/dates filled in and RecordCount set.</summary>
        private static FGCCloudCvtAddressInfo InfoOf(FgaBook book, string path)
        {
            FGCCloudCvtAddressInfo info = book.Info ?? new FGCCloudCvtAddressInfo();
            if (info.SysInfo == null) info.SysInfo = new FGCCloudCvtAddressSysInfo();
            string strStamp = File.GetLastWriteTime(path).ToString("yyyyMMddHHmmss");
            if (string.IsNullOrEmpty(info.SysInfo.AddressBookName)) info.SysInfo.AddressBookName = BaseName(path);
            if (string.IsNullOrEmpty(info.SysInfo.CreateDate)) info.SysInfo.CreateDate = strStamp;
            if (string.IsNullOrEmpty(info.SysInfo.LastUpdateDate)) info.SysInfo.LastUpdateDate = strStamp;
            info.SysInfo.RecordCount = book.Records.Count;
            return info;
        }

        // The callers build paths with "\" (Mono maps them with MONO_IOMAP=all), so names are split
        // at both separators and output paths are joined the way the given directory is written.
        private static string Name(string path) { return path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1); }

        private static string BaseName(string path)
        {
            string name = Name(path);
            return name.LastIndexOf('.') > 0 ? name.Substring(0, name.LastIndexOf('.')) : name;
        }

        private static string Join(string dir, string name) { return dir.IndexOf('\\') >= 0 ? dir + "\\" + name : Path.Combine(dir, name); }

        private static void Write(string path, string text) { File.WriteAllText(path, text, new UTF8Encoding(false)); }
    }
}
