/*
 * Runs a client version check as a background coroutine and exposes its results as flags to poll.
 * Calls to Run while a check is running are ignored, and IsDone stays false until the coroutine
 * finishes.
 */
using System.Collections;

public class ClientVersionCheck
{

	public bool IsDone { get; private set; }
	public bool IsSuccessful { get; private set; }
	public bool ClientOutOfDate { get; private set; }
	public bool DataOutOfDate { get; private set; }
	public static bool CheckForDataOutOfDate { get; set; }

	private bool m_running;

	public ClientVersionCheck()
	{
		IsDone = true;
	}

	private void RunInternal()
	{
		if( m_running ) return;
		m_running = true;

		IsDone = false;
		IsSuccessful = false;
		ClientOutOfDate = false;
		DataOutOfDate = false;

		Runnable.Run( RunInternalCR(), "PatcherVersionCheck" );
	}

	private IEnumerator RunInternalCR()
	{
		// Each value the patcher yields is passed through so the coroutine waits on it. The
		// callback sets IsSuccessful and ClientOutOfDate along the way.
		foreach( var _ret in AssetFactoryPatcher.CheckClientVersion( false, ClientVersionCallback ) ) yield return _ret;

		AssetFactory.ClientVersion localVersion = AssetFactory.ClientVersion.ConfigVersion.LocalVersion;
		AssetFactory.ClientVersion remoteVersion = AssetFactory.WebVersion;
		// Data is flagged stale only when both release strings are non-empty and differ by ordinal
		// comparison.
		if( !localVersion.IsReleaseEmpty && !remoteVersion.IsReleaseEmpty )
		{
			DataOutOfDate = string.CompareOrdinal( localVersion.Release, remoteVersion.Release ) != 0;
		}

		IsDone = true;
		m_running = false;
	}

	private void ClientVersionCallback( bool a_checkedVersion, bool a_outOfDate )
	{
		IsSuccessful = a_checkedVersion;
		ClientOutOfDate = a_outOfDate;
	}

	public override string ToString()
	{
		return string.Format( "ClientVersionCheck - IsDone[{0}] IsSuccessful[{1}] ClientOutOfDate[{2}] DataOutOfDate[{3}]", IsDone, IsSuccessful, ClientOutOfDate, DataOutOfDate );
	}

	public void Run()
	{
		RunInternal();
	}
}
