using System;
using UnityEngine;

public partial class AssetFactory
{
	/// <summary>
	/// The ClientConfig keys of the file listing the client versions the servers take (one a line)
	/// and of the page that updates the client.
	/// </summary>
	public const string CLIENT_VERSION_URL_KEY = "ClientVersionURL";
	public const string CLIENT_UPDATE_URL_KEY = "ClientUpdateURL";

	private static ClientVersion sm_webVersion = new ClientVersion(null, null);

	/// <summary>
	/// Where patched bundles are served from (ClientConfig "BundleBaseURL"); none turns bundles off.
	/// </summary>
	public static string BundleBaseURL
	{
		get { return ClientConfig.Instance().Get<string>("BundleBaseURL"); }
	}

	/// <summary>
	/// The folder of the bundles released for this client version, under BundleBaseURL.
	/// </summary>
	public static string BundleReleaseURL
	{
		get { return BundleBaseURL + ClientVersion.ConfigVersion.Version + "/"; }
	}

	/// <summary>
	/// The version the servers named in the last client version check that matched this client.
	/// </summary>
	public static ClientVersion WebVersion
	{
		get { return sm_webVersion; }
		set { sm_webVersion = value; }
	}

	/// <summary>
	/// A client version, "Version:Release": Version is the app's version, Release the data release
	/// that goes with it.
	/// </summary>
	public class ClientVersion
	{
		private const string LOCAL_RELEASE_KEY = "LocalRelease";

		public string Version { get; private set; }
		public string Release { get; private set; }

		public ClientVersion(string a_version, string a_release)
		{
			Version = a_version ?? string.Empty;
			Release = a_release ?? string.Empty;
		}

		/// <summary>
		/// The version this client was built as (ClientConfig "AppVersion"), with no release.
		/// </summary>
		public static ClientVersion ConfigVersion
		{
			get { return new ClientVersion(ClientConfig.Instance().Get<string>("AppVersion"), null); }
		}

		/// <summary>
		/// This version with the data release this install last took (see SetLocalRelease).
		/// </summary>
		public ClientVersion LocalVersion
		{
			get { return new ClientVersion(Version, PlayerPrefs.GetString(LOCAL_RELEASE_KEY, string.Empty)); }
		}

		public bool IsVersionEmpty
		{
			get { return Version.Length == 0; }
		}

		public bool IsReleaseEmpty
		{
			get { return Release.Length == 0; }
		}

		public static ClientVersion FromText(string a_text)
		{
			string[] parts = (a_text ?? string.Empty).Trim().Split(new char[] { ':' }, 2);
			return new ClientVersion(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : null);
		}

		/// <summary>
		/// Records this version's release as the one this install now has.
		/// </summary>
		public void SetLocalRelease()
		{
			PlayerPrefs.SetString(LOCAL_RELEASE_KEY, Release);
		}

		public override string ToString()
		{
			return IsReleaseEmpty ? Version : Version + ":" + Release;
		}
	}
}
