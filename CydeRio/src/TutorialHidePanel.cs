/*
 * Registers this object with TutorialManager under its GameObject name so the tutorial can show or
 * hide it; resetting shows it again.
 */
using UnityEngine;

public class TutorialHidePanel : MonoBehaviour, ITutorialGui
{
    void Awake()
    {
        Services.TutorialManager.RegisterGui(gameObject.name, this);
    }

    void MenuShow()
    {
    }

    public void TutorialShow()
    {
        gameObject.SetActive(true);
    }

    public void TutorialHide()
    {
        gameObject.SetActive(false);
    }

    public void TutorialReset()
    {
        TutorialShow();
    }
}
