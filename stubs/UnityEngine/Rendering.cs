// Stand-in for the game engine's rendering and sound components (UnityEngine), plain: they hold the state the
// scripts set and read; nothing is drawn or heard.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { name = "Material"; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		Material[] mats;

		public Material material { get => mat ?? (mat = new Material()); set { mat = value; mats = null; } }
		public Material[] materials { get => mats ?? new[] { material }; set { mats = value; mat = value.Length > 0 ? value[0] : null; } }

		// Seen when within the main camera's far clip plane.
		public bool isVisible
		{
			get
			{
				Camera c = Camera.main;
				return c != null && enabled && go.activeInHierarchy && Vector3.Distance(c.transform.position, transform.position) <= c.farClipPlane;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) System.Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}

		public Vector3 GetPosition(int index) => positions[index];
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	public class RenderTexture : Object
	{
		public int width, height, depth;

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		public float orthographicSize = 5f;
		public float farClipPlane = 1000f;
		public float[] layerCullDistances = new float[32];

		// The active camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.objects)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class AudioSource : Behaviour
	{
		bool playing;

		/// <summary>
		/// Once Play is called this stays true until Stop, unlike Unity, where it turns false when
		/// the clip ends.
		/// </summary>
		public bool isPlaying => playing && enabled && go.activeInHierarchy;
		public void Play() => playing = true;
		public void Stop() => playing = false;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
