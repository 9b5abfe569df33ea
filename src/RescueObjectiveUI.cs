using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle bar's key counter of a rescue map; collected keys fly to its image.
/// </summary>
public class RescueObjectiveUI : MonoBehaviour
{
	[SerializeField]
	private Image m_keysImage = null;
	[SerializeField]
	private Text m_keysText = null;

	private int m_keys;

	public Image GetKeysImage()
	{
		return m_keysImage;
	}

	public void KeyCollected()
	{
		++m_keys;
		if (m_keysText != null)
		{
			m_keysText.text = m_keys.ToString();
		}
	}
}
