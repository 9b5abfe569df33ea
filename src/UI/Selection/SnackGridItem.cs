namespace UI.Selection
{
	/// <summary>
	/// A snack's card on a selection grid; snacks sort last.
	/// </summary>
	public class SnackGridItem : BaseSelectionGridItem
	{
		protected override int SortGroup { get { return 3; } }
	}
}
