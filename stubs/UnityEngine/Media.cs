// Stand-in for Unity's drawing and sound assets and components: they keep their values, nothing is drawn or played.
using System;

namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		Sprite() { }
		/// <summary>
		/// The rect and pivot are ignored here.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public class Texture : Object { }
	public sealed class Texture2D : Texture { public Texture2D(int width, int height) { } }

	public sealed class Shader : Object
	{
		Shader() { }
		/// <summary>
		/// Every name gives a new shader here, whereas Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
	}
	public class RuntimeAnimatorController : Object { }

	public sealed class SpriteRenderer : Component { public Sprite sprite; }
	public sealed class TextMesh : Component { public string text; }

	public sealed class Canvas : Behaviour { }

	public sealed class Camera : Behaviour { public float orthographicSize = 5f; }

	public sealed class ParticleSystem : Component { }
	public sealed class ParticleSystemRenderer : Component { public Material sharedMaterial; }

	public sealed class AudioSource : Behaviour
	{
		public float volume = 1f;
		[field: NonSerialized] public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}
