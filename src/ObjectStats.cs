using UnityEngine;
using Mvvm;

[System.Serializable]
public class ObjectStats 
{
    public ObjectType objectType;

    /**
     * These fields are related to the campaign and, as such, it could justify 
     * creating an extended version of this class that includes them.
     */
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt campaignTerritoryIndex;    // This number denotes which campaign territory this ships is currently located on
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool shipHasMovedInCampaign = false;        // This is used to determine if this object has moved in the campaign mission
    ////////////////////////////////////

    public int objectIndex;    // This is set in the scenario database based on the units index encase it needs to be related back to here

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt objectOwnerIndex;

    public string objectName;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt objectMaxHullHP;        // Max hull hp possible
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt objectCurrentHullHP;    // Current hull health
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool objectVisible;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt objectPrestigeValue;     
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt objectFlightsPerTurnLimit;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat objectViewRange;

    public bool    objectHasCaptain;
    public CaptainStats objectCaptain;

	//##### Mission Variables #####//
	//////////////
	///the AI scripting variables are set up to allow multiple different outcomes when the mission starts depending on what the variables are set to.
	///the default values mark a normal ship with no special instructions that participates in any AI script that is not specific about which ships to observe.
	//////
	public int aiMissionIdentifier;					// this is the macro script instruction value like move to or attack
	/// <summary>
	/// An entry of 0 means any unit can be the target.
	/// </summary>
	public int[] aiMissionTargetIdentifiers;		// this is the target i.d. to move to or attack. if left at 0 then any possible unit would be the target.
	public string aiMissionTargetPositionName;		// this is the destination used by a move to command instead of an attacking a specific unit.

    public int objectPositionID;                    // this is only used in match play mode and is read from the match play database
                                                    ////////////////////////////////////

    public bool objectIsSubmersible;
    public bool canDetectSubs;

    /// <summary>
    /// These arrays describe one turret slot per index and should stay the same length.
    /// </summary>
    public TurretClassType[] turretClasses;
    public TurretSizeType[] turretSlotSizes;
    public TurretOrientationType[] turretOrientations;
    public Vector2[] turretSelectorPositions;
    /// <summary>
    /// Flight arrays are paired by index in the same way.
    /// </summary>
    public Vector2[] flightSelectorPositions;
    public FlightClassType[] flightClasses;
    ////////////////////////////////////

    // Special structure added to support newly added derived classes, which are basically just ship objects with
    // different ship classes, a different mesh for the turrets, and different prefab naming
	public ShipClassType shipClass;

    public TankClassType tankClass;

    // Mission Ship Stats
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt shipOriginalMaxSpeed;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt shipMaxSpeed;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt shipOriginalTurningRadius;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt shipTurningRadius;

    // Goal Stats
    public bool objectHasObjective;
    public ObjectiveType objectbjectiveType;
}
