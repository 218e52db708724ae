// Stand-in for NGUI's controls (UIPopupList, UICheckbox, UISlider, UIColorPicker, UIButtonMessage): plain state, driven by UICamera's messages.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	// Told functionName(selection) when the selection changes.
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	string m_selection;

	public string selection
	{
		get { return m_selection; }
		set
		{
			if (m_selection == value)
			{
				return;
			}
			m_selection = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;

	void OnClick()
	{
		isChecked = !isChecked;
	}
}

public class UISlider : MonoBehaviour
{
	// Told functionName(sliderValue) when the value changes.
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	float m_value = 1f;

	public float sliderValue
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_value)
			{
				return;
			}
			m_value = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			SetFromTouch();
		}
	}

	void OnDrag(Vector2 delta)
	{
		SetFromTouch();
	}

	// The value is where the touch meets the slider's plane, across the width of its box collider.
	void SetFromTouch()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		Camera cam = UICamera.currentCamera;
		if (box == null || cam == null || box.size.x == 0f)
		{
			return;
		}
		Ray ray = cam.ScreenPointToRay(UICamera.currentTouch.pos);
		Vector3 normal = transform.forward;
		float along = Vector3.Dot(ray.direction, normal);
		if (along == 0f)
		{
			return;
		}
		Vector3 hit = ray.origin + ray.direction * (Vector3.Dot(transform.position - ray.origin, normal) / along);
		Vector3 local = transform.InverseTransformPoint(hit);
		sliderValue = (local.x - (box.center.x - box.size.x * 0.5f)) / box.size.x;
	}
}

public class UIColorPicker : MonoBehaviour
{
}

// Sends functionName to the target (its own object if none) when clicked.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		GameObject receiver = target != null ? target : gameObject;
		if (!string.IsNullOrEmpty(functionName))
		{
			receiver.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
