/*
 * Runs the program once for its own command line, or as a resident loop that runs command lines
 * handed over by other processes. Resident mode needs the resident-start mode and a registry value
 * of 1. A named application mutex lets only the first such process loop; later ones return at
 * once. Each pass waits on a second named mutex, reads a command from named shared memory and runs
 * it through RunResident until a resident-end command.
 */
using System;
using System.Threading;
using System.Net.NetworkInformation;
using System.IO.MemoryMappedFiles;
using System.IO;
using System.Windows.Forms;
using FgcManagerX;

namespace FgwCloud
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			FGCManager fgcMgr = new FGCManager(Environment.GetCommandLineArgs());
			if (fgcMgr.fgcInfo.nApi == FGCParamInfo.MODE_RESIDENT_START && 1 == FGCRegistryUtil.GetRegValueInt("Environment", "FgcEnableResidentMode", 30, true, 1))
			{
				Environment.ExitCode = 0; // 0:正常終了
				Mutex appMutex = new Mutex(false, FGCCommonProductInfo.FGC_MUTEXWORD);
				Mutex commandMutex = new Mutex(true, FGCCommonProductInfo.FGC_FGWR_MUTEX_NAME);
				IntPtr hwndReturn = IntPtr.Zero;
				var bMutex = false;

                try
				{
					try
					{
						// このインスタンスがアプリケーション起動中か判定
						bMutex = appMutex.WaitOne(0, false);
					}
					// 放棄の例外が発生する場合もアプリケーション起動中と判断する
					catch (AbandonedMutexException)
					{
						bMutex = true;
					}

					if (bMutex == false)
					{
						return;
					}

					while (true)
					{
						// Each pass takes this mutex once and releases it after running one
						// command.
						commandMutex.WaitOne();
						string strText = null;
						MemoryMappedFile mmf = null;
						try
						{
							mmf = MemoryMappedFile.OpenExisting(FGCCommonProductInfo.FGC_FGWR_COMMON_MEMORY_NAME);
							using (Stream stream = mmf.CreateViewStream())
							using (var reader = new StreamReader(stream))
							{
								strText = reader.ReadToEnd();
								// Keeps the text before the first NUL, so the mapping's unused
								// zero bytes are dropped, e.g. "/a /b\0\0" gives "/a /b".
								strText = strText.Substring(0, strText.IndexOf('\0'));
							}
						}
						finally
						{
							mmf.Dispose();
						}
						// 常駐終了コマンドならループを抜ける
						if (-1 == RunResident(strText))
						{
							break;
						}
						commandMutex.ReleaseMutex();
					}
				}
				finally
				{
					// Only the instance that runs the loop holds commandMutex; one that returned
					// early does not own it, and releasing it would throw.
					if (bMutex)
					{
						appMutex.ReleaseMutex();
						commandMutex.ReleaseMutex();
					}

					appMutex.Close();
				}
			}
			else
			{
				// Outside resident mode the process exit code is Run's result.
				var fgcMan = new FGCMain();
				Environment.ExitCode = fgcMan.Run(fgcMgr);
			}
		}
		/// <summary>
		/// Returns -1 for resident-end without running anything. Otherwise it returns Run's result,
		/// and a result of -1 also ends the loop.
		/// </summary>
		public static int RunResident(string strCommand)
		{
			// コマンドラインを文字列配列に変換
			FGCManager fgcMgr = new FGCManager(FGCStringUtil.CommandLineArgsToStrings(strCommand));
			if (fgcMgr.fgcInfo.nApi == FGCParamInfo.MODE_RESIDENT_END)
			{
				return -1;
			}

			var fgcMan = new FGCMain();
			return fgcMan.Run(fgcMgr);
		}

        /// <summary>
        /// The finally block always sends "/FGW-CLOUD-RETURNCODE:n" to hwndReturn, even for
        /// resident-end or when Run throws; n is then still 0.
        /// </summary>
        public static bool RunResident(string strCommand, IntPtr hwndReturn)
		{
			int nRet = 0; // 0:正常終了
			try
			{
				// コマンドラインを文字列配列に変換
				FGCManager fgcMgr = new FGCManager(FGCStringUtil.CommandLineArgsToStrings(strCommand));
				if (fgcMgr.fgcInfo.nApi == FGCParamInfo.MODE_RESIDENT_END)
				{
					return false;
				}
				var fgcMan = new FGCMain();
				nRet = fgcMan.Run(fgcMgr);
			}
			finally
			{
				FGCInterprocessUtil.SendData(hwndReturn, "/FGW-CLOUD-RETURNCODE:" + nRet.ToString());
			}
			return true;
		}

	}
}
