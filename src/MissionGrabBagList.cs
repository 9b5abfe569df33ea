/*
 * Serializable lists that gather grab bag assets together with possible mission results, each
 * result naming a loot table object, a rare flag and a chance that defaults to 100.
 * MissionGrabBagListAsset wraps the whole list as a single asset.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Platform.MissionSystem;
using GameAsset;
using Platform.Serialization;
using Platform.Logging;
using Platform.Common;
using UnityEngine;

/// <summary>
/// One possible outcome; the loot table is held as a GameObject reference rather than as data
/// stored in this item.
/// </summary>
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class MissionResultItem
{
    [SerializeField] private GameObject m_LootTable;
    [SerializeField] private bool m_IsRare;
    [SerializeField] private int m_Chance = 100;
    public GameObject lootTable { get { return m_LootTable; } }
    public bool isRare { get { return m_IsRare; } }
    public int chance { get { return m_Chance; } }
};

[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class MissionGrabBagList
{
    
    /// <summary>
    /// Bags are held as MissionGrabBagAsset wrappers rather than embedded, so each bag stays its
    /// own asset; both lists start empty, never null.
    /// </summary>
    [SerializeField] private List<MissionGrabBagAsset> m_MissionGrabBags = new List<MissionGrabBagAsset>();
    [SerializeField] private List<MissionResultItem> m_MissionResults = new List<MissionResultItem>();
    
    public List<MissionGrabBagAsset> missionGrabBags { get { return m_MissionGrabBags; } }
    public List<MissionResultItem> missionResults { get { return m_MissionResults; } }
};

/// <summary>
/// Asset wrapper for the whole list, matching MissionGrabBagAsset for single bags.
/// </summary>
[Serializable]
public class MissionGrabBagListAsset : SerializedAsset<MissionGrabBagList>
{
    public MissionGrabBagListAsset() { }
}
