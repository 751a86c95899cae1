/*
 * Drives one battle unit in a turn-based match: it tracks per-turn state (moved, turrets fired,
 * flights launched, disabled turns), fog-of-war visibility with submarine detection, selection and
 * HUD display, firing orders, damage, repair and death. Awake caches sibling components and resets
 * state, and Start then gathers child turrets, flights, AA guns and components and registers the
 * components with BattleManager. OnEnable subscribes to static BattleManager and camera events for
 * stats mode, HUD toggling, end of turn, team changes and zoom, and OnDisable removes them again.
 * Visibility is recomputed whenever the stored visible flag drifts from the fog renderer. After a
 * shot or flight, the unit either returns to fire mode or reselects itself.
 */
using System;
using UnityEngine;
using Mvvm;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Several members are virtual so that unit subclasses can replace order handling, system damage
/// and destruction behaviour, while the base class keeps the shared turn and visibility
/// bookkeeping.
/// </summary>
public class ObjectManager : MonoBehaviour
{
	[HideInInspector]
	public Transform myTransform;
	[HideInInspector]
	public ObjectSelectionPackage mySelectionPackage;
	[HideInInspector]
	public ObjectHUD myHUD;
	[HideInInspector]
	public ObjectStatusType myObjectStatus;
	[HideInInspector]
	public int disabledTurnsLeft;
	[HideInInspector]
	public bool objectHasMoved;
	[HideInInspector]
	public bool objectHasFiredAllTurrets;
	[HideInInspector]
	public int objectFlightsLaunched;
	[HideInInspector]
	public FlightManager selectedFlight;
	[HideInInspector]
	public bool hasAdvancedRangeFinder;
	[HideInInspector]
	public bool objectAvailableThisTurn;
	[HideInInspector]
	public FOWRevealer myFOWRevealer;
	[HideInInspector]
	public FOWRenderers myFOWRenderers;
	[HideInInspector]
	public TurretManager[] myTurrets;
	[HideInInspector]
	public FlightManager[] myFlights;
	[HideInInspector]
	public ObjectManager[] aiMissionTargets;
	[HideInInspector]
	public ParticleSystem[] myAAGuns;
	[HideInInspector]
	public GameObject zeroedInTargetShip;
	public ObjectStats myObjectStats;
	public ObjectModeType currentObjectMode;
	/// <summary>
	/// Localization key looked up and shown as floating text when the unit is destroyed.
	/// </summary>
	public string destroyedText;
	[HideInInspector]
	public Transform[] components;
	public Transform[] ends;
	public Transform[] turretPositions;
	public Transform[] flightPositions;
	public Transform[] aaGunPositions;
	/// <summary>
	/// When null, the unit has no deck that can block launching; when set, launching also needs the
	/// deck to be Functional.
	/// </summary>
	public ComponentManager flightDeckComponent;
	[HideInInspector]
	public SubmergedStatusType submergedStatus;
	[HideInInspector]
	public bool performedDiveThisTurn;
	[HideInInspector]
	public bool hasFOWRenderers;
	private CapsuleCollider myCapsuleCollider;
	/// <summary>
	/// Baseline for zoom scaling, so the collider never shrinks below its authored size.
	/// </summary>
	private float startingColliderRadius;
	/// <summary>
	/// Set by CurrentTeamChanged and cleared by DisableLOSChecks.
	/// </summary>
	private bool rebuildFOW;
	/// <summary>
	/// Latches a forced reveal so the unit stays visible for the rest of the turn; only
	/// EndTurnCleanup clears it.
	/// </summary>
	private bool revealForEntireTurn;
	/// <summary>
	/// Last shot settings, saved by EndShot and copied back into BattleManager's last order package
	/// when the unit is selected again.
	/// </summary>
	private float lastShotAngle;
	private float lastShotPower;
	private float lastShotPowerDistance;

	/// <summary>
	/// Requires a CapsuleCollider on the same object, because its radius is read at once; Start
	/// also needs a FOWRevealer, while FOWRenderers is optional and tracked by hasFOWRenderers.
	/// </summary>
	private void Awake()
	{
		this.myTransform = base.transform;
		this.currentObjectMode = ObjectModeType.Deselected;
		this.myObjectStatus = ObjectStatusType.Active;
		this.disabledTurnsLeft = 0;
		this.objectHasMoved = false;
		this.objectHasFiredAllTurrets = false;
		this.objectAvailableThisTurn = true;
		this.hasAdvancedRangeFinder = false;
		this.myFOWRevealer = base.GetComponent<FOWRevealer>();
		this.myFOWRenderers = base.GetComponent<FOWRenderers>();
		if (this.myFOWRenderers != null)
		{
			this.hasFOWRenderers = true;
		}
		this.myCapsuleCollider = base.GetComponent<CapsuleCollider>();
		this.startingColliderRadius = this.myCapsuleCollider.radius;
	}

	/// <summary>
	/// Per-turn flags are set here the same way EndTurnCleanup sets them, so the first turn starts
	/// with the same rules as later ones.
	/// </summary>
	protected virtual void Start()
	{
		float innerRange = 2f;
		if (this.myObjectStats.objectType == ObjectType.Airfield || this.myObjectStats.objectType == ObjectType.Artillery)
		{
			innerRange = 50f;
		}
		// innerRange is the revealer's inner range; airfields and artillery get 50 instead of 2, and the
		// outer range is the unit's view range.
		this.myFOWRevealer.range = new Vector2(innerRange, this.myObjectStats.objectViewRange);
		this.myTurrets = base.GetComponentsInChildren<TurretManager>();
		this.myFlights = base.GetComponentsInChildren<FlightManager>();
		// Index-aligned with aaGunPositions; an entry is null when its position holds no
		// ParticleSystem.
		this.myAAGuns = new ParticleSystem[this.aaGunPositions.Length];
		for (int i = 0; i < this.aaGunPositions.Length; i++)
		{
			this.myAAGuns[i] = this.aaGunPositions[i].GetComponentInChildren<ParticleSystem>();
		}
		ComponentManager[] componentsInChildren = base.GetComponentsInChildren<ComponentManager>();
		this.components = new Transform[componentsInChildren.Length];
		for (int j = 0; j < componentsInChildren.Length; j++)
		{
			this.components[j] = componentsInChildren[j].transform;
			// Flight and turret components keep their own stats; every other component gets fresh
			// stats built from its type and the unit's maximum hull HP.
			if (componentsInChildren[j].myComponentStats.componentType != ComponentTypes.Flight && componentsInChildren[j].myComponentStats.componentType != ComponentTypes.Turret)
			{
				componentsInChildren[j].myComponentStats = SingletonPersistent<StatsManager>.Instance.CreateComponentStats(componentsInChildren[j].myComponentStats.componentType, (int)this.myObjectStats.objectMaxHullHP);
			}
			// Components are registered for the mission only in battle scenes, not on the main
			// menu or campaign map.
			if (Application.loadedLevelName != "MainMenu" && Application.loadedLevelName != "CampaignMap")
			{
				Singleton<BattleManager>.Instance.componentsInMission.Add(this.components[j].gameObject);
			}
		}
		this.mySelectionPackage.isSelected = false;
		this.mySelectionPackage.selectedObject = base.gameObject;
		this.mySelectionPackage.selectedObjectManager = this;
		this.mySelectionPackage.availableModes = new BetterList<ObjectModeType>();
		// With no flight allowance the counter starts at 1, so the "launched < limit" checks never
		// allow a launch.
		if (this.myObjectStats.objectFlightsPerTurnLimit > 0)
		{
			this.objectFlightsLaunched = 0;
		}
		else
		{
			this.objectFlightsLaunched = 1;
		}
		// A unit with no turrets counts as having fired everything, so firing checks do not wait
		// on it.
		if (this.myTurrets.Length <= 0)
		{
			this.objectHasFiredAllTurrets = true;
		}
	}

	/// <summary>
	/// Polls once per frame but only recomputes when the stored flag differs from the renderer's
	/// current visibility.
	/// </summary>
	protected virtual void Update()
	{
		if (this.hasFOWRenderers && (bool)this.myObjectStats.objectVisible != this.myFOWRenderers.isVisible)
		{
			this.UpdateObjectVisibility(false);
		}
	}

	/// <summary>
	/// The events are static, so the handlers must be removed in OnDisable; RemoveObject
	/// deactivates the object, which unsubscribes it from further turn and camera events.
	/// </summary>
	private void OnEnable()
	{
		BattleManager.statsModeSelected += this.StatsModeSelected;
		BattleManager.toggleObjectHUD += this.ToggleObjectHUD;
		BattleManager.endTurnActivated += this.EndTurnCleanup;
		BattleManager.currentTeamChanged += this.CurrentTeamChanged;
		CameraControlManager.onCameraZoom += this.CameraZooming;
	}

	private void OnDisable()
	{
		BattleManager.statsModeSelected -= this.StatsModeSelected;
		BattleManager.toggleObjectHUD -= this.ToggleObjectHUD;
		BattleManager.endTurnActivated -= this.EndTurnCleanup;
		BattleManager.currentTeamChanged -= this.CurrentTeamChanged;
		CameraControlManager.onCameraZoom -= this.CameraZooming;
	}

	/// <summary>
	/// Appends again on every call, so calling it twice shows the index twice.
	/// </summary>
	private void DebugShowIndex()
	{
		this.myHUD.nameLabel.text += " " + this.myObjectStats.objectIndex.ToString();
	}

	/// <summary>
	/// The collider grows with zoom so distant units stay easy to click: radius 2 and multiplier 6
	/// give max(2, 2 × 3) = 6, while multiplier 1 gives max(2, 1) = 2.
	/// </summary>
	private void CameraZooming(float multiplier, float zoomLevel)
	{
		if (this.myCapsuleCollider != null)
		{
			this.myCapsuleCollider.radius = Mathf.Max(this.startingColliderRadius, this.startingColliderRadius * (multiplier * 0.5f));
		}
		if (this.myHUD != null)
		{
			if (Mathf.Abs(zoomLevel) >= 1500f)
			{
				this.myHUD.ShowOutline(true);
			}
			else
			{
				// A submarine whose HUD is disabled keeps its outline as it is when zooming back
				// in.
				if (this.myObjectStats.objectType == ObjectType.Ship && this.myObjectStats.shipClass == ShipClassType.Submarine && !this.myHUD.isEnabled)
				{
					return;
				}
				this.myHUD.ShowOutline(false);
			}
		}
	}

	/// <summary>
	/// Steps run in order: take the renderer's visibility, apply any forced reveal (which then
	/// lasts the turn), hide undetected submerged units from other teams, and finally set the
	/// selection layer and HUD from the result.
	/// </summary>
	private void UpdateObjectVisibility(bool overrideReveal)
	{
		if (this.hasFOWRenderers)
		{
			this.myObjectStats.objectVisible = this.myFOWRenderers.isVisible;
		}
		else
		{
			this.myObjectStats.objectVisible = true;
		}
		if (overrideReveal || this.revealForEntireTurn)
		{
			this.revealForEntireTurn = true;
			this.myObjectStats.objectVisible = true;
			if (this.hasFOWRenderers)
			{
				this.myFOWRenderers.isHiddenOverride = false;
				this.myFOWRenderers.SendMessage("UpdateNow");
			}
		}
		else if (this.hasFOWRenderers)
		{
			// Submerged or periscope units are hidden only from teams other than their owner's,
			// and only while no enemy detects them.
			if (this.submergedStatus == SubmergedStatusType.Submerged || this.submergedStatus == SubmergedStatusType.Periscope)
			{
				if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerTeam != Singleton<BattleManager>.Instance.currentTeamIndex)
				{
					if (this.CheckIfDetectedWhileSubmerged())
					{
						this.myFOWRenderers.isHiddenOverride = false;
					}
					else
					{
						this.myObjectStats.objectVisible = false;
						this.myFOWRenderers.isHiddenOverride = true;
						this.myFOWRenderers.Rebuild();
					}
				}
				else
				{
					this.myFOWRenderers.isHiddenOverride = false;
				}
			}
			else
			{
				this.myFOWRenderers.isHiddenOverride = false;
			}
		}
		// Invisible units are moved to the unselectable layer so they cannot be picked with the
		// mouse.
		if (this.myObjectStats.objectVisible)
		{
			base.gameObject.layer = SingletonPersistent<Globals>.Instance.layerObjectSelector;
		}
		else
		{
			base.gameObject.layer = SingletonPersistent<Globals>.Instance.layerUnselectable;
		}
		this.myHUD.ChangeEnabled(this.myObjectStats.objectVisible);
		this.myHUD.ChangeHidden(!this.myObjectStats.objectVisible);
	}

	/// <summary>
	/// Searches a sphere whose radius comes from subDetectionRadius indexed by submerged depth, on
	/// the object layer. An enemy-team ship inside it detects the unit if that ship can detect
	/// subs, or if this unit is at periscope depth or surfaced. For example, a fully submerged sub
	/// next to an enemy ship that cannot detect subs stays hidden, but the same sub at periscope
	/// depth is detected.
	/// </summary>
	public bool CheckIfDetectedWhileSubmerged()
	{
		int mask = 1 << SingletonPersistent<Globals>.Instance.layerObject;
		float radius = SingletonPersistent<Globals>.Instance.subDetectionRadius[(int)this.submergedStatus];
		Collider[] colliders = Physics.OverlapSphere(this.myTransform.position, radius, mask);
		bool detected = false;
		if (colliders.Length > 0)
		{
			for (int i = 0; i < colliders.Length; i++)
			{
				// Comparing roots skips this unit's own child colliders.
				if (colliders[i].CompareTag("Ship") && colliders[i].transform.root != this.myTransform)
				{
					ObjectManager otherUnit = colliders[i].transform.root.GetComponent<ObjectManager>();
					if (otherUnit != null)
					{
						if (SingletonPersistent<Globals>.Instance.playerList[(int)otherUnit.myObjectStats.objectOwnerIndex].playerTeam != SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerTeam)
						{
							if (otherUnit.myObjectStats.canDetectSubs)
							{
								detected = true;
								break;
							}
							if (this.submergedStatus == SubmergedStatusType.Periscope || this.submergedStatus == SubmergedStatusType.Surfaced)
							{
								detected = true;
								break;
							}
						}
					}
				}
			}
		}
		// The HUD indicator is updated on every call, so a unit that was detected earlier is shown
		// as undetected once no ship finds it.
		this.myHUD.ChangeDetected(detected);
		return detected;
	}

	/// <summary>
	/// Each target identifier is matched against every object in the mission; if several match, the
	/// last one found wins, and identifiers with no match leave a null entry.
	/// </summary>
	private void MissionStart()
	{
		if (this.myObjectStats.aiMissionTargetIdentifiers != null && this.myObjectStats.aiMissionTargetIdentifiers.Length > 0)
		{
			this.aiMissionTargets = new ObjectManager[this.myObjectStats.aiMissionTargetIdentifiers.Length];
			for (int i = 0; i < this.myObjectStats.aiMissionTargetIdentifiers.Length; i++)
			{
				for (int j = 0; j < Singleton<BattleManager>.Instance.objectManagersInMission.size; j++)
				{
					ObjectManager objectManager = Singleton<BattleManager>.Instance.objectManagersInMission[j];
					if (objectManager.myObjectStats.aiMissionIdentifier == this.myObjectStats.aiMissionTargetIdentifiers[i])
					{
						this.aiMissionTargets[i] = objectManager;
					}
				}
			}
		}
		this.CurrentTeamChanged();
		this.UpdateObjectVisibility(false);
	}

	/// <summary>
	/// Only units on the current team power a revealer, so only that team's vision clears the fog;
	/// an undetected enemy submarine is then hidden again.
	/// </summary>
	public void CurrentTeamChanged()
	{
		if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerTeam == Singleton<BattleManager>.Instance.currentTeamIndex)
		{
			this.myFOWRevealer.isActive = true;
		}
		else
		{
			this.myFOWRevealer.isActive = false;
		}
		this.rebuildFOW = true;
		if (this.hasFOWRenderers)
		{
			if (this.submergedStatus == SubmergedStatusType.Submerged || this.submergedStatus == SubmergedStatusType.Periscope)
			{
				if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerTeam != Singleton<BattleManager>.Instance.currentTeamIndex)
				{
					if (this.CheckIfDetectedWhileSubmerged())
					{
						this.myFOWRenderers.isHiddenOverride = false;
					}
					else
					{
						this.myObjectStats.objectVisible = false;
						this.myFOWRenderers.isHiddenOverride = true;
						// Its layer and HUD follow, as after a move, so the hidden submarine cannot be selected.
						this.UpdateObjectVisibility(false);
					}
				}
				else
				{
					this.myFOWRenderers.isHiddenOverride = false;
				}
			}
			else
			{
				this.myFOWRenderers.isHiddenOverride = false;
			}
		}
	}

	private void DisableLOSChecks()
	{
		this.rebuildFOW = false;
	}

	/// <summary>
	/// Does nothing once the game is over. Otherwise it records the selection per owner, sets the
	/// mode, may show the end-turn tip, restores the HUD and last shot values, and notifies
	/// BattleManager, HUDManager and, for AI-owned units, the AI controller.
	/// </summary>
	public virtual void ObjectSelected(bool isSelected)
	{
		if (Singleton<BattleManager>.Instance.gameOver)
		{
			return;
		}
		if (isSelected)
		{
			Singleton<BattleManager>.Instance.lastSelectedObjectByPlayer[(int)this.myObjectStats.objectOwnerIndex] = this.myObjectStats.objectIndex;
			Singleton<BattleManager>.Instance.currentObjectHasAdvancedRangefinder = this.hasAdvancedRangeFinder;
			Singleton<BattleManager>.Instance.currentOrderPackage.depth = this.submergedStatus;
		}
		this.mySelectionPackage.isSelected = isSelected;
		if (this.mySelectionPackage.isSelected)
		{
			this.currentObjectMode = ObjectModeType.Selected;
		}
		else
		{
			this.currentObjectMode = ObjectModeType.Deselected;
		}
		// The end-turn tip appears at most once: it needs the stored flag at 0, the local player's
		// turn, no Move mode left, and either no Fire mode or a turret that has already fired; the
		// flag is then saved to PlayerPrefs.
		if (SingletonPersistent<Globals>.Instance.saveEndTurnMessage == 0 && Singleton<BattleManager>.Instance.isLocalPlayersTurn && !this.mySelectionPackage.availableModes.Contains(ObjectModeType.Move))
		{
			bool anyTurretFired = false;
			for (int i = 0; i < this.myTurrets.Length; i++)
			{
				if (this.myTurrets[i].turretHasFired)
				{
					anyTurretFired = true;
					break;
				}
			}
			if (!this.mySelectionPackage.availableModes.Contains(ObjectModeType.Fire) || anyTurretFired)
			{
				SingletonPersistent<Globals>.Instance.saveEndTurnMessage = 1;
				PlayerPrefs.SetInt("endTurnMessage", 1);
				HUDManager.Instance.ShowMessageWindow(true, "mEndTurnTip");
			}
		}
		// Leaving stats mode here re-enables the HUD of a visible unit and hides its detailed
		// stats.
		this.StatsModeSelected(false);
		Singleton<BattleManager>.Instance.lastOrderPackage.angle = this.lastShotAngle;
		Singleton<BattleManager>.Instance.lastOrderPackage.power = this.lastShotPower;
		Singleton<BattleManager>.Instance.lastOrderPackage.powerDistance = this.lastShotPowerDistance;
		Singleton<BattleManager>.Instance.ObjectSelected(this.mySelectionPackage);
		HUDManager.Instance.ObjectSelected(this.mySelectionPackage);
		HUDManager.Instance.SetLastShotDisplay(this.lastShotAngle, this.lastShotPowerDistance);
		Color color = Color.green;
		// Green highlights the player's own units and red highlights AI-owned units.
		if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerType == OwnerType.AI)
		{
			color = Color.red;
		}
		HUDManager.Instance.ShowSelectionHighlight(true, color);
		// Tanks keep their real height for the highlight, while other units have it placed at y =
		// 0.
		if (this.myObjectStats.objectType == ObjectType.Tank)
		{
			HUDManager.Instance.MoveSelectionHighlight(this.myTransform.position);
		}
		else
		{
			HUDManager.Instance.MoveSelectionHighlight(new Vector3(this.myTransform.position.x, 0f, this.myTransform.position.z));
		}
		if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerType == OwnerType.AI && this.mySelectionPackage.isSelected)
		{
			AIControlManager.Instance.ShipSelected(this.mySelectionPackage);
		}
	}

	/// <summary>
	/// Only the unit whose turn it is, on the local player's turn, shows the selected state; every
	/// other unit is cleared, and the turn unit on a non-local turn is left unchanged.
	/// </summary>
	public void ObjectTurnActivated(bool isThisObjectsTurn)
	{
		if (Singleton<BattleManager>.Instance.currentTurnObject == base.gameObject)
		{
			if (Singleton<BattleManager>.Instance.isLocalPlayersTurn)
			{
				this.myHUD.ChangeSelected(isThisObjectsTurn);
			}
		}
		else
		{
			this.myHUD.ChangeSelected(false);
		}
	}

	/// <summary>
	/// Hidden units ignore the global toggle so it cannot reveal their HUD.
	/// </summary>
	private void ToggleObjectHUD(bool showHUD)
	{
		if (this.myObjectStats.objectVisible)
		{
			this.myHUD.ChangeEnabled(showHUD);
		}
	}

	/// <summary>
	/// The turning radius is truncated to an int to serve as the movement arc, with no default
	/// rotation.
	/// </summary>
	public virtual void MoveModeSelected()
	{
		Singleton<BattleManager>.Instance.currentObjectAvailableArc = (int)this.myObjectStats.shipTurningRadius;
		Singleton<BattleManager>.Instance.currentObjectDefaultRotation = 0f;
	}

	/// <summary>
	/// Turret buttons are always added, but flight buttons only when flights exist. Launching needs
	/// launches below the limit and either no flight deck or a Functional one: with limit 2, one
	/// launch done and a Functional deck, launching is allowed, but a damaged deck blocks it.
	/// </summary>
	public virtual void FireModeSelected()
	{
		if (Singleton<BattleManager>.Instance.gameOver)
		{
			return;
		}
		this.myHUD.ChangeEnabled(false);
		HUDManager.Instance.AddTurretButtons(this.myTurrets);
		bool canLaunch = false;
		if (this.objectFlightsLaunched < this.myObjectStats.objectFlightsPerTurnLimit)
		{
			if (this.flightDeckComponent == null)
			{
				canLaunch = true;
			}
			else if (this.flightDeckComponent != null && this.flightDeckComponent.myComponentStats.componentStatus == ComponentStatus.Functional)
			{
				canLaunch = true;
			}
		}
		if (this.myFlights.Length > 0)
		{
			HUDManager.Instance.AddFlightButtons(this.myFlights, canLaunch);
		}
	}

	/// <summary>
	/// With stats mode off, a visible unit re-enables its HUD and hides its details. With it on,
	/// only the selected unit lists component health and every other unit hides its HUD.
	/// </summary>
	private void StatsModeSelected(bool statsModeActive)
	{
		if (!statsModeActive)
		{
			if (this.myObjectStats.objectVisible)
			{
				this.myHUD.ChangeEnabled(true);
			}
			this.myHUD.ShowDetailedStats(false, this.myObjectStats);
			return;
		}
		if (this.mySelectionPackage.isSelected)
		{
			HUDManager.Instance.ShowDetailStats();
			this.myHUD.ShowDetailedStats(true, this.myObjectStats);
			for (int i = 0; i < this.components.Length; i++)
			{
				ComponentStats componentStats = this.components[i].GetComponent<ComponentManager>().myComponentStats;
				if (componentStats.componentType != ComponentTypes.Turret && componentStats.componentType != ComponentTypes.Flight)
				{
					// The label is the localized name for the component type followed by
					// "health/max", and it turns red once health is 0 or below.
					string label = LocalizationService.Instance.Get("component" + componentStats.componentType.ToString()) + " " + componentStats.componentHealth.ToString() + "/" + componentStats.componentHealthMax.ToString();
					Color color = Color.white;
					if (componentStats.componentHealth <= 0)
					{
						color = Color.red;
					}
					HUDManager.Instance.AddComponentStat(this.components[i].gameObject, label, color);
				}
			}
		}
		else
		{
			this.myHUD.ChangeEnabled(false);
		}
	}

	/// <summary>
	/// turretIndex must be a valid index into myTurrets. At periscope depth only torpedo-class
	/// turrets may be chosen, and AA turrets fire automatically, so both cases show a message and
	/// return null without changing the order state.
	/// </summary>
	public virtual GameObject TurretSelected(int turretIndex)
	{
		if (this.submergedStatus == SubmergedStatusType.Periscope && this.myTurrets[turretIndex].myTurretStats.turretClass != TurretClassType.Torpedo && this.myTurrets[turretIndex].myTurretStats.turretClass != TurretClassType.TorpedoTube)
		{
			HUDManager.Instance.ShowMessageWindow(true, "mPeriscopeWeapon");
			return null;
		}
		if (this.myTurrets[turretIndex].myTurretStats.turretClass == TurretClassType.AA)
		{
			HUDManager.Instance.ShowMessageWindow(true, "mAutomaticAA");
			return null;
		}
		// The order starts from the turret's current local yaw, and the arc and default rotation
		// limit where it can aim.
		Singleton<BattleManager>.Instance.currentOrderPackage.angle = this.myTurrets[turretIndex].myTransform.localEulerAngles.y;
		Singleton<BattleManager>.Instance.currentObjectAvailableArc = this.myTurrets[turretIndex].myTurretStats.turretFiringArc;
		Singleton<BattleManager>.Instance.currentObjectDefaultRotation = this.myTurrets[turretIndex].myTurretStats.turretDefaultRotation;
		return this.myTurrets[turretIndex].gameObject;
	}

	/// <summary>
	/// Saves the shot settings for later selections and clears salvo fire. It then recomputes
	/// whether all turrets have fired: only a Functional turret that has not fired keeps the flag
	/// false, so damaged turrets never hold the unit in fire mode.
	/// </summary>
	private void EndShot()
	{
		this.lastShotAngle = Singleton<BattleManager>.Instance.currentOrderPackage.angle;
		this.lastShotPower = Singleton<BattleManager>.Instance.currentOrderPackage.power;
		this.lastShotPowerDistance = Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance;
		Singleton<BattleManager>.Instance.currentOrderPackage.salvoFire = false;
		this.objectHasFiredAllTurrets = true;
		TurretManager[] array = this.myTurrets;
		for (int i = 0; i < array.Length; i++)
		{
			TurretManager turretManager = array[i];
			TurretStats turretStats = turretManager.myComponentStats as TurretStats;
			if (!turretManager.turretHasFired && turretStats.componentStatus == ComponentStatus.Functional)
			{
				this.objectHasFiredAllTurrets = false;
				break;
			}
		}
		if (Singleton<BattleManager>.Instance.isLocalPlayersTurn)
		{
			// If any turret or flight launch remains, the local player returns to fire mode;
			// otherwise the unit is reselected so its remaining modes are shown.
			if (!this.objectHasFiredAllTurrets || this.objectFlightsLaunched < this.myObjectStats.objectFlightsPerTurnLimit)
			{
				Singleton<BattleManager>.Instance.FireMode();
			}
			else
			{
				this.ObjectSelected(true);
			}
		}
		if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerType == OwnerType.AI)
		{
			AIControlManager.Instance.EndShot();
		}
		// Releasing the animation wait and camera last lets input resume only after the state
		// above is settled.
		Singleton<BattleManager>.Instance.waitingForAnimationToComplete = false;
		CameraControlManager.Instance.ToggleCameraInteraction(true);
	}

	/// <summary>
	/// Only a flight-launch order on the local turn switches back: it resets the order mode to Fire
	/// when more shots or launches remain, and otherwise reselects the unit.
	/// </summary>
	private void EndFlight()
	{
		Singleton<BattleManager>.Instance.ClearSelectedTurret();
		if (Singleton<BattleManager>.Instance.currentOrderPackage.orderMode == ObjectModeType.LaunchFlight && Singleton<BattleManager>.Instance.isLocalPlayersTurn)
		{
			if (!this.objectHasFiredAllTurrets || this.objectFlightsLaunched < this.myObjectStats.objectFlightsPerTurnLimit)
			{
				Singleton<BattleManager>.Instance.currentOrderPackage.orderMode = ObjectModeType.Fire;
				Singleton<BattleManager>.Instance.FireMode();
			}
			else
			{
				this.ObjectSelected(true);
			}
		}
		if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerType == OwnerType.AI)
		{
			AIControlManager.Instance.EndFlight();
		}
		Singleton<BattleManager>.Instance.waitingForAnimationToComplete = false;
	}

	/// <summary>
	/// Empty hooks here; subclasses provide the order handling.
	/// </summary>
	public virtual void ReceiveOrder(OrderPackage order)
	{
	}

	public virtual void CancelOrder()
	{
	}

	/// <summary>
	/// Only player-owned fire marks a hostile action. The turret receives a new package carrying
	/// just angle, power and mode; in salvo fire every turret gets it, otherwise only the turret
	/// currently selected in BattleManager.
	/// </summary>
	public virtual void ProcessFireOrder(OrderPackage order)
	{
		if (SingletonPersistent<Globals>.Instance.playerList[(int)this.myObjectStats.objectOwnerIndex].playerType == OwnerType.Player)
		{
			Singleton<BattleManager>.Instance.hostileActionTaken = true;
		}
		OrderPackage turretOrder = new OrderPackage
		{
			angle = order.angle,
			power = order.power,
			orderMode = order.orderMode
		};
		if (Singleton<BattleManager>.Instance.currentOrderPackage.salvoFire)
		{
			for (int i = 0; i < this.myTurrets.Length; i++)
			{
				this.myTurrets[i].SendMessage("FireTurret", turretOrder);
			}
		}
		else
		{
			Singleton<BattleManager>.Instance.currentSelectedTurret.SendMessage("FireTurret", turretOrder);
		}
	}

	/// <summary>
	/// Flight launches go through the same path as firing, and the order's mode is passed along to
	/// the receiving turret.
	/// </summary>
	public virtual void ProcessLaunchFlightOrder(OrderPackage order)
	{
		this.ProcessFireOrder(order);
	}

	/// <summary>
	/// Damage is ignored for destroyed units, depth charges against surfaced units and shells
	/// against submerged ones. Shells at periscope depth are halved with integer division, so 25
	/// becomes 12. The damage text is shown before HP changes, even for zero damage.
	/// </summary>
	public virtual void ReceiveDamage(DamagePackage package)
	{
		if (this.myObjectStatus == ObjectStatusType.Destroyed || (package.shellType == ShellType.DepthCharge && this.submergedStatus == SubmergedStatusType.Surfaced) || (package.shellType == ShellType.Shell && this.submergedStatus == SubmergedStatusType.Submerged))
		{
			return;
		}
		if (package.shellType == ShellType.Shell && this.submergedStatus == SubmergedStatusType.Periscope)
		{
			package.damageAmount = package.damageAmount / 2;
		}
		ObscuredInt damageAmount = package.damageAmount;
		ObscuredVector3 damagePosition = package.damagePosition;
		if (package.allowDamageMessage)
		{
			HUDManager.Instance.ShowDamageText(damageAmount.ToString(), base.gameObject);
		}
		if (damageAmount > 0)
		{
			this.myObjectStats.objectCurrentHullHP -= (int)damageAmount;
			// With max 200, current 150 and 30 damage, HP becomes 120 and the bars show 0.6.
			ObscuredFloat hpFraction = (float)this.myObjectStats.objectCurrentHullHP / (float)this.myObjectStats.objectMaxHullHP;
			this.myHUD.UpdateHP(hpFraction);
			HUDManager.Instance.UpdateObjectOrderListHealthBar(this.myObjectStats.objectIndex, hpFraction);
			Singleton<BattleManager>.Instance.damageTakenByPlayer[(int)this.myObjectStats.objectOwnerIndex] += (int)damageAmount;
		}
		// Only a surviving unit goes on to system damage, which receives the amount after any
		// periscope halving.
		if (this.CheckForDeath())
		{
			// The torpedo-kill achievement counts only on the local player's turn and never in
			// hotseat games.
			if (package.shellType == ShellType.Torpedo && Singleton<BattleManager>.Instance.isLocalPlayersTurn && SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerHotseat)
			{
				SingletonPersistent<AchievementManager>.Instance.CheckAchievement(AchievementType.SINK_WITH_TORPEDOES, 1);
			}
		}
		else
		{
			this.CheckForSystemDamage(damageAmount, damagePosition);
		}
	}

	/// <summary>
	/// Healing is capped at maximum HP: 180 plus 50 with max 200 gives 200.
	/// </summary>
	public virtual void ReceiveRepair(ObscuredInt repairValue)
	{
		if (this.myObjectStatus == ObjectStatusType.Destroyed)
		{
			return;
		}
		this.myObjectStats.objectCurrentHullHP = Mathf.Min((int)this.myObjectStats.objectCurrentHullHP + (int)repairValue, (int)this.myObjectStats.objectMaxHullHP);
		float hpFraction = (float)this.myObjectStats.objectCurrentHullHP / (float)this.myObjectStats.objectMaxHullHP;
		this.myHUD.UpdateHP(hpFraction);
		HUDManager.Instance.UpdateObjectOrderListHealthBar(this.myObjectStats.objectIndex, hpFraction);
	}

	/// <summary>
	/// Sabotage stacks, adding one disabled turn per call, and the status label is updated straight
	/// away.
	/// </summary>
	public virtual void ReceiveSabotage()
	{
		if (this.myObjectStatus == ObjectStatusType.Destroyed)
		{
			return;
		}
		this.myObjectStatus = ObjectStatusType.Sabotaged;
		this.disabledTurnsLeft++;
		this.myHUD.ChangeStatus(LocalizationService.Instance.Get("statusSabotaged"));
	}

	/// <summary>
	/// When HP is 0 or below, it deselects the unit if it is selected, clamps HP to 0, marks it
	/// Destroyed and awards prestige to the current player, unless that player owns the unit.
	/// Prestige uses integer division: a value of 250 with a divider of 100 gives 2. Ship kills on
	/// the local turn also count toward campaign tallies and achievements.
	/// </summary>
	public virtual bool CheckForDeath()
	{
		if (this.myObjectStats.objectCurrentHullHP <= 0)
		{
			Singleton<BattleManager>.Instance.lastTargetDestroyed = true;
			if (Singleton<BattleManager>.Instance.currentSelectedObject == base.gameObject)
			{
				ObjectSelectionPackage package = default(ObjectSelectionPackage);
				package.isSelected = false;
				Singleton<BattleManager>.Instance.ObjectSelected(package);
				HUDManager.Instance.ObjectSelected(package);
			}
			this.myObjectStats.objectCurrentHullHP = 0;
			this.myObjectStatus = ObjectStatusType.Destroyed;
			if (this.myObjectStats.objectOwnerIndex != Singleton<BattleManager>.Instance.currentPlayerIndex)
			{
				Singleton<BattleManager>.Instance.prestigePointsEarnedByPlayer[(int)Singleton<BattleManager>.Instance.currentPlayerIndex] += this.myObjectStats.objectPrestigeValue / SingletonPersistent<Globals>.Instance.prestigeValueDivider;
				HUDManager.Instance.UpdatePrestigePoints();
				if (this.myObjectStats.objectType == ObjectType.Ship && Singleton<BattleManager>.Instance.isLocalPlayersTurn)
				{
					if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.SinglePlayerCampaign)
					{
						SingletonPersistent<Globals>.Instance.playerList[(int)Singleton<BattleManager>.Instance.currentPlayerIndex].playerCampaignShipsDestroyed[(int)this.myObjectStats.shipClass]++;
					}
					SingletonPersistent<AchievementManager>.Instance.ShipSunk(this.myObjectStats.shipClass);
				}
			}
			// Tweens are stopped and children are told through a broadcast that needs no receiver,
			// before the default behaviour removes the unit.
			iTween.Stop(base.gameObject);
			HUDManager.Instance.ShowDamageText(LocalizationService.Instance.Get(this.destroyedText), base.gameObject);
			base.BroadcastMessage("ParentObjectDestroyed", SendMessageOptions.DontRequireReceiver);
			this.CustomDestroyedBehavior();
			// The battle-end check waits 1 second, or 3 seconds for ships, before it runs.
			float deathCheckDelay = 1f;
			if (this.myObjectStats.objectType == ObjectType.Ship)
			{
				deathCheckDelay = 3f;
			}
			base.Invoke("DelayedDeathCheck", deathCheckDelay);
			return true;
		}
		return false;
	}

	private void DelayedDeathCheck()
	{
		Singleton<BattleManager>.Instance.CheckForBattleEnd();
	}

	/// <summary>
	/// By default the destroyed unit is removed at once; overrides may replace this.
	/// </summary>
	public virtual void CustomDestroyedBehavior()
	{
		this.RemoveObject();
	}

	public virtual void CheckForSystemDamage(ObscuredInt damage, ObscuredVector3 position)
	{
	}

	/// <summary>
	/// flightIndex must be a valid index into myFlights; the chosen flight is kept in
	/// selectedFlight.
	/// </summary>
	public virtual GameObject FlightSelected(int flightIndex)
	{
		this.selectedFlight = this.myFlights[flightIndex];
		return this.myFlights[flightIndex].gameObject;
	}

	/// <summary>
	/// Each launch raises the count that FireModeSelected, EndShot and EndFlight compare against
	/// the per-turn limit.
	/// </summary>
	private void FlightLaunched()
	{
		this.objectFlightsLaunched++;
	}

	public void AddAdvancedRangefinder()
	{
		this.hasAdvancedRangeFinder = true;
	}

	/// <summary>
	/// With 2 turns left the unit stays disabled at 1; with 1 it drops to 0 and becomes Active; at
	/// 0 nothing changes.
	/// </summary>
	public void ReduceDisabledTurns()
	{
		if (this.disabledTurnsLeft > 0)
		{
			this.disabledTurnsLeft--;
			if (this.disabledTurnsLeft <= 0)
			{
				this.disabledTurnsLeft = 0;
				this.myObjectStatus = ObjectStatusType.Active;
			}
		}
	}

	/// <summary>
	/// Resets the same per-turn state that Start sets, and ends any forced reveal. The status label
	/// is cleared only when no disabled turns remain, so a sabotaged unit keeps its label.
	/// </summary>
	public virtual void EndTurnCleanup(bool endTurn)
	{
		this.objectHasMoved = false;
		this.objectHasFiredAllTurrets = false;
		if (this.myTurrets.Length <= 0)
		{
			this.objectHasFiredAllTurrets = true;
		}
		if (this.myObjectStats.objectFlightsPerTurnLimit > 0)
		{
			this.objectFlightsLaunched = 0;
		}
		else
		{
			this.objectFlightsLaunched = 1;
		}
		this.objectAvailableThisTurn = true;
		this.revealForEntireTurn = false;
		if (this.disabledTurnsLeft == 0)
		{
			this.myHUD.ChangeStatus(string.Empty);
		}
	}

	/// <summary>
	/// If it is this unit's turn, the turn is ended before the HUD and unit are deactivated;
	/// deactivating also runs OnDisable, which unsubscribes the unit from the events.
	/// </summary>
	public void RemoveObject()
	{
		HUDManager.Instance.UpdateObjectOrderList();
		if (Singleton<BattleManager>.Instance.currentTurnObject == base.gameObject)
		{
			Singleton<BattleManager>.Instance.EndTurn();
		}
		this.myHUD.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same removal without ending the turn.
	/// </summary>
	public void RemoveObjectDuringMultiplayerSync()
	{
		HUDManager.Instance.UpdateObjectOrderList();
		this.myHUD.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}
}
