/*
 * Holds assets assigned in the editor and finds sprites by exact, case-sensitive name through a
 * linear scan. It returns the first match, or null if none matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class SerializedAssets : MonoBehaviour
{
    [SerializeField] public RuntimeAnimatorController ButtonRuntimeAnimatorController;
    [SerializeField] public Font Font;
    [SerializeField] public Font BoldFont;
    [SerializeField] private List<Sprite> _sprites;

    public Sprite GetSprite(string name)
    {
        foreach (Sprite spr in _sprites)
        {
            if (spr.name.Equals(name))
            {
                return spr;
            }
        }
        return null;
    }
}
