/// <summary>
/// How much of a bundle's content a build puts in it.
/// </summary>
public enum PatcherBuildLevel
{
	Minimal,
}
