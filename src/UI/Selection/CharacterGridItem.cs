using System;
using System.Collections;
using System.Collections.Generic;
using UI.InfoPopups.InfoPopupContent;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Selection
{
	/// <summary>
	/// A character's card on a selection grid: the light fill (icon, level, banners) reloads a frame
	/// after ReloadData, the full fill (abilities, type, stats) in LoadCharacterData. The card shows
	/// its portrait or its stats side (ViewState); a state asked for before the full fill is queued.
	/// </summary>
	public abstract class CharacterGridItem : BaseSelectionGridItem
	{
		public enum ViewState
		{
			Portrait,
			Stats,
		}

		public enum DetailState
		{
			LOCKED,
			UNLOCKED,
		}

		/// <summary>
		/// The UI parts of a card.
		/// </summary>
		[Serializable]
		public class LayoutDisplay
		{
			public Text NameText;
			public Text BannerText;
			public Text LevelText;
			public Text RarityText;
			public Image IconImage;
			public Image CardFrameImage;
			public Image XPFillImage;
			public List<Image> AbilityImages = new List<Image>();
			public List<AbilityInfoPopupSetter> SlotPopups = new List<AbilityInfoPopupSetter>();
			public Image BannerImage;
			public Image EvolutionImage;
			public Image TypeIconImage;
			public Image FoodIconImage;
			public Image LockedButtonImage;
			public Image BodyIconImage;
			public Sprite UnlockedButtonSprite;
			public Sprite LockedButtonSprite;
			public GameObject CardButtonObject;
			public GameObject FavoriteBanner;
			public GameObject PortraitSide;
			public GameObject StatsSide;
		}

		[SerializeField] protected LayoutDisplay m_layoutDisplay = new LayoutDisplay();
		[SerializeField] protected CharacterStatDisplayData m_statDisplayData;
		[SerializeField] protected CardRarityDisplayData m_rarityDisplayData;
		[SerializeField] protected SnackPreferenceData m_snackData;

		protected object m_userDataPersisted;
		protected object m_userDataPersistedPending;
		protected CharacterHelper.FixedDescription m_fixedDescription;
		protected GameObject m_userDataInstance;
		protected Character m_cachedChar;
		protected Button m_button;
		protected bool m_loaded;
		protected bool m_usePlacard = true;
		protected ViewState m_currentViewState = ViewState.Portrait;
		protected ViewState m_queuedViewState = ViewState.Portrait;
		protected DetailState m_currentDetailState = DetailState.UNLOCKED;

		/// <summary>
		/// A live copy of the character the card shows, when one was made for it.
		/// </summary>
		public Character CharacterInstance { get; set; }

		public Text RarityText
		{
			get { return m_layoutDisplay.RarityText; }
		}

		protected override int SortGroup { get { return 2; } }

		protected virtual void OnDestroy()
		{
			if (CharacterInstance != null)
			{
				Destroy(CharacterInstance.gameObject);
			}
		}

		public void ReloadData()
		{
			StartCoroutine(ReloadDataCR());
		}

		protected abstract IEnumerator ReloadDataCR();

		protected abstract void UpdateText();

		public abstract void LoadCharacterData();

		public abstract Character CloneCharacterInstance(bool a_setActive, bool a_withArt);

		public abstract RarityTier GetRarityTier();

		public abstract void DisableUIForLootReveal();

		public void UpdateCardRarityBorder()
		{
			if (m_rarityDisplayData != null && m_layoutDisplay.CardFrameImage != null)
			{
				RarityTier rarity = GetRarityTier();
				m_layoutDisplay.CardFrameImage.sprite = m_usePlacard ? m_rarityDisplayData.GetCardPlacardPrefab(rarity) : m_rarityDisplayData.GetCardFramePrefab(rarity);
			}
		}

		public void SetLevel(int a_level)
		{
			if (m_layoutDisplay.LevelText != null)
			{
				m_layoutDisplay.LevelText.text = a_level.ToString();
			}
		}

		public void SetIcon(Sprite a_icon)
		{
			if (m_layoutDisplay.IconImage != null)
			{
				m_layoutDisplay.IconImage.sprite = a_icon;
			}
		}

		public void ShowFavoriteBanner(bool a_show)
		{
			if (m_layoutDisplay.FavoriteBanner != null)
			{
				m_layoutDisplay.FavoriteBanner.SetActive(a_show);
			}
		}

		/// <summary>
		/// Fills an ability slot's info popup with the option at the level the saved record holds.
		/// </summary>
		protected void SetAbilityPopup(GameObject a_popup, LevelTable.Level a_level, ActionOption a_option, List<PersistManager.Ability> a_savedAbilities, CompanionCharacter a_character)
		{
			AbilityInfoPopupSetter setter = a_popup.GetComponent<AbilityInfoPopupSetter>();
			if (setter == null)
			{
				return;
			}
			ActionOption option = new ActionOption();
			option.m_nOptionID = a_option.m_nOptionID;
			option.m_eAbilitySlot = a_option.m_eAbilitySlot;
			option.m_nAbilityTID = a_option.m_nAbilityTID;
			option.m_nAbilityLevel = a_option.m_nAbilityLevel;
			PersistManager.Ability saved = a_savedAbilities.Find(x => x.m_nOptionID == a_option.m_nOptionID);
			if (saved != null)
			{
				option.m_nAbilityLevel = saved.m_nAbilityLevel;
			}
			Ability ability = Ability.GetAbility(option);
			setter.CharacterInstance = a_character;
			setter.ActionOptions = option;
			if (ability != null)
			{
				setter.AbilityPrefab = ability;
			}
		}

		protected CharacterStatDisplayData GetDisplayData()
		{
			return m_statDisplayData;
		}

		protected SnackPreferenceData GetSnackData()
		{
			return m_snackData;
		}

		/// <summary>
		/// Shows the stats side or the portrait side of the card; a_animate flips it.
		/// </summary>
		protected void SetCardSprite(bool a_showStats, bool a_animate)
		{
			if (m_layoutDisplay.StatsSide != null)
			{
				m_layoutDisplay.StatsSide.SetActive(a_showStats);
			}
			if (m_layoutDisplay.PortraitSide != null)
			{
				m_layoutDisplay.PortraitSide.SetActive(!a_showStats);
			}
			Animator animator = GetComponent<Animator>();
			if (a_animate && animator != null)
			{
				animator.SetTrigger("Flip");
			}
		}

		/// <summary>
		/// Names the card's button after the character, so it can be found by name.
		/// </summary>
		protected void RenameButton()
		{
			if (m_layoutDisplay.CardButtonObject != null && m_userDataInstance != null)
			{
				m_layoutDisplay.CardButtonObject.name = m_userDataInstance.name;
			}
		}

		/// <summary>
		/// Shows the level and, when a_showXP, the progress of a_xp from the current level to the next.
		/// </summary>
		protected void LoadLevelAndAttributes(int a_xp, int a_evolution, bool a_showXP, LevelTable a_levelTable, LevelTable.Level a_curLevel, LevelTable.Level a_nextLevel)
		{
			if (a_curLevel != null)
			{
				SetLevel(a_curLevel.LevelVal);
			}
			if (m_layoutDisplay.XPFillImage != null)
			{
				m_layoutDisplay.XPFillImage.gameObject.SetActive(a_showXP);
				float fill = 1.0f;
				if (a_curLevel != null && a_nextLevel != null && a_nextLevel.m_nXP > a_curLevel.m_nXP)
				{
					fill = (float)(a_xp - a_curLevel.m_nXP) / (a_nextLevel.m_nXP - a_curLevel.m_nXP);
				}
				m_layoutDisplay.XPFillImage.fillAmount = Mathf.Clamp01(fill);
			}
		}

		/// <summary>
		/// Turns the card to a side; before the full fill the side is queued for it.
		/// </summary>
		public void SetViewState(ViewState a_state)
		{
			m_queuedViewState = a_state;
			if (m_loaded)
			{
				m_currentViewState = a_state;
				SetCardSprite(a_state == ViewState.Stats, false);
			}
		}
	}
}
