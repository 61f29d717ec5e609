// Stand-in for Unity's rendering types: Renderer (+Mesh/SkinnedMesh/Line/Trail), Material, Shader, Texture(2D),
// RenderTexture, Mesh and QualitySettings. Nothing is drawn; they hold the state the game sets and reads back.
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

	/// <summary>Keeps the colours, textures and texture offsets/scales set on it, by property name.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
			_scales = new Dictionary<string, Vector2>(source._scales);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return _colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetTexture(string propertyName, Texture value) { _textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; _textures.TryGetValue(propertyName, out t); return t; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; _offsets.TryGetValue(propertyName, out v); return v; }
		public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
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

		public Material[] materials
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
				return (Material[])m.Clone();
			}
			set { sharedMaterials = value; _ownsMaterials = true; }
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { materials = new Material[] { value }; }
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

	/// <summary>Keeps the points set on it.</summary>
	public class LineRenderer : Renderer
	{
		private readonly List<Vector3> _positions = new List<Vector3>();

		public bool useWorldSpace = true;

		public void SetPosition(int index, Vector3 position)
		{
			while (_positions.Count <= index) _positions.Add(Vector3.zero);
			_positions[index] = position;
		}
	}

	public class TrailRenderer : Renderer { }

	public enum BlendWeights { OneBone = 1, FourBones = 4 }

	public static class QualitySettings
	{
		private static int _level;

		public static BlendWeights blendWeights = BlendWeights.FourBones;

		public static void SetQualityLevel(int index) { _level = index; }
	}
}
