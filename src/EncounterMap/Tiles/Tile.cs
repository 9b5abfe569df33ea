using System.Collections.Generic;
using EncounterMap.ObjectBehaviors;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EncounterMap.Tiles
{
	/// <summary>
	/// One square of a level: its place on the map, its type and look, the objects on it and the
	/// signal jammers that cover it. Tapping it sends the player there.
	/// </summary>
	public class Tile : MonoBehaviour, IPointerClickHandler
	{
		public TileType type = TileType.TT_FLOOR;

		private List<ObjectBehavior> m_objectsOnTile = new List<ObjectBehavior>();
		private List<SignalJammer> m_jammers = new List<SignalJammer>();

		public Point MapPoint { get; set; }

		/// <summary>The spawn point ID a chunk gave this tile; empty for none.</summary>
		public string SpawnID { get; set; }

		public TileSetData TileSetData { get; set; }

		public List<ObjectBehavior> ObjectsOnTile { get { return m_objectsOnTile; } }

		/// <summary>The tile's position on the map, a tile's width a column and a row.</summary>
		public Vector3 MapPosition
		{
			get
			{
				float size = ((RectTransform)transform).sizeDelta.x;
				return new Vector3(MapPoint.x * size, -MapPoint.y * size, 0f);
			}
		}

		public bool ContainsObjectType<T>() where T : ObjectBehavior
		{
			return m_objectsOnTile.Exists(a_object => a_object is T);
		}

		public bool HasJammers()
		{
			return m_jammers.Count > 0;
		}

		public void AddToJammers(SignalJammer a_jammer)
		{
			if (!m_jammers.Contains(a_jammer))
			{
				m_jammers.Add(a_jammer);
			}
		}

		public void RemoveFromJammers(SignalJammer a_jammer)
		{
			m_jammers.Remove(a_jammer);
		}

		/// <summary>
		/// Of the jammer effects that several jammers put on this tile, shows one at most: the first,
		/// while the tile is jammed and a_show.
		/// </summary>
		public void CheckMultiSignalJammerEffects(bool a_show)
		{
			bool shown = false;
			foreach (SignalJammerEffect effect in GetComponentsInChildren<SignalJammerEffect>(true))
			{
				bool show = a_show && !shown && HasJammers();
				effect.gameObject.SetActive(show);
				shown |= show;
			}
		}

		public void OnPointerClick(PointerEventData a_eventData)
		{
			Map map = GetComponentInParent<Map>();
			if (map != null)
			{
				map.OnTileClicked(this);
			}
		}
	}
}
