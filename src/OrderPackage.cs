/*
 * Carries one order: mode, angle, power and distance, three target positions, salvo flag, powerup
 * target index, shell offsets and depth, mostly as obscured values.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public struct OrderPackage {

    public ObjectModeType orderMode;
    public ObscuredFloat angle;
    public ObscuredFloat power;
    public ObscuredFloat powerDistance;
    public ObscuredVector3 targetPosition;
    public ObscuredVector3 postAngleTargetPosition;
    public ObscuredVector3 placeholderTargetPosition;
    public ObscuredBool salvoFire;
    public ObscuredInt powerupTargetIndex;
    public ObscuredVector2[] shellOffsets;
    public SubmergedStatusType depth;
}
