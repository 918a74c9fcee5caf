using System;
using System.IO;
using System.Text;
using Ionic.Zip;

namespace FgwCloud
{
	/// <summary>
	/// Packs files for the cloud and unpacks downloaded archives (DotNetZip).
	/// User files (address records, layouts) are packed with the password PInfo1 + PInfo2 +
	/// PInfo3, where PInfo2 is random per file and is stored, encoded with PInfo1 + PInfo3, in the
	/// header FGCPInfo2Util writes before the archive. Contents archives have no header and open
	/// with PInfo1 + PInfo3.
	/// </summary>
	public static class FGCZipConvertUtil
	{
		/// <summary>
		/// Packs fgcInfo.strFilePath into strOutputDirectory + its name + ".zip" and writes the
		/// PInfo2 header (the old-version tag when bOldVer). With bDeleteSource the source file is
		/// deleted afterwards. Returns the archive path, or "" when packing failed.
		/// </summary>
		public static string FileToZip(FGCParamInfo fgcInfo, string strOutputDirectory, string strPInfo1, string strPInfo2, string strPInfo3, bool bOldVer, int nCodePage, bool bDeleteSource)
		{
			string strZipPath = "";
			try
			{
				string strEntryName = FileName(fgcInfo.strFilePath);
				if (!strOutputDirectory.EndsWith("\\") && !strOutputDirectory.EndsWith("/"))
				{
					strOutputDirectory += "\\";
				}
				strZipPath = strOutputDirectory + Path.GetFileNameWithoutExtension(strEntryName) + ".zip";
				FGCFileIOUtil.Delete(strZipPath);

				using (ZipFile zip = new ZipFile(Encoding.GetEncoding(nCodePage)))
				using (FileStream fsSource = new FileStream(fgcInfo.strFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					zip.AlternateEncoding = Encoding.GetEncoding(nCodePage);
					zip.AlternateEncodingUsage = ZipOption.Always;
					zip.Password = strPInfo1 + strPInfo2 + strPInfo3;
					zip.Encryption = EncryptionAlgorithm.WinZipAes256;
					zip.AddEntry(strEntryName, fsSource);
					zip.Save(strZipPath);
				}

				if (!FGCPInfo2Util.SetPInfo2(strZipPath, strPInfo2, strPInfo1 + strPInfo3, bOldVer))
				{
					FGCFileIOUtil.Delete(strZipPath);
					return "";
				}

				if (bDeleteSource)
				{
					FGCFileIOUtil.Delete(fgcInfo.strFilePath);
				}
			}
			catch (Exception ex)
			{
				FGCLogUtil.WriteLog("FileToZip:", ex.Message);
				if (strZipPath.Length > 0 && File.Exists(strZipPath)) FGCFileIOUtil.Delete(strZipPath);
				return "";
			}
			return strZipPath;
		}

		/// <summary>
		/// Unpacks strZipPath into fgcInfo.strDirectory. With bPInfo2 the archive starts with the
		/// PInfo2 header (the old-version tag when bOldVer), which is cut off first and completes
		/// the password. With an extension, one entry (strEntryName, or the first file) is written
		/// as fgcInfo.strFileName's name plus that extension; without one, every entry is written
		/// under its own name. Returns false when the archive cannot be opened or written.
		/// </summary>
		public static bool ZipToFile(FGCParamInfo fgcInfo, string strZipPath, string strPInfo1, string strPInfo3, string strExt, bool bPInfo2, int nCodePage, bool bOldVer, string strEntryName)
		{
			string strWorkPath = strZipPath + ".work";
			try
			{
				string strPassword;
				if (bPInfo2)
				{
					string strPInfo2 = FGCPInfo2Util.CutPInfo2(strZipPath, strPInfo1 + strPInfo3, bOldVer, strWorkPath);
					if (strPInfo2 == null)
					{
						return false;
					}
					strPassword = strPInfo1 + strPInfo2 + strPInfo3;
				}
				else
				{
					FGCFileIOUtil.Copy(strZipPath, strWorkPath, true);
					strPassword = strPInfo1 + strPInfo3;
				}

				ReadOptions options = new ReadOptions();
				options.Encoding = Encoding.GetEncoding(nCodePage);
				bool bWritten = false;
				using (ZipFile zip = ZipFile.Read(strWorkPath, options))
				{
					foreach (ZipEntry entry in zip)
					{
						if (entry.IsDirectory)
						{
							continue;
						}
						string strOutPath;
						if (strExt.Length > 0)
						{
							if (strEntryName.Length > 0 && !string.Equals(FileName(entry.FileName), strEntryName, StringComparison.OrdinalIgnoreCase))
							{
								continue;
							}
							strOutPath = fgcInfo.strDirectory + "\\" + Path.GetFileNameWithoutExtension(FileName(fgcInfo.strFileName)) + strExt;
						}
						else
						{
							strOutPath = fgcInfo.strDirectory + "\\" + FileName(entry.FileName);
						}

						FGCFileIOUtil.Delete(strOutPath);
						using (FileStream fsOut = new FileStream(strOutPath, FileMode.Create, FileAccess.Write))
						{
							if (entry.UsesEncryption)
							{
								entry.ExtractWithPassword(fsOut, strPassword);
							}
							else
							{
								entry.Extract(fsOut);
							}
						}
						bWritten = true;
						if (strExt.Length > 0)
						{
							break;
						}
					}
				}
				return bWritten;
			}
			catch (Exception ex)
			{
				FGCLogUtil.WriteLog("ZipToFile:", ex.Message);
				return false;
			}
			finally
			{
				if (File.Exists(strWorkPath)) FGCFileIOUtil.Delete(strWorkPath);
			}
		}

		/// <summary>
		/// The last part of a path, split at either kind of slash.
		/// </summary>
		private static string FileName(string strPath)
		{
			return strPath.Substring(strPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		}
	}
}
