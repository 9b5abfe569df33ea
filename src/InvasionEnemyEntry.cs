/*
 * Displays one invasion enemy's portrait, health and shield, defeat state and, when a user killed
 * it, that user's portrait. Init stores the mob data, invasion TID and alternate flag, then builds
 * the status bar from a cached prefab. It then finds the icon by walking the invasion's encounter
 * map to the first wave's enemy at the mob's unique id, and finally calls Refresh. Refresh can be
 * called again with newer data, keeps the stored data when given null, and does nothing until some
 * mob data has been set. Health and shield are read as 0–1 fractions.
 */
using UnityEngine;
using UnityEngine.UI;
using CatsData;
using CommonCore;
using CommonCore.Bundle;
using Platform.Logging;
using EncounterMap;
using Locale.Client;
using Platform.Utility;
using Logger = Platform.Logging.Logger;

public class InvasionEnemyEntry : MonoBehaviour
{
  const string SUBSYSTEM = "InvasionEnemyEntry";

  #region Serialized
  [SerializeField, Tooltip("Icon set to the enemy portrait/head")]
  private Image m_enemyIcon;
  [SerializeField, Tooltip("Parent to turn on/off based on whether the enemy is defeated")]
  private RectTransform m_enemyDefeatedParent;
  
  [Header("Health/Shield Info"), Tooltip("Text field to display the health percent of the enemy"), SerializeField]
  private Text m_healthText;
  [Tooltip("Text field to display the shield percent of the enemy"), SerializeField]
  private Text m_shieldText;
  [TemplateIDField(typeof(StatusBarUI), "Status Prefab", "Stats prefab for showing the health and shield values"), SerializeField]
  private int m_statusPrefabTID;
  [Tooltip("Parent to place the Stats prefab"), SerializeField]
  private RectTransform m_statusPrefabParent;
  [Tooltip("Parent to turn on/off based on whether the enemy is defeated"), SerializeField]
  private RectTransform m_statusParent;

  [Header("User Info"), SerializeField, Tooltip("Image to set to the user who defeated this enemy")]
  private Image m_userDefeatImage;
  [SerializeField, Tooltip("Parent to turn on/off based on whether the enemy is defeated")]
  private RectTransform m_userDefeatedParent;

  [Header("Alternate Info"), SerializeField, Tooltip("Background image to change the color of for alternate versions")]
  private Image m_alternateBackground;
  [SerializeField, Tooltip("Color to use on the background when the alternate is selected")] 
  private Color m_alternateColor;
  #endregion

  #region Private Variables
  /// <summary>
  /// Last data given to Init or Refresh; while it is null, Refresh returns without touching the UI.
  /// </summary>
  private InvasionMobBattleData m_mobData;
  private int m_invasionTID;
  private bool m_alternate;
  
  /// <summary>
  /// Stays null when the prefab TID is null or any loading, instantiating or component lookup step
  /// fails, so Refresh then skips the fill bars.
  /// </summary>
  private StatusBarUI m_statusBar;
  #endregion

  public InvasionMobBattleData MobBattleData { get { return m_mobData; } }

  /// <summary>
  /// The order is needed: the status bar must exist before Refresh sets its fills, and SetEnemyIcon
  /// reads m_mobData.m_uniqueId, so the data is stored first.
  /// </summary>
  public void Init(InvasionMobBattleData a_mobData, int a_invasionTID, bool a_alternate)
  {
    m_mobData = a_mobData;
    m_invasionTID = a_invasionTID; 
    m_alternate = a_alternate;

    CreateStatusBar();
    SetEnemyIcon();

    Refresh();
  }

  public void Refresh(InvasionMobBattleData a_mobData = null)
  {
    if (a_mobData != null)
    {
      m_mobData = a_mobData;
    }

    if (m_mobData == null)
    {
      return;
    }

    RefreshDefeatUser();

    if (m_statusBar != null)
    {
      if (m_statusBar.m_HealthFill != null)
      {
        // fillAmount takes a 0–1 value, so the stored health fraction is used as is, while the
        // text below scales it by 100.
        m_statusBar.m_HealthFill.fillAmount = m_mobData.m_health;
      }

      if (m_statusBar.m_ShieldFill != null)
      {
        m_statusBar.m_ShieldFill.fillAmount = m_mobData.m_shield;
      }
    }

    if (m_healthText != null)
    {
      // For example, a health of 0.456 becomes 45.6, which the "F0" format rounds to "46%".
      m_healthText.text = (m_mobData.m_health * 100.0f).ToString("F0") + "%";
    }

    if (m_shieldText != null)
    {
      m_shieldText.text = (m_mobData.m_shield * 100.0f).ToString("F0") + "%";
    }

    // The defeat overlay depends only on health reaching zero or below, not on whether a killer
    // handle is recorded.
    UIUtils.SetActive(m_enemyDefeatedParent, m_mobData.m_health <= 0.0f);

    // Only alternate entries are recoloured; for the rest the background keeps the colour it
    // already has.
    if (m_alternate && m_alternateBackground != null)
    {
      m_alternateBackground.color = m_alternateColor;
    }
  }

  private void RefreshDefeatUser()
  {
    // A non-empty killer handle swaps the status area for the killer's portrait area, and the
    // portrait is filled in later through OnUserLoaded. Each Refresh that sees a handle issues a
    // new LoadUser call.
    bool was_defeated_by_user = !string.IsNullOrEmpty(m_mobData.m_killedByHandleId);
    UIUtils.SetActive(m_statusParent, !was_defeated_by_user);
    UIUtils.SetActive(m_userDefeatedParent, was_defeated_by_user);

    if (was_defeated_by_user)
    {
      //get user info and update image
      FriendManager.Instance.LoadUser("", m_mobData.m_killedByHandleId, OnUserLoaded);
    }
  }

  private void OnUserLoaded(KIWrapUser a_user)
  {
    FriendManager.Instance.RefreshPortrait(a_user, m_userDefeatImage);
  }

  private void CreateStatusBar()
  {
    if ( tid.IsNull(m_statusPrefabTID) )
    {
      return;
    }

    // Each failed step below returns quietly and leaves m_statusBar null, which Refresh tolerates.
    GameObject statusAsset = AssetCacher.Instance().CacheAsset(m_statusPrefabTID, 1, AssetCacher.FlushMethod.Remove);
    if ( statusAsset == null )
    {
      return;
    }

    GameObject statusObj = Instantiate(statusAsset) as GameObject;
    if ( statusObj == null )
    {
      return;
    }

    m_statusBar = statusObj.GetComponent<StatusBarUI>();
    if ( m_statusBar == null )
    {
      return;
    }

    RectTransform rt = m_statusBar.transform as RectTransform;
    // Passing false for worldPositionStays makes the bar take the parent's local space; centred
    // anchors and a zero local position then put it at the parent's centre.
    rt.SetParent(m_statusPrefabParent, false);
    rt.anchorMin = new Vector2(0.5f, 0.5f);
    rt.anchorMax = new Vector2(0.5f, 0.5f);
    rt.localPosition = Vector3.zero;
  }

  private void SetEnemyIcon()
  {
    // The invasion TID is loaded as an encounter map prefab, and the icon is reached through map,
    // objective, encounter, first wave and enemy. A missing map or Map script is logged as an
    // error, while later gaps are logged only as status.
    GameObject map = AssetCacher.Instance().CacheAsset(m_invasionTID, 1, AssetCacher.FlushMethod.Remove);
    if (map == null)
    {
      Logger.LogError(SUBSYSTEM, string.Format("SetEnemyIcon - No encountermap found for TID {0}", m_invasionTID));
      return;
    }

    Map mapScript = map.GetComponent<Map>();
    if (mapScript == null)
    {
      Logger.LogError(SUBSYSTEM, string.Format("SetEnemyIcon - Encountermap found for TID {0} however has no EncounterMap.Map script attached", m_invasionTID));
      return;
    }

    if (mapScript.Objective == null || !(mapScript.Objective is EncounterMap.Objectives.InvasionObjective))
    {
      Logger.LogStatus(SUBSYSTEM, "SetEnemyIcon - Invasion Map does not have a valid Objective - "+mapScript.Objective);
      return;
    }

    EncounterMap.Objectives.InvasionObjective invasionObjective = mapScript.Objective as EncounterMap.Objectives.InvasionObjective;
    GameObject encounterObject = invasionObjective.GetEncounterGameObject();
    if (encounterObject == null)
    {
      Logger.LogStatus(SUBSYSTEM, "SetEnemyIcon - InvasionObjective does not have a valid Encounter - "+invasionObjective);
      return;
    }

    Encounter encounter = encounterObject.GetComponent<Encounter>();
    if (encounter == null)
    {
      Logger.LogStatus(SUBSYSTEM, "SetEnemyIcon - Encounter Object does not have an Encounter behavior - "+encounterObject);
      return;
    }

    // CountOrZero also covers null wave and enemy arrays, so the indexing below only runs when
    // both hold at least one entry.
    if (encounter.m_Waves.CountOrZero() <= 0 || encounter.m_Waves[0].m_Enemies.CountOrZero() <= 0)
    {
      Logger.LogStatus(SUBSYSTEM, "SetEnemyIcon - Encounter does not have valid waves/enemies - "+encounter);
      return;
    }

    Character character = null;
    // The unique id is matched as an index into the first wave: an id of 2 picks the third enemy.
    // An id outside the array leaves character null and logs below.
    for (int i = 0; i < encounter.m_Waves[0].m_Enemies.Length; ++i)
    {
      if (m_mobData.m_uniqueId == i)
      {
        character = encounter.m_Waves[0].m_Enemies[i].GetMob();
        break;
      }
    }

    if (character == null)
    {
      Logger.LogStatus(SUBSYSTEM, "SetEnemyIcon - Unable to get the Character data for MobData - "+m_mobData.m_uniqueId+" invasion - "+m_invasionTID);
      return;
    }

    if (m_enemyIcon != null)
    {
      m_enemyIcon.sprite = character.m_Icon;
    }
  }
}
