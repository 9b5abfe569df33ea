using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label that shows a LocalizationText, with its madlib arguments filled in, in the Text beside it.
/// </summary>
public class LocalizedText : MonoBehaviour
{
	public LocalizationText m_text = new LocalizationText();
	public L10N.MadlibBlock m_madLibs = new L10N.MadlibBlock();

	protected virtual void OnEnable()
	{
		RefreshText();
	}

	/// <summary>Writes the text again, after m_text or m_madLibs changed.</summary>
	public void RefreshText()
	{
		Text label = GetComponent<Text>();
		if (label != null && m_text != null)
		{
			label.text = m_text.GetStringWithFormat(m_madLibs);
		}
	}
}
