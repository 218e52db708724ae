/*
 * Join outcomes; NotJoined is 0, separating it from a fresh or repeated join.
 */
using UnityEngine;

public enum JoinResult
{
    NotJoined,
    Joined,
    AlreadyJoined
}
