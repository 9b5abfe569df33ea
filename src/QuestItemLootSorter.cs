/*
 * Orders loot results by resolving each one's prefab and reusing QuestItemBehaviorSorter, so lower
 * group comes first, then lower rarity.
 */
using System.Collections;
using System.Collections.Generic;

public class QuestItemLootSorter : IComparer<AddQuestItemResult>
{
    public int Compare(AddQuestItemResult x, AddQuestItemResult y)
    {
        QuestItemBehavior xPrefab = x.GetPrefabFromTID().GetComponent<QuestItemBehavior>();
        QuestItemBehavior yPrefab = y.GetPrefabFromTID().GetComponent<QuestItemBehavior>();
        QuestItemBehaviorSorter sorter = new QuestItemBehaviorSorter();
        return sorter.Compare(xPrefab, yPrefab);
    }
}
