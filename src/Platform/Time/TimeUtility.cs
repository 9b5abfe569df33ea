namespace Platform.Time
{
	/// <summary>
	/// The epoch-seconds helper under the name the mail screens use; Platform.TimeUtility.TimeUtils
	/// does the work.
	/// </summary>
	public static class TimeUtility
	{
		public static double EpochSeconds()
		{
			return global::Platform.TimeUtility.TimeUtils.EpochSeconds();
		}
	}
}
