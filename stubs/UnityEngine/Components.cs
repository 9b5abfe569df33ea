// Engine stand-in: components that the game sets and reads as state, with no rendering, sound
// output or physics: renderers, canvas, camera, audio source, 2D bodies and colliders.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public string sortingLayerName = "Default";
		public int sortingOrder;

		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshRenderer : Renderer
	{
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public bool overrideSorting;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Camera worldCamera;
		public float scaleFactor = 1.0f;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5.0f;
		public bool orthographic = true;

		public static Camera main
		{
			get { return Object.FindObjectOfType<Camera>(); }
		}

		public Vector3 WorldToScreenPoint(Vector3 a_position)
		{
			return RectTransformUtility.WorldToScreenPoint(this, a_position);
		}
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

	/// <summary>The listener's master volume and pause, as state.</summary>
	public class AudioListener : Behaviour
	{
		public static float volume = 1.0f;
		public static bool pause;
	}

	/// <summary>An audio source as state: Play marks it playing; no sound is made.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public float pitch = 1.0f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		bool m_playing;

		public bool isPlaying
		{
			get { return m_playing; }
		}

		public void Play()
		{
			m_playing = clip != null;
		}

		public void PlayOneShot(AudioClip a_clip, float a_volumeScale = 1.0f)
		{
			m_playing = a_clip != null;
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void Pause()
		{
			m_playing = false;
		}
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1.0f;
		public float mass = 1.0f;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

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
		public Collider2D collider;

		public Transform transform
		{
			get { return gameObject == null ? null : gameObject.transform; }
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		/// <summary>Editor-only drawing: the player draws no gizmos, so this does nothing.</summary>
		public static void DrawGUITexture(Rect a_screenRect, Texture a_texture)
		{
		}
	}
}
