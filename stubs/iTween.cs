// Stand-in for iTween.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class iTween : MonoBehaviour
{
    public static Hashtable Hash(params object[] args) { throw new NotImplementedException(); }
    public static void MoveBy(GameObject target, Hashtable args) { }
    public static void MoveTo(GameObject target, Hashtable args) { }
    public static void RotateAdd(GameObject target, Hashtable args) { }
    public static void Stop(GameObject target) { }
    public static GameObject CameraFadeAdd() { throw new NotImplementedException(); }
    public static void CameraFadeFrom(Hashtable args) { }
    public static void CameraFadeTo(float amount, float time) { }
}

