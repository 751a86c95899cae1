using UnityEngine;

[System.Serializable]
public class ComponentStats
{
    public ComponentTypes componentType;

    public ComponentStatus componentStatus;

    /// <summary>
    /// The current health and the maximum are obscured values so memory editors cannot easily
    /// change them.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt componentHealth;    // armor position health points applied to the ship's HP total
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt componentHealthMax;        // initialized value that health is reset to when armor kit is repaired
 
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt secondaryDamage;    // weapons type damage amount applied if the turret is destroyed and it is marked with canDoDamage

    public string componentName;

    // used for marking the position where components (flight or turret) can eb selected on the user interface,
    // and then the fire order is sent from that position in the mission or on the board.
    public Vector2 componentSelectorPosition;
}
