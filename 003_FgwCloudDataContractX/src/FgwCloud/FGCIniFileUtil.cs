using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FgwCloud
{
	/// <summary>
	/// Reads the ".ginfo" INI files and their CSV lines in managed code (the Windows profile API
	/// is not available everywhere). Files may be UTF-16 or UTF-8 with a byte order mark, or
	/// Shift_JIS without one.
	/// </summary>
	public static class FGCIniFileUtil
	{
		/// <summary>
		/// Column ids of a group-info line of UAddres.ginfo ("name","path",...).
		/// </summary>
		public enum INI_GROUPINFO
		{
			GPTYPE_PATH = 401,
		}

		/// <summary>
		/// Column ids, in field order, of the lines of the contents lists
		/// ("name","file","","thumbnail",count).
		/// </summary>
		public static readonly int[] INI_CNTFORMAT = { 200, 201, 202, 203, 204 };
		/// <summary>
		/// Column ids of the store lists ("name","url","thumbnail").
		/// </summary>
		public static readonly int[] INI_STOREFORMAT = { 300, 301, 302 };
		/// <summary>
		/// Column ids of the group-info lines ("name","path").
		/// </summary>
		public static readonly int[] INI_GROUPINFOFORMAT = { 400, (int)INI_GROUPINFO.GPTYPE_PATH };

		/// <summary>
		/// Separator of the field list GetCsvValue returns.
		/// </summary>
		public const char CSV_SEPARATOR = '\t';

		public static uint GetProfileInt(string strSection, string strKey, string strFile, uint nDefault = 0)
		{
			string strValue = GetProfileString(strSection, strKey, strFile, null);
			if (strValue == null)
			{
				return nDefault;
			}
			// Like the profile API, leading digits count and anything after them is ignored.
			int nLen = 0;
			while (nLen < strValue.Length && char.IsDigit(strValue[nLen]))
			{
				nLen++;
			}
			uint nValue;
			if (nLen == 0 || !uint.TryParse(strValue.Substring(0, nLen), out nValue))
			{
				return nLen == 0 ? 0 : nDefault;
			}
			return nValue;
		}

		public static string GetProfileString(string strSection, string strKey, string strFile, string strDefault = "")
		{
			if (!File.Exists(strFile))
			{
				return strDefault;
			}

			bool bInSection = false;
			foreach (string strRawLine in ReadLines(strFile))
			{
				string strLine = strRawLine.Trim();
				if (strLine.Length == 0 || strLine.StartsWith(";"))
				{
					continue;
				}
				if (strLine.StartsWith("[") && strLine.EndsWith("]"))
				{
					bInSection = string.Equals(strLine.Substring(1, strLine.Length - 2).Trim(), strSection, StringComparison.OrdinalIgnoreCase);
					continue;
				}
				if (!bInSection)
				{
					continue;
				}
				int nEq = strLine.IndexOf('=');
				if (nEq < 0)
				{
					continue;
				}
				if (string.Equals(strLine.Substring(0, nEq).Trim(), strKey, StringComparison.OrdinalIgnoreCase))
				{
					return strLine.Substring(nEq + 1).Trim();
				}
			}
			return strDefault;
		}

		/// <summary>
		/// Splits a CSV line ("a","b",3) into its fields, without quotes, joined by CSV_SEPARATOR.
		/// </summary>
		public static string GetCsvValue(string strCsvLine)
		{
			List<string> lstFields = new List<string>();
			StringBuilder sb = new StringBuilder();
			bool bQuoted = false;
			for (int i = 0; i < strCsvLine.Length; i++)
			{
				char c = strCsvLine[i];
				if (bQuoted)
				{
					if (c == '"')
					{
						if (i + 1 < strCsvLine.Length && strCsvLine[i + 1] == '"')
						{
							sb.Append('"');
							i++;
						}
						else
						{
							bQuoted = false;
						}
					}
					else
					{
						sb.Append(c);
					}
				}
				else if (c == '"')
				{
					bQuoted = true;
				}
				else if (c == ',')
				{
					lstFields.Add(sb.ToString());
					sb.Clear();
				}
				else
				{
					sb.Append(c);
				}
			}
			lstFields.Add(sb.ToString());
			return string.Join(CSV_SEPARATOR.ToString(), lstFields);
		}

		/// <summary>
		/// The field of a GetCsvValue result whose column id is nColumnId in the format;
		/// null when the format has no such column or the line is too short.
		/// </summary>
		public static string GetValueFromFormat(string strCsvValue, int[] arrFormat, int nColumnId)
		{
			int nIndex = Array.IndexOf(arrFormat, nColumnId);
			if (nIndex < 0 || strCsvValue == null)
			{
				return null;
			}
			string[] arrFields = strCsvValue.Split(CSV_SEPARATOR);
			if (nIndex >= arrFields.Length)
			{
				return null;
			}
			return arrFields[nIndex];
		}

		private static IEnumerable<string> ReadLines(string strFile)
		{
			byte[] data = File.ReadAllBytes(strFile);
			Encoding enc;
			if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE) enc = Encoding.Unicode;
			else if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF) enc = Encoding.BigEndianUnicode;
			else if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) enc = Encoding.UTF8;
			else enc = Encoding.GetEncoding(932);
			using (StreamReader sr = new StreamReader(new MemoryStream(data), enc, true))
			{
				string strLine;
				while ((strLine = sr.ReadLine()) != null)
				{
					yield return strLine;
				}
			}
		}
	}
}
