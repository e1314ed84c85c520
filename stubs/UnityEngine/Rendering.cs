// Stand-in for UnityEngine rendering (Unity 5.4 API): Renderer and its kinds, Material, Sprite, ParticleSystem, Camera,
// CanvasGroup. Plain: nothing is drawn; each keeps the values set. The camera's projection is real maths.
namespace UnityEngine
{
	public sealed class Material : Object
	{
		internal Material() { }
	}

	public sealed class Sprite : Object
	{
		internal Sprite() { }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class SkinnedMeshRenderer : Renderer { }

	public sealed class ParticleSystemRenderer : Renderer { }

	public sealed class ParticleSystem : Component
	{
		public float startRotation;
		private bool playing;

		public bool isPlaying { get { return playing; } }

		// A particle system always comes with its renderer on the same object.
		public Renderer renderer { get { return GetComponent<Renderer>() ?? gameObject.AddComponent<ParticleSystemRenderer>(); } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	// A real pinhole (or orthographic) camera at the transform, looking along its forward, on a fixed 1280x720 screen.
	public sealed class Camera : Behaviour
	{
		internal const float screenWidth = 1280f, screenHeight = 720f;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		public float aspect { get { return screenWidth / screenHeight; } }

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		private Vector2 HalfSize()
		{
			float h = orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformDirection(position - transform.position);
			Vector2 half = HalfSize();
			float depth = orthographic ? 1f : local.z;
			return new Vector3((local.x / (depth * half.x) + 1f) / 2f, (local.y / (depth * half.y) + 1f) / 2f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize();
			float depth = orthographic ? 1f : position.z;
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x * depth, (position.y * 2f - 1f) * half.y * depth, position.z);
			return transform.position + transform.TransformDirection(local);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = new Vector3(position.x / screenWidth, position.y / screenHeight, nearClipPlane);
			Vector3 origin = ViewportToWorldPoint(viewport);
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}

	public sealed class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}
}
