/*
 * Four swipe directions: Left 0, Right 1, Up 2, Down 3.
 */
using UnityEngine;

public enum SwipeDirection
{
    Left,
    Right,
    Up,
    Down
}
