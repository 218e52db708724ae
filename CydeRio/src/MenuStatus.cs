/*
 * Menu states: Dissabled 0, Enabled 1, Changing 2; Dissabled is the default.
 */
using UnityEngine;
 

public enum MenuStatus
{
    Dissabled,
    Enabled,
    Changing
}
