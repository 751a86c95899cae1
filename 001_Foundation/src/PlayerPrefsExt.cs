using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public static class PlayerPrefsExt
{
    public static bool GetBool(string key, bool defaultValue) { throw new NotImplementedException(); }
    public static void SetBool(string key, bool value) { }
}

