namespace FgwCloud
{
	/// <summary>
	/// Stand-in for the product's phrase table, which is not part of this source tree.
	/// FGCProcess builds PInfo1, a part of the zip passwords, from GetCh(row, column) calls; this
	/// table is this project's own, so archives made here open here, but not archives made by the
	/// original program.
	/// </summary>
	public static class FGCPhraseUtil
	{
		private static readonly string[] PHRASES =
		{
			"kW7pQ2xN",
			"Zr4mT9bE",
			"h3VcY8uL",
			"Fj6sA1nD",
			"qP5gR0wK",
			"Xe2tM7yB",
			"u9LdC4oS",
			"Gn8vH3aJ",
			"bT1kW6zQ",
			"Ry0fN5iM",
		};

		/// <summary>
		/// The character at the column of the row (both taken modulo the table size).
		/// </summary>
		public static string GetCh(int nRow, int nColumn)
		{
			string strPhrase = PHRASES[((nRow % PHRASES.Length) + PHRASES.Length) % PHRASES.Length];
			return strPhrase[((nColumn % strPhrase.Length) + strPhrase.Length) % strPhrase.Length].ToString();
		}
	}
}
