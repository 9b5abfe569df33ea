using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A LocalizedText holding a link: a click on it opens the first URL in the shown text.
/// </summary>
public class LocalizedHyperlinkText : LocalizedText, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData a_eventData)
	{
		Text label = GetComponent<Text>();
		Match link = Regex.Match(label != null ? label.text : string.Empty, @"https?://[^\s""<>]+");
		if (link.Success)
		{
			Application.OpenURL(link.Value);
		}
	}
}
