/*
 * On Awake, publishes this object's TableCamera or UICamera into Services according to the
 * serialized ident; other idents register nothing.
 */
using UnityEngine;

public class RegisterServiceComponent : MonoBehaviour
{
    [SerializeField]
    private ServiceComponentIdent m_ident;

    private void Awake()
    {
        switch(m_ident)
        {
            case ServiceComponentIdent.TabelCamera: Services.TableCamera = GetComponent<TableCamera>(); break;
            case ServiceComponentIdent.UICamera: Services.UICamera = GetComponent<UICamera>(); break;
        }
    }
}
