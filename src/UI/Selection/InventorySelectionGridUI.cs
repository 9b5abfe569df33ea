/*
 * Rebuilds the inventory grid from the player's snack stacks. It clears every entry, then adds one
 * per stack, showing the icon from the snack's cached prefab and its quantity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Selection
{
	/// <summary>
	/// The inventory grid: one entry per stack of snacks the player holds, with its icon and count.
	/// </summary>
	public class InventorySelectionGridUI : MonoBehaviour
	{
		public static InventorySelectionGridUI Instance { get; private set; }

		[SerializeField] private GameObject m_entryPrefab;
		[SerializeField] private Transform m_grid;

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void ClearAndReloadGrid()
		{
			while (m_grid.childCount > 0)
			{
				DestroyImmediate(m_grid.GetChild(0).gameObject);
			}
			foreach (PersistManager.Resource snack in PersistManager.Instance().GetPlayerData().Snacks)
			{
				GameObject entry = (GameObject)Instantiate(m_entryPrefab, m_grid);
				GameObject prefab = AssetCacher.Instance().CacheAsset(snack.m_sPrefabID, 1, AssetCacher.FlushMethod.Remove);
				// The first Image and the first Text under the entry receive the icon and the
				// count.
				GameObjectTools.GetComponentInChildren<Image>(entry).sprite = prefab.GetComponent<Snack>().m_snackIcon;
				// A stack of 3 shows "x3".
				GameObjectTools.GetComponentInChildren<Text>(entry).text = "x" + snack.m_nQuantity;
			}
		}
	}
}
