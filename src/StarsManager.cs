/*
 * Singleton for star currencies and stardust: it maps a character type to that type's star
 * currency in the Wallet and computes stardust from rarity, level and salvage boost using
 * GlobalRules tuning values.
 */
using UnityEngine;

public class StarsManager : Platform.Utility.MonoSingleton<StarsManager>
{
    protected override bool DestroyGameObjectOnQuit { get { return true; } }
    
    public void Start()
    {
        Platform.Logging.Logger.LogStatus(this.GetType().Name, "Start()");
    }

    public CatsCurrency GetCurrencyForType(CharacterType a_type)
    {
        switch (a_type)
        {
            case CharacterType.ATTACKER: return Wallet.Instance().RedStars;
            case CharacterType.DEFENDER: return Wallet.Instance().BlueStars;
            case CharacterType.SUPPORT: return Wallet.Instance().PurpleStars;
            case CharacterType.HEALER: return Wallet.Instance().GreenStars;
            // Unmapped character types return null, so callers must check the result.
            default: return null;
        }
    }
    
    public int GetStardustAmount(PersistManager.Companion a_companion)
    {
        return GetStardustAmount(a_companion.m_eRarity, a_companion.CurrentEvolution, a_companion.CurrentLevel);
    }

    public int GetStardustAmount(RarityTier a_rarity, int a_evolveLevel, int a_level)
    {
        float amount = GlobalRules.Instance().m_RarityToStardustLookupTable[((int)a_rarity)];
        float level = GlobalRules.Instance().m_StardustLevelCoeff * a_level;
        float salvageBoost = GlobalRules.Instance().m_salvageSettings.GetPlayerStardustBoostUpgrade().UpgradeModifier;
        // Example: table 10, rarity coeff 2, level coeff 0.5, level 4 and boost 1.5 give (20 + 2)
        // * 1.5 = 33.
        float total = ((amount * GlobalRules.Instance().m_StardustRarityCoeff) + level) * salvageBoost;
        // The total is rounded up and then clamped to the range from 0 to m_MaxStardustRequired.
        return Mathf.Clamp(Mathf.CeilToInt(total), 0, GlobalRules.Instance().m_MaxStardustRequired);
    }

    public int GetStardustRequired()
    {
        return GlobalRules.Instance().m_MaxStardustRequired;
    }
}
