using System;

namespace FgwCloud
{
	/// <summary>
	/// OS version queries.
	/// </summary>
	public static class FGCOsInfoUtil
	{
		/// <summary>
		/// True when the running Windows version is the given version or greater. The parts are
		/// compared from the major version down; a part of -1, and every part after it, is left
		/// out of the comparison. FgcSupportTool raises each part from 0 while this holds, which
		/// finds the running version part by part.
		/// </summary>
		public static bool IsWindowsVersionOrGreater(int nMajor, int nMinor, int nServicePackMajor, int nServicePackMinor)
		{
			OperatingSystem os = Environment.OSVersion;
			int[] arrOs = { os.Version.Major, os.Version.Minor, ServicePackPart(os.ServicePack, 0), ServicePackPart(os.ServicePack, 1) };
			int[] arrGiven = { nMajor, nMinor, nServicePackMajor, nServicePackMinor };

			for (int i = 0; i < arrGiven.Length; i++)
			{
				if (arrGiven[i] < 0)
				{
					break;
				}
				if (arrGiven[i] != arrOs[i])
				{
					return arrOs[i] > arrGiven[i];
				}
			}
			return true;
		}

		/// <summary>
		/// Major (0) or minor (1) number of a service pack text such as "Service Pack 1" or
		/// "Service Pack 2.1"; 0 when there is none.
		/// </summary>
		private static int ServicePackPart(string strServicePack, int nPart)
		{
			if (string.IsNullOrEmpty(strServicePack))
			{
				return 0;
			}
			string strNumber = strServicePack.Substring(strServicePack.LastIndexOf(' ') + 1);
			string[] arrParts = strNumber.Split('.');
			int nValue;
			if (nPart < arrParts.Length && int.TryParse(arrParts[nPart], out nValue))
			{
				return nValue;
			}
			return 0;
		}
	}
}
