using System.IO;

namespace FgwCloud
{
	/// <summary>
	/// File operations that also work on read-only files.
	/// </summary>
	public static class FGCFileIOUtil
	{
		/// <summary>
		/// Deletes the file, clearing a read-only attribute first. A missing file is not an error.
		/// </summary>
		public static void Delete(string strPath)
		{
			if (!File.Exists(strPath))
			{
				return;
			}
			File.SetAttributes(strPath, FileAttributes.Normal);
			File.Delete(strPath);
		}

		/// <summary>
		/// Copies the file. With bOverwrite an existing read-only target is replaced too.
		/// </summary>
		public static void Copy(string strSrcPath, string strDstPath, bool bOverwrite)
		{
			if (bOverwrite && File.Exists(strDstPath))
			{
				File.SetAttributes(strDstPath, FileAttributes.Normal);
			}
			File.Copy(strSrcPath, strDstPath, bOverwrite);
		}
	}
}
