// Stand-in for DarkTonic Master Audio and its SpawnUtility: calls accepted, nothing played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
    public static float PlaylistMasterVolume { get; set; }
    public static void PlaySound(string sType, float volumePercentage = 1) { }
    public static void StopAllOfSound(string sType) { }
    public static void FadeOutAllOfSound(string sType, float fadeTime) { }
    public static void FireCustomEvent(string customEventName) { }
    public static void ChangePlaylistByName(string playlistName, bool start = true) { }
}

public class PlaylistController : MonoBehaviour
{
    public static List<PlaylistController> Instances { get; }
}

public static class SpawnUtility
{
    public static Transform Spawn(Transform spawn, Vector3 spawnPos, Quaternion spawnRotation) { throw new NotImplementedException(); }
    public static void Despawn(Transform spawned) { }
}


// TankManager.cs and TerritoryManager.cs import the namespace; the classes above stay global as
// the other callers expect.
namespace DarkTonic.MasterAudio
{
    internal static class NamespaceMarker { }
}
