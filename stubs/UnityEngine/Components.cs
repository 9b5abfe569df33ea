// Engine stand-in: components that the game sets and reads as state, with no rendering, sound
// output or physics: renderers, canvas, camera, audio source, 2D bodies and colliders.

namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Canvas : Behaviour
	{
		public bool overrideSorting;
		public string sortingLayerName = "Default";
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5.0f;
	}

	public static class RectTransformUtility
	{
		/// <summary>Without a camera world space is screen space, as for an overlay canvas.</summary>
		public static Vector2 WorldToScreenPoint(Camera a_camera, Vector3 a_worldPoint)
		{
			if (a_camera == null)
			{
				return new Vector2(a_worldPoint.x, a_worldPoint.y);
			}
			Vector3 local = a_camera.transform.InverseTransformPoint(a_worldPoint);
			float unitsToPixels = Screen.height / (2.0f * a_camera.orthographicSize);
			return new Vector2(Screen.width / 2.0f + local.x * unitsToPixels, Screen.height / 2.0f + local.y * unitsToPixels);
		}
	}

	/// <summary>The listener's master volume, as state.</summary>
	public class AudioListener : Behaviour
	{
		public static float volume = 1.0f;
	}

	/// <summary>An audio source as state: the clip it holds; no sound is made.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public Vector2 velocity;
	}

	public class Collider2D : Behaviour
	{
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position + (Vector3)offset, new Vector3(size.x * scale.x, size.y * scale.y, 0));
			}
		}
	}

	public class Collision2D
	{
		public GameObject gameObject;
	}

	public static class Gizmos
	{
		/// <summary>Editor-only drawing: the player draws no gizmos, so this does nothing.</summary>
		public static void DrawGUITexture(Rect a_screenRect, Texture a_texture)
		{
		}
	}
}
