/*
 * Declares OnNewsUpdatedHandler, a callback type with no parameters and no result.
 */
using UnityEngine;

namespace RenmeRia
{
    public delegate void OnNewsUpdatedHandler();
}
