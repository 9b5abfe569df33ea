/*
 * Holds inspector-assigned references to a loot slot's description text, amount text and icon
 * image, and exposes them as read-write properties so other code can fill them.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootContainerSlotUI : MonoBehaviour
{
    [SerializeField]
    private Text m_descriptionText;

    [SerializeField]
    private Text m_amountText;

    [SerializeField]
    private Image m_iconImage;

    /// <summary>
    /// The setters swap which component is referenced; they do not change the component's contents.
    /// </summary>
    public Text Description
    {
        get
        {
            return m_descriptionText;
        }
        set
        {
            m_descriptionText = value;
        }
    }

    public Text Amount
    {
        get
        {
            return m_amountText;
        }
        set
        {
            m_amountText = value;
        }
    }

    public Image Icon
    {
        get
        {
            return m_iconImage;
        }
        set
        {
            m_iconImage = value;
        }
    }
}
