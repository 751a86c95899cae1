using System.Collections.Generic;
using UnityEngine;
using Mvvm;

// Data with Faction to get a preset captain from a list
[System.Serializable]
public class CaptainStats
{
    /// <summary>
    /// Used to pick a preset captain for this faction from a list.
    /// </summary>
    public FactionType faction;
	public string captainName;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt captainExperience = 50;
    public bool availableForSingleBattles;
    public List<CaptainPerkType> captainPerks;
}
