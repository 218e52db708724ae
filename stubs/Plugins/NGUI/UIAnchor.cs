// Stand-in for NGUI's anchors (UIAnchor, UIAnchor3d): keep their object at a point of the camera's view, offset by a fraction of the view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
	public Vector2 relativeOffset;

	// The view's centre plus relativeOffset, at the object's present distance from the camera.
	public void Update()
	{
		Camera cam = uiCamera != null ? uiCamera : UICamera.mainCamera;
		if (cam == null)
		{
			return;
		}
		float distance = cam.WorldToViewportPoint(transform.position).z;
		transform.position = cam.ViewportToWorldPoint(new Vector3(0.5f + relativeOffset.x, 0.5f + relativeOffset.y, distance));
	}
}

public class UIAnchor3d : UIAnchor
{
}
