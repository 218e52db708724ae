/*
 * Three-method contract letting a GUI show, hide and reset itself for tutorials.
 */
using UnityEngine;

public interface ITutorialGui
{
    void TutorialShow();

    void TutorialHide();

    void TutorialReset();
}
