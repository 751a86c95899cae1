// Stand-in for TerrainDeformer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TerrainDeformer : MonoBehaviour
{
    public float craterSize;
    public void Damage(Vector3 position, float depth) { }
}

