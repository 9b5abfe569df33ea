/*
 * Bundles a loot window's description and reward list with a ledger reason, a transaction
 * reference and a generating id, all set by the one constructor.
 */
using Accounting;
using System.Collections.Generic;

public struct LootWindowInfo
{
    public string Description;

    public List<LootReward> LootRewards;

    public Ledger.Reason m_ledgerReason;

    public string m_transRefNum;

    public int m_generatingTID;

    public LootWindowInfo(string a_desc, List<LootReward> a_rewards, Ledger.Reason a_ledgerReason, string a_transRefNum, int a_generatingTID)
    {
        Description = a_desc;
        LootRewards = a_rewards;
        m_ledgerReason = a_ledgerReason;
        m_transRefNum = a_transRefNum;
        m_generatingTID = a_generatingTID;
    }
}
