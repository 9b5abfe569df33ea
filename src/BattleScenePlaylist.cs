/*
 * Drives battle-scene music from turn events on TurnManager. It extends the crossfade picker with
 * boss, won and lost playlists, and lets a map name its own playlist. Handlers are subscribed in
 * Start before the base class schedules the delayed background music, and they are removed again
 * in OnDestroy.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BattleScenePlaylist : CrossfadeToPlaylist
{
	[SerializeField]
	private string m_bossBattlePlaylistName;
	[SerializeField]
	private string m_mapLostPlaylistName;
	[SerializeField]
	private string m_mapWonPlaylistName;
	
	protected override void Start()
	{
		TurnManager.sm_Instance.OnEncounterMapWon += OnMapWon;
		TurnManager.sm_Instance.OnEncounterMapLost += OnMapLost;
		TurnManager.sm_Instance.OnBossFightStart += OnBossBattle;
		TurnManager.sm_Instance.OnRetry += OnRetry;
			
		base.Start ();
	}
	
	/// <summary>
	/// The null check covers a TurnManager that has already been torn down when this object is
	/// destroyed.
	/// </summary>
	protected void OnDestroy()
	{
		if(TurnManager.sm_Instance != null)
		{
			TurnManager.sm_Instance.OnEncounterMapWon -= OnMapWon;
			TurnManager.sm_Instance.OnEncounterMapLost -= OnMapLost;
			TurnManager.sm_Instance.OnBossFightStart -= OnBossBattle;
			TurnManager.sm_Instance.OnRetry -= OnRetry;
		}
	}
	
	/// <summary>
	/// Only a retry of the primary-target battle with a boss playlist set restarts boss music;
	/// every other retry goes back to the normal background choice.
	/// </summary>
	protected void OnRetry(bool a_isPrimaryTargetBattle)
	{
		if(a_isPrimaryTargetBattle && m_bossBattlePlaylistName != string.Empty)
		{
			AudioManager.Instance().StartMusic(m_bossBattlePlaylistName);
		}
		else
		{
			StartBackgroundMusic();
		}
	}
	
	protected void OnMapWon()
	{
		if(m_mapWonPlaylistName != string.Empty)
		{
			AudioManager.Instance().StartMusic(m_mapWonPlaylistName);
		}
	}

	/// <summary>
	/// Traced by case: a non-invasion loss plays the lost playlist; an invasion with the enemy
	/// party dead plays the won playlist; an invasion with the enemy party alive plays nothing.
	/// </summary>
	protected void OnMapLost(bool a_isInvasion, bool a_enemyPartyAlive)
	{
		bool l_playWinMusic = true;
		bool l_playLossMusic = true;

		if(a_isInvasion)
		{
			l_playWinMusic = !a_enemyPartyAlive;
			l_playLossMusic = !a_enemyPartyAlive;
		}
		else
		{
			l_playLossMusic = false;
		}

		if(l_playWinMusic)
		{
			if(l_playLossMusic)
			{
				if(m_mapWonPlaylistName != string.Empty)
				{
					AudioManager.Instance().StartMusic(m_mapWonPlaylistName);
				}
			}
			else
			{
				if(m_mapLostPlaylistName != string.Empty)
				{
					AudioManager.Instance().StartMusic(m_mapLostPlaylistName);
				}
			}
		}
	}
	
	protected void OnBossBattle()
	{
		if(m_bossBattlePlaylistName != string.Empty)
		{
			AudioManager.Instance().StartMusic(m_bossBattlePlaylistName);
		}
	}

	/// <summary>
	/// A map's specific playlist takes precedence over the base class's random pick, and the same
	/// MasterAudio readiness checks run first.
	/// </summary>
	protected override void StartBackgroundMusic()
	{       
		if (MasterAudio.Instance == null || PlaylistController.Instances.Count == 0)
		{
			return;
		}

		PlaylistController curPlaylistC = MasterAudio.OnlyPlaylistController;
		if (curPlaylistC == null)
		{
			return;
		}

		if(TurnManager.sm_Instance != null 
		   && TurnManager.sm_Instance.MapUI != null 
		   && TurnManager.sm_Instance.MapUI.Map != null
		   && TurnManager.sm_Instance.MapUI.Map.SpecificPlaylistName != string.Empty)
		{
			Platform.Logging.Logger.LogStatus("battleScenePlaylist", "Map detected as having a specific playlist, playing: " + TurnManager.sm_Instance.MapUI.Map.SpecificPlaylistName);
			AudioManager.Instance().StartMusic(TurnManager.sm_Instance.MapUI.Map.SpecificPlaylistName);

			return;
		}

		base.StartBackgroundMusic();
	}
}
