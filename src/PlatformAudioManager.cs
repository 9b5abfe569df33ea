using UnityEngine;

/// <summary>
/// The game's audio layer over the audio plugin: the sound banks its sound groups belong to.
/// </summary>
public class PlatformAudioManager : MonoBehaviour
{
	/// <summary>
	/// The bank a sound group is loaded from; kNone plays nothing.
	/// </summary>
	public enum SoundBank
	{
		kNone = 0,
		kUI,
	}
}
