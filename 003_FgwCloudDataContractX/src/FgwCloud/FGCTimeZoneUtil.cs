using System;

namespace FgwCloud
{
	/// <summary>
	/// The server's time zone. Windows knows it as "Tokyo Standard Time"; systems with IANA ids
	/// (Mono on Linux) know it as "Asia/Tokyo".
	/// </summary>
	public static class FGCTimeZoneUtil
	{
		public static TimeZoneInfo GetJapanTimeZone()
		{
			try
			{
				return TimeZoneInfo.FindSystemTimeZoneById("Tokyo Standard Time");
			}
			catch (TimeZoneNotFoundException)
			{
				return TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo");
			}
		}
	}
}
