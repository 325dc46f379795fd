/*
 * Serializable record of an object's extent along X and Z, with readable text output.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectBounds {

    public float minX;
    public float maxX;
    public float minZ;
    public float maxZ;

    public override string ToString ()
    {
        return String.Format("MinX: {0} MaxX: {1} MinZ: {2} MaxZ: {3}", minX, maxX, minZ, maxZ);
    }
}
