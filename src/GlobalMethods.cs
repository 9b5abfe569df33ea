using UnityEngine;

/// <summary>
/// Calls the whole game makes: the device's memory class, the signed-in account's IDs, quitting.
/// </summary>
public static class GlobalMethods
{
	/// <summary>Devices with no more memory than this, in megabytes, count as low-memory ones.</summary>
	private const int LOW_MEM_DEVICE_MB = 1024;

	/// <summary>
	/// Whether the device has little memory, so that scenes and caches are unloaded eagerly.
	/// </summary>
	public static bool IsLowMemDevice()
	{
		return SystemInfo.systemMemorySize <= LOW_MEM_DEVICE_MB;
	}

	public static string GetCID()
	{
		return LoginIDs.CID;
	}

	public static string GetPID()
	{
		return LoginIDs.PID;
	}

	/// <summary>
	/// Saves the preferences and quits. a_force marks a quit the game needs (a restart after an
	/// error) rather than one the player asked for; both quit alike.
	/// </summary>
	public static void QuitApplication(bool a_force = false)
	{
		PlayerPrefs.Save();
		Application.Quit();
	}
}
