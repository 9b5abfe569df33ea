using UnityEngine;

/// <summary>
/// The template ID of a prefab, the number the AssetFactory loads it by. It reads as that number.
/// </summary>
public class TemplateID : MonoBehaviour
{
	[SerializeField]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	private tid m_TemplateID = new tid();

	public int TID
	{
		get { return m_TemplateID.TID; }
	}

	public string GetTIDWithPrefix()
	{
		return m_TemplateID.GetTIDWithPrefix();
	}

	public override string ToString()
	{
		return m_TemplateID.ToString();
	}

	public static implicit operator int(TemplateID a_templateID)
	{
		return a_templateID == null ? tid.NULL : a_templateID.TID;
	}
}
