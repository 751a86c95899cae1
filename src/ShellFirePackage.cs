/// <summary>
/// Pairs a shell id with a TurretManager.
/// </summary>
public struct ShellFirePackage
{
    public int shellID;
    public TurretManager firingTurretManager;
}
