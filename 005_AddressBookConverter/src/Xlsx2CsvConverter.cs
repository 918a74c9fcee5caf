/*
 * Converts the first sheet of an XLSX file to a CSV file whose column order comes from a
 * definition file. Convert first loads the workbook with XlsxReader and then merges the header
 * names: columns named in the definition come first in its order, followed by any other
 * spreadsheet columns in their original order. Each data row is then looked up by those names, and
 * the header and rows are written with every field quoted, in the encoding chosen by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace AddressBookConverter
{
    /// <summary>
    /// XLSX形式からCSV形式への変換
    /// </summary>
    class Xlsx2CsvConverter
    {
        /// <summary>
        /// 処理対象となる XLSX ファイルのパス
        /// </summary>
        public string XlsxPath { get; set; }

        /// <summary>
        /// CSV 出力ファイルのパス
        /// </summary>
        public string OutputPath { get; set; }

        /// <summary>
        /// 出力したい列の定義を行う csv ファイルのパス
        /// </summary>
        public string CsvDefPath { get; set; }

        /// <summary>
        /// 列定義ファイルから列名を取得する
        /// </summary>
        /// <returns></returns>
        private string[] GetFieldDef(string path)
        {
            // The definition file is always read as Shift_JIS; lines starting with # are skipped
            // and the first other line is parsed as the list of column names, so an empty line
            // there yields a single empty name.
            using (var sr = new StreamReader(path, System.Text.Encoding.GetEncoding("shift_jis")))
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    if (!line.StartsWith("#"))
                    {
                        return line.CsvParse();
                    }
                }
            }

            // Reached only when the file has no line other than comment lines, including when the
            // file is empty.
            throw new ColumnHeaderDefException(string.Format("カラムヘッダ定義ファイル[{0}]のフォーマットが正しくありません", path));
        }

        /// <summary>
        /// 変換
        /// </summary>
        public void Convert(System.Text.Encoding csvEncoding)
        {
            // Xlsx から データを取得
            var reader = new XlsxReader();
            reader.Load(this.XlsxPath);

            // [Xlsx Header] と [csv定義ファイルヘッダ] を マージ
            List<string> mergedCsvheader = new List<string>();
            // [Xlsx Header] の 個別の拡充は remainingHeader
            List<string> remainingHeader = reader.HeaderList.ToList();

            foreach ( var h in GetFieldDef(CsvDefPath) )
            {
                mergedCsvheader.Add( h );
                // Remove drops only the first match; a defined name not present in the spreadsheet
                // is still kept and becomes an all-empty column.
                remainingHeader.Remove( h );
            }
            foreach ( var h in remainingHeader )
            {
                mergedCsvheader.Add( h );
            }
            remainingHeader.Clear();

            // 出力対象データ作る
            var csvData = new List<List<string>>();

            foreach (var entity in reader.AddressList)
            {
                var line = new List<string>();
                // [mergedCsvheader] の項目でとに [entity.data]検索して取得する
                // 取得できなかったら空文字状態を返そうなぁ
                foreach (var h in mergedCsvheader)
                {
                    var value = string.Empty;
                    // Rows hold only spreadsheet header names, so a column that exists only in the
                    // definition keeps an empty value.
                    if (entity.data.ContainsKey(h))
                    {
                        value = entity.data[h];

                        // 誕生日についてだけ
                        // Excelシリアル値を日付変換する
                        if (h == "誕生日")
                        {
                            try
                            {
                                // 日付へパースしてみて成功したら変換
                                value = DateTime.FromOADate(System.Convert.ToDouble(value)).ToShortDateString();
                            }
                            catch
                            {
                                // # パースできなければ変換しない
                                // # 発生するパターンとしては、s=でヌル
                            }
                        }
                    }

                    line.Add(value);
                }

                csvData.Add(line);
            }

            // アウトプットにファイルにまとめて書く
            using (var sw = new StreamWriter(this.OutputPath, false, csvEncoding))
            {
                // ヘッダ代わりの１行目
                sw.WriteLine(mergedCsvheader.ToArray().CsvCombin(true));

                // あとの行を相当
                foreach(var line in csvData)
                {
                    sw.WriteLine(line.ToArray().CsvCombin(true));
                }
            }
        }
    }
}
