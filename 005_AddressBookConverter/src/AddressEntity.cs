/*
 * Holds one spreadsheet data row as values keyed by header name, filled by XlsxReader and read by
 * the converter.
 */
using System.Collections.Generic;

namespace AddressBookConverter
{
    class AddressEntity
    {
        /// <summary>
        /// 各列の値
        /// ここで言う列は、ヘッダ定義に存在する列だけが代入されており、
        /// 定義で存在しない列の情報はこの中には一切無い。
        /// </summary>
        public Dictionary<string, string> data = new Dictionary<string, string>();
    }
}
