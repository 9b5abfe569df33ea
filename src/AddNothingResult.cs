/*
 * Defines an empty result that gives the player nothing.
 */
using UnityEngine;
using Platform.Logging;
using static SpaceCatsAnalytics;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AddNothingResult : Result
{
    public Sprite GetIcon()
    {
        return null;
    }

    public int GetQuantity()
    {
        return 0;
    }

    public string GetDesc()
    {
        return "NothingDesc";
    }

    public string GetName()
    {
        return "NothingName";
    }

    /// <summary>
    /// Always succeeds without touching player data, the wallet or reward data.
    /// </summary>
    public override bool RunResult(EventParticipant a_participant)
    {

        return true;
    }
}
