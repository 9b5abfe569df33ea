/*
 * Static helpers for the battle turn system that read the shared TurnManager instance. They test
 * spawn-point occupancy, place a companion under a named spawn point and finish its battle setup
 * in a coroutine, adjust sprite colors and Spriter rendering, and fill caller-supplied character
 * lists. Each list getter allocates a list when given null and clears it before filling, so
 * callers can reuse one buffer across calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurnManagerHelpers
{
	/// <summary>
	/// Only the first child of each spawn point is checked. That child counts as occupying the
	/// point only if it carries a Character that is alive, so an empty point or a dead character
	/// leaves the point free. The parent transform must be non-null. Cover points are looked up by
	/// name under the BattleGround and skipped if absent.
	/// </summary>
	public	static	bool			        CheckSpawnPointOccupied(Transform a_parentSpawnPoint, string a_spawnPoint)
	{
        bool bSomeoneOccupiesCurrentSpawnPoint = false;

        if (a_parentSpawnPoint.childCount > 0)
        {
            Transform trAlreadySpawned = a_parentSpawnPoint.GetChild(0);
            if (trAlreadySpawned != null && trAlreadySpawned.gameObject != null)
            {
                Character alreadySpawnedCharacter = trAlreadySpawned.gameObject.GetComponent<Character>();

                if (alreadySpawnedCharacter != null)
                    bSomeoneOccupiesCurrentSpawnPoint = alreadySpawnedCharacter.IsAlive();
            }
        }

        if(TurnManager.sm_SpawnPointCoverList.ContainsKey(a_spawnPoint))
        {
            List<string> spawnPointCoverList = TurnManager.sm_SpawnPointCoverList[a_spawnPoint];
            // The loop condition stops scanning as soon as one point is found occupied, including
            // when the parent point already was. The result is therefore true if any checked point
            // holds a living character.
            for( int index = 0; index <  spawnPointCoverList.Count && !bSomeoneOccupiesCurrentSpawnPoint; ++index)
            {
                Transform spawnPoint = GameObjectTools.FindChild(TurnManager.sm_Instance.BattleGround, spawnPointCoverList[index]);
                if (spawnPoint == null)
                    continue;

                bool currentSpawnPointOccupied = false;
                if (spawnPoint.childCount > 0)
                {
                    Transform trAlreadySpawned = spawnPoint.GetChild(0);
                    if (trAlreadySpawned != null && trAlreadySpawned.gameObject != null)
                    {
                        Character alreadySpawnedCharacter = trAlreadySpawned.gameObject.GetComponent<Character>();

                        if (alreadySpawnedCharacter != null)
                            currentSpawnPointOccupied = alreadySpawnedCharacter.IsAlive();
                    }
                }

                bSomeoneOccupiesCurrentSpawnPoint |= currentSpawnPointOccupied;
            }
        }
        return bSomeoneOccupiesCurrentSpawnPoint;
	}

    public static void SpawnCompanion(GameObject a_companionPrefab, PersistManager.Companion a_companionData, string a_spawnID, string a_startingAnim)
    {
        Transform spawnParent = GameObjectTools.FindChild(TurnManager.sm_Instance.BattleGround, a_spawnID);
        if (spawnParent == null)
        {
            Platform.Logging.Logger.LogError("TurnManager", string.Format("Failed to find spawn point {0}.", a_spawnID));
            return;
        }

        // Make sure everything attached to the spawnPoint is removed first
        spawnParent.DetachChildren();

        // Always have the companion prefab as a child of the parent spawnPoint GameObject
        GameObject companionGO = CompanionCharacter.SpawnInstance(a_companionData, true, true, true, false, true, false);
        // With false, the companion keeps its local transform values relative to the spawn point,
        // so it sits at the point rather than keeping its spawn-time world position.
        companionGO.transform.SetParent(spawnParent, false);

        // Give control to the Turn Manager to do all other things
        CompanionCharacter companionIns = companionGO.GetComponent<CompanionCharacter>();
        // The final setup runs in a coroutine started through Runnable. If the spawned object has
        // no CompanionCharacter component, the coroutine does nothing.
        Runnable.Run(SpawnCompanionCR(companionIns, a_companionData, a_startingAnim), "SpawnCompanionCR");
    }

    private static IEnumerator SpawnCompanionCR(CompanionCharacter a_companion, PersistManager.Companion a_companionData, string a_startingAnim)
    {
        if (a_companion != null)
        {
            a_companion.m_bSpawned = true;
            a_companion.m_sSpawnedAnim = a_startingAnim;
            a_companion.m_bShouldShowTurnCounter = true;

            // Do this here so that the turn counters don't show up on the opening screen
            a_companion.EnableTurnCounters(true);
            a_companion.ShowIndicators(true);

            // As we only did this in TurnManager when they spawn, we need to initialize it manually here
            a_companionData.SetActiveSlot(0);
            a_companionData.SetBattleSlot(a_companionData.ActiveSlot);

            // Alert the TurnManager that the Companion has just spawned into battle for now
            TurnManager.sm_Instance.CompanionSpawned(a_companion);
            yield return null;
        }
    }

    public static void ResetCharacterAnimations()
    {
        // Reset Enemy and Friend Animations
        List<Character> refCharList = new List<Character>();
        // Only the hero and companions are gathered here. Each of them must have a ComboBehavior,
        // because the result is used without a null check. The exit animation plays before the
        // reset coroutine starts.
        GetFriendsAndHeroAsCharacterList(ref refCharList);
        foreach (Character iter in refCharList)
        {
            ComboBehavior friendCombo = iter.gameObject.GetComponent<ComboBehavior>();
            friendCombo.PlayExitAnim();
            Runnable.Run(friendCombo.ResetComboAnim(), "ResetComboAnim");
        }
    }

    public static void SetSpriteColor(GameObject a_pObject, Color a_Color)
    {
        SpriteRenderer[] allSpriteRenderers = a_pObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer iter in allSpriteRenderers)
        {
            // Reading material gives each renderer its own material instance. The full color,
            // alpha included, therefore applies per object without changing the shared asset.
            iter.material.color = a_Color;
        }

        UnityEngine.UI.Image[] allImageComponents = a_pObject.GetComponentsInChildren<UnityEngine.UI.Image>();
        foreach (UnityEngine.UI.Image iter in allImageComponents)
        {
            // UI images keep their RGB and take only the alpha. With a_Color (1, 0, 0, 0.5), an
            // image colored (0.2, 0.3, 0.4, 1) becomes (0.2, 0.3, 0.4, 0.5), while sprites become
            // half-transparent red.
            Color curColor = iter.color;
            curColor.a = a_Color.a;

            iter.color = curColor;
        }
    }

    /// <summary>
    /// Returns true as soon as any action is a TransformBoard or a type derived from it. An ability
    /// with no actions returns false.
    /// </summary>
    public static bool IsTranformAbility(Ability a_ability)
    {
        foreach (AbilityAction iter in a_ability.m_Actions)
        {
            if (iter is TransformBoard)
                return true;
        }

        return false;
    }

    public static void EnableSpriterInBattleGroundForGameObject(GameObject a_go, bool a_enable)
    {
        // Only the first SpriterRenderer found in the hierarchy is toggled. The SpriterEntity is
        // searched from that renderer's object, so nothing changes when no renderer exists.
        Spriter.SpriterRenderer spriterRender = a_go.GetComponentInChildren<Spriter.SpriterRenderer>();
        if (spriterRender != null)
        {
            spriterRender.enabled = a_enable;

            Spriter.SpriterEntity spriterEntity = spriterRender.gameObject.GetComponentInChildren<Spriter.SpriterEntity>();
            if (spriterEntity != null)
            {
                spriterEntity.enabled = a_enable;
            }
        }
    }

    public static void GetEnemiesAsCharacterList(ref List<Character> a_refCharList)
    {
        if(a_refCharList == null)
        {
            a_refCharList = new List<Character>();
        }
        a_refCharList.Clear();

        for (int index = 0; index < TurnManager.sm_Instance.EnemiesList.Count; ++index)
        {
            a_refCharList.Add(TurnManager.sm_Instance.EnemiesList[index]);
        }
    }

    public static void GetFriendsAndHeroAsCharacterList(ref List<Character> a_refCharList)
    {
        if (a_refCharList == null)
        {
            a_refCharList = new List<Character>();
        }
        a_refCharList.Clear();

        a_refCharList.Add(TurnManager.sm_Instance.HeroCharacterScript);
        for (int index = 0; index < TurnManager.sm_Instance.CompanionsList.Count; ++index)
        {
            a_refCharList.Add(TurnManager.sm_Instance.CompanionsList[index]);
        }
    }

    /// <summary>
    /// A null character yields an empty list. Otherwise IsEnemy picks the side: an enemy gets the
    /// enemy list, and any other character gets the hero and companions.
    /// </summary>
    public static void GetAlliesAsList(Character a_pCharacter, ref List<Character> a_refAllies)
    {
        if (a_refAllies == null)
        {
            a_refAllies = new List<Character>();
        }
        a_refAllies.Clear();

        if (a_pCharacter == null)
            return;

        if (a_pCharacter.IsEnemy())
        {
            TurnManagerHelpers.GetEnemiesAsCharacterList(ref a_refAllies);
        }
        else
        {
            TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref a_refAllies);
        }
    }

    /// <summary>
    /// Mirror of GetAlliesAsList: an enemy receives the hero and companions, and any other
    /// character receives the enemy list. A null character yields an empty list.
    /// </summary>
    public static void GetEnemiesToCharacterAsList(Character a_pCharacter, ref List<Character> a_refEnemies)
    {
        if (a_refEnemies == null)
        {
            a_refEnemies = new List<Character>();
        }
        a_refEnemies.Clear();

        if (a_pCharacter == null)
            return;

        if (a_pCharacter.IsEnemy())
        {
            TurnManagerHelpers.GetFriendsAndHeroAsCharacterList(ref a_refEnemies);
        }
        else
        {
            TurnManagerHelpers.GetEnemiesAsCharacterList(ref a_refEnemies);
        }
    }

    /// <summary>
    /// The order differs from GetFriendsAndHeroAsCharacterList: enemies come first, then
    /// companions, with the hero last. Two enemies and one companion give [E0, E1, C0, Hero].
    /// </summary>
    public static void          GetAllCharactersAsList(ref List<Character> a_refCharList)
    {
        if (a_refCharList == null)
        {
            a_refCharList = new List<Character>();
        }
        a_refCharList.Clear();

        int index = 0;

        for (index = 0; index < TurnManager.sm_Instance.EnemiesList.Count; ++index)
        {
            a_refCharList.Add(TurnManager.sm_Instance.EnemiesList[index]);
        }

        for (index = 0; index < TurnManager.sm_Instance.CompanionsList.Count; ++index)
        {
            a_refCharList.Add(TurnManager.sm_Instance.CompanionsList[index]);
        }

        a_refCharList.Add(TurnManager.sm_Instance.HeroCharacterScript);
    }
}
