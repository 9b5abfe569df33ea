using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Celebratory floating text: it rises from a point, grows and fades out, then removes itself.
/// </summary>
public static class FloatFanfareText
{
	public static GameObject CreateFloatingTextFanfare(Transform a_spawnPoint, string a_text)
	{
		GameObject textObject = new GameObject("FloatFanfareText");
		textObject.transform.SetParent(a_spawnPoint, false);
		textObject.AddComponent<Text>().text = a_text;
		TextTweenBehavior tween = textObject.AddComponent<TextTweenBehavior>();
		tween.m_EndScale = new Vector3(1.5f, 1.5f, 1.0f);
		return textObject;
	}
}
