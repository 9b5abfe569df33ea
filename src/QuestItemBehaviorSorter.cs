using System.Collections;
using System.Collections.Generic;

public class QuestItemBehaviorSorter : IComparer<QuestItemBehavior>
{
    public int Compare (QuestItemBehavior x, QuestItemBehavior y)
    {
        int result = 0;

        // Compare by group first
        result = x.Group.CompareTo(y.Group);

        // If they are the same group, compare by rarity
        if (result == 0)
        {
            result = x.Rarity.CompareTo(y.Rarity);
        }

        return result;
    }
}
