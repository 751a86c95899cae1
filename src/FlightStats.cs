/*
 * Extends component stats with a flight class, damage amount and explosion radius, all stored
 * obscured.
 */
using UnityEngine;

[System.Serializable]
public class FlightStats : ComponentStats
{
    public FlightClassType flightClass;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt flightDamage;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat flightExplosionRadius;
}
