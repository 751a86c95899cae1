using UnityEngine;

/// <summary>
/// The scenes the game loads, as plain setup code in place of scene files: each makes the objects
/// the code finds or binds, with their field values.
/// </summary>
public static class SceneSetup
{
    public static void Register()
    {
        PlayerLoop.RegisterScene("MainMenu", MainMenu);
    }

    /// <summary>
    /// Globals and StatsManager are made only once: they are kept across scene loads.
    /// </summary>
    private static void MainMenu()
    {
        if (Object.FindObjectsOfType(typeof(Globals)).Length == 0)
            new GameObject("Globals").AddComponent<Globals>();
        if (Object.FindObjectsOfType(typeof(StatsManager)).Length == 0)
            new GameObject("StatsManager").AddComponent<StatsManager>();
    }
}
