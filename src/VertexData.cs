/*
 * Holds one public array of vertex positions and has no behaviour.
 */
using UnityEngine;

public class VertexData
{
    public Vector3[] permaVerts;
}
