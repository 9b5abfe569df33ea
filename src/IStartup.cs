/// <summary>
/// A screen that starts over some frames and tells when it is done.
/// </summary>
public interface IStartup
{
	bool IsInitialized();
}
