// Part of the Unity engine stand-in: cameras with real projection maths (nothing is rendered; the renderers they see get
// OnWillRenderObject).
using System;
using System.Linq;

namespace UnityEngine
{

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		float m_aspect = -1;

		public float aspect { get { return m_aspect > 0 ? m_aspect : (float)pixelWidth / Math.Max(1, pixelHeight); } set { m_aspect = value; } }
		public int pixelWidth => (int)(TargetWidth * rect.width);
		public int pixelHeight => (int)(TargetHeight * rect.height);
		public Rect pixelRect => new Rect(rect.x * TargetWidth, rect.y * TargetHeight, pixelWidth, pixelHeight);
		int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
		int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

		// The enabled camera tagged MainCamera.
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

		// Camera space looks down -z, as in Unity.
		public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;
		public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

		public Matrix4x4 projectionMatrix => orthographic
			? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
			: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var view = worldToCameraMatrix.MultiplyPoint3x4(p);
			var clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1);
			float w = clip.w == 0 ? 1 : clip.w;
			return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(pixelRect.x + v.x * pixelWidth, pixelRect.y + v.y * pixelHeight, v.z);
		public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3((s.x - pixelRect.x) / pixelWidth, (s.y - pixelRect.y) / pixelHeight, s.z);

		// z is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float nx = v.x * 2 - 1, ny = v.y * 2 - 1;
			float halfH = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return cameraToWorldMatrix.MultiplyPoint3x4(new Vector3(nx * halfH * aspect, ny * halfH, -v.z));
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));

		public Ray ViewportPointToRay(Vector3 v)
		{
			var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));

		// Nothing is drawn.
		public void Render() { }

		// While the enabled cameras render, each renderer whose position one of them sees gets OnWillRenderObject, once for
		// each such camera.
		internal static void WillRenderObjects()
		{
			var renderers = FindObjectsOfType<Renderer>().Where(r => r.enabled).ToArray();
			foreach (var cam in FindObjectsOfType<Camera>().Where(c => c.enabled))
			{
				Matrix4x4 view = cam.worldToCameraMatrix, projection = cam.projectionMatrix;
				foreach (var r in renderers)
				{
					var v = view.MultiplyPoint3x4(r.transform.position);
					var clip = projection * new Vector4(v.x, v.y, v.z, 1);
					// Only the renderer's position is tested against the view, whereas Unity tests
					// the renderer's bounds, so an object whose centre is off-screen while part of
					// it shows gets no call here.
					if (-v.z >= cam.nearClipPlane && -v.z <= cam.farClipPlane && Math.Abs(clip.x) <= clip.w && Math.Abs(clip.y) <= clip.w)
						Engine.Send(new[] { r.gameObject }, "OnWillRenderObject", null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

	}
}
