// Stand-in for Unity's rendering types: Renderer (+Mesh/SkinnedMesh/Line/Trail), Material, Shader, Texture(2D),
// RenderTexture, Mesh and QualitySettings. Nothing is drawn; they hold the state the game sets and reads back
// (what it only sets and never reads is not kept).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		/// <summary>The shader of that name (one instance per name).</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; _shaders[name] = s; }
			return s;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture { }

	public enum RenderTextureFormat { Default = 7 }

	/// <summary>Holds its settings. There is no GPU memory to create, release or discard.</summary>
	public class RenderTexture : Texture
	{
		public RenderTextureFormat format;
		public int depth;
		public bool useMipMap, isCubemap, isVolume;

		public bool Create() { return true; }
		public void Release() { }
		public void DiscardContents() { }
	}

	public class Mesh : Object { }

	/// <summary>Keeps its shader and the colours set on it, by property name. The textures and their placing
	/// are only ever set, never read back: nothing is drawn, so they are not kept.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			_colors = new Dictionary<string, Color>(source._colors);
		}

		public Texture mainTexture { set { } }
		public Vector2 mainTextureOffset { set { } }
		public Vector2 mainTextureScale { set { } }

		public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return _colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetTexture(string propertyName, Texture value) { }
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
		public void SetTextureScale(string propertyName, Vector2 scale) { }
	}

	/// <summary>A renderer starts with one default material, as scene renderers always carry one. Reading
	/// material gives this renderer its own copy of the shared material, as in Unity.</summary>
	public class Renderer : Component
	{
		private Material[] _sharedMaterials;
		private bool _ownsMaterials;

		public bool enabled = true;
		public bool useLightProbes;
		public Transform lightProbeAnchor;

		public Material[] sharedMaterials
		{
			get
			{
				if (_sharedMaterials == null) { Material m = new Material((Shader)null); m.name = "Default-Material"; _sharedMaterials = new Material[] { m }; }
				return (Material[])_sharedMaterials.Clone();
			}
			set { _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); _ownsMaterials = false; }
		}

		public Material sharedMaterial
		{
			get { Material[] m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		public Material material
		{
			get
			{
				Material[] m = sharedMaterials;
				if (!_ownsMaterials)
				{
					for (int i = 0; i < m.Length; i++)
						if (m[i] != null) { Material copy = new Material(m[i]); copy.name = m[i].name + " (Instance)"; m[i] = copy; }
					_sharedMaterials = m;
					_ownsMaterials = true;
				}
				return m.Length > 0 ? m[0] : null;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public enum SkinQuality { Bone2 = 2 }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Mesh sharedMesh;
		public SkinQuality quality;
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;

		/// <summary>No line is drawn, so the point is not kept.</summary>
		public void SetPosition(int index, Vector3 position) { }
	}

	public class TrailRenderer : Renderer { }

	public enum BlendWeights { OneBone = 1, FourBones = 4 }

	public static class QualitySettings
	{
		public static BlendWeights blendWeights = BlendWeights.FourBones;

		/// <summary>Nothing is rendered, so there is no quality to change.</summary>
		public static void SetQualityLevel(int index) { }
	}
}
