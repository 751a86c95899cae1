/// <summary>
/// Carries five public integer fields of battle state, with no behavior or validation.
/// </summary>
public class BattleManagerSyncStateDTO {
    public int turnNumber;
    public int currentPlayerIndex;
    public int currentExperiencePoints;
    public int currentTurnObjectIndex;
    public int currentSelectedObjectIndex;
}
