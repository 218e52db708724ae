// Part of the Unity engine stand-in: scenes, built by the builders the host registers under the scene names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		internal static string s_active, s_pending;

		public static Scene GetActiveScene() => new Scene { name = s_active };

		// As in Unity, the scene changes at the end of the current frame (or at the start of the next one).
		public static void LoadScene(string sceneName) { s_pending = sceneName; }

		internal static void LoadPending()
		{
			if (s_pending == null) return;
			string name = s_pending;
			s_pending = null;
			foreach (var go in Engine.gameObjects.ToArray())
				if (go.transform.m_parent == null && !go.m_dontDestroy && !go.m_asset) Engine.DestroyNow(go);
			if (!s_builders.TryGetValue(name, out var builder))
			{
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered by the host");
				return;
			}
			s_active = name;
			// The random sequence starts anew with each scene, as at the engine's start, so that what a scene lays out does
			// not hang on how many draws the frames before it took.
			Random.Reset();
			Engine.suspended++;
			var created = Engine.createdDuringLoad = new List<GameObject>();
			try
			{
				builder();
				// Prefabs (EngineHost.CreatePrefab) keep what their builder set, as prefab assets do.
				foreach (var go in created.Where(g => !g.transform.root.gameObject.m_asset).ToArray())
					foreach (var c in go.m_components.ToArray()) Cloner.FillUnset(c, 0);
			}
			finally
			{
				Engine.createdDuringLoad = null;
				Engine.suspended--;
			}
			Engine.RefreshAll(Engine.behaviours);
		}
	}
}
