// Part of the Unity engine stand-in: the host's side (the player's part), used only by example/ and the tests.
//
// Host API:
//   EngineHost.RegisterScene(string name, Action builder)  SceneManager.LoadScene(name) runs the builder at the end of
//       the frame, after destroying the objects not kept by DontDestroyOnLoad; then every serialized field the builder left
//       unset (public or [SerializeField] fields of the new scripts) gets what a scene file would give it: a blank object
//       of the field's type named after the field (components on a new child object), empty arrays and lists, "" for
//       strings; only then Awake/OnEnable run, Start in the next frame. Random's sequence starts anew with each scene.
//   EngineHost.SetNone(Component c, string field)  a reference the builder's scene file sets to None: it gets no blank.
//   EngineHost.LoadScene(string name)       loads a scene at once (the same steps).
//   EngineHost.AssetProvider                Func<string path, Type type, Object>: asked by Resources.Load for what is not
//       a file under the resources folder (PUZZLE_RESOURCES_DIR, default the nearest CydeRio/Resources upward).
//   EngineHost.CreatePrefab(string name)    a game object kept outside the scene (never active, never found, kept across
//       scene loads) to build prefabs on; Object.Instantiate copies it into the scene. Prefabs are not filled with blanks.
//   EngineHost.RunFrame() / RunFrames(int n) / RunSeconds(float seconds)
//       run frames of FrameDelta simulated seconds (default 1/60): fixed updates, each with its physics step (joints carry
//       their connected bodies, released bodies that use gravity fall onto the collider under them, box colliders that
//       touch raise OnCollision/OnTrigger Enter, Stay and Exit; Physics.IgnoreLayerCollision sets the project's layer
//       matrix), Start, Update, invokes, coroutines, LateUpdate, OnWillRenderObject for the renderers an enabled camera
//       sees, end-of-frame coroutines, destruction, pending scene load. Nothing depends on the wall clock.
//   EngineHost.SetTouches(params Touch[]), PressKey(KeyCode)
//       input state for the following frames (a pressed key holds for one frame).
//   EngineHost.Click(GameObject target)     a tap at the object's screen point: OnPointerDown, OnPointerUp, OnPointerClick,
//       each on the nearest enabled handler from the target upwards (a Button's onClick runs if it is interactable); false if nothing took the click.
//       EventTrigger entries fire the same way, or directly: trigger.OnPointerDown(new PointerEventData(null)).
//   EngineHost.LogOutput                    TextWriter that Debug.Log* write to (null: quiet); Application.logMessageReceived
//       is raised for every message either way, exceptions thrown by scripts included.
//   EngineHost.QuitRequested                set by Application.Quit.
//   EngineHost.Platform                     the device the player runs on (null: this machine's editor); Application.platform
//       and Application.isEditor follow it. On Android, AndroidJavaObject's GetStatic and CallStatic ask the device's Java
//       side: the SDK level (PUZZLE_ANDROID_SDK, default 23), the activity, and the maker's permission helper, which logs
//       the permission the app asks for and waits for the player.
//   EngineHost.AnswerPermission(bool granted)  the player's answer to that request, sent back to the game as the helper
//       does; false if no request waits.
//   EngineHost.Reset()                      destroys every object, forgets the scene, invokes, coroutines, time, input,
//       the random seed and the PlayerPrefs cache (the file stays).
// Settings: PUZZLE_DATA_DIR (persistentDataPath and temporaryCachePath below it), PUZZLE_RESOURCES_DIR, PUZZLE_APP_VERSION,
// PUZZLE_ANDROID_SDK.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameDelta = 1f / 60;
		public static Func<string, Type, Object> AssetProvider;
		public static TextWriter LogOutput;
		public static bool QuitRequested { get; internal set; }
		public static RuntimePlatform? Platform;

		public static void RegisterScene(string name, Action builder) { SceneManagement.SceneManager.s_builders[name] = builder; }

		public static void SetNone(Component component, string field) { Cloner.s_none.Add((component, field)); }

		public static void LoadScene(string name)
		{
			SceneManagement.SceneManager.LoadScene(name);
			SceneManagement.SceneManager.LoadPending();
		}

		public static GameObject CreatePrefab(string name) => new GameObject(name) { m_asset = true, m_dontDestroy = true };

		public static void RunFrame()
		{
			Engine.Frame(FrameDelta);
			Input.s_keysDown.Clear();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static void RunSeconds(float seconds)
		{
			float end = Time.unscaledTime + seconds - FrameDelta / 2;
			while (Time.unscaledTime < end) RunFrame();
		}

		public static void SetTouches(params Touch[] touches) { Input.s_touches = touches; }

		public static void PressKey(KeyCode key) { Input.s_keysDown.Add(key); }

		public static bool AnswerPermission(bool granted) => AndroidDevice.Answer(granted);

		// A tap on the object: pointer down, up and click, each to the nearest object upwards that handles it.
		public static bool Click(GameObject target)
		{
			if (target == null || !target.activeInHierarchy) return false;
			var data = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = ScreenPoint(target) };
			Handler<EventSystems.IPointerDownHandler>(target)?.OnPointerDown(data);
			Handler<EventSystems.IPointerUpHandler>(target)?.OnPointerUp(data);
			var click = Handler<EventSystems.IPointerClickHandler>(target);
			click?.OnPointerClick(data);
			return click != null;
		}

		// Where the object shows on the screen: the middle of a UI rectangle, or a 3D object seen by the main camera.
		static Vector2 ScreenPoint(GameObject go)
		{
			var rt = go.transform as RectTransform;
			var world = rt != null ? rt.TransformPoint(rt.rect.center) : go.transform.position;
			var canvas = go.GetComponentsInParent<Canvas>(true).LastOrDefault();
			var cam = canvas == null ? Camera.main : canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
		}

		static T Handler<T>(GameObject go) where T : class
		{
			for (var t = go.transform; t != null; t = t.parent)
			{
				var h = t.gameObject.GetComponents<T>().FirstOrDefault(c => ((Behaviour)(object)c).isActiveAndEnabled);
				if (h != null) return h;
			}
			return null;
		}

		public static void Reset()
		{
			Engine.Reset();
			SceneManagement.SceneManager.s_active = SceneManagement.SceneManager.s_pending = null;
			Time.Reset();
			Random.Reset();
			PlayerPrefs.ClearCache();
			Input.s_touches = new Touch[0];
			Input.s_keysDown.Clear();
			QuitRequested = false;
			Platform = null;
			AndroidDevice.s_permissionAsked = null;
		}
	}
}
