/// <summary>
/// What the loot cards are for.
/// </summary>
public static class CardUtils
{
	/// <summary>How a card is used: None when there is nothing to show, Reveal to reveal loot.</summary>
	public enum CardUsageType
	{
		None,
		Reveal
	}
}
