// Stand-in for the Facebook SDK: sign-in answers "not signed in".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public sealed class FB
{
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null) { }
    public static void ActivateApp() { }
}

public delegate void HideUnityDelegate(bool isGameShown);

public delegate void InitDelegate();

