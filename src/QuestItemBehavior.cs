/*
 * Component describing a quest item: sprite, localized name and description, rarity, group and
 * sell amount, all set in the inspector and read-only from code. The Sprite getter falls back to
 * the SpriteRenderer on the same object when no sprite was assigned, and caches what it finds.
 */
using UnityEngine;

public class QuestItemBehavior : MonoBehaviour 
{
    [SerializeField]
    private Sprite      m_sprite = null;
    [SerializeField]
    private LocalizationText      m_displayName = null;
    [SerializeField]
    private LocalizationText      m_description = null;
    [SerializeField]
    [Tooltip("Rarity of item. Higher value is more rare.")]
    private int m_rarity = 0;

    [SerializeField]
    [Tooltip("Item group. Items in the same group are shown together.")]
    private int m_group = 0;

    [SerializeField]
    private int m_sellAmount = 0;

    /// <summary>
    /// When the object has no SpriteRenderer, or the renderer has no sprite, m_sprite stays null
    /// and the lookup repeats on every read.
    /// </summary>
    public Sprite Sprite        { get { if (m_sprite == null) { GetSpriteFromRenderer(); } return m_sprite; } }
    public LocalizationText DisplayName   { get { return m_displayName; } }
    public LocalizationText Description   { get { return m_description; } }
    public int Rarity           { get { return m_rarity; } }
    public int Group            { get { return m_group; } }
    public int SellAmount       { get { return m_sellAmount; } }

	/// <summary>
	/// Gets the sprite from renderer.
	/// </summary>
	private void GetSpriteFromRenderer()
	{
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer != null && m_sprite == null)
		{
			m_sprite = renderer.sprite;
		}
	}
}
