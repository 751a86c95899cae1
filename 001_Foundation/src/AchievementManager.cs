using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;

public class AchievementManager : SingletonPersistent<AchievementManager>
{
    public int AirstrikesUsedAllTime;
    public int MinefieldsUsedAllTime;
    public void CheckAchievement(AchievementType type, int value, bool flag = true) { }
    public void ShipSunk(ShipClassType shipClass) { }
    public void ResetAchievements() { }
    public void OpenAchievementsUI() { }
}

