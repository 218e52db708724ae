/*
 * Four tracking modes, Biggest 0 through Decrement 3; Biggest is the default.
 */
using UnityEngine;

public enum TrackType
{
    Biggest,
    Smallest,
    Incriment,
    Decrement
}
