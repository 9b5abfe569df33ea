using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The tile grid of the battle. The player presses on a tile and drags over neighbours of its colour
/// (going back a tile takes the last one off); releasing a chain of MinComboSize or more destroys it,
/// and the tiles above fall into the gaps while new ones fill the top. Row 0 is the bottom row.
/// Abilities freeze tiles, turn them into bombs or runestones, or destroy them at random.
/// </summary>
public class BoardBehavior : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public delegate void OnTilesSelected(GameObject[] a_SelectedTiles);
	public delegate void OnTilesDestroyed(GameObject[] a_DestroyedTiles);
	public delegate void OnSingleTileDestroyed(GameObject a_tile, int a_remaining);

	public event OnTilesSelected TilesSelectedEvent;
	public event OnTilesDestroyed TilesDestroyedEvent;
	public event OnSingleTileDestroyed SingleTileDestroyedEvent;

	[SerializeField]
	private int m_nColumns = 6;
	[SerializeField]
	private int m_nRows = 5;
	[SerializeField]
	private float m_fTileSize = 56.0f;
	/// <summary>
	/// One tile prefab a colour, in the order red, green, blue, purple.
	/// </summary>
	[SerializeField]
	private GameObject[] m_TilePrefabs = new GameObject[0];
	[SerializeField]
	private GameObject m_freezePrefab;
	[SerializeField]
	private float m_fDestroyDelay = 0.3f;

	private TileBehavior[] m_BoardObjects;
	private Queue<GameObject> m_queuedTiles = new Queue<GameObject>();
	private List<TileBehavior> m_selected = new List<TileBehavior>();
	private GameObject[] m_destroyTiles = new GameObject[0];
	private bool m_bTicking;

	public int MinComboSize { get; set; }

	/// <summary>
	/// Whether the player may select tiles; the turn manager also has to allow interaction.
	/// </summary>
	public bool InputEnabled { get; set; }

	public TileBehavior[] BoardObjects
	{
		get { return m_BoardObjects; }
	}

	public GameObject[] TilePrefabs
	{
		get { return m_TilePrefabs; }
	}

	private void Awake()
	{
		MinComboSize = 3;
		InputEnabled = true;
		m_BoardObjects = new TileBehavior[m_nColumns * m_nRows];
	}

	public TileBehavior GetTileAt(int a_col, int a_row)
	{
		if (a_col < 0 || a_col >= m_nColumns || a_row < 0 || a_row >= m_nRows)
		{
			return null;
		}
		return m_BoardObjects[a_row * m_nColumns + a_col];
	}

	/// <summary>
	/// The tiles of the last chain destroyed.
	/// </summary>
	public GameObject[] GetDestroyTiles()
	{
		return m_destroyTiles;
	}

	/// <summary>
	/// The next empty slot filled takes a_tilePrefab instead of a random tile.
	/// </summary>
	public void QueueTile(GameObject a_tilePrefab)
	{
		m_queuedTiles.Enqueue(a_tilePrefab);
	}

	/// <summary>
	/// Fills every empty slot, row by row from the bottom.
	/// </summary>
	public void GenerateBoard()
	{
		for (int row = 0; row < m_nRows; ++row)
		{
			for (int col = 0; col < m_nColumns; ++col)
			{
				if (GetTileAt(col, row) == null)
				{
					GameObject prefab = m_queuedTiles.Count > 0 ? m_queuedTiles.Dequeue() : m_TilePrefabs[Random.Range(0, m_TilePrefabs.Length)];
					CreateTile(prefab, col, row, false, 0, 0);
				}
			}
		}
	}

	public void DestroyAllTiles()
	{
		foreach (TileBehavior tile in m_BoardObjects)
		{
			if (tile != null)
			{
				Destroy(tile.gameObject);
			}
		}
	}

	private TileBehavior CreateTile(GameObject a_prefab, int a_col, int a_row, bool a_isRunestone, int a_ability, int a_onDestroyAbility)
	{
		GameObject tileObject = Instantiate(a_prefab) as GameObject;
		tileObject.transform.SetParent(transform, false);
		TileBehavior tile = tileObject.GetComponent<TileBehavior>();
		tile.Initialize(this, a_row, a_col, a_isRunestone, a_ability, a_onDestroyAbility);
		PlaceTile(tile, a_col, a_row);
		tile.ChangeState(TileState.NORMAL);
		return tile;
	}

	private void PlaceTile(TileBehavior a_tile, int a_col, int a_row)
	{
		a_tile.Col = a_col;
		a_tile.Row = a_row;
		a_tile.transform.localPosition = new Vector3(a_col * m_fTileSize, a_row * m_fTileSize, 0.0f);
		m_BoardObjects[a_row * m_nColumns + a_col] = a_tile;
	}

	#region Selection
	private static TileBehavior TileUnder(PointerEventData a_eventData)
	{
		GameObject hit = a_eventData.pointerEnter;
		return hit != null ? hit.GetComponentInParent<TileBehavior>() : null;
	}

	private bool CanTouch()
	{
		return InputEnabled && (TurnManager.sm_Instance == null || TurnManager.sm_Instance.CanPlayerInteract);
	}

	private static bool IsSelectable(TileBehavior a_tile)
	{
		return a_tile != null && !a_tile.IsFrozen && !a_tile.IsRunestone && !a_tile.WillBeDestroyed;
	}

	public void OnPointerDown(PointerEventData a_eventData)
	{
		TileBehavior tile = TileUnder(a_eventData);
		if (CanTouch() && IsSelectable(tile) && tile.Board == this)
		{
			ClearSelection();
			AddToSelection(tile);
		}
	}

	/// <summary>
	/// Dragging onto the tile before the last takes the last off; onto a free neighbour of the last
	/// tile with the chain's colour adds it.
	/// </summary>
	public void OnDrag(PointerEventData a_eventData)
	{
		TileBehavior tile = TileUnder(a_eventData);
		if (m_selected.Count == 0 || !IsSelectable(tile) || tile.Board != this)
		{
			return;
		}
		TileBehavior last = m_selected[m_selected.Count - 1];
		if (m_selected.Count > 1 && tile == m_selected[m_selected.Count - 2])
		{
			m_selected.Remove(last);
			last.ChangeState(TileState.NORMAL);
			last.PlayDeselectionSound();
			RaiseTilesSelected();
		}
		else if (!m_selected.Contains(tile) && tile.TileColor == last.TileColor &&
		         Mathf.Abs(tile.Col - last.Col) <= 1 && Mathf.Abs(tile.Row - last.Row) <= 1)
		{
			AddToSelection(tile);
		}
	}

	public void OnPointerUp(PointerEventData a_eventData)
	{
		if (m_selected.Count >= MinComboSize && CanTouch())
		{
			List<TileBehavior> chain = new List<TileBehavior>(m_selected);
			m_selected.Clear();
			DestroyChain(chain);
		}
		else
		{
			ClearSelection();
			RaiseTilesSelected();
		}
	}

	private void AddToSelection(TileBehavior a_tile)
	{
		m_selected.Add(a_tile);
		a_tile.ChangeState(TileState.SELECTED);
		a_tile.PlaySelectionSound(m_selected.Count);
		RaiseTilesSelected();
	}

	private void ClearSelection()
	{
		foreach (TileBehavior tile in m_selected)
		{
			if (tile != null)
			{
				tile.ChangeState(TileState.NORMAL);
			}
		}
		m_selected.Clear();
	}

	private void RaiseTilesSelected()
	{
		if (TilesSelectedEvent != null)
		{
			TilesSelectedEvent(m_selected.ConvertAll(a_tile => a_tile.gameObject).ToArray());
		}
	}

	/// <summary>
	/// Whether some tile has enough neighbours of its colour, chained, for a combo.
	/// </summary>
	public bool HasValidMove()
	{
		foreach (TileBehavior tile in m_BoardObjects)
		{
			List<TileBehavior> chain = new List<TileBehavior>();
			CollectChain(tile, chain);
			if (chain.Count >= MinComboSize)
			{
				return true;
			}
		}
		return false;
	}

	private void CollectChain(TileBehavior a_tile, List<TileBehavior> a_chain)
	{
		if (!IsSelectable(a_tile) || a_chain.Contains(a_tile) || (a_chain.Count > 0 && a_chain[0].TileColor != a_tile.TileColor))
		{
			return;
		}
		a_chain.Add(a_tile);
		for (int col = a_tile.Col - 1; col <= a_tile.Col + 1; ++col)
		{
			for (int row = a_tile.Row - 1; row <= a_tile.Row + 1; ++row)
			{
				CollectChain(GetTileAt(col, row), a_chain);
			}
		}
	}
	#endregion

	#region Destruction and refill
	/// <summary>
	/// Each tile of the chain is destroyed in turn, then the whole chain is reported and the board
	/// refilled.
	/// </summary>
	private void DestroyChain(List<TileBehavior> a_chain)
	{
		m_destroyTiles = a_chain.ConvertAll(a_tile => a_tile.gameObject).ToArray();
		for (int i = 0; i < a_chain.Count; ++i)
		{
			a_chain[i].ChangeState(TileState.DESTROYED);
			a_chain[i].PlayDestroySound();
			if (SingleTileDestroyedEvent != null)
			{
				SingleTileDestroyedEvent(a_chain[i].gameObject, a_chain.Count - i - 1);
			}
		}
		if (TilesDestroyedEvent != null)
		{
			TilesDestroyedEvent(m_destroyTiles);
		}
		EventManager.NotifyEventAll(Events.EVENT_TILES_DESTROYED);
		RemoveTiles(a_chain, m_fDestroyDelay);
	}

	private void RemoveTiles(List<TileBehavior> a_tiles, float a_delay)
	{
		foreach (TileBehavior tile in a_tiles)
		{
			m_BoardObjects[tile.Row * m_nColumns + tile.Col] = null;
			Destroy(tile.gameObject, a_delay);
		}
		if (!m_bTicking)
		{
			Refill();
		}
	}

	/// <summary>
	/// Drops the tiles of each column onto the gaps below them, then fills the top.
	/// </summary>
	private void Refill()
	{
		for (int col = 0; col < m_nColumns; ++col)
		{
			int free = 0;
			for (int row = 0; row < m_nRows; ++row)
			{
				TileBehavior tile = GetTileAt(col, row);
				if (tile == null)
				{
					continue;
				}
				m_BoardObjects[row * m_nColumns + col] = null;
				PlaceTile(tile, col, free++);
			}
		}
		GenerateBoard();
	}

	/// <summary>
	/// Destroys up to a_count random tiles of a_alignment (any colour for NoTier) with the animation
	/// a_animation.
	/// </summary>
	public void DestroyRandomTiles(TileAlignment a_alignment, int a_count, string a_animation)
	{
		List<TileBehavior> tiles = PickTiles(a_count, a_alignment);
		foreach (TileBehavior tile in tiles)
		{
			tile.ChangeState(TileState.DESTROYED, a_animation);
			tile.PlayDestroySound();
		}
		RemoveTiles(tiles, m_fDestroyDelay);
	}

	public void BombExploded(TileBehavior a_tile, float a_animTime)
	{
		RemoveTiles(new List<TileBehavior> { a_tile }, a_animTime);
	}

	public void RunestoneDestroy(TileBehavior a_tile, float a_animTime)
	{
		RemoveTiles(new List<TileBehavior> { a_tile }, a_animTime);
	}

	/// <summary>
	/// Replaces a_tile with an instance of a_prefab in its slot.
	/// </summary>
	public TileBehavior ReplaceTile(TileBehavior a_tile, GameObject a_prefab)
	{
		Destroy(a_tile.gameObject);
		return CreateTile(a_prefab, a_tile.Col, a_tile.Row, false, 0, 0);
	}
	#endregion

	#region Special tiles
	/// <summary>
	/// Up to a_count different plain tiles, picked at random; of a_alignment unless NoTier.
	/// </summary>
	private List<TileBehavior> PickTiles(int a_count, TileAlignment a_alignment)
	{
		List<TileBehavior> candidates = new List<TileBehavior>();
		foreach (TileBehavior tile in m_BoardObjects)
		{
			if (IsSelectable(tile) && !tile.IsBomb && !m_selected.Contains(tile) &&
			    (a_alignment == TileAlignment.NoTier || tile.TileColor == a_alignment))
			{
				candidates.Add(tile);
			}
		}
		List<TileBehavior> picked = new List<TileBehavior>();
		while (picked.Count < a_count && candidates.Count > 0)
		{
			int index = Random.Range(0, candidates.Count);
			picked.Add(candidates[index]);
			candidates.RemoveAt(index);
		}
		return picked;
	}

	/// <summary>
	/// Puts a_boost on a random unboosted tile of its colour; false when there is none.
	/// </summary>
	public bool BoostTile(BoardBoost a_boost)
	{
		List<TileBehavior> tiles = PickTiles(m_BoardObjects.Length, a_boost.TileAlignment);
		TileBehavior tile = tiles.Find(a_tile => a_tile.BoostAbility == null);
		if (tile == null)
		{
			return false;
		}
		tile.BoostTile(a_boost);
		return true;
	}

	public void FreezeTiles(int a_count, int a_turns)
	{
		foreach (TileBehavior tile in PickTiles(a_count, TileAlignment.NoTier))
		{
			tile.FreezeTile(a_turns);
			tile.CreateFrozenArt(m_freezePrefab);
		}
	}

	public void CreateBombTiles(int a_count, TileAlignment a_color, int a_spawnOnDestroyAbility, int a_turns)
	{
		foreach (TileBehavior tile in PickTiles(a_count, a_color))
		{
			tile.SetAsBomb(a_spawnOnDestroyAbility, a_turns);
		}
	}

	/// <summary>
	/// Puts a_count runestones, made from the prefab a_visualTID, in place of random tiles.
	/// </summary>
	public void CreateRunestone(int a_count, int a_visualTID, int a_ability, int a_onDestroyAbility)
	{
		GameObject prefab = AssetCacher.Instance().CacheAsset(a_visualTID);
		if (prefab == null)
		{
			return;
		}
		foreach (TileBehavior tile in PickTiles(a_count, TileAlignment.NoTier))
		{
			Destroy(tile.gameObject);
			CreateTile(prefab, tile.Col, tile.Row, true, a_ability, a_onDestroyAbility);
		}
	}

	/// <summary>
	/// A turn passes for every tile: frozen tiles count down at once, then each bomb and runestone
	/// ticks in turn, waiting for the ability it sets off. The tiles fall into the gaps left once all
	/// have ticked.
	/// </summary>
	public IEnumerator TickTilesCR()
	{
		m_bTicking = true;
		List<TileBehavior> tiles = new List<TileBehavior>();
		foreach (TileBehavior tile in m_BoardObjects)
		{
			if (tile != null)
			{
				tile.TickTileNoCR();
				tiles.Add(tile);
			}
		}
		foreach (TileBehavior tile in tiles)
		{
			if (tile != null && !tile.WillBeDestroyed)
			{
				yield return tile.TickTileWithCR();
			}
		}
		m_bTicking = false;
		Refill();
	}
	#endregion
}
