using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text that rises from a character, such as damage, healing or gained XP, and removes itself at
/// the end of its life time. It stays hidden for its delay first, so the texts of one character
/// follow each other.
/// </summary>
public class FloatText : MonoBehaviour
{
	public enum FloatTextType
	{
		Damage,
		Health,
		Shield,
		Experience,
		Level,
		Miss,
		Critical,
		Fail,
		BuffOn,
		BuffOff,
	}

	public enum FloatTextAnchor
	{
		UpperCenter,
		MiddleCenter,
	}

	public float m_fLifeTime = 1.5f;
	public float m_fRiseSpeed = 1.0f;

	private FloatTextType m_eType;
	private float m_fDelay;
	private float m_fAge;

	public FloatTextType TextType
	{
		get { return m_eType; }
	}

	public static FloatText Create(Transform a_parent, Vector3 a_localPosition, FloatTextType a_eType, string a_sText,
	                               Color a_color, Sprite a_icon, bool a_bLarge, float a_fDelay)
	{
		GameObject textObject = new GameObject("FloatText");
		textObject.transform.SetParent(a_parent, false);
		textObject.transform.localPosition = a_localPosition;

		Text text = textObject.AddComponent<Text>();
		text.text = a_sText;
		text.color = a_color;
		if (a_bLarge)
		{
			text.fontSize = text.fontSize * 3 / 2;
		}
		if (a_icon != null)
		{
			GameObject iconObject = new GameObject("Icon");
			iconObject.transform.SetParent(textObject.transform, false);
			iconObject.AddComponent<Image>().sprite = a_icon;
		}

		FloatText floatText = textObject.AddComponent<FloatText>();
		floatText.m_eType = a_eType;
		floatText.m_fDelay = a_fDelay;
		floatText.ShowGraphics(a_fDelay <= 0.0f);
		return floatText;
	}

	private void ShowGraphics(bool a_bShow)
	{
		foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
		{
			graphic.enabled = a_bShow;
		}
	}

	private void Update()
	{
		if (m_fDelay > 0.0f)
		{
			m_fDelay -= Time.deltaTime;
			ShowGraphics(m_fDelay <= 0.0f);
			return;
		}

		m_fAge += Time.deltaTime;
		transform.localPosition += Vector3.up * (m_fRiseSpeed * Time.deltaTime);
		if (m_fAge >= m_fLifeTime)
		{
			Destroy(gameObject);
		}
	}
}
