/*
 * Chooses between running menu animations in sequence or simultaneously; Sequence is default.
 */
using UnityEngine;

 

public enum MenuAnimationTiming
{
    Sequence,
    Simultaneously
}
