using System;
using UnityEngine;

/// <summary>
/// The achievements, kept in PlayerPrefs: each has a count ("achievement.&lt;TYPE&gt;") and is
/// earned when the count reaches its goal, the number its name ends in (SINK_FRIGATES_10: ten) or
/// else one. Airstrikes and minefields used are counted over all games toward their achievements.
/// </summary>
public class AchievementManager : SingletonPersistent<AchievementManager>
{
    private const string Prefix = "achievement.";

    public int AirstrikesUsedAllTime
    {
        get { return PlayerPrefs.GetInt(Prefix + "airstrikesUsed", 0); }
        set
        {
            PlayerPrefs.SetInt(Prefix + "airstrikesUsed", value);
            CheckAchievement(AchievementType.AIRSTRIKES_10, value, false);
        }
    }

    public int MinefieldsUsedAllTime
    {
        get { return PlayerPrefs.GetInt(Prefix + "minefieldsUsed", 0); }
        set
        {
            PlayerPrefs.SetInt(Prefix + "minefieldsUsed", value);
            CheckAchievement(AchievementType.MINEFIELDS_10, value, false);
        }
    }

    public int Progress(AchievementType type)
    {
        return PlayerPrefs.GetInt(Prefix + type, 0);
    }

    public bool IsEarned(AchievementType type)
    {
        string name = type.ToString();
        return Progress(type) >= (name.EndsWith("_50") ? 50 : name.EndsWith("_10") ? 10 : 1);
    }

    /// <summary>Adds value to the count (increment), or makes value the count if it is higher.</summary>
    public void CheckAchievement(AchievementType type, int value, bool increment = true)
    {
        bool earnedBefore = IsEarned(type);
        PlayerPrefs.SetInt(Prefix + type, increment ? Progress(type) + value : Mathf.Max(Progress(type), value));
        PlayerPrefs.Save();
        if (!earnedBefore && IsEarned(type))
            Debug.Log("Achievement earned: " + type);
    }

    /// <summary>A sunk ship counts toward the achievements for its class (SINK_&lt;CLASS&gt;S_10 and _50).</summary>
    public void ShipSunk(ShipClassType shipClass)
    {
        foreach (string goal in new[] { "_10", "_50" })
        {
            AchievementType type;
            if (Enum.TryParse("SINK_" + shipClass.ToString().ToUpperInvariant() + "S" + goal, out type))
                CheckAchievement(type, 1);
        }
    }

    public void ResetAchievements()
    {
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
            PlayerPrefs.DeleteKey(Prefix + type);
        PlayerPrefs.DeleteKey(Prefix + "airstrikesUsed");
        PlayerPrefs.DeleteKey(Prefix + "minefieldsUsed");
        PlayerPrefs.Save();
    }

    /// <summary>Game Center's achievements screen, when Game Center is on.</summary>
    public void OpenAchievementsUI()
    {
        if (!SingletonPersistent<Globals>.Instance.useGameCenter)
            Debug.Log("Game Center is off: no achievements screen");
        else
            Social.ShowAchievementsUI();
    }
}
