/*
 * Declares a click-event payload of sender, message and object, a parameterless callback type, and
 * enums naming UI command kinds and toggleable settings.
 */
using UnityEngine;

public struct ButtonClickEventParameter
{
    public GameObject Sender;
    public string Message;
    public object Object;
}

public delegate void SimpleDelegate();

public enum UICommandType
{
    None,
    SendMessageToTargetGameObject,
    SendMessageToTypeRegistertObject,
    DebugLog,
    ChangeMenu,
    LoadScene,
    TutorialNext,
    GoHome
}

public enum ToggleType
{
    Sound,
    Music,
    ReferenceCard,
    SnapToGrid,
    RotateSnap,
    TopBar,
    /// <summary>
    /// None sits mid-list, so its value is 6, after TopBar 5.
    /// </summary>
    None,
    RotateDir,
    LockTable
}
