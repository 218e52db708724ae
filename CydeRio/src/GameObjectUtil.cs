/*
 * Sets a layer on a game object and, depth-first, on all of its descendants.
 */
using UnityEngine;

public static class GameObjectUtil
{
    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }
}
