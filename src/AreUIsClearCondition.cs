/*
 * True when the HUD navigation stack holds exactly one entry and no loot window instance exists,
 * inverted by m_NOT.
 */
using System;
using UnityEngine;
using UI;

[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AreUIsClearCondition : PopupCondition
{
    public override void Start(GameObject a_parent)
    {
        base.Start(a_parent);
    }

    public override bool IsSatisfied()
    {
        bool IsSatisfied = HudController.instance.NavigationStack.Count == 1;
        IsSatisfied &= LootWindowUI.Instance == null;

        return m_NOT ^ IsSatisfied;
    }
}
