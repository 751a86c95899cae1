// Stand-in for CameraPathAnimator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CameraPathAnimator : MonoBehaviour
{
    public void Play() { }
    public void Pause() { }
}

