/*
 * Serializable data describing pools of candidate mission arcs, with a chance value for each pool
 * and for each arc in it. An item pairs an arc asset with a chance, a bag groups items under a
 * chance of its own, and MissionGrabBagAsset wraps a bag so it can be stored as a separate asset.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Platform.MissionSystem;
using GameAsset;
using Platform.Serialization;
using Platform.Logging;
using Platform.Common;
using Platform;
using UnityEngine;

#region MissionGrabBagItem
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class MissionGrabBagItem
{
    [SerializeField] private MissionArcAsset m_missionArc;                              // Mission to add to bonus mission pool
    /// <summary>
    /// Starts at 100 unless serialized data overrides it, as does the bag-level chance.
    /// </summary>
    [SerializeField] private int m_chance = 100;                                        // Chande to add mission

    public MissionArcAsset MissionArcAsset { get { return m_missionArc; } }
    public int Chance { get { return m_chance; } }
}
#endregion

#region MissionGrabBag
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class MissionGrabBag
{
    /// <summary>
    /// Initialized to an empty list, so Missions is never null for a newly created bag.
    /// </summary>
    [SerializeField] private List<MissionGrabBagItem> m_missionArcs = new List<MissionGrabBagItem>();       // List of missions in bag
    [SerializeField] private int m_chance = 100;                                        // Chance to add missions to daily bonus mission

    public List<MissionGrabBagItem> Missions { get { return m_missionArcs; } }
    public int Chance { get { return m_chance; } }
}

/// <summary>
/// Wraps MissionGrabBag in SerializedAsset so a bag can be referenced on its own, as
/// MissionGrabBagList does.
/// </summary>
[Serializable]
public class MissionGrabBagAsset : SerializedAsset<MissionGrabBag>
{
    public MissionGrabBagAsset() { }
}
#endregion
