/*
 * Reads the first worksheet of an XLSX file through the Open XML SDK into a header list and one
 * name-to-value dictionary per data row. Load takes the first row as headers and every later row
 * as data. GetCellEnumerator fills gaps left by omitted empty cells so that a cell's position
 * equals its column index, and ReadCell resolves shared strings to their text. Values are matched
 * to headers by position, and the values of duplicate header names are concatenated. The header
 * list is reduced to distinct names only after all rows are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace AddressBookConverter
{
    /// <summary>
    /// XLSXリーダー（OpenXml SDK2.5使用）
    /// </summary>
    class XlsxReader
    {

        /// <summary>
        /// １行め、ヘッダにあたる列名
        /// </summary>
        public List<string> HeaderList { get; set; }

        /// <summary>
        /// ２行目以降で読み込んだ各行モデル
        /// </summary>
        public List<AddressEntity> AddressList { get; set; }

        /// <summary>
        /// 列名取得
        /// </summary>
        /// <param name="cellReference"></param>
        /// <returns></returns>
        private string GetColumnName(string cellReference)
        {
            // Takes the first run of letters from a reference, so "C12" gives "C".
            var regex = new Regex("[A-Za-z]+");
            var match = regex.Match(cellReference);

            return match.Value;
        }

        /// <summary>
        /// 行の Cell列挙子を取得する
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private IEnumerator<Cell> GetCellEnumerator(Row row)
        {
            var index = 0;
            foreach (var cell in row.Descendants<Cell>())
            {
                // Cell参照から列名を取得して対応する数値を取得
                string columnName = GetColumnName(cell.CellReference);

                // Cell参照から列のインデックスを計算
                int currentColumnIndex = columnName.Convert26DecimalToNumber() - 1;


                // 空白セルの場合には空白を設定するセルを作成
                while (index < currentColumnIndex)
                {
                    // Filler cells have no data type and an empty value, so ReadCell turns them
                    // into an empty string.
                    yield return new Cell()
                    {
                        DataType = null,
                        CellValue = new CellValue(string.Empty)
                    };

                    index++;
                }

                yield return cell;

                index++;
            }
        }

        /// <summary>
        /// セルを読み取って文字列を返す
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="workbookPart"></param>
        /// <returns></returns>
        private string ReadCell(Cell cell, WorkbookPart workbookPart)
        {
            var cellValue = cell.CellValue;
            // Falls back to the inner text when the cell has no value element; for shared strings
            // the value is an index into the workbook's shared string table.
            var text = (cellValue == null) ? cell.InnerText : cellValue.Text;
            if ((cell.DataType != null) && (cell.DataType.Value == CellValues.SharedString))
            {
                text = string.Concat(workbookPart.SharedStringTablePart.SharedStringTable
                    .Elements<SharedStringItem>()
                    .ElementAt(Convert.ToInt32(cell.CellValue.Text))
                    .Descendants<Text>()
                    .Where(t => !(t.Parent is PhoneticRun))
                    .Select(t => t.Text));
            }

            return (text ?? string.Empty).Trim();
        }

        /// <summary>
        /// ファイルからデータを取得して、
        /// メンバーに格納する
        /// </summary>
        /// <param name="filePath"></param>
        public void Load(string filePath)
        {
            HeaderList = new List<string>();
            AddressList = new List<AddressEntity>();

            using (var spreadDocument = SpreadsheetDocument.Open(filePath, false))
            {
                // sheets から 最初のsheet を見つける
                // 通常は[Sheet1]という名前で1つのシートしか存在しないはず
                var sheet = spreadDocument.WorkbookPart.Workbook.Sheets.Elements<Sheet>().First();

                // Rows are taken in document order; rows absent from the sheet data are not filled
                // in, so a row the file does not store produces no entity.
                var rows = ((WorksheetPart)spreadDocument.WorkbookPart.GetPartById(sheet.Id))
                    .Worksheet.Elements<SheetData>().First().Elements<Row>().ToList();

                if(rows.Count > 0)
                {
                    var row = rows[0];
                    var cellEnumerator = GetCellEnumerator(row);
                    while (cellEnumerator.MoveNext())
                    {
                        // 列の名前（ヘッダ）
                        this.HeaderList.Add(ReadCell(cellEnumerator.Current, spreadDocument.WorkbookPart));
                    }

                    for (int i = 1; i < rows.Count; ++i)
                    {
                        row = rows[i];
                        var addr = new AddressEntity();
                        var cells = new List<Cell>();

                        cellEnumerator = GetCellEnumerator(row);
                        while (cellEnumerator.MoveNext())
                        {
                            cells.Add(cellEnumerator.Current);
                        }

                        // 得たヘッダから値のみ取得するが
                        // 得た列の方がヘッダより数が少ないかもしれない
                        var def = this.HeaderList.Select((name, index) => new { index, name });
                        foreach(var d in def)
                        {
                            var value = string.Empty;
                            // Rows shorter than the header get empty values for the missing
                            // columns, and cells beyond the header's width are ignored.
                            if(d.index < cells.Count)
                            {
                                value = ReadCell(cells[d.index], spreadDocument.WorkbookPart);
                            }

                            // 同名の列は値を連結する
                            if(addr.data.ContainsKey(d.name))
                            {
                                // With two columns both headed X that hold "a" and "b", the entry
                                // X becomes "ab".
                                addr.data[d.name] = addr.data[d.name] + value;
                            }
                            else
                            {
                                addr.data.Add(d.name, value);
                            }
                        }

                        this.AddressList.Add(addr);
                    }

                    // 二重になっている文字は、単一をのみにしておく
                    this.HeaderList = this.HeaderList.Distinct().ToList();
                }
            }
        }
    }
}
