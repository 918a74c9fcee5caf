using System.IO;

namespace FgwCloud
{
	/// <summary>
	/// Folder operations.
	/// </summary>
	public static class FGCDirectoryIOUtil
	{
		/// <summary>
		/// Creates the folder and any missing parent; an existing folder is left as it is.
		/// </summary>
		public static void CreateDirectory(string strPath)
		{
			Directory.CreateDirectory(strPath);
		}

		/// <summary>
		/// Deletes the folder (with bRecursive, everything in it, read-only files included).
		/// A missing folder is not an error.
		/// </summary>
		public static void Delete(string strPath, bool bRecursive)
		{
			if (!Directory.Exists(strPath))
			{
				return;
			}
			if (bRecursive)
			{
				foreach (string strFile in Directory.GetFiles(strPath, "*", SearchOption.AllDirectories))
				{
					File.SetAttributes(strFile, FileAttributes.Normal);
				}
			}
			Directory.Delete(strPath, bRecursive);
		}
	}
}
