using UnityEngine;

/// <summary>
/// The top bar of the game menu; on the score screen its home button pulses until the game menu
/// shows again.
/// </summary>
public class TopBarView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_homeButton;

    private Vector3 m_homeScale;

    private void Awake()
    {
        m_homeScale = m_homeButton.transform.localScale;
    }

    private void MenuShow()
    {
        TweenScale tween = m_homeButton.GetComponent<TweenScale>();
        if (tween != null)
        {
            tween.enabled = false;
        }
        m_homeButton.transform.localScale = m_homeScale;
    }

    public void AnimateHomeButton()
    {
        m_homeButton.transform.localScale = m_homeScale;
        TweenScale tween = TweenScale.Begin(m_homeButton, 0.5f, m_homeScale * 1.2f);
        tween.style = UITweener.Style.PingPong;
    }
}
