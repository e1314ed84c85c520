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

	// A real pinhole camera at the transform, looking along its forward, with a 60 degree view on a fixed 1280x720 screen.
	public sealed class Camera : Behaviour
	{
		internal const float screenWidth = 1280f, screenHeight = 720f;
		public float nearClipPlane = 0.3f;

		public float aspect { get { return screenWidth / screenHeight; } }

		// Half the view's height and width at distance 1.
		private Vector2 HalfSize()
		{
			float h = (float)System.Math.Tan(60f * Mathf.Deg2Rad / 2f);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformDirection(position - transform.position);
			Vector2 half = HalfSize();
			return new Vector3((local.x / (local.z * half.x) + 1f) / 2f, (local.y / (local.z * half.y) + 1f) / 2f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfSize();
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x * position.z, (position.y * 2f - 1f) * half.y * position.z, position.z);
			return transform.position + transform.TransformDirection(local);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = new Vector3(position.x / screenWidth, position.y / screenHeight, nearClipPlane);
			Vector3 origin = ViewportToWorldPoint(viewport);
			return new Ray(origin, origin - transform.position);
		}
	}

	public sealed class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}
}
