using UnityEngine;

namespace UI.Selection
{
	/// <summary>
	/// A card on a selection grid. Cards sort by kind first: heroes, eggs, companions, snacks.
	/// </summary>
	public abstract class BaseSelectionGridItem : MonoBehaviour
	{
		/// <summary>
		/// The place of this kind of card on a grid.
		/// </summary>
		protected abstract int SortGroup { get; }

		public virtual int CompareTo(BaseSelectionGridItem other)
		{
			return SortGroup.CompareTo(other.SortGroup);
		}

		public virtual int CompareTo(HeroGridItem other)
		{
			return CompareTo((BaseSelectionGridItem)other);
		}

		public virtual int CompareTo(EggGridItem other)
		{
			return CompareTo((BaseSelectionGridItem)other);
		}

		public virtual int CompareTo(CompanionGridItem other)
		{
			return CompareTo((BaseSelectionGridItem)other);
		}

		public virtual int CompareTo(SnackGridItem other)
		{
			return CompareTo((BaseSelectionGridItem)other);
		}
	}
}
