// Stand-in for the FullSerializer library. The game names only its namespace, FullSerializer,
// which a namespace needs a type to hold across assemblies.
namespace FullSerializer
{
	internal static class FullSerializer
	{
	}
}
