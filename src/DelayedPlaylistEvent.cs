using UnityEngine;

/// <summary>
/// Use this to trigger a playlist event on start of this object.
/// </summary>
public class DelayedPlaylistEvent : MonoBehaviour
{
    public string m_eventName = "FadeOutAllMusic";

	// Use this for initialization
	public  void Start() {
        if (AudioManager.Instance() != null)
        {
            AudioManager.Instance().FireEvent(m_eventName);
        }
	}
}
