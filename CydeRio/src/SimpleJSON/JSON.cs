/*
 * Static entry point that forwards the JSON string to JSONNode.Parse and returns whatever node it
 * produces.
 */
using UnityEngine;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
