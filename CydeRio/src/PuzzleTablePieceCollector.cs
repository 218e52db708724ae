/*
 * Moves any object that collides with this one to a random local spot, x and z within -2..2 and y
 * 0.5.
 */
using UnityEngine;

public class PuzzleTablePieceCollector : MonoBehaviour
{
    public void OnCollisionEnter(Collision collision)
    {
        collision.transform.localPosition = new Vector3(Random.value * 4.0f - 2.0f, .5f, Random.value * 4.0f - 2.0f);
    }
}
