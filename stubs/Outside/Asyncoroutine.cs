// Stand-in for the Asyncoroutine plugin (await on coroutines). The game names only its namespace,
// KI.Asyncoroutine, which a namespace needs a type to hold across assemblies.
namespace KI.Asyncoroutine
{
	internal static class Asyncoroutine
	{
	}
}
