// Stand-in for UnityEngine.Resources: there are no asset files; Load answers what the host or a test registered
// for the path, else a blank placeholder named after the path: an AudioClip under Sounds/, a Material for a
// *_Material path (the asset types the game's folders hold there), otherwise a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		/// <summary>Creates an empty prefab registered under the path; components added to it and objects put
		/// under it get no callbacks (they wake up in the copies Instantiate makes).</summary>
		public static GameObject CreatePrefab(string path)
		{
			GameObject go = new GameObject(LastPart(path), true);
			_assets[path] = go;
			return go;
		}

		public static Object Load(string path)
		{
			if (_assets.TryGetValue(path, out Object asset) && asset) return asset;
			Object placeholder;
			if (path.StartsWith("Sounds/")) placeholder = new AudioClip { name = LastPart(path) };
			else if (path.EndsWith("_Material")) placeholder = new Material((Shader)null) { name = LastPart(path) };
			else placeholder = new GameObject(LastPart(path), true);
			_assets[path] = placeholder;
			return placeholder;
		}

		/// <summary>Objects of a type among scene objects (active or not) and loaded assets.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = Scene.FindAll(type, true);
			foreach (Object asset in _assets.Values)
			{
				if (!asset) continue;
				if (asset is GameObject go)
				{
					foreach (GameObject g in go.EnumerateTree(true))
					{
						if (type.IsInstanceOfType(g)) found.Add(g);
						foreach (Component c in g._components) if (type.IsInstanceOfType(c)) found.Add(c);
					}
				}
				else if (type.IsInstanceOfType(asset)) found.Add(asset);
			}
			return Scene.TypedArray(found, type);
		}

		/// <summary>Nothing is loaded from disk, so nothing to unload: returns an operation that is done.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}

		internal static void Reset() { _assets.Clear(); }

		private static string LastPart(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash >= 0 ? path.Substring(slash + 1) : path;
		}
	}
}
