/*
 * Builds the backpack window that lists the loot and boosts collected in the current encounter
 * map. ShowUI clears the slot grid and resolves each collected ID to a cached asset through
 * LoadObjects. It counts repeats per asset and instantiates one slot per distinct asset, showing
 * its icon, description and count. Board interaction is disabled while the window is shown; HideUI
 * re-enables it and starts the hide animation, and the completion callback of that animation
 * deactivates the object. OnClick toggles between the two based on Visible.
 */
using System;
using System.Collections.Generic;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;

public class BackpackUI : BaseWindow
{
    [SerializeField]
    private GameObject m_lootContainerSlotPrefab;
    [SerializeField]
    private GameObject m_containerGrid;
    [SerializeField]
    private SpecificSoundGroup m_onLootCollect;
    [SerializeField]
    private SpecificSoundGroup m_onLootInBag;

    [SerializeField]
    private Text m_noItemsText;

    /// <summary>
    /// Adds one count per ID whose cached asset resolves to a GameObject, and skips IDs with no
    /// asset. IDs that resolve to the same GameObject share one key, so IDs [a, a, b] give {A: 2,
    /// B: 1}.
    /// </summary>
    private static void LoadObjects(ref Dictionary<GameObject, int> a_Objects, List<string> a_TIDs)
    {
        foreach (var tid in a_TIDs)
        {
            var obj = AssetCacher.Instance().CacheAsset(tid, 1, AssetCacher.FlushMethod.Remove);
            if (obj == null)
            {
                continue;
            }

            var refCount = 0;
            if (!a_Objects.TryGetValue(obj, out refCount))
            {
                a_Objects[obj] = 1;
            }
            else
            {
                a_Objects[obj] = refCount + 1;
            }
        }
    }

    /// <summary>
    /// Shows the UI and gathers together information about the loot container that is using this UI.
    /// </summary>
    public void ShowUI()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        TurnManager.sm_Instance.DisableInteraction(false);
        PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
        if (playerData.m_pEncounterMap == null)
        {
            throw new Exception("No active encounter map found!");
        }

        // DestroyImmediate is needed here because a deferred Destroy would leave childCount
        // unchanged within this frame, and the loop would never end.
        while (m_containerGrid.transform.childCount > 0)
        {
            GameObject.DestroyImmediate(m_containerGrid.transform.GetChild(0).gameObject);
        }

        // Loot and boosts go into one dictionary, so the no-items text shows only when both lists
        // yield nothing.
        Dictionary<GameObject, int> items = new Dictionary<GameObject, int>();
        LoadObjects(ref items, playerData.m_pEncounterMap.m_lootCollected);
        LoadObjects(ref items, playerData.m_pEncounterMap.m_boostsCollected);
        m_noItemsText.enabled = items.Count == 0;

        foreach (KeyValuePair<GameObject, int> currentItem in items)
        {
            GameObject obj = GameObject.Instantiate(m_lootContainerSlotPrefab) as GameObject;
            LootContainerSlotUI slot = obj.GetComponent<LootContainerSlotUI>();

            if (slot == null)
            {
                throw new Exception("LootContainerSlotUI missing component.");
            }

            // An item is shown as loot if it has a LootContainer and otherwise as a boost. An item
            // with neither component aborts the refresh with an exception, so the slots after it
            // are never built.
            LootContainer lootContainer = currentItem.Key.GetComponent<LootContainer>();
            if (lootContainer != null)
            {
                slot.Icon.sprite = lootContainer.GetUIIcon();
                slot.Description.text = lootContainer.GetDescription().m_text.Text;
                slot.Amount.text = " x" + currentItem.Value.ToString();
            }
            else
            {
                BoardBoost boardBoost = currentItem.Key.GetComponent<BoardBoost>();
                if (boardBoost == null)
                {
                    throw new Exception("Missing LootContainer & BoardBoost components.");
                }

                slot.Icon.sprite = boardBoost.Icon;
                slot.Description.text = boardBoost.BoostAbility.m_sName.Text;
                slot.Amount.text = " x" + currentItem.Value.ToString();
            }

            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the grid.
            obj.transform.SetParent(m_containerGrid.transform, false);
        }

        ForceScrollRectsToTop();

        AnimateShow(false);
    }

    public void HideUI()
    {
        TurnManager.sm_Instance.EnableInteraction();
        AnimateHide(false);
    }

    /// <summary>
    /// Called by the animator after our Hide animation has completed
    /// </summary>
    public override void OnHideComplete()
    {
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (!Visible)
        {
            ShowUI();
        }
        else
        {
            HideUI();
        }
    }

    public void LootCollected()
    {
        m_onLootCollect.Play();
    }

    public void LootInBag()
    {
        m_onLootInBag.Play();
    }
}
