/*
 * Checks that Boot loads stored PlayerPrefs settings into Globals.Instance and falls back to
 * defaults for any setting that was not stored, along with the default players, mission and
 * opening menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartReadsStoredSettings()
    {
        PlayerPrefs.SetInt("fowEffect", 0);
        PlayerPrefs.SetInt("waterQuality", 0);
        // A stored speed of 5 is read back as 3, so Boot does not copy this value unchanged.
        PlayerPrefs.SetFloat("gameSpeed", 5f);
        PlayerPrefs.SetFloat("musicVolume", 0.25f);

        Boot();

        Globals globals = Globals.Instance;
        Assert.False(globals.useFOWEffect);
        Assert.Equal(0, globals.waterQuality);
        Assert.Equal(3f, (float)globals.gameSpeed);
        Assert.Equal(0.25f, globals.musicVolume);
    }

    [Fact]
    public void StartWithoutSettingsTakesTheDefaults()
    {
        // Only the speed is stored; 0.5 comes back as 1 and every other setting takes its default.
        PlayerPrefs.SetFloat("gameSpeed", 0.5f);

        Boot();

        Globals globals = Globals.Instance;
        Assert.True(globals.useFOWEffect);
        Assert.Equal(1, globals.waterQuality);
        Assert.Equal(1f, (float)globals.gameSpeed);
        Assert.Equal(1f, globals.musicVolume);
        Assert.Equal(new[] { "GARVOLIX", "P2" }, globals.playerList.Select(p => p.playerName));
        Assert.Equal(OwnerType.AI, globals.playerList[1].playerType);
        Assert.Equal(MissionType.SingleBattle, globals.currentMission.missionType);
        Assert.Contains(ShipClassType.Carrier, StatsManager.Instance.selectableShipClasses);
        Assert.True(View<Foundation.BFMainMenu>().IsOpen);
    }
}
