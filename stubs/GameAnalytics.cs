// Stand-in for GameAnalytics: calls accepted, nothing sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class GA : MonoBehaviour
{
    public static GA_API API { get; }
}

public class GA_API
{
    public GA_Design Design { get; }
}

public class GA_Design
{
    public void NewEvent(string eventName) { }
}

