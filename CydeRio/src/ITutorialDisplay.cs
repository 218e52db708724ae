/*
 * Contract for a tutorial overlay: text, sprite, placement rect and button option are set as
 * properties, then the overlay is shown or hidden, with a separate mask rect and indexed elements
 * placed at a position and angle.
 */
using System;
using UnityEngine;

/// <summary>
/// None is 0, so an unset option shows no extra button.
/// </summary>
public enum TutorialStepDisplayOption
{
    None,
    ShowSkipButton,
    ShowNextButton,
    ShowLaterAndYesButton
}

public interface ITutorialDisplay
{
    String Text { set; get; }

    String Sprite { set; get; }

    Rect Rect { set; get; }

    TutorialStepDisplayOption Option { get; set; }

    void Show();

    void Hide();

    void ShowMask(Rect rect);

    void HideMask();

    void ShowElement(Vector3 pos, String elementId, int index,float angle);

    void HideElement(int index);
}
