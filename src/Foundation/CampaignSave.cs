using System;
using System.Linq;
using Mvvm;
using UnityEngine;

namespace Foundation
{
    /// <summary>
    /// An object used to hold campaign save data
    /// </summary>
    public class CampaignSave
    {
        /// <summary>
        /// Campaign Save Slot Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The Date and Time of the last time this save was Posted
        /// </summary>
        public DateTime Posted { get; set; }

        /// <summary>
        /// Faction of the Player
        /// </summary>
        public FactionType Faction { get; set; }

        /// <summary>
        /// The Difficulty Type of the game
        /// </summary>
        public DifficultyType Difficulty { get; set; }

        /// <summary>
        /// The Campaign Type
        /// </summary>
        public CampaignType Type { get; set; }

        /// <summary>
        /// The Current Turn of the game
        /// </summary>
        public int Turn { get; set; }

        /// <summary>
        /// The Current Turn for displaying to User
        /// </summary>
        public int TurnPretty
        {
            // Turn is zero-based; the display value adds one, so turn 0 shows as 1.
            get { return Turn + 1; }
        }

        /// <summary>
        /// Is this Campaign Save Empty
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// The Current Player
        /// </summary>
        public int CurrentPlayer { get; set; }

        /// <summary>
        /// The Current AI Territory
        /// </summary>
        public int CampaignCurrentAITerritory { get; set; }

        /// <summary>
        /// The SaveGame Version
        /// </summary>
        public float SaveGameVersion { get; set; }

        /// <summary>
        /// The PlayerStats Array
        /// </summary>
        public PlayerStats[] PlayerStats { get; set; }

        /// <summary>
        /// The TerritoryStats Array
        /// </summary>
        public TerritoryStats[] TerritoryStats { get; set; }

        /// <summary>
        /// The ObjectStats Array
        /// </summary>
        public ObjectStats[] CampaignFleet { get; set; }

        /// <summary>
        /// Gets Posted, PRetty
        /// </summary>
        public string PostedPretty
        {
            get 
            { 
                // Posted is set from UtcNow, so the age must be measured against UtcNow too.
                TimeSpan span = DateTime.UtcNow - this.Posted;
                // Thresholds run from largest to smallest unit; e.g. 30 hours is not over 4 days
                // but is over 2 hours, giving "30 hours ago".
                if (span.TotalDays > 4d)
                {
                    return Mathf.RoundToInt(Convert.ToSingle(span.TotalDays)) + " days ago";
                }
                if (span.TotalHours > 2d)
                {
                    return Mathf.RoundToInt(Convert.ToSingle(span.TotalHours)) + " hours ago";
                }
                if (span.TotalMinutes > 5.0)
                {
                    return Mathf.RoundToInt(Convert.ToSingle(span.TotalMinutes)) + " minutes ago";
                }

                // Anything five minutes old or less, including a future Posted time, reads as
                // "Just now".
                return "Just now";
            }
        }

        /// <summary>
        /// Saves this Object into the Current Campaign Save Service
        /// </summary>
        public void Save()
        {
            // This persists every slot held by the service, not just this one, so the caller must
            // have updated this object first.
            Injector.GetFirst<ICampaignSaveService>().Save();
        }

        /// <summary>
        /// Saves the Current Game to this object
        /// </summary>
        public void ReadFromGlobals()
        {
            // Snapshots the live campaign state; the arrays are new containers built from the
            // current lists.
            Posted = DateTime.UtcNow;
            IsEmpty = false;
            Turn = SingletonPersistent<Globals>.Instance.campaignCurrentTurnNumber;
            Difficulty = SingletonPersistent<Globals>.Instance.difficulty;
            PlayerStats = SingletonPersistent<Globals>.Instance.playerList.ToArray();
            TerritoryStats = SingletonPersistent<Globals>.Instance.campaignMap.ToArray();
            CampaignFleet = SingletonPersistent<Globals>.Instance.campaignFleet.ToArray();
            // The save's faction is taken from the first player, so playerList must not be empty
            // or First throws.
            Faction = SingletonPersistent<Globals>.Instance.playerList.First().playerFaction;
            CurrentPlayer = SingletonPersistent<Globals>.Instance.campaignCurrentPlayerIndex;
            CampaignCurrentAITerritory = SingletonPersistent<Globals>.Instance.campaignAICurrentTerritoryIndex;
            Type = SingletonPersistent<Globals>.Instance.currentCampaignType;
            SaveGameVersion = SingletonPersistent<Globals>.Instance.gameVersion;
        }

        /// <summary>
        /// Loads this Object into the Globals for Campaign Play
        /// </summary>
        public void WriteToGlobals()
        {
            SingletonPersistent<Globals>.Instance.difficulty = Difficulty;
            SingletonPersistent<Globals>.Instance.campaignCurrentTurnNumber = Turn;
            SingletonPersistent<Globals>.Instance.playerList = PlayerStats.ToList();
            // The map array is assigned directly, so later changes to Globals.campaignMap also
            // change this save's TerritoryStats.
            SingletonPersistent<Globals>.Instance.campaignMap = TerritoryStats;
            SingletonPersistent<Globals>.Instance.campaignFleet = CampaignFleet.ToList();
            SingletonPersistent<Globals>.Instance.campaignCurrentPlayerIndex = CurrentPlayer;
            // The stored AI territory index is stepped back by one when loading, clamped so it
            // never goes below 0; e.g. stored 3 becomes 2, stored 0 stays 0.
            SingletonPersistent<Globals>.Instance.campaignAICurrentTerritoryIndex = Mathf.Max(0, CampaignCurrentAITerritory - 1);
            // Ships are rebuilt only when the save came from a different game version; a save from
            // the same version keeps its fleet as stored.
            if (SaveGameVersion != SingletonPersistent<Globals>.Instance.gameVersion)
            {
                // Saves older than 1.13 carry no usable campaign type, so they fall back to the
                // Pacific historical campaign.
                if (SaveGameVersion < 1.13f)
                {
                    SingletonPersistent<Globals>.Instance.currentCampaignType = CampaignType.PacificHistorical;
                }
                else
                {
                    SingletonPersistent<Globals>.Instance.currentCampaignType = Type;
                }

                for (int i = 0; i < SingletonPersistent<Globals>.Instance.campaignFleet.Count; i++)
                {
                    // Each ship is recreated from its class with current stats, with the faction
                    // of its owning player; objectOwnerIndex must be a valid playerList index.
                    ObjectStats currentShipInList = SingletonPersistent<StatsManager>.Instance.CreateShipStats(SingletonPersistent<Globals>.Instance.campaignFleet[i].shipClass, false, SingletonPersistent<Globals>.Instance.playerList[SingletonPersistent<Globals>.Instance.campaignFleet[i].objectOwnerIndex].playerFaction);
                    // Stored turrets are copied only when the turret count matches the class;
                    // otherwise the fresh defaults are kept.
                    if (currentShipInList.turretClasses.Length == SingletonPersistent<Globals>.Instance.campaignFleet[i].turretClasses.Length)
                    {
                        for (int j = 0; j < SingletonPersistent<Globals>.Instance.campaignFleet[i].turretClasses.Length; j++)
                        {
                            currentShipInList.turretClasses[j] = SingletonPersistent<Globals>.Instance.campaignFleet[i].turretClasses[j];
                        }
                    }

                    currentShipInList.objectName = SingletonPersistent<Globals>.Instance.campaignFleet[i].objectName;
                    // Hull HP is capped at the new class maximum so a ship cannot load with more
                    // HP than its class allows.
                    currentShipInList.objectCurrentHullHP = Mathf.Min(SingletonPersistent<Globals>.Instance.campaignFleet[i].objectCurrentHullHP, currentShipInList.objectMaxHullHP);
                    currentShipInList.objectCaptain = SingletonPersistent<Globals>.Instance.campaignFleet[i].objectCaptain;
                    currentShipInList.campaignTerritoryIndex = SingletonPersistent<Globals>.Instance.campaignFleet[i].campaignTerritoryIndex;
                    currentShipInList.shipHasMovedInCampaign = SingletonPersistent<Globals>.Instance.campaignFleet[i].shipHasMovedInCampaign;
                    currentShipInList.objectOwnerIndex = SingletonPersistent<Globals>.Instance.campaignFleet[i].objectOwnerIndex;
                    currentShipInList.objectIndex = SingletonPersistent<Globals>.Instance.campaignFleet[i].objectIndex;
                    // The rebuilt ship replaces the old entry in place, so the loop count and
                    // indices stay unchanged.
                    SingletonPersistent<Globals>.Instance.campaignFleet[i] = currentShipInList;
                }
            }

        }
    }
}
