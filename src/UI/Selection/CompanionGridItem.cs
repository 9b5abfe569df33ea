/*
 * Shows one companion as a card on a selection grid and orders it against other cards. There are
 * two ways in. One SetEntry overload stores the companion's saved data and a description built
 * from it, then reloads. The other stores a fixed description and keeps the saved data only as
 * pending, so the card shows description text alone. ReloadDataCR does a light fill: icon, level,
 * favourite and last-used banners. LoadCharacterData, or its frame-spread twin
 * LoadCharacterDataGradualCR, does the heavy fill: ability icons, type banner, evolution, liked
 * snack, body art and level attributes, then text and the queued view state.
 */
using Platform.Logging;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Selection
{
	public class CompanionGridItem : CharacterGridItem
	{
		/// <summary>
		/// The prefab is instantiated only the first time the last-used banner is shown, by
		/// InitLastUsedBanner. m_lastUsedObject then holds that single instance for later show and
		/// hide calls.
		/// </summary>
		[SerializeField] protected GameObject m_lastUsedPrefab;
		protected GameObject m_lastUsedObject;

		/// <summary>
		/// The runnable name is this prefix plus the prefab ID. For example, prefab ID "X" gives
		/// "CompanionGridItem::CacheAssetX".
		/// </summary>
		private const string CACHE_RUNNABLE_ID = "CompanionGridItem::CacheAsset";
		/// <summary>
		/// Holds the runnable name only while LoadCharacterDataGradualCR waits on the async cache.
		/// It is null at all other times.
		/// </summary>
		private string m_CacheCRName = null;


		/// <summary>
		/// Set to the inverse of the show-active-slot flag by SetEntry. When true,
		/// ReloadFromPersist keeps the last-used banner hidden whatever the companion's ActiveSlot
		/// is.
		/// </summary>
		public bool ActiveSlotDisabled { get; set; }


		protected override void OnDestroy()
		{
			base.OnDestroy();

			// A non-empty name means the card is being destroyed mid-way through the async cache
			// wait. Stopping the runnable keeps it from running on after the card is gone.
			if(!string.IsNullOrEmpty(m_CacheCRName))
			{
				Runnable.Stop( m_CacheCRName );
			}
		}


		public CompanionCharacter GetCompanionCharacter()
		{
			return CharacterInstance as CompanionCharacter;
		}


		public PersistManager.Companion GetCompanionPersistData()
		{
			// Prefers the committed saved data and falls back to the pending data stored by the
			// description overload of SetEntry. A preliminary card therefore still answers with
			// its companion.
			PersistManager.Companion companionData = m_userDataPersisted as PersistManager.Companion;
			if(companionData == null)
			{
				companionData = m_userDataPersistedPending as PersistManager.Companion;
			}
			return companionData;
		}

		
		public static CompanionGridItem Create(PersistManager.Companion a_data, CompanionGridItem a_gridEntryPrefab, bool a_showActiveSlot)
		{
			// Fills a fresh copy of the prefab through the saved-data overload of SetEntry, which
			// also reloads the card and sets its rarity border.
			GameObject gridEntry = Instantiate(a_gridEntryPrefab.gameObject) as GameObject;
			CompanionGridItem gridItem = SetEntry(gridEntry, a_data, a_showActiveSlot);
			gridItem.ActiveSlotDisabled = !a_showActiveSlot;
			if(gridItem == null && gridEntry != null)
			{
				DestroyImmediate(gridEntry);
			}
			return gridItem;
		}


		public static CompanionGridItem CreatePreliminary(PersistManager.Companion a_data, 
														CharacterHelper.FixedDescription a_descr, 
														CompanionGridItem a_gridEntryPrefab)
		{
			// Uses the description overload. The saved data is held as pending, so the card shows
			// description text until full data is committed.
			GameObject gridEntry = Instantiate(a_gridEntryPrefab.gameObject) as GameObject;
			CompanionGridItem gridItem = SetEntry(gridEntry, a_descr, a_data);
			if(gridItem == null && gridEntry != null)
			{
				DestroyImmediate(gridEntry);
			}
			return gridItem;
		}


		#region Data loading functions
		protected override IEnumerator ReloadDataCR()
		{
			// Waits one frame before choosing a source. Saved data wins, and the yield break skips
			// the description path whenever a saved companion exists.
			yield return null;

			if(m_userDataPersisted != null && m_userDataPersisted is PersistManager.Companion )
			{
				ReloadFromPersist();
				yield break;
			}

			if(m_fixedDescription != null)
			{
				ReloadFromDescription();
			}
		}

		/// <summary>
		/// Reload the data from user persist data.
		/// </summary>
		private void ReloadFromPersist()
		{
			// Each failed lookup below logs and returns early, leaving the card partly filled and
			// with no icon or banners set.
			PersistManager.Companion companion = m_userDataPersisted as PersistManager.Companion;

			//Load avatar
			GameObject prefab = AssetCacher.Instance().CacheAsset( companion.m_sPrefabID, 1, AssetCacher.FlushMethod.Remove );
			if(prefab == null)
			{
				Logger.LogError("CompanionGridItem", "Companion " + companion.m_sPrefabID + " template not found");	//could also be from vWorld config file that is messed up.
				return;
			}
			m_userDataInstance = prefab;

			CompanionCharacter companionChar = m_userDataInstance.GetComponent<CompanionCharacter>();
			if(companionChar == null)
			{
				Logger.LogError("CompanionGridItem", "Attempting to create a companion from resource ID " + companion.m_sPrefabID + ", but its not a companion" );	//could also be from vWorld config file that is messed up.
				return;
			}
			companionChar.LoadBattleUIItemsOnStart = false;

			//Load level tables, followed by level data
			LevelTable.Level curLevel = null;
			LevelTable.Level nextLevel = null;

			// Fills the current and next level from the saved data and the prefab's component.
			// Only the current level is used here.
			CompanionCharacter.GetLevelData(companion, companionChar, ref curLevel, ref nextLevel);

			if(curLevel == null)
			{
				Logger.LogError("CompanionGridItem", "companion has no level table " + companionChar.gameObject.name);
				return;
			}

			//hack: create companion directly, and it's not provided a level, so set it to level 1.  We dont want 
			// it immediately forcing us to a higher level.
			if(companion.CurrentLevel == 0)
			{
				companion.SetXP(companion.CurrentXP, curLevel.LevelVal );
			}

			//Get the apperance for hte companion (can be overidden here)
			Character.Appearance app = companionChar.GetAppearance(companion.m_eRarity, companion.CurrentEvolution, curLevel.LevelVal, companion.m_nApperanceID);

			//set the persist apperance id for certain, so we can retrieve the right apperance from shop
			//(note, apperance is really cosmetic, so will probably be removed soon)
			if(app != null && companion.m_nApperanceID == 0)
			{
				companion.m_nApperanceID = app.m_nApperanceID;
			}

			Sprite companionIcon = null;
		
			//load the companion default icon
			companionIcon = companionChar.m_Icon;


			//if still not loaded, send a log error
			if(companionIcon == null)
			{
				// Only logs. SetIcon below is still called, with a null sprite.
				Logger.LogError("CompanionGridEntry", "Companion with prefab id " + companion.m_sPrefabID + " is missing an appearance icon and a default icon");
			}
	
			//set the level text
			if(curLevel != null)
			{
				SetLevel(curLevel.LevelVal);
			}

			//ensure it is set
			SetIcon(companionIcon);


			ShowFavoriteBanner(companion.m_isFavorited);

			// The banner shows only when the active slot is not disabled and ActiveSlot is
			// anything other than -1.
			ShowLastUsedBanner(ActiveSlotDisabled == false && companion.ActiveSlot != -1);


			//name the object whatever the prefab has assigned it.
			name += prefab.name;
		}
		
		private void ReloadFromDescription()
		{
			//do nothing for companions for now
		}
		#endregion Data loading functions

		#region Gridentry Creation

		/// <summary>
		/// Create and load a grid entry for completed/loaded companions
		/// </summary>
		public static CompanionGridItem SetEntry(GameObject a_entry, PersistManager.Companion a_data, bool a_showActiveSlot)
		{
			// A null entry yields null, which lets Create and CreatePreliminary decide whether to
			// destroy the instance.
			if(a_entry == null)
			{
				return null;
			}

			//load up the entry
			CompanionGridItem gridEntry = a_entry.GetComponent<CompanionGridItem>();
			gridEntry.ActiveSlotDisabled = !a_showActiveSlot;

			gridEntry.m_userDataPersisted = a_data;
			gridEntry.m_button = a_entry.GetComponentInChildren<Button>();

			// With no data the card keeps only its button and flags. No description is built and
			// no reload happens.
			if(a_data == null)
			{
				return gridEntry;
			}

			// Builds a description from the saved data so that text and sorting fallbacks also
			// work on full cards.
			gridEntry.m_fixedDescription = new CharacterHelper.FixedDescription(a_data);
			gridEntry.ShowLastUsedBanner( a_showActiveSlot && a_data.ActiveSlot != -1);
			gridEntry.ReloadData();
			gridEntry.UpdateCardRarityBorder();
			return gridEntry;
		}

		/// <summary>
		/// Create a grid entry with the given character description and persist data. No persist data may result in undefined behavior
		/// </summary>
		public static CompanionGridItem SetEntry(GameObject a_entry, CharacterHelper.FixedDescription a_descr, PersistManager.Companion a_data)
		{
			if(a_entry == null)
			{
				return null;
			}

			//load up the entry
			CompanionGridItem gridEntry = a_entry.GetComponent<CompanionGridItem>();
			gridEntry.m_fixedDescription = a_descr;
			gridEntry.m_button = a_entry.GetComponentInChildren<Button>();
			// A preliminary card never shows the last-used banner, because its saved data is only
			// pending.
			gridEntry.ShowLastUsedBanner(false);
			// Stored as pending rather than committed, so ReloadDataCR and LoadCharacterData treat
			// this card as description-only. UpdateText is then called directly to fill its
			// labels.
			gridEntry.m_userDataPersistedPending = a_data;
			gridEntry.ReloadData();
			gridEntry.UpdateText();
			gridEntry.UpdateCardRarityBorder();
			return gridEntry;
		}

		#endregion

		#region Updating state of Gridentry

		protected override void UpdateText()
		{
			// Rarity comes from the saved data, else the description. Name and type come from the
			// live instance, then the cached prefab component, then the description. A label is
			// written only when both the label and its text exist, so a missing source leaves the
			// earlier text in place.
			string rarityText = null;
			string classText = null;
			string typeText = null;

			//Get class and rarity text
			PersistManager.Companion comp = m_userDataPersisted as PersistManager.Companion;
			if(comp != null)
			{
				LocalizationText txt;
				txt = new LocalizationText("RarityTier", comp.m_eRarity.ToString());
				rarityText = txt.Text;
			}
			else if(m_fixedDescription != null)
			{
				LocalizationText txt;
				txt = new LocalizationText("RarityTier", m_fixedDescription.m_rarity.ToString());
				rarityText = txt.Text;
			}

			CompanionCharacter character = CharacterInstance as CompanionCharacter;
			if(character == null)
			{
				character = m_cachedChar as CompanionCharacter;
			}

			if(character != null)
			{
				classText = character.m_sDisplayName.Text;
				LocalizationText txt;

				txt = new LocalizationText("CharacterTypes", character.m_eType.ToString());
				typeText = txt.Text;

			}
			else if(m_fixedDescription != null)
			{
				classText = m_fixedDescription.m_name;
				LocalizationText txt;

				txt = new LocalizationText("CharacterTypes", m_fixedDescription.m_type.ToString());
				typeText = txt.Text;
			}


			if(RarityText != null && rarityText != null)
			{
				RarityText.text = rarityText;
			}

			if(m_layoutDisplay.NameText != null && classText != null)
			{
				m_layoutDisplay.NameText.text = classText;
			}

			if(m_layoutDisplay.BannerText != null && typeText != null)
			{
				m_layoutDisplay.BannerText.text = typeText;
			}
		}

		public override void LoadCharacterData()
		{
			//Preliminary load finished
			if(m_userDataPersisted == null)
			{
				//If hero doesnt have persist data, then try to load with just description
				if(m_fixedDescription != null)
				{
					LoadPreliminaryCharacterData();
				}
				return;
			}

			PersistManager.Companion companion = m_userDataPersisted as PersistManager.Companion;

			//Actually instantiate the baddie in the background
			GameObject prefab = AssetCacher.Instance().CacheAsset( companion.m_sPrefabID, 1, AssetCacher.FlushMethod.Remove );
			// If the prefab is missing, all of the filling is skipped and m_loaded stays false,
			// but the text and view state below are still applied.
			if(prefab != null)
			{
				m_userDataInstance = prefab;
				CompanionCharacter companionChar = prefab.GetComponent<CompanionCharacter>();
				m_cachedChar = companionChar;

				//Load level tables, followed by level data
				LevelTable lt = companionChar.GetLevelTable();
				LevelTable.Level curLevel = null;
				LevelTable.Level nextLevel = null;

				// Looks up the current and next level from the XP, rarity and evolution.
				lt.GetLevel(ref curLevel, ref nextLevel, companion.CurrentXP, companion.m_eRarity, companion.CurrentEvolution, DifficultyLevel.INVALID);

				// i advances for every action option, not just matched ones, so the image index
				// equals the option's position. For example, options BASIC, other, FURY fill
				// images 0 and 2 and leave image 1 as it was.
				int i=0;
				foreach(ActionOption option in companionChar.m_ActionOptions)
				{
					//find ability slots for this companion
					switch(option.m_eAbilitySlot)
					{
					case AbilitySlot.BASIC:
					case AbilitySlot.FURY:
					case AbilitySlot.ACTIVE:
						// set ability slot
						if(i < m_layoutDisplay.AbilityImages.Count &&
						   m_layoutDisplay.AbilityImages[i] != null)
						{
							m_layoutDisplay.AbilityImages[i].sprite = Ability.GetAbilityIconSprite(option);
							// The popup at the same index as the image gets the option, the
							// current level and the companion's abilities.
							SetAbilityPopup(m_layoutDisplay.SlotPopups[i].gameObject, curLevel, option, companion.m_Abilities, companionChar);
						}

						break;
					}

					i++;
				}


				CharacterStatDisplayData displayData = GetDisplayData();
				if(displayData != null)
				{
					// Banner and type icon come from the per-type entry for the companion's type,
					// and the evolution sprite from its rarity and evolution.
					CharacterStatDisplayData.CharacterTypeDisplayData typeDisplayData = displayData.GetData(companionChar.m_eType);

					m_layoutDisplay.BannerImage.sprite = typeDisplayData.m_classTypeBkgBanner;

					//get evolution's image
					m_layoutDisplay.EvolutionImage.sprite = displayData.GetEvolutionSprite(companion.m_eRarity, companion.CurrentEvolution);					

					m_layoutDisplay.TypeIconImage.sprite = typeDisplayData.m_classTypeIcon;

				}

				//Load liked snack
				SnackPreferenceData snackData = GetSnackData();
				// Runs before the liked category is read, so the food icon reflects whatever this
				// call selects for the companion.
				snackData.SelectSnackCategoryPreference(companion);
				m_layoutDisplay.FoodIconImage.sprite = snackData.GetCategoryIcon(companion.m_likedSnackCategory);

				//set card sprites
				SetCardSprite( m_currentViewState == ViewState.Stats, false );

				//set the button sprite
				if(m_currentDetailState == DetailState.UNLOCKED)
				{
					// Only in the unlocked detail state: a favourited companion shows the locked
					// sprite, any other the unlocked sprite.
					m_layoutDisplay.LockedButtonImage.sprite = companion.m_isFavorited == false ? m_layoutDisplay.UnlockedButtonSprite : m_layoutDisplay.LockedButtonSprite;
				}

				//also we may need to update Name
				RenameButton();

				//Load body sprites
				if(companionChar.BodyIconGridItemSprite != null)
				{
					// The grid-specific body sprite is preferred, with the default icon as
					// fallback.
					m_layoutDisplay.BodyIconImage.sprite = companionChar.BodyIconGridItemSprite;
				}
				else
				{
					m_layoutDisplay.BodyIconImage.sprite = companionChar.m_Icon;
				}

				//Update level, attributes, xp
				LoadLevelAndAttributes(companion.CurrentXP, companion.CurrentEvolution, true, lt, curLevel, nextLevel);
				m_loaded = true;
			}

			UpdateText();
			// Applied last so that the queued view state acts on a card whose sprites and text are
			// already set.
			SetViewState(m_queuedViewState);
		}


		public IEnumerator LoadCharacterDataGradualCR()
		{
			//Preliminary load finished
			if(m_userDataPersisted == null)
			{
				//If hero doesnt have persist data, then try to load with just description
				if(m_fixedDescription != null)
				{
					LoadPreliminaryCharacterData();
				}
				yield break;
			}

			// Performs the same steps as LoadCharacterData but yields a frame between them,
			// including one frame per action option, to spread the cost across frames.
			PersistManager.Companion companion = m_userDataPersisted as PersistManager.Companion;

			//Actually instantiate the baddie in the background
			m_CacheCRName = CACHE_RUNNABLE_ID + companion.m_sPrefabID;
			yield return Runnable.Run(AssetCacher.Instance().CacheAssetAsync( companion.m_sPrefabID, 1 ), 
				m_CacheCRName);

			// Stops and clears the name once the wait ends, so OnDestroy has nothing left to stop.
			// The synchronous CacheAsset below then fetches the prefab.
			Runnable.Stop( m_CacheCRName );
			m_CacheCRName = null;


			GameObject prefab = AssetCacher.Instance().CacheAsset( companion.m_sPrefabID, 1, AssetCacher.FlushMethod.Remove );
			if(prefab != null)
			{
				m_userDataInstance = prefab;
				CompanionCharacter companionChar = prefab.GetComponent<CompanionCharacter>();
				m_cachedChar = companionChar;

				//Load level tables, followed by level data
				LevelTable lt = companionChar.GetLevelTable();
				LevelTable.Level curLevel = null;
				LevelTable.Level nextLevel = null;
		
				yield return null;
				lt.GetLevel(ref curLevel, ref nextLevel, companion.CurrentXP, companion.m_eRarity, companion.CurrentEvolution, DifficultyLevel.INVALID);

				int i=0;
				foreach(ActionOption option in companionChar.m_ActionOptions)
				{
					//find ability slots for this companion
					switch(option.m_eAbilitySlot)
					{
					case AbilitySlot.BASIC:
					case AbilitySlot.FURY:
					case AbilitySlot.ACTIVE:
						// set ability slot
						if(i < m_layoutDisplay.AbilityImages.Count &&
						   m_layoutDisplay.AbilityImages[i] != null)
						{
							m_layoutDisplay.AbilityImages[i].sprite = Ability.GetAbilityIconSprite(option);
							SetAbilityPopup(m_layoutDisplay.SlotPopups[i].gameObject, curLevel, option, companion.m_Abilities, companionChar);
						}
						break;
					}
					i++;
					// Yields after every option, matched or not. A companion with five options
					// therefore spends at least five frames in this loop.
					yield return null;
				}


				CharacterStatDisplayData displayData = GetDisplayData();
				if(displayData != null)
				{
					CharacterStatDisplayData.CharacterTypeDisplayData typeDisplayData = displayData.GetData(companionChar.m_eType);

					m_layoutDisplay.BannerImage.sprite = typeDisplayData.m_classTypeBkgBanner;

					//get evolution's image
					m_layoutDisplay.EvolutionImage.sprite = displayData.GetEvolutionSprite(companion.m_eRarity, companion.CurrentEvolution);					

					m_layoutDisplay.TypeIconImage.sprite = typeDisplayData.m_classTypeIcon;
					yield return null;

				}

				//Load liked snack
				SnackPreferenceData snackData = GetSnackData();
				snackData.SelectSnackCategoryPreference(companion);
				m_layoutDisplay.FoodIconImage.sprite = snackData.GetCategoryIcon(companion.m_likedSnackCategory);

				//set card sprites
				SetCardSprite( m_currentViewState == ViewState.Stats, false );

				//set the button sprite
				if(m_currentDetailState == DetailState.UNLOCKED)
				{
					m_layoutDisplay.LockedButtonImage.sprite = companion.m_isFavorited == false ? m_layoutDisplay.UnlockedButtonSprite : m_layoutDisplay.LockedButtonSprite;
				}

				//also we may need to update Name
				RenameButton();

				//Load body sprites
				if(companionChar.BodyIconGridItemSprite != null)
				{
					m_layoutDisplay.BodyIconImage.sprite = companionChar.BodyIconGridItemSprite;
					yield return null;
				}
				else
				{
					m_layoutDisplay.BodyIconImage.sprite = companionChar.m_Icon;
					yield return null;
				}

				//Update level, attributes, xp
				LoadLevelAndAttributes(companion.CurrentXP, companion.CurrentEvolution, true, lt, curLevel, nextLevel);
				yield return null;
				m_loaded = true;
			}

			UpdateText();
			yield return null;
			SetViewState(m_queuedViewState);
		}

		/// <summary>
		/// Load data for characters with a fixed description (does not load ability icons, level info, and stats)
		/// </summary>
		private void LoadPreliminaryCharacterData()
		{
			//we dont need to load anything big. just update the text
			UpdateText();
		}
		
		public override Character CloneCharacterInstance(bool a_setActive, bool a_withArt)
		{
			//clone from persist data
			CompanionCharacter newChar = null;
			// The full clone spawns from the committed or pending saved data. Otherwise the cached
			// prefab is copied, and with neither the method returns null.
			object objPersist = m_userDataPersisted;
			if(objPersist == null)
			{
				objPersist = m_userDataPersistedPending;
			}

			//True full clone
			if(objPersist != null)
			{
				newChar = CompanionCharacter.SpawnInstance(objPersist as PersistManager.Companion, false, true, true, true, false, a_withArt).GetComponent<CompanionCharacter>();
			}
			//partial clone
			else if(m_userDataInstance != null)
			{
				newChar = (Instantiate(m_userDataInstance) as GameObject).GetComponent<CompanionCharacter>();
			}
			//no clone
			else
			{
				return null;
			}

			CompanionCharacter companionCharacter = newChar.GetComponent<CompanionCharacter>();
			if(companionCharacter == null)
			{
				// Throws rather than returning a half-set clone when the spawned object has no
				// companion component.
				throw new System.Exception("CompanionCharacter component is missing.");
			}

			// Makes the clone inert for display: it hides indicators, disables physics, animator,
			// combo behaviour and the character component, and parents the clone under this card.
			companionCharacter.ShowIndicators(false);
			
			companionCharacter.gameObject.SetActive(a_setActive);

			//turn off any physics, animator and combo behavior
			companionCharacter.SetPhysicsColliderEnabled(false);
			companionCharacter.SetAnimatorEnabled(false);
			
			//Re-parent baddie to correct location
			companionCharacter.transform.SetParent(this.transform);

			newChar.gameObject.GetComponent<ComboBehavior>().enabled = false;
			newChar.enabled = false;
			return companionCharacter;
		}
		#endregion

		#region Last Used Banner
		public void ShowLastUsedBanner(bool a_show)
		{
			//init
			if(m_lastUsedObject == null)
			{
				if(a_show)
				{
					InitLastUsedBanner();
				}
			}

			if(m_lastUsedObject != null)
			{
				m_lastUsedObject.SetActive(a_show);
			}
		}
		#endregion


		#region Comparison operators
		public override RarityTier GetRarityTier()
		{
			// Falls back from saved data to the description. With neither, it returns COMMON and
			// also clears m_usePlacard as a side effect.
			PersistManager.Companion companionData = m_userDataPersisted as PersistManager.Companion;
			if(companionData != null)
			{
				return companionData.m_eRarity;
			}
			if(m_fixedDescription != null)
			{
				return m_fixedDescription.m_rarity;
			}
			m_usePlacard = false;
			return RarityTier.COMMON;
		}

		public override int CompareTo(BaseSelectionGridItem other)
		{
			// Dispatches on the runtime type to the typed overloads. Other item types go to the
			// base comparison.
			if(other is HeroGridItem)
			{
				return CompareTo(other as HeroGridItem);
			}
			if(other is EggGridItem)
			{
				return CompareTo(other as EggGridItem);
			}
			if(other is CompanionGridItem)
			{
				return CompareTo(other as CompanionGridItem);
			}
			if(other is SnackGridItem)
			{
				return CompareTo(other as SnackGridItem);
			}
			return base.CompareTo(other);
		}

		public override int CompareTo(HeroGridItem other)
		{
			// Companions sort after heroes and eggs, and before snacks.
			return 1;
		}

		public override int CompareTo(EggGridItem other)
		{
			return 1;
		}
		public override int CompareTo(SnackGridItem other)
		{
			return -1;
		}

		public override int CompareTo(CompanionGridItem other)
		{
			// Compares saved data when both cards have it, else descriptions when both have one,
			// else returns -1. Because the saved-data overload of SetEntry also builds a
			// description, a full card and a preliminary card still meet in the description
			// branch.
			PersistManager.Companion companionData = m_userDataPersisted as PersistManager.Companion;
			PersistManager.Companion otherCompanionData = other.m_userDataPersisted as PersistManager.Companion;

			if(companionData != null && otherCompanionData != null)
			{
				return companionData.CompareTo(otherCompanionData);
			}
			if(m_fixedDescription != null && other.m_fixedDescription != null)
			{
				return m_fixedDescription.CompareTo(other.m_fixedDescription);
			}
			return -1;
		}
		#endregion

		private void InitLastUsedBanner()
		{
			//init banner
			if(m_lastUsedObject == null)
			{
				// Parenting with worldPositionStays false keeps the prefab's local layout. Making
				// the banner the first sibling draws it behind the card's other UI children.
				m_lastUsedObject = (Instantiate(m_lastUsedPrefab) as GameObject);
				m_lastUsedObject.transform.SetParent(this.transform, false);
				m_lastUsedObject.transform.SetAsFirstSibling();
			}

		}
		public override void DisableUIForLootReveal()
		{

			// Turns off input and sound on the card button and on this object, including
			// GridEntrySounds, while leaving the visuals as they are.
			ButtonSoundsBehavior selectBtn = null;
			if(m_layoutDisplay.CardButtonObject != null)
			{
				Button b = m_layoutDisplay.CardButtonObject.GetComponent<Button>();
				if(b != null)
				{
					b.enabled = false;
				}
				selectBtn = m_layoutDisplay.CardButtonObject.GetComponent<ButtonSoundsBehavior>();
				if(selectBtn != null)
				{
					selectBtn.enabled = false;
				}
			}

			ButtonSoundsBehavior[] btnSounds = GetComponents<ButtonSoundsBehavior>();
			if(btnSounds != null && btnSounds.Length > 0)
			{
				foreach(ButtonSoundsBehavior btnSound in btnSounds)
				{
					btnSound.enabled = false;
				}
			}

			GridEntrySounds gridSound = GetComponent<GridEntrySounds>();
			if(gridSound != null)
			{
				gridSound.enabled = false;
			}
		}

	}
}
