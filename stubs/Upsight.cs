// Stand-in for the Upsight SDK: calls accepted, nothing sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class Upsight
{
    /// <summary>
    /// Ignores its tokens and secret; no session is started.
    /// </summary>
    public static void init(string androidAppToken, string androidAppSecret, string gcmProjectNumber = null) { }
    public static void requestAppOpen() { }
    public static void registerForPushNotifications() { }
    public static void sendContentRequest(string placementID, bool showsOverlayImmediately, bool shouldAnimate = true, Dictionary<string, object> dimensions = null) { }
}

