/// <summary>
/// How a tutorial instruction popup was closed: on to the next step, back a step, or the tutorial closed.
/// </summary>
public enum END_CONDITION
{
	NEXT,
	BACK,
	CLOSED,
}
