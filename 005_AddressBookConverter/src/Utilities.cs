/*
 * Extension helpers for string handling: trimming quote characters from arguments, splitting and
 * joining single CSV lines, and turning spreadsheet column letters into 1-based column numbers.
 * CsvParse reads the column-definition line and CsvCombin writes each output line, while
 * Convert26DecimalToNumber lets the XLSX reader place cells by column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace AddressBookConverter
{
    static class Utilities
    {
        /// <summary>
        /// Digit alphabet for column letters; the position of a letter plus one is its digit value,
        /// so 'a' is 1 and 'z' is 26.
        /// </summary>
        private const string _26DecimalNumbers = "abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// ダブルクォーテーション、シングルクォーテーションを除去する
        /// </summary>
        /// <param name="s">対象文字列</param>
        /// <returns></returns>
        public static string Strip(this string s)
        {
            // Removes any number of single and double quotes from both ends only, so the argument
            // "out.csv" with its quotes becomes out.csv, while quotes inside the text are kept.
            return s.Trim(new char[] { '\'', '"' });
        }

        /// <summary>
        /// <br>CSV形式の１行データを</br>
        /// <br>RFC 4180</br>
        /// <br>こちらの仕様に準拠し、パースする。</br>
        /// 単一行対応、改行のエスケープには未対応
        /// </summary>        
        public static string[] CsvParse(this string line)
        {
            var retList = new List<string>();
            var sb = new StringBuilder();

            // True while inside a quoted field; a quote outside quoting turns it on even in the
            // middle of a field, and commas act as separators only while it is false.
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];

                if (!quoted)
                {
                    if (c == '\"')
                    {
                        quoted = true;
                    }
                    else if (c == ',')
                    {
                        retList.Add(sb.ToString());

                        sb.Clear();
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    continue;
                }

                // Inside quotes a doubled quote is an escaped quote: one quote is kept and the
                // second is skipped, so "a""b" yields a"b.
                if (i + 1 < line.Length && c == '\"' && line[i + 1] == '\"')
                {
                    sb.Append(c);
                    i++;

                    continue;
                }

                if (c == '\"')
                {
                    quoted = false;
                }
                else
                {
                    sb.Append(c);
                }
            }

            // Adds the last field, which has no trailing comma, so an empty line gives one empty
            // field and "a," gives two fields.
            retList.Add(sb.ToString());

            return retList.ToArray();
        }

        /// <summary>
        /// CSV形式の１行データを連結する
        /// </summary>
        /// <param name="datas">ひとまとまりのデータ列</param>
        /// <param name="quotesForce">trueはすべての列をクォーテーションで括る、falseは特殊文字含む場合のみクォーテーションで括る</param>
        /// <returns></returns>
        public static string CsvCombin(this string[] datas, bool quotesForce)
        { 

            var sb= new StringBuilder();

            foreach (var data in datas)
            {
                var retValue = data;
                
                // カンマを含む場合
                // ダブルクォーテーションで括る
                if (retValue.Contains(','))
                {
                    // Quotes inside a field that contains a comma are doubled before wrapping, so
                    // a,"b becomes "a,""b".
                    retValue = retValue.Replace("\"", "\"\"");
                    retValue = "\"" + retValue + "\"";
                }
                // ダブルクォーテーションを含む場合
                // [”]を[”"]に変換後、
                // ダブルクォーテーションで括る
                else if (retValue.Contains('"'))
                {
                    retValue = retValue.Replace("\"", "\"\"");
                    retValue = "\"" + retValue + "\"";
                }
                // 強制的に括る
                else if(quotesForce)
                {
                    retValue = "\"" + retValue + "\"";
                }

                // Every field gets a trailing comma; the one after the last field is removed after
                // the loop.
                retValue += ",";

                sb.Append(retValue);
            }

            // 末尾の[,]を除去
            sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// ２６進数アルファベットの数値を10進数に変換する
        /// </summary>
        /// <param name="_26Decimal">２６進数アルファベット数値</param>
        /// <returns></returns>
        public static int Convert26DecimalToNumber(this string _26Decimal)
        {

            var regex = new Regex("^[A-Za-z]+$"); // 大文字と小文字のアルファベットのみを含む正規表現

            if (!regex.IsMatch(_26Decimal))
            {
                throw new ArgumentException();
            }

            // Lower-casing maps upper- and lower-case letters to the same digit, and reversing
            // puts the least significant letter first so that index i is the power of 26.
            char[] chars = _26Decimal.ToLower().ToCharArray();

            Array.Reverse(chars);

            int rt = 0;

            for (int i = 0; i < chars.Length; i++)
            {
                int number = _26DecimalNumbers.IndexOf(chars[i]) + 1;

                // Worked example: "AB" reversed is b,a, giving 2*26^0 + 1*26^1 = 28, which matches
                // spreadsheet column AB.
                rt += number * (int)Math.Pow(_26DecimalNumbers.Length, i);
            }

            return rt;
        }

    }
}
