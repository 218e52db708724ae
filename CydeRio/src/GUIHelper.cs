/*
 * Small NGUI transform helpers that treat a label's local scale as its font size and change one
 * axis of a local position at a time.
 */
using UnityEngine;

/// <summary>
/// Layout helpers for the NGUI menus: a label's scale is its font size.
/// </summary>
public static class GUIHelper
{
    public static void SetFontSize(UILabel label, float size)
    {
        label.transform.localScale = new Vector3(size, size, 1f);
    }

    /// <summary>
    /// Multiplies by the y scale set by SetFontSize: a relativeSize.y of 1.5 at size 20 gives 30.
    /// </summary>
    public static float LabelHeight(UILabel label)
    {
        return label.relativeSize.y * label.transform.localScale.y;
    }

    public static void SetLocalPositionX(Component component, float x)
    {
        Vector3 pos = component.transform.localPosition;
        pos.x = x;
        component.transform.localPosition = pos;
    }

    public static void SetLocalPositionY(Component component, float y)
    {
        SetLocalPositionY(component.gameObject, y);
    }

    public static void SetLocalPositionY(GameObject go, float y)
    {
        Vector3 pos = go.transform.localPosition;
        pos.y = y;
        go.transform.localPosition = pos;
    }
}
