using System;

/// <summary>
/// Names a sound group of a sound bank, to play or preload through the AudioManager.
/// </summary>
[Serializable]
public class SpecificSoundGroup
{
	public PlatformAudioManager.SoundBank m_soundBank = PlatformAudioManager.SoundBank.kNone;
	public string m_soundGroup = string.Empty;

	public void Play()
	{
		if (AudioManager.Instance() != null)
		{
			AudioManager.Instance().Play(m_soundGroup, m_soundBank);
		}
	}

	public void Preload()
	{
		if (AudioManager.Instance() != null)
		{
			AudioManager.Instance().Preload(m_soundGroup, (int)m_soundBank);
		}
	}
}
