using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player how many bosts they currently have.
/// </summary>
public class BoostButtonUI : MonoBehaviour 
{
    [SerializeField] 
    private Text m_countText;

    [SerializeField]
    private BoardBoost m_BoostPrefab = null;
    public BoardBoost BoostPrefab
    {
        get
        {
            return m_BoostPrefab;
        }
        set
        {
            m_BoostPrefab = value;
        }
    }

    private int m_count = 0;
    
	public void OnUseBoost()
    {
        // If we don't have any of this boost, do nothing
        if (m_count <= 0)
        {
            return;
        }

        PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
        if (playerData.m_pEncounterMap == null)
        {
            throw new System.Exception("Player is not in active encounter.");
        }

        if ( m_BoostPrefab != null &&
             TurnManager.sm_Instance.OnUseBoost( m_BoostPrefab ) )
        {
            // Takes care of removing it
            if ( !playerData.RemoveBoardBoost( m_BoostPrefab ) )
            {
                throw new System.Exception("Failed to remove board boost from PlayerData");
            }

            UpdateCount( m_count - 1 );
        }
    }

    public void UpdateCount(int a_count)
    {
        m_count = a_count;
        m_countText.text = a_count.ToString();
    }
}
