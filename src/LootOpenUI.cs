/*
 * Counts loot rewards as they are opened and shows the continue button once all are opened. Show
 * counts every reward, treats known rewards as already opened, and hooks click and open callbacks
 * onto each LootContainer. An opened container hides its container view, reveals its card through
 * the parent LootWindowUI by list index, and counts as opened. A click reporting an error also
 * counts. OnOkButton hides the button and invokes the callback given to Show.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LootOpenUI : MonoBehaviour
{
    public delegate void OnHideWindow();

    [SerializeField]
    private Button m_continueButton;

    private OnHideWindow m_onOpenWindowHidden;

    private int m_numberOfContainers;

    private int m_numberOfContainersOpened;

    private bool m_seenCrewFullError;

    private LootWindowUI m_parentWindow;

    private List<LootReward> m_lootRewards;

    private LootContainer m_clickedContainer;

    public void Show(List<LootReward> a_rewards, OnHideWindow a_hiddenCallback, float a_cardScale, LootWindowUI a_parent)
    {
        m_parentWindow = a_parent;
        m_lootRewards = a_rewards;
        // Counters are reset so Show can be called again for a new list.
        m_numberOfContainers = 0;
        m_numberOfContainersOpened = 0;
        EnableOkButton(a_enable: false);
        m_onOpenWindowHidden = a_hiddenCallback;
        // For [container, known, container] the total is 3 and the opened count starts at 1, so
        // the button appears after both containers open. A reward of any other type counts toward
        // the total, but nothing here counts it as opened.
        foreach (LootReward a_reward in a_rewards)
        {
            if (a_reward is LootContainer)
            {
                LootContainer lootContainer = a_reward as LootContainer;
                lootContainer.m_clickCallback = OnLootClickedCB;
                lootContainer.m_OpenCallback = OnLootOpenedCB;
            }
            else if (a_reward is KnownLootReward)
            {
                m_numberOfContainersOpened++;
            }
            m_numberOfContainers++;
        }
        // An empty list gives 0 == 0, so the button shows at once.
        CheckDone();
    }

    /// <summary>
    /// The index counts every reward, not just containers, so it matches the card position in the
    /// full list passed to RevealCardForIndex. It returns -1 if the container is not in the list.
    /// </summary>
    private int GetIndexForLootContainer(LootContainer a_lootContainer)
    {
        int index = 0;
        foreach (LootReward lootReward in m_lootRewards)
        {
            if (lootReward is LootContainer)
            {
                LootContainer lootContainer = lootReward as LootContainer;
                if (lootContainer == a_lootContainer)
                {
                    return index;
                }
            }
            index++;
        }
        return -1;
    }

    private void OnLootOpenedCB(LootContainer a_lootContainer, bool a_error)
    {
        // The RevealHelper is looked up on the container's grandparent transform.
        RevealHelper component = a_lootContainer.transform.parent.parent.GetComponent<RevealHelper>();
        if (component != null)
        {
            component.ShowContainer(false);
        }
        m_clickedContainer = a_lootContainer;
        StartLootReveal();
        // The flag is passed into each AutoHatchIfEgg call and replaced by the negation of its
        // result, carrying state from one container to the next.
        m_seenCrewFullError = !a_lootContainer.AutoHatchIfEgg(m_seenCrewFullError);
    }

    private void OnLootClickedCB(LootContainer a_lootContainer, bool a_error)
    {
        // Clicks without an error count nothing here; the opened callback does the counting.
        if (a_error)
        {
            m_numberOfContainersOpened++;
            CheckDone();
        }
    }

    private void StartLootReveal()
    {
        if (!(m_clickedContainer == null))
        {
            RevealHelper component = m_clickedContainer.transform.parent.parent.GetComponent<RevealHelper>();
            if (component != null)
            {
                component.ShowCard();
            }
            int indexForLootContainer = GetIndexForLootContainer(m_clickedContainer);
            m_parentWindow.RevealCardForIndex(indexForLootContainer);
            m_numberOfContainersOpened++;
            CheckDone();
        }
    }

    private void CheckDone()
    {
        if (m_numberOfContainers == m_numberOfContainersOpened)
        {
            EnableOkButton(a_enable: true);
        }
    }

    public void Hide()
    {
        // The callback is called without a null check, so Show must receive a non-null one.
        m_onOpenWindowHidden();
    }

    public void OnOkButton()
    {
        EnableOkButton(a_enable: false);
        Hide();
    }

    /// <summary>
    /// Toggles the button's visibility, while LockContinueButton toggles only whether it can be
    /// clicked.
    /// </summary>
    private void EnableOkButton(bool a_enable)
    {
        m_continueButton.gameObject.SetActive(a_enable);
    }

    public void LockContinueButton(bool a_lock)
    {
        m_continueButton.interactable = !a_lock;
    }
}
