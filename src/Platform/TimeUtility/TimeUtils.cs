using System;

namespace Platform.TimeUtility
{
	public static class TimeUtils
	{
		/// <summary>
		/// The seconds since 1970-01-01 UTC.
		/// </summary>
		public static double EpochSeconds()
		{
			return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
		}
	}
}
