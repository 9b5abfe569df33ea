using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A spot where loot is revealed: the container sits under its container anchor until it opens,
/// then the card that shows the loot appears under its card anchor.
/// </summary>
public class RevealHelper : MonoBehaviour
{
	[SerializeField] private GameObject m_containerAnchor;
	[SerializeField] private Transform m_cardAnchor;
	[SerializeField] private Text m_descriptionText;

	public Transform ContainerAnchor
	{
		get { return m_containerAnchor.transform; }
	}

	public string Description
	{
		set { m_descriptionText.text = value; }
	}

	public void ShowContainer(bool a_show)
	{
		m_containerAnchor.SetActive(a_show);
	}

	public void ShowCard()
	{
		m_cardAnchor.gameObject.SetActive(true);
	}

	public void ParentRevealedCard(GameObject a_card)
	{
		a_card.transform.SetParent(m_cardAnchor, false);
	}

	public void StartRevealAnimation()
	{
		GameObjectTools.PlayTrigger(gameObject, "reveal");
	}

	/// <summary>Takes away the card shown, ready for the next container.</summary>
	public void Clear()
	{
		for (int i = m_cardAnchor.childCount - 1; i >= 0; --i)
		{
			Destroy(m_cardAnchor.GetChild(i).gameObject);
		}
		m_cardAnchor.gameObject.SetActive(false);
		m_containerAnchor.SetActive(true);
		Description = string.Empty;
	}
}
