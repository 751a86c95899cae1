// Stand-in for Tasharen Fog of War: revealers and what a team can see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class FOWRenderers : MonoBehaviour
{
    public bool isHiddenOverride;
    public bool isVisible { get; }
    public void Rebuild() { }
}

public class FOWRevealer : MonoBehaviour
{
    public Vector2 range;
    public bool isActive;
    public void Rebuild() { }
}

public class FOWSystem : MonoBehaviour
{
    public static FOWSystem instance;
    public int blurIterations;
}

