// Stand-in for the device services of the platform library: the region set on the device (from
// the current culture) and the app store's page of an app (opening it is recorded and logged).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Platform
{
	public static class OS
	{
		/// <summary>The two-letter country code of the device's region settings.</summary>
		public static string GetCountryCodeFromSettings()
		{
			string culture = CultureInfo.CurrentCulture.Name;
			return culture.Substring(culture.LastIndexOf('-') + 1).ToUpperInvariant();
		}
	}
}

namespace Platform.Utility
{
	public static class NativeStore
	{
		/// <summary>The packages whose store page was opened, in order.</summary>
		public static readonly List<string> Opened = new List<string>();

		public static void Open(string a_packageName)
		{
			Opened.Add(a_packageName);
			Debug.Log("NativeStore.Open(" + a_packageName + ")");
		}
	}
}
