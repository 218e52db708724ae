using UnityEngine;

/// <summary>
/// A menu that MenuManager switches by its GameObject name; it registers itself once every object
/// of the scene is awake.
/// </summary>
public class Menu : MonoBehaviour
{
    [SerializeField]
    private bool m_isStartMenu;

    [SerializeField]
    private string m_backMenu = string.Empty;

    public bool IsStartMenu
    {
        get { return m_isStartMenu; }
    }

    public string BackMenu
    {
        get { return m_backMenu; }
    }

    private void Start()
    {
        MenuManager.Instance.RegisterMenu(this);
    }

    private void OnDestroy()
    {
        MenuManager.Instance.UnRegisterMenu(this);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        BroadcastMessage("MenuShow", SendMessageOptions.DontRequireReceiver);
    }

    public void Hide(System.Action callback)
    {
        BroadcastMessage("MenuHide", SendMessageOptions.DontRequireReceiver);
        gameObject.SetActive(false);

        if (callback != null)
        {
            callback();
        }
    }
}
