namespace UI.Selection
{
	/// <summary>
	/// The hero's card on a selection grid; it sorts first.
	/// </summary>
	public class HeroGridItem : BaseSelectionGridItem
	{
		protected override int SortGroup { get { return 0; } }
	}
}
