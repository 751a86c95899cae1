// Stand-in for DarkTonic Master Audio and its SpawnUtility: the sound calls are accepted and nothing
// is played (the playlist volume is kept); playlist controllers list themselves; Spawn and Despawn
// instantiate and destroy.
using System.Collections.Generic;
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
    public static float PlaylistMasterVolume { get; set; } = 1f;
    public static void PlaySound(string sType, float volumePercentage = 1) { }
    public static void StopAllOfSound(string sType) { }
    public static void FadeOutAllOfSound(string sType, float fadeTime) { }
    public static void FireCustomEvent(string customEventName) { }
    public static void ChangePlaylistByName(string playlistName, bool start = true) { }
}

public class PlaylistController : MonoBehaviour
{
    private static readonly List<PlaylistController> instances = new List<PlaylistController>();

    /// <summary>The controllers that exist: each adds itself when it wakes and leaves when destroyed.</summary>
    public static List<PlaylistController> Instances
    {
        get
        {
            instances.RemoveAll(p => p == null);
            return instances;
        }
    }

    private void Awake()
    {
        instances.Add(this);
    }

    private void OnDestroy()
    {
        instances.Remove(this);
    }
}

public static class SpawnUtility
{
    /// <summary>A copy of the object at the position and rotation; its transform.</summary>
    public static Transform Spawn(Transform spawn, Vector3 spawnPos, Quaternion spawnRotation)
    {
        return ((GameObject)Object.Instantiate(spawn.gameObject, spawnPos, spawnRotation)).transform;
    }

    public static void Despawn(Transform spawned)
    {
        if (spawned != null)
            Object.Destroy(spawned.gameObject);
    }
}

// TankManager.cs and TerritoryManager.cs import the namespace; the classes above stay global as
// the other callers expect.
namespace DarkTonic.MasterAudio
{
    internal static class NamespaceMarker { }
}
