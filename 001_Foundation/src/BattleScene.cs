using UnityEngine;

/// <summary>
/// The battle scene: one setup for every battle map.
/// </summary>
public static partial class SceneSetup
{
    private static void Battle()
    {
    }
}
