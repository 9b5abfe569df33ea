/*
 * Turns an egg prefab into a saved companion record for the current player. The static HatchEgg
 * loads an egg prefab by resource ID and calls the instance HatchEgg. That method picks a weighted
 * random Prefab entry, takes one egg from the player (logging a warning if none is found) and
 * builds the companion from the egg's rarity and character type, the entry's evolution, an
 * optional name and the character's abilities. It then adds the companion and saves. Each entry
 * caches its CompanionCharacter on first access, and hatching clears those caches afterward.
 */
using Platform.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompanionEgg : MonoBehaviour {
    [Serializable]
    public class Prefab {
        [SerializeField] [TemplateIDField(typeof(GameObject), "Companion Prefab", "base Prefab.")] public int m_iCompanionPrefab;
        /// <summary>
        /// Relative weight of this entry against the sum over m_Prefabs; an entry with a chance of
        /// 0 is never picked.
        /// </summary>
        public int m_nChance = 5;
        public int m_nEvolution;
        private CompanionCharacter m_pCompanionCharacter;

        public CompanionCharacter companionCharacter {
            get {
                // Loads the companion prefab on first access and keeps it until Clear; if loading
                // fails the field stays null and the load is retried next time.
                if (m_pCompanionCharacter == null) {
                    GameObject GO = AssetCacher.Instance().CacheAsset(m_iCompanionPrefab, 1, AssetCacher.FlushMethod.Remove);
                    if (GO != null) {
                        m_pCompanionCharacter = GO.GetComponent<CompanionCharacter>();
                    }
                }
                return m_pCompanionCharacter;
            }
        }

        public void Clear() {
            m_pCompanionCharacter = null;
        }
    }

    [SerializeField] private string m_stackingID = string.Empty;
    public LocalizationText m_DisplayName = new LocalizationText("Egg", "DisplayName");
    public LocalizationText m_DisplayDesc = new LocalizationText("Egg", "DisplayDesc");

    public RarityTier m_eRarity;
    public EggApperance m_pApperance;
    public Sprite m_Icon;
    public List<Prefab> m_Prefabs = new List<Prefab>();
    [TemplateIDField(typeof(GameObject), "Name List", "Name List Prefab.")]
    [SerializeField] public int m_iNameList;
    [Tooltip("Chance to pick a rare ability, a value between 0.0 and 1.0")]
    public float m_fRareAbilityThreshold;
    public CharacterType m_characterType;

    public string StackingID {
        get { return m_stackingID; }
    }

    /// <summary>
    /// Weighted pick: for chances 5, 0, 15 the total is 20 and Range returns 0..19; a draw of 7
    /// becomes 2 after the first entry, skips the zero entry, and becomes -13 at the third, which
    /// is returned.
    /// </summary>
    public Prefab PickRandomPrefab(int a_nSeed = 0) {
        int total = 0;
        foreach (Prefab p in m_Prefabs) {
            total += p.m_nChance;
        }
        // Covers an empty list as well as all-zero chances.
        if (total == 0) {
            Logger.LogError("CompanionEgg", "No valid companions found to hatch!");
            return null;
        }

        // A nonzero seed reseeds Unity's shared generator so the same seed gives the same pick;
        // zero keeps the current generator state.
        if (a_nSeed != 0) {
            UnityEngine.Random.seed = a_nSeed;
        }

        int random = UnityEngine.Random.Range(0, total);
        foreach (Prefab p in m_Prefabs) {
            if (p.m_nChance <= 0) {
                continue;
            }

            random -= p.m_nChance;
            if (random < 0) {
                return p;
            }
        }
        throw new System.Exception("Failed to pick in range.");
    }

    public PersistManager.Companion HatchEgg(int a_nSeed = 0) {
        PersistManager.PlayerData player = PersistManager.Instance().GetPlayerData();
        if (player == null) {
            Logger.LogError("CompanionEgg", "PlayerData is null.");
            return null;
        }

        TemplateID templateID = this.gameObject.GetComponent<TemplateID>();
        if (templateID == null) {
            Logger.LogError("CompanionEgg", "TemplateID component is missing from egg prefab.");
            return null;
        }

        Prefab chosen = PickRandomPrefab(a_nSeed);
        // Reading companionCharacter here triggers the lazy prefab load.
        if (chosen == null || chosen.m_iCompanionPrefab == 0 || chosen.companionCharacter == null) {
            Logger.LogError("CompanionEgg", "Prefab is missing TemplateID component.");
            return null;
        }

        // The egg is identified by a "TID:"-prefixed template ID, the same prefix used for the
        // companion's ID.
        string ownerID = "TID:" + templateID.ToString();
        if (!player.RemoveEgg(EconomyEventTransactionType.Delete, EconomyEventReason.OpenContainer, ownerID, 1)) {
            Logger.LogWarning("CompanionEgg", string.Format("Egg {0} not found, hatching anyway.", ownerID));
        }

        PersistManager.Companion companion = new PersistManager.Companion("TID:" + chosen.m_iCompanionPrefab.ToString());
        companion.m_eRarity = m_eRarity;
        companion.SetEvolution(chosen.m_nEvolution);
        companion.m_eCharacterType = m_characterType;

        // A name list ID of 0 means no name list, so the display name is left unset.
        if (m_iNameList != 0) {
            GameObject listObj = AssetCacher.Instance().CacheAsset((int)m_iNameList,
                                                                   1,
                                                                   AssetCacher.FlushMethod.Remove);
            if (listObj != null) {
                NameList nameList = listObj.GetComponent<NameList>();
                if (nameList != null) {
                    companion.m_sDisplayName = nameList.PickRandomName().SectionKey;
                }

            } else {
                Logger.LogError("CompanionEgg", "name list specified however Game Object was not found");
            }

        }

        // Relies on the character cached at the check above; this must run before the Clear loop
        // drops it.
        companion.m_Abilities = chosen.companionCharacter.PickAbilities(m_fRareAbilityThreshold);
        player.AddCompanion(EconomyEventTransactionType.Loot, new EconomyEventReason(templateID.ToString()), companion);

        // Saves only after the egg is removed and the companion is added, so both changes are
        // stored together.
        PersistManager.Instance().SavePlayerData(false);

        // Ensure we don't hold on to any of our possible hatch results in memory.
        for (int i = 0; i < m_Prefabs.Count; ++i) {
            m_Prefabs[i].Clear();
        }

        return companion;
    }

    public static CompanionEgg GetEgg(GameObject a_pPrefab) {
        if (a_pPrefab == null) {
            return null;
        }

        return a_pPrefab.GetComponent<CompanionEgg>();
    }

    /// <summary>
    /// Entry point by resource ID; logs and returns null if the prefab or its CompanionEgg
    /// component is missing.
    /// </summary>
    public static PersistManager.Companion HatchEgg(string a_sResourceID, int a_nSeed) {
        GameObject go = AssetCacher.Instance().CacheAsset(a_sResourceID, 1, AssetCacher.FlushMethod.Remove);
        if (go == null) {
            Logger.LogError("CompanionEgg", "Failed to load egg prefab: " + a_sResourceID);
            return null;
        }

        CompanionEgg egg = GetEgg(go);
        if (egg == null) {
            Logger.LogError("CompanionEgg", "Egg prefab is missing CompanionEgg component.");
            return null;
        }

        return egg.HatchEgg(a_nSeed);
    }

    private void Start() {
        if (m_pApperance != null) {
            GameObject DisplayObj = Instantiate( m_pApperance.gameObject ) as GameObject;
            // Passing false keeps the appearance's local position, rotation and scale relative to
            // the egg.
            DisplayObj.transform.SetParent( transform, false );
        }
    }
}
