/// <summary>
/// Who receives what an attack or a leech action leeches: the user's team, its ally with the least
/// health (or shield), or the user itself.
/// </summary>
public enum LeechDonee
{
	Team,
	LeastHealth,
	Self,
}
