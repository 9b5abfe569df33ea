namespace UI.Selection
{
	/// <summary>
	/// An egg's card on a selection grid; eggs sort after the hero.
	/// </summary>
	public class EggGridItem : BaseSelectionGridItem
	{
		protected override int SortGroup { get { return 1; } }
	}
}
