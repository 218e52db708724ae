/*
 * Forwards this object's OnWillRenderObject callback to m_target; having no receiver there is not
 * an error.
 */
using UnityEngine;

public class ProxyOnWillRenderObject : MonoBehaviour
{
    [SerializeField] private GameObject m_target;

    public void OnWillRenderObject()
    {
        m_target.SendMessage("OnWillRenderObject", SendMessageOptions.DontRequireReceiver);
    }
}
