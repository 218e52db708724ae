/*
 * Callback carrying an error string, the puzzle container and the loaded texture together.
 */
using UnityEngine;

namespace CydeRio
{
    public delegate void OnImageLoaded(string error, PuzzleContainer puzzleContainer, Texture2D texture);
}
