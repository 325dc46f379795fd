/*
 * Stores a touch's screen position, defaulting to zero.
 */
using UnityEngine;

public class TouchInformation
{
    public Vector2 position;

    public TouchInformation(Vector2 pos, float t)
    {
        position = pos;
    }

    public TouchInformation()
    {
        position = Vector3.zero;
    }
}
