using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The display of one character attribute, with the icon that stands for it.
/// </summary>
public class AttributeDisplayPrefab : MonoBehaviour
{
	[SerializeField]
	private Image m_icon;

	public Texture GetIconTexture()
	{
		return m_icon != null && m_icon.sprite != null ? m_icon.sprite.texture : null;
	}
}
