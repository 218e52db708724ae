// Stand-in for NGUI's UICamera: turns the engine's touches (EngineHost.SetTouches) into a touch list and NGUI's OnPress/OnDrag/OnClick messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		// The object under the touch in this frame, and the one it went down on.
		public GameObject hoveredObject;
		internal GameObject pressed;
		internal Camera camera;
		// Down and still over the object it went down on.
		public bool isRelevant;
		public TouchPhase Phase;
		internal int id;
		internal bool lifted;
	}

	public int eventReceiverMask = -1;

	static readonly List<UICamera> s_cameras = new List<UICamera>();
	static readonly List<MouseOrTouch> s_touches = new List<MouseOrTouch>();
	static MouseOrTouch[] s_list = new MouseOrTouch[0];
	static int s_frame = -1;

	public static MouseOrTouch currentTouch;
	public static Camera currentCamera;

	// The camera of the first UICamera in use.
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in s_cameras)
			{
				if (c.isActiveAndEnabled)
				{
					return c.GetComponent<Camera>();
				}
			}
			return null;
		}
	}

	public static int touchCount
	{
		get
		{
			Process();
			return s_list.Length;
		}
	}

	// The touches of this frame, oldest first; with a target, only those over it.
	public static MouseOrTouch[] GetTouchList(GameObject target)
	{
		Process();
		return target == null ? s_list : Array.FindAll(s_list, t => t.hoveredObject == target);
	}

	void Awake()
	{
		s_cameras.Add(this);
	}

	void OnDestroy()
	{
		s_cameras.Remove(this);
	}

	void Update()
	{
		Process();
	}

	// Runs once a frame, on the first look at the touches or in any UICamera's Update, whichever comes first.
	static void Process()
	{
		if (s_frame == Time.frameCount)
		{
			return;
		}
		s_frame = Time.frameCount;
		s_touches.RemoveAll(t => t.lifted);
		List<Touch> input = new List<Touch>(Input.touches);
		foreach (MouseOrTouch t in s_touches)
		{
			int i = input.FindIndex(x => x.fingerId == t.id);
			t.lifted = i < 0 || input[i].phase == TouchPhase.Ended || input[i].phase == TouchPhase.Canceled;
			Vector2 pos = i < 0 ? t.pos : input[i].position;
			t.delta = pos - t.pos;
			t.pos = pos;
			t.totalDelta += t.delta;
			t.Phase = t.lifted ? TouchPhase.Ended : (t.delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved);
			if (i >= 0)
			{
				input.RemoveAt(i);
			}
		}
		foreach (Touch touch in input)
		{
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{
				s_touches.Add(new MouseOrTouch { id = touch.fingerId, pos = touch.position, Phase = TouchPhase.Began });
			}
		}
		foreach (MouseOrTouch t in s_touches)
		{
			Raycast(t);
			if (t.Phase == TouchPhase.Began)
			{
				t.pressed = t.hoveredObject;
			}
			t.isRelevant = !t.lifted && t.pressed != null && t.pressed == t.hoveredObject;
		}
		s_list = s_touches.ToArray();
		foreach (MouseOrTouch t in s_list)
		{
			currentTouch = t;
			currentCamera = t.camera;
			if (t.pressed == null)
			{
				continue;
			}
			if (t.Phase == TouchPhase.Began)
			{
				t.pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			}
			else if (t.Phase == TouchPhase.Moved)
			{
				t.pressed.SendMessage("OnDrag", t.delta, SendMessageOptions.DontRequireReceiver);
			}
			else if (t.Phase == TouchPhase.Ended)
			{
				t.pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				if (t.pressed != null && t.hoveredObject == t.pressed)
				{
					t.pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		currentTouch = s_list.Length > 0 ? s_list[0] : null;
		currentCamera = currentTouch != null ? currentTouch.camera : mainCamera;
	}

	// The nearest collider under the touch, trying the event cameras from the highest depth down.
	static void Raycast(MouseOrTouch t)
	{
		t.hoveredObject = null;
		t.camera = mainCamera;
		foreach (UICamera c in s_cameras.OrderByDescending(x => x.GetComponent<Camera>().depth))
		{
			if (!c.isActiveAndEnabled)
			{
				continue;
			}
			Camera cam = c.GetComponent<Camera>();
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(t.pos), out hit, cam.farClipPlane, c.eventReceiverMask))
			{
				t.hoveredObject = hit.collider.gameObject;
				t.camera = cam;
				return;
			}
		}
	}
}
