/*
 * Holds a turret component's data on top of ComponentStats: its class, size, orientation and shell
 * type, its firing figures (damage, range, blast radius, arc, shells, reload) in obscured types,
 * and salvo, ground-target and automatic flags.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TurretStats : ComponentStats
{
    public TurretClassType turretClass;
    public TurretSizeType turretSize;
    public TurretOrientationType turretOrientation;
    public ShellType shellType;
    public ObscuredInt turretDamage;
    public ObscuredFloat turretRange;
    public ObscuredFloat turretExplosionRadius;
    public ObscuredFloat turretFiringArc;
    public ObscuredFloat turretDefaultRotation;
    public ObscuredInt turretShellCount;
    public ObscuredInt turretShotsPerTurn;
    public ObscuredInt turretTurnsToReload;
    public bool turretCanSalvo;
    public bool turretCanTargetGroundForces;
    public bool turretIsAutomatic;
}

