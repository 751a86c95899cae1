using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class AirplanePath : MonoBehaviour
{
    public Transform plane;
    public float speed;
    public void StartPath() { }
}

