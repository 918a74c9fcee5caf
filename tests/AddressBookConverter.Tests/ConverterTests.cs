/*
 * Tests for the address-book converter. Book writes a small one-sheet .xlsx with
 * DocumentFormat.OpenXml and calls the converter's entry point by reflection. ConvertJobTests and
 * ErrorPathTests go through that entry point, checking the written CSV and the return codes.
 * RuleTests call the converter's CSV helpers, column-letter conversion and XlsxReader directly.
 * Each book goes into a fresh temporary folder, so tests share no files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace AddressBookConverter.Tests
{
    internal static class Book
    {
        // Writes a one-sheet .xlsx; a null value leaves that cell out, so the row has a gap.
        // Row 0 uses the shared string table, the other rows inline strings or numbers.
        public static string Write(string dir, params string[][] rows)
        {
            var path = Path.Combine(dir, "book.xlsx");
            using (var doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var wb = doc.AddWorkbookPart();
                wb.Workbook = new Workbook();
                var shared = wb.AddNewPart<SharedStringTablePart>();
                shared.SharedStringTable = new SharedStringTable();
                var ws = wb.AddNewPart<WorksheetPart>();
                var data = new SheetData();
                for (int r = 0; r < rows.Length; r++)
                {
                    var row = new Row { RowIndex = (uint)(r + 1) };
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        var v = rows[r][c];
                        if (v == null) continue;
                        // The column letter is a single character: c = 0 gives 'A' and row r = 0
                        // gives "A1". Only columns A to Z can be written this way.
                        var cell = new Cell { CellReference = (char)('A' + c) + (r + 1).ToString() };
                        double d;
                        if (r == 0)
                        {
                            shared.SharedStringTable.AppendChild(new SharedStringItem(new Text(v)));
                            cell.DataType = CellValues.SharedString;
                            // The new item's index is the table size minus one, so the first
                            // header gives "0". Each header cell appends its own entry, so a
                            // repeated header gets a separate entry.
                            cell.CellValue = new CellValue((shared.SharedStringTable.Count() - 1).ToString());
                        }
                        else if (double.TryParse(v, out d))
                        {
                            // A numeric cell has no DataType. "36526" in ConvertJobTests is stored
                            // this way and read back as a number, not text.
                            cell.CellValue = new CellValue(v);
                        }
                        else
                        {
                            cell.DataType = CellValues.InlineString;
                            cell.InlineString = new InlineString(new Text(v));
                        }
                        row.AppendChild(cell);
                    }
                    data.AppendChild(row);
                }
                ws.Worksheet = new Worksheet(data);
                var sheets = wb.Workbook.AppendChild(new Sheets());
                // The Sheet entry links to the worksheet part through its relationship id. Without
                // this entry the workbook would list no sheet.
                sheets.AppendChild(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "Sheet1" });
            }
            return path;
        }

        public static int Main(params string[] args)
        {
            // The args array is wrapped in an object[], so the entry point gets it as its single
            // string[] parameter. The cast expects the entry point to return an int.
            return (int)typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        public static string TempDir()
        {
            // The Guid makes each call's folder unique, so every book.xlsx has its own path. The
            // folders are not deleted afterwards.
            var dir = Path.Combine(Path.GetTempPath(), "abc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    public class ConvertJobTests
    {
        private static readonly Encoding Sjis = Encoding.GetEncoding("shift_jis");

        private static string Convert(string type)
        {
            var dir = Book.TempDir();
            var xlsx = Book.Write(dir,
                new[] { "氏名", "住所", "誕生日" },
                new[] { "山田 太郎", "東京都\"港区\"", "36526" },
                new[] { "佐藤 花子", "大阪府,北区", null });
            var def = Path.Combine(dir, "def.csv");
            // The definition is written in Shift_JIS, starts with a '#' line and names 郵便番号, which
            // the book lacks. It also leaves out 住所.
            File.WriteAllText(def, "# 列定義\r\n誕生日,郵便番号,氏名\r\n", Sjis);
            var csv = Path.Combine(dir, "out.csv");

            Assert.Equal(0, Book.Main(type, xlsx, csv, def));
            return csv;
        }

        [Fact]
        public void Type1_WritesShiftJisCsvInDefinitionOrder()
        {
            var lines = File.ReadAllLines(Convert("1"), Sjis);
            // The expected order is the definition's columns first, then 住所 appended. 郵便番号 has no
            // source column, so it is "" in every row. 36526 becomes 2000-01-01 in short-date
            // form, the second row's missing birthday becomes "", and the quotes inside 港区 are
            // doubled.
            Assert.Equal(new[]
            {
                "\"誕生日\",\"郵便番号\",\"氏名\",\"住所\"",
                "\"" + new DateTime(2000, 1, 1).ToShortDateString() + "\",\"\",\"山田 太郎\",\"東京都\"\"港区\"\"\"",
                "\"\",\"\",\"佐藤 花子\",\"大阪府,北区\"",
            }, lines);
        }

        [Fact]
        public void Type2_WritesUtf16LeWithByteOrderMark()
        {
            var csv = Convert("2");
            Assert.Equal("\"誕生日\",\"郵便番号\",\"氏名\",\"住所\"", File.ReadAllLines(csv, Encoding.Unicode)[0]);
            var bytes = File.ReadAllBytes(csv);
            // FF FE is the UTF-16 little-endian byte order mark at the start of the file.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2).ToArray());
        }
    }

    public class ErrorPathTests
    {
        [Fact]
        public void ReturnCodes()
        {
            var dir = Book.TempDir();
            var def = Path.Combine(dir, "def.csv");
            File.WriteAllText(def, "氏名\r\n");
            var notXlsx = Path.Combine(dir, "text.xlsx");
            File.WriteAllText(notXlsx, "plain text");
            var commentsOnly = Path.Combine(dir, "comments.csv");
            File.WriteAllText(commentsOnly, "# only\r\n# comments\r\n");
            var xlsx = Book.Write(dir, new[] { "氏名" }, new[] { "山田" });
            var csv = Path.Combine(dir, "out.csv");

            // The expected codes are 1 without a definition argument, 1 for type "3", 2 for a
            // missing book, 4 for a file that is not a workbook, and 255 for a definition with
            // only comment lines.
            Assert.Equal(1, Book.Main("1", xlsx, csv));
            Assert.Equal(1, Book.Main("3", xlsx, csv, def));
            Assert.Equal(2, Book.Main("1", Path.Combine(dir, "missing.xlsx"), csv, def));
            Assert.Equal(4, Book.Main("1", notXlsx, csv, def));
            Assert.Equal(255, Book.Main("1", xlsx, csv, commentsOnly));
        }
    }

    public class RuleTests
    {
        [Fact]
        public void CsvParse_HandlesQuotesDoubledQuotesAndTrailingComma()
        {
            // The trailing comma yields a final empty field, and "" inside a quoted field becomes
            // one quote.
            Assert.Equal(new[] { "a,b", "say \"hi\"", "c", "" }, "\"a,b\",\"say \"\"hi\"\"\",c,".CsvParse());
        }

        [Fact]
        public void CsvCombin_QuotesWhenCommaOrQuoteOrForced()
        {
            // Without forcing, only fields with a comma or a quote are quoted, and inner quotes
            // are doubled. Forcing quotes every field.
            Assert.Equal("\"a,b\",\"x\"\"y\",c", new[] { "a,b", "x\"y", "c" }.CsvCombin(false));
            Assert.Equal("\"c\"", new[] { "c" }.CsvCombin(true));
        }

        [Fact]
        public void Convert26DecimalToNumber_MapsLettersAndRejectsOthers()
        {
            // Letters count in base 26 regardless of case: "AA" is 1 × 26 + 1 = 27. A digit makes
            // it throw ArgumentException.
            Assert.Equal(1, "A".Convert26DecimalToNumber());
            Assert.Equal(26, "z".Convert26DecimalToNumber());
            Assert.Equal(27, "AA".Convert26DecimalToNumber());
            Assert.Throws<ArgumentException>(() => "A1".Convert26DecimalToNumber());
        }

        [Fact]
        public void Reader_FillsSkippedCellsAndJoinsRepeatedHeaders()
        {
            var dir = Book.TempDir();
            var xlsx = Book.Write(dir,
                new[] { "名", "備考", "名" },
                new[] { "太郎", null, "花子" });
            var reader = new XlsxReader();
            reader.Load(xlsx);

            // The repeated header 名 is listed once, with its values joined in column order, "太郎" +
            // "花子". The skipped cell B2 reads as "".
            Assert.Equal(new[] { "名", "備考" }, reader.HeaderList);
            Assert.Equal("太郎花子", reader.AddressList[0].data["名"]);
            Assert.Equal("", reader.AddressList[0].data["備考"]);
        }

        [Fact]
        public void Reader_JoinsRichTextRunsWithoutTheReading()
        {
            var xlsx = Book.Write(Book.TempDir(), new[] { "x" }, new[] { "y" });
            using (var doc = SpreadsheetDocument.Open(xlsx, true))
            {
                var item = doc.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().First();
                // The header's shared string is replaced by two text runs, one of them bold, and a
                // phonetic reading. The reader is expected to join the runs and leave the reading
                // out.
                item.RemoveAllChildren();
                item.Append(new Run(new Text("山田")), new Run(new RunProperties(new Bold()), new Text("太郎")),
                    new PhoneticRun(new Text("ヤマダタロウ")) { BaseTextStartIndex = 0, EndingBaseIndex = 4 });
            }
            var reader = new XlsxReader();
            reader.Load(xlsx);

            Assert.Equal(new[] { "山田太郎" }, reader.HeaderList);
        }
    }
}
