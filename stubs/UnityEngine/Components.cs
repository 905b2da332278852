// Stands in for Unity's built-in components and assets: Camera, 2D physics, renderers, particles, audio, animation, textures, asset bundles.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Camera, box-shaped 2D colliders feeding the engine's raycasts and triggers, and renderer,
	/// particle, audio, animation, texture and asset-bundle types that mostly just hold fields;
	/// camera math always projects orthographically.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		const float nearClipPlane = 0.3f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public float depth;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }

		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		/// <summary>
		/// Draws nothing in this stub, whereas Unity renders the camera's view into its target.
		/// </summary>
		public void Render() { }

		Vector3 Size { get { return new Vector3(2f * orthographicSize * pixelWidth / pixelHeight, 2f * orthographicSize, 1f); } }
		/// <summary>
		/// Unlike Unity, which uses a perspective projection when orthographic is false, this stub
		/// always maps through the orthographic box built from orthographicSize and the aspect
		/// ratio.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position), s = Size;
			return new Vector3(l.x / s.x + 0.5f, l.y / s.y + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 s = Size;
			return transform.position + transform.rotation * new Vector3((position.x - 0.5f) * s.x, (position.y - 0.5f) * s.y, position.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }

	public class Collision { }

	public class Collision2D { }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		internal Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		internal virtual Vector2 Size { get { return Vector2.zero; } }

		internal void WorldBox(out Vector2 min, out Vector2 max)
		{
			Vector3 c = transform.position, s = transform.lossyScale;
			Quaternion r = transform.rotation;
			Vector3 ax = r * Vector3.right * (Size.x * Mathf.Abs(s.x) * 0.5f), ay = r * Vector3.up * (Size.y * Mathf.Abs(s.y) * 0.5f);
			Vector2 e = new Vector2(Mathf.Abs(ax.x) + Mathf.Abs(ay.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y));
			min = new Vector2(c.x - e.x, c.y - e.y);
			max = new Vector2(c.x + e.x, c.y + e.y);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2 Size { get { return size; } }
	}

	public sealed class Rigidbody2D : Component
	{
		public bool freezeRotation, isKinematic;
		public float gravityScale = 1f;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D
	{
		/// <summary>
		/// Unity tests each collider's real shape, but here a hit only needs the point where the
		/// ray meets the collider's z plane to lie in the axis-aligned box around the rotated
		/// collider, so rotated boxes catch more rays.
		/// </summary>
		static RaycastHit2D[] Hits(Ray ray, float distance, int layerMask)
		{
			return Engine.LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0).Select(c =>
			{
				float t = Mathf.Abs(ray.direction.z) > 1e-6f ? (c.transform.position.z - ray.origin.z) / ray.direction.z : 0f;
				Vector3 p = ray.origin + ray.direction * t;
				Vector2 lo, hi;
				c.WorldBox(out lo, out hi);
				bool hit = t >= 0f && t <= distance && p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y;
				return new { hit, t, h = new RaycastHit2D { collider = c, point = new Vector2(p.x, p.y) } };
			}).Where(x => x.hit).OrderBy(x => x.t).Select(x => x.h).ToArray();
		}

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask) { return Hits(ray, distance, layerMask).FirstOrDefault(); }
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask) { return Hits(ray, distance, layerMask); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public sealed class ParticleSystem : Component
	{
		public float startSize = 1f;
		[SerializeField] bool emitting = true;
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale = 2f, velocityScale;
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		float startedAt = -1f, oneShotsEnd;

		public bool isPlaying
		{
			get
			{
				float now = Time.realtimeSinceStartup;
				return clip != null && startedAt >= 0f && (loop || now < startedAt + clip.length) || now < oneShotsEnd;
			}
		}
		public void Play() { startedAt = clip != null ? Time.realtimeSinceStartup : -1f; }
		public void Stop() { startedAt = -1f; oneShotsEnd = 0f; }
		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null)
				oneShotsEnd = Mathf.Max(oneShotsEnd, Time.realtimeSinceStartup + clip.length);
		}
	}

	public sealed class Animation : Behaviour
	{
		public string[] clips;
		public bool Play(string animation) { return clips != null && Array.IndexOf(clips, animation) >= 0; }
	}

	public class Texture : Object
	{
		internal Color[] pixels;
		public int width { get; set; }
		public int height { get; set; }
		internal Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : base(width, height) { }
		public static RenderTexture active { get; set; }
	}

	public enum TextureFormat { RGB24 = 3 }

	public sealed class Texture2D : Texture
	{
		internal Texture2D(int width, int height) : base(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height) { }
		public void Apply() { }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
			return block;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			colors.CopyTo(pixels, 0);
		}
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			// With no active render texture Unity reads from the screen, while this stub writes
			// black.
			RenderTexture from = RenderTexture.active;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
				{
					int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
					if (dx < width && dy < height)
						pixels[dy * width + dx] = from != null && sx < from.width && sy < from.height ? from.pixels[sy * from.width + sx] : Color.black;
				}
		}
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get; internal set; }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				Engine.DestroyNow(mainAsset);
			mainAsset = null;
			destroyed = true;
		}
	}
}
