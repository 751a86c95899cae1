/*
 * Declares two ObjectStats subclasses, one adding faction, class and name and one adding nothing,
 * plus a flat DTO of ship, turret, captain and position data.
 */
using UnityEngine;
using System;
using Mvvm;

public class ShipName : ObjectStats
{
    public FactionType Faction;
    public ShipClassType Type;
    public string Name;
}
[System.Serializable]
public class ShipStats : ObjectStats
{
}

public class ObjectStatsDTO
{
    public int ShipClass;
    public string ShipName;
    public int[] TurretClass;
    public string CaptainName;
    public int CaptainExperience;
    public int[] CaptainPerks;
    public int objectPositionID;

    public ObjectStatsDTO()
    {
    }

    public ObjectStatsDTO(ObjectStats stat)
    {
    }
}
