using UnityEngine;

/// <summary>
/// The fleet setup, which BFFleetMenu instantiates: FleetSetupMenuManager with its UI.
/// </summary>
public static partial class SceneSetup
{
    private static GameObject FleetSetupPrefab()
    {
        return PlayerLoop.Prefab("FleetManager", null);
    }
}
