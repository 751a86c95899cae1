/*
 * Builds units from prefabs and fits them with turrets, flights and anti-aircraft guns.
 * CreateObjectAtPosition picks a base prefab by object type and places it at a transform. It then
 * hands the unit its stats and fills the slot transforms listed on its ObjectManager through
 * AddTurretToObject and AddFlightToObject. Those methods, and the Replace variants that clear a
 * slot before refitting it, read each slot's class, orientation and selector position from
 * parallel arrays in ObjectStats indexed by slot. Component stats come from the persistent
 * StatsManager.
 */
using UnityEngine;

public class ShipCreator : MonoBehaviour
{
	public GameObject[] shipPrefabs;

	public GameObject artilleryPrefab;

	public GameObject airfieldPrefab;

	public GameObject[] turretPrefabs;

	public GameObject[] flightPrefabs;

	public GameObject shipWakePrefab;

	public GameObject aaGunPrefab;

	public GameObject tankPrefab;

	public static ShipCreator Instance;

	/// <summary>
	/// The most recent Awake sets Instance, and the object survives scene loads, so the reference
	/// stays valid across levels.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public GameObject CreateObjectAtPosition(ObjectType objectType, ObjectStats objectStats, Transform location, int objectIndex)
	{
		GameObject newObject = null;
		switch (objectType)
		{
		case ObjectType.Ship:
		{
			// The ship class enum value indexes shipPrefabs, so the array order must follow that
			// enum.
			newObject = (GameObject)Instantiate(shipPrefabs[(int)objectStats.shipClass]);
			// A ship prefab is expected to have a child named ShipWake, and the wake effect is
			// attached there.
			Transform wakePosition = newObject.transform.Find("ShipWake");
			if (wakePosition != null)
			{
				NGUITools.AddChild(wakePosition.gameObject, shipWakePrefab);
			}
			else
			{
				Debug.LogError("Missing wake position on ship " + newObject.name);
			}
			break;
		}
		case ObjectType.Artillery:
			newObject = (GameObject)Instantiate(artilleryPrefab);
			break;
		case ObjectType.Airfield:
			newObject = (GameObject)Instantiate(airfieldPrefab);
			break;
		case ObjectType.Tank:
			newObject = (GameObject)Instantiate(tankPrefab);
			break;
		}
		// An objectType with no case leaves newObject null and this line throws.
		newObject.transform.position = location.position;
		newObject.transform.rotation = location.rotation;
		ObjectManager objectManager = newObject.GetComponent<ObjectManager>();
		objectManager.myObjectStats = objectStats;
		// The prefab's turretPositions sets the slot count, so turretClasses must be at least that
		// long; a None class leaves the slot empty.
		for (int i = 0; i < objectManager.turretPositions.Length; i++)
		{
			if (objectStats.turretClasses[i] != TurretClassType.None)
			{
				AddTurretToObject(objectManager.turretPositions[i], objectStats, i);
			}
		}
		for (int j = 0; j < objectManager.aaGunPositions.Length; j++)
		{
			NGUITools.AddChild(objectManager.aaGunPositions[j].gameObject, aaGunPrefab);
		}
		// Unlike turrets, every flight position is filled with no None check, so flightClasses
		// needs a usable class for every slot.
		for (int k = 0; k < objectManager.flightPositions.Length; k++)
		{
			AddFlightToObject(objectManager.flightPositions[k], objectStats, k);
		}
		objectManager.myObjectStats.objectIndex = objectIndex;
		return newObject;
	}

	public void AddTurretToObject(Transform parentObject, ObjectStats objectStats, int turretSlotIndex)
	{
		// turretPrefabs is indexed by the turret class enum value, the same way shipPrefabs is.
		GameObject turretObject = NGUITools.AddChild(parentObject.gameObject, turretPrefabs[(int)objectStats.turretClasses[turretSlotIndex]]);
		TurretManager turretManager = turretObject.GetComponent<TurretManager>();
		turretManager.myComponentStats = SingletonPersistent<StatsManager>.Instance.CreateTurretStats(objectStats.turretClasses[turretSlotIndex]);
		TurretStats turretStats = turretManager.myComponentStats as TurretStats;
		turretStats.turretOrientation = objectStats.turretOrientations[turretSlotIndex];
		// The orientation enum's underlying integer is used directly as the yaw in degrees.
		turretStats.turretDefaultRotation = (int)turretStats.turretOrientation;
		turretObject.transform.localRotation = Quaternion.Euler(0f, turretStats.turretDefaultRotation, 0f);
		// A zero arc from CreateTurretStats counts as unset and gets a default from the
		// orientation. For example, a Port turret gets 170 degrees, and an orientation with no
		// case keeps 0.
		if (turretStats.turretFiringArc == 0f)
		{
			switch (turretStats.turretOrientation)
			{
			case TurretOrientationType.Fore:
			case TurretOrientationType.Aft:
				turretStats.turretFiringArc = 220f;
				break;
			case TurretOrientationType.Starboard:
			case TurretOrientationType.Port:
				turretStats.turretFiringArc = 170f;
				break;
			case TurretOrientationType.Centerline:
				turretStats.turretFiringArc = 90f;
				break;
			}
		}
		turretStats.componentSelectorPosition = objectStats.turretSelectorPositions[turretSlotIndex];
		if (objectStats.objectType == ObjectType.Ship && objectStats.shipClass == ShipClassType.Submarine)
		{
			turretManager.damageSmokePrefab = null;
		}
	}

	public void ReplaceTurretOnObject(Transform parentObject, ObjectStats objectStats, int turretSlotIndex)
	{
		// GetComponentsInChildren includes parentObject itself, hence the check that keeps the
		// slot transform. Destroy takes effect at the end of the frame, so the old children still
		// exist when the new turret is added.
		Transform[] componentsInChildren = parentObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in componentsInChildren)
		{
			if (child != parentObject)
			{
				Destroy(child.gameObject);
			}
		}
		AddTurretToObject(parentObject, objectStats, turretSlotIndex);
	}

	public void AddFlightToObject(Transform parentObject, ObjectStats objectStats, int flightSlotIndex)
	{
		GameObject flightObject = NGUITools.AddChild(parentObject.gameObject, flightPrefabs[(int)objectStats.flightClasses[flightSlotIndex]]);
		FlightManager flightManager = flightObject.GetComponent<FlightManager>();
		flightManager.myComponentStats = SingletonPersistent<StatsManager>.Instance.CreateFlightStats(objectStats.flightClasses[flightSlotIndex]);
		flightManager.myComponentStats.componentSelectorPosition = objectStats.flightSelectorPositions[flightSlotIndex];
	}

	public void ReplaceFlightOnObject(Transform parentObject, ObjectStats objectStats, int flightSlotIndex)
	{
		// This is the same clearing as in ReplaceTurretOnObject, applied to a flight slot.
		Transform[] componentsInChildren = parentObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in componentsInChildren)
		{
			if (child != parentObject)
			{
				Destroy(child.gameObject);
			}
		}
		AddFlightToObject(parentObject, objectStats, flightSlotIndex);
	}
}
