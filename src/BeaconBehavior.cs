/*
 * Component holding two inspector-set localized texts, a name and a description, exposed read-only
 * through properties.
 */
using UnityEngine;

public class BeaconBehavior : MonoBehaviour 
{
    [SerializeField]
    private LocalizationText    m_name          = null;
    [SerializeField]
    private LocalizationText    m_description   = null;

    public LocalizationText Name                 { get { return m_name; } }
    public LocalizationText Description          { get { return m_description; } }
}
