/*
 * Formats a count of seconds as mm:ss, and adds hh: in front only when at least an hour remains.
 */
using UnityEngine;

public class SCTimeUtilities {

	public static string FormatRemainingTime(double a_Seconds)
	{
		int	iHours			= (int)(a_Seconds / 3600f);
		int	iMinutes		= (int)((a_Seconds % 3600f) / 60f);
		// 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05. Fractions of a
		// second are dropped.
		int	iTotalSeconds	= (int)(a_Seconds % 60f);

		string	szDisplayString	= string.Empty;
		
		if (iHours > 0)
		{
			szDisplayString	+= iHours.ToString("D2") + ":";
		}
		
		szDisplayString	+= iMinutes.ToString("D2") + ":" + iTotalSeconds.ToString("D2");
		return szDisplayString;
	}
}
