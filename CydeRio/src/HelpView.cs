/*
 * A panel shown and hidden by activating its game object; it hides itself in Awake, so it starts
 * closed.
 */
using UnityEngine;

/// <summary>
/// The in-game help panel.
/// </summary>
public class HelpView : MonoBehaviour
{
    private void Awake()
    {
        Hide();
    }

    public bool Visible
    {
        get { return gameObject.activeSelf; }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
