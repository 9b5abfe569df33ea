/*
 * Contract for mission resources, which expose only a name string.
 */
namespace Platform.MissionSystem
{
    public interface IMissionResource
	{
		string GetResourceName();
	}
}
