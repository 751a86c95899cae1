using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public static class MonoBehaviourExt
{
    public static T GetComponenetInParent<T>(MonoBehaviour behaviour) where T : Component { throw new NotImplementedException(); }
}

