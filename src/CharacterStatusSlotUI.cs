/*
 * Shows one character's portrait and its knocked-out state. SetKOState tints the image with
 * m_koColor, or with the white set in Awake, and shows or hides a KO indicator. The indicator is
 * built from the prefab the first time it must appear and is reused after that. Awake must run
 * before SetKOState(false), or the image is tinted with the default transparent black.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatusSlotUI : MonoBehaviour
{
    public StatusBarUI BarUIInstance { get; set; }
    public GameObject m_barUI;
    
    [SerializeField]
    private Image m_image;
    public Image Image { get { return m_image; } set { m_image = value; } }

    public Character CharacterInstance { get; set; }

    [SerializeField]
    private GameObject m_koIndicatorPrefab = null;
    [SerializeField]
    private Transform m_koSpawnParent = null;
    private GameObject m_koIndicatorInstance = null;
    
    [SerializeField]
    private Color m_koColor;

    private Color m_normalColor;
    
    public void Awake()
    {
        m_normalColor = new Color( 1, 1, 1, 1 );
    }

    public void SetKOState( bool a_isKOed )
    {
        SetKOIndicatorVisibility( a_isKOed );
        if( a_isKOed )
        {
            m_image.color = m_koColor;
        }
        else
        {
            m_image.color = m_normalColor;
        }
    }
    
    /// <summary>
    /// It returns early when there is no prefab, when asked to hide an indicator that was never
    /// built, or when asked to show one that is already active. Otherwise it builds the indicator
    /// at most once and sets it active.
    /// </summary>
    public void SetKOIndicatorVisibility( bool a_visible )
    {
        if( m_koIndicatorPrefab == null )
        return;

        if( m_koIndicatorInstance == null
        &&  !a_visible )
        return;

        if( m_koIndicatorInstance != null
        &&  m_koIndicatorInstance.activeInHierarchy
        &&  a_visible )
        return;

        if( m_koIndicatorInstance == null )
        {
            // The fallback to this slot's own transform is written into the field, so it stays for
            // later calls.
            if( m_koSpawnParent == null )
            m_koSpawnParent = transform;

            m_koIndicatorInstance = Instantiate( m_koIndicatorPrefab ) as GameObject;
            m_koIndicatorInstance.transform.SetParent( m_koSpawnParent, false );
        }

        m_koIndicatorInstance.SetActive( a_visible );
    }
}
