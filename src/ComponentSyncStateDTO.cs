/// <summary>
/// Holds a component's status and health as two plain integers.
/// </summary>
public class ComponentSyncStateDTO
{
    public int componentStatus;
    public int componentHealth;
}
