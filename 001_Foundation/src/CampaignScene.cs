using UnityEngine;

/// <summary>
/// The campaign map scene.
/// </summary>
public static partial class SceneSetup
{
    private static void CampaignMap()
    {
    }
}
