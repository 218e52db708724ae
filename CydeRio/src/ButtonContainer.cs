/*
 * Exposes the icon sprite and the label, and lets callers move the button, size its background and
 * set its label's font size through GUIHelper.
 */
using UnityEngine;

/// <summary>
/// An NGUI button made of a background sprite, an icon and a label.
/// </summary>
public class ButtonContainer : MonoBehaviour
{
    [SerializeField]
    private UISprite m_background;

    [SerializeField]
    private UISprite m_icon;

    [SerializeField]
    private UILabel m_label;

    public UISprite Icon
    {
        get { return m_icon; }
    }

    public UILabel Label
    {
        get { return m_label; }
    }

    public void SetPosition(int x, int y)
    {
        // Keeps the current z, so only x and y change.
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);
    }

    public void SetBackgroundSize(float width, float height)
    {
        // Size is applied as the background's scale, with z fixed at 1.
        m_background.transform.localScale = new Vector3(width, height, 1f);
    }

    public void SetFontSize(int size)
    {
        GUIHelper.SetFontSize(m_label, size);
    }
}
