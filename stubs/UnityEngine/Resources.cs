// Part of the Unity engine stand-in: assets loaded by path from CydeRio/Resources (or the host's asset provider).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public string text => Encoding.UTF8.GetString(m_bytes);
		public byte[] bytes => m_bytes;
		public override string ToString() => text;
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			var awake = type.GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			// Only Awake is called here; Unity's CreateInstance also calls OnEnable.
			awake?.Invoke(o, null);
			return o;
		}
	}

	// Paths have no extension and any extension matches, as in Unity; text and data files load as TextAsset,
	// .png/.jpg as Texture2D; anything else goes to the host's asset provider (EngineHost.AssetProvider).
	public static class Resources
	{
		static string s_root;

		internal static string Root
		{
			get
			{
				if (s_root != null) return s_root;
				var env = Environment.GetEnvironmentVariable("PUZZLE_RESOURCES_DIR");
				if (!string.IsNullOrEmpty(env)) return s_root = env;
				for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				{
					var candidate = Path.Combine(dir.FullName, "CydeRio", "Resources");
					if (Directory.Exists(candidate)) return s_root = candidate;
				}
				return s_root = "";
			}
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type type)
		{
			var found = FromFile(path, type);
			if (found == null && EngineHost.AssetProvider != null) found = EngineHost.AssetProvider(path, type);
			return found != null && type.IsInstanceOfType(found) ? found : null;
		}

		static Object FromFile(string path, Type type)
		{
			var full = Path.Combine(Root, path.Replace('\\', '/'));
			var dir = Path.GetDirectoryName(full);
			if (Root.Length == 0 || !Directory.Exists(dir)) return null;
			var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			if (file == null) return null;
			var ext = Path.GetExtension(file).ToLowerInvariant();
			var bytes = File.ReadAllBytes(file);
			Object asset;
			if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				asset = tex;
			}
			else if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object)) asset = new TextAsset(bytes);
			else return null;
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		public static void UnloadAsset(Object asset)
		{
			if (asset != null && !(asset is GameObject) && !(asset is Component)) asset.m_destroyed = true;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Only forces a garbage collection; the returned operation has no members here, unlike
			// Unity's, which reports isDone and progress.
			GC.Collect();
			return new AsyncOperation();
		}
	}

	public class AsyncOperation : YieldInstruction { }
}
