/*
 * Carries one damage event: an obscured amount and position, a GameObject, a BasicType, a
 * ShellType, and flags that allow damage smoke and messages.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public struct DamagePackage
{
    public ObscuredInt damageAmount;
    public ObscuredVector3 damagePosition;

    public GameObject damageObject;
    public BasicType damagedBasicType;

    public bool allowDamageSmoke;
    public bool allowDamageMessage;
    public ShellType shellType;
}
