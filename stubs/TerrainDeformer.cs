// Stand-in for TerrainDeformer: digs a crater in the terrain of its object, which the Terrain
// stand-in's SampleHeight answers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TerrainDeformer : MonoBehaviour
{
    public float craterSize;
    public void Damage(Vector3 position, float depth)
    {
        GetComponent<Terrain>().Lower(position, craterSize, depth);
    }
}

