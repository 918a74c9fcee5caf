using System;
using System.IO;
using System.Text;

namespace FgwCloud
{
	/// <summary>
	/// Appends trace lines to FgwCloud.log in the temp folder.
	/// </summary>
	public static class FGCLogUtil
	{
		private static readonly object lockObj = new object();

		public static readonly string LOGFILE = Path.Combine(Path.GetTempPath(), "FgwCloud.log");

		public static void WriteLog(string strTag, string strValue)
		{
			try
			{
				lock (lockObj)
				{
					File.AppendAllText(LOGFILE, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " " + strTag + strValue + Environment.NewLine, Encoding.UTF8);
				}
			}
			catch (IOException)
			{
				// A log line that cannot be written is dropped; logging never stops a job.
			}
		}
	}
}
