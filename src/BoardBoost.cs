using UnityEngine;

/// <summary>
/// This is a board boost. This is a class that can modify a board behaviour.
/// </summary>
public class BoardBoost : MonoBehaviour
{
    /// <summary>
    /// The kind of tile this boost replaces.
    /// </summary>
    [SerializeField]
    [Tooltip("What kind of tile does this boost replace.")]
    private TileAlignment m_TileAlignment;

    /// <summary>
    /// The ability to use when triggered.
    /// </summary>
    [SerializeField]
    [Tooltip("The ability to use when this boost is triggered.")]
    private Ability m_BoostAbility;

    /// <summary>
    /// Returns the tile alignment of this board boost.
    /// </summary>
    /// <value>The alignment.</value>
    public TileAlignment TileAlignment
    {
        get
        {
            return m_TileAlignment;
        }
    }
   

    /// <summary>
    /// Returns the board boost ability. The ability we use when building this boost.
    /// </summary>
    /// <value>The ability we use when this boost is triggered.</value>
    public Ability BoostAbility
    {
        get
        {
            return m_BoostAbility;
        }
    }

    /// <summary>
    /// Returns the icon of the boost ability.
    /// </summary>
    /// <value>The sprite icon.</value>
    public Sprite Icon
    {
        get
        {
            //Check that the boost ability is not null and that the icon is not null.
            if (m_BoostAbility != null && m_BoostAbility.m_SpriteIcon != null)
            {
                //Return the sprite icon associated with this ability.
                return m_BoostAbility.m_SpriteIcon;
            }

            //Return null, meaning we did not set this icon.
            return null;
        }
    }

    /// <summary>
    /// This will force the caching of all objects.
    /// </summary>
    public void CacheObjects()
    {
        if (m_BoostAbility != null)
            m_BoostAbility.CacheObjects();
    }
}
