/*
 * Builds a grid of cards for the player's companions and keeps a static handle to itself. ShowUI
 * rebuilds the grid, optionally registers back and return callbacks with the HUD's navigation,
 * then animates in. HideUI unregisters only a flow this screen added, then animates out. Returning
 * to the catalog turns its banner back on and rebuilds the grid.
 */
using System.Collections.Generic;
using UI.Selection;
using UnityEngine;

namespace UI.Crew
{
	/// <summary>
	/// The crew catalog: a grid of the player's companions as cards, in card sort order.
	/// </summary>
	public class CrewCatalogUI : CrewUIController
	{
		public static CrewCatalogUI Instance { get; private set; }

		[SerializeField] private CompanionGridItem m_gridItemPrefab;
		[SerializeField] private Transform m_grid;
		[SerializeField] private GameObject m_archiveButton;

		/// <summary>
		/// True only while a navigation flow pushed by ShowUI is still registered, so HideUI never
		/// removes a flow it did not add.
		/// </summary>
		private bool m_hasNavigation;

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Makes this the catalog, under a_parent when given, hidden until shown when a_startHidden.
		/// </summary>
		public void Init(Transform a_parent, bool a_startHidden)
		{
			Instance = this;
			if (a_parent != null)
			{
				transform.SetParent(a_parent, false);
			}
			gameObject.SetActive(!a_startHidden);
		}

		public void EnableArchive(bool a_enable)
		{
			if (m_archiveButton != null)
			{
				m_archiveButton.SetActive(a_enable);
			}
		}

		public void ShowUI(bool a_addNavigation)
		{
			RefreshCrewGrid();
			// With no HUD instance nothing is pushed, and the flag stays false.
			m_hasNavigation = a_addNavigation && HudController.instance != null;
			if (m_hasNavigation)
			{
				HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturned, CanUseBack);
			}
			AnimateShow();
		}

		public void HideUI(bool a_removeNavigation, bool a_animate)
		{
			if (a_removeNavigation && m_hasNavigation)
			{
				HudController.instance.RemoveNavigationFlow(this);
				m_hasNavigation = false;
			}
			// AnimateHide's parameter means "immediately", so a_animate is inverted.
			AnimateHide(!a_animate);
		}

		public void OnBackButton()
		{
			HideUI(true, true);
		}

		public void OnReturned(object a_returnedFrom)
		{
			EnableCatalogBanner(true);
			RefreshCrewGrid();
		}

		public bool CanUseBack()
		{
			return true;
		}

		/// <summary>
		/// Rebuilds the grid: one card per companion the player has, sorted.
		/// </summary>
		public void RefreshCrewGrid()
		{
			while (m_grid.childCount > 0)
			{
				// DestroyImmediate removes the child now, so childCount drops each pass; a
				// deferred Destroy would leave it unchanged and the loop would never end.
				DestroyImmediate(m_grid.GetChild(0).gameObject);
			}
			List<CompanionGridItem> items = new List<CompanionGridItem>();
			foreach (PersistManager.Companion companion in PersistManager.Instance().GetPlayerData().Companions)
			{
				CompanionGridItem item = CompanionGridItem.Create(companion, m_gridItemPrefab, true);
				// Companions for which Create returns null get no card.
				if (item != null)
				{
					items.Add(item);
				}
			}
			// Sorting before parenting makes the sibling order, and so the grid layout, follow the
			// cards' sort order.
			items.Sort((a_left, a_right) => a_left.CompareTo(a_right));
			foreach (CompanionGridItem item in items)
			{
				item.transform.SetParent(m_grid, false);
			}
		}
	}
}
