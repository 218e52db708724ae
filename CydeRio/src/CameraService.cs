/*
 * Declares a callback mapping a position and offset to a restricted position, plus an internal
 * two-member enum.
 */
using UnityEngine;

public delegate UnityEngine.Vector3 RestrictDelegate(Vector3 pos,Vector3 offset);

enum ServiceComponentIdent
{
    TabelCamera,
    UICamera,
}
