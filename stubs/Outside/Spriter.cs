// Stand-in for the Spriter animation plug-in: the components that draw and animate a Spriter
// character. With no renderer, each only keeps whether it is enabled.
using UnityEngine;

namespace Spriter
{
	public class SpriterRenderer : MonoBehaviour
	{
	}

	public class SpriterEntity : MonoBehaviour
	{
	}
}
