// Stand-ins for outside libraries that the patch screen names only by namespace (Platform's
// networking, the BriroNo toolkit, Core); a namespace needs a type to hold across assemblies.
namespace Platform.Communication
{
	internal static class Communication
	{
	}
}

namespace BriroNo.Kingdom
{
	internal static class Kingdom
	{
	}
}

namespace Core
{
	internal static class Core
	{
	}
}
