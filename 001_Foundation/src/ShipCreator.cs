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

	private void Awake()
	{
		Instance = this;
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public GameObject CreateObjectAtPosition(ObjectType objectType, ObjectStats objectStats, Transform location, int objectIndex)
	{
		GameObject gameObject = null;
		switch (objectType)
		{
		case ObjectType.Ship:
		{
			// The ship prefab is picked by casting shipClass to an index, so shipPrefabs must
			// follow the ShipClassType order.
			gameObject = (GameObject)Object.Instantiate(shipPrefabs[(int)objectStats.shipClass]);
			Transform transform = gameObject.transform.Find("ShipWake");
			if (transform != null)
			{
				NGUITools.AddChild(transform.gameObject, shipWakePrefab);
			}
			else
			{
				Debug.LogError("Missing wake position on ship " + gameObject.name);
			}
			break;
		}
		case ObjectType.Artillery:
			gameObject = (GameObject)Object.Instantiate(artilleryPrefab);
			break;
		case ObjectType.Airfield:
			gameObject = (GameObject)Object.Instantiate(airfieldPrefab);
			break;
		case ObjectType.Tank:
			gameObject = (GameObject)Object.Instantiate(tankPrefab);
			break;
		}
		// An objectType with no case leaves gameObject null and this line throws.
		gameObject.transform.position = location.position;
		gameObject.transform.rotation = location.rotation;
		ObjectManager component = gameObject.GetComponent<ObjectManager>();
		component.myObjectStats = objectStats;
		for (int i = 0; i < component.turretPositions.Length; i++)
		{
			// Slot class 0 means an empty slot, so no turret is built there; turretClasses must be
			// at least as long as turretPositions.
			if (objectStats.turretClasses[i] != 0)
			{
				AddTurretToObject(component.turretPositions[i], objectStats, i);
			}
		}
		for (int j = 0; j < component.aaGunPositions.Length; j++)
		{
			// Every AA position always gets a gun; no stats entry decides it.
			NGUITools.AddChild(component.aaGunPositions[j].gameObject, aaGunPrefab);
		}
		for (int k = 0; k < component.flightPositions.Length; k++)
		{
			// Unlike turrets, every flight slot is filled, so flightClasses must cover every
			// flight position.
			AddFlightToObject(component.flightPositions[k], objectStats, k);
		}
		// Set last, on the same stats object that was assigned to the manager above.
		component.myObjectStats.objectIndex = objectIndex;
		return gameObject;
	}

	/// <summary>
	/// Builds the turret in one slot; turretPrefabs is indexed by the class enum value.
	/// </summary>
	public void AddTurretToObject(Transform parentObject, ObjectStats objectStats, int turretSlotIndex)
	{
		GameObject gameObject = NGUITools.AddChild(parentObject.gameObject, turretPrefabs[(int)objectStats.turretClasses[turretSlotIndex]]);
		TurretManager component = gameObject.GetComponent<TurretManager>();
		component.myComponentStats = SingletonPersistent<StatsManager>.Instance.CreateTurretStats(objectStats.turretClasses[turretSlotIndex]);
		TurretStats turretStats = component.myComponentStats as TurretStats;
		turretStats.turretOrientation = objectStats.turretOrientations[turretSlotIndex];
		// The orientation's enum value is used directly as degrees of yaw.
		turretStats.turretDefaultRotation = (int)turretStats.turretOrientation;
		gameObject.transform.localRotation = Quaternion.Euler(0f, turretStats.turretDefaultRotation, 0f);
		// Zero means the stats gave no arc, so a default is chosen from the mount: 220 fore or
		// aft, 170 on the beam, 90 centerline.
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
			// Submarines never show damage smoke.
			component.damageSmokePrefab = null;
		}
	}

	public void ReplaceTurretOnObject(Transform parentObject, ObjectStats objectStats, int turretSlotIndex)
	{
		// GetComponentsInChildren includes the parent itself, so it is skipped to keep the slot.
		Transform[] componentsInChildren = parentObject.GetComponentsInChildren<Transform>();
		Transform[] array = componentsInChildren;
		foreach (Transform transform in array)
		{
			if (transform != parentObject)
			{
				Object.Destroy(transform.gameObject);
			}
		}
		// Destroy is deferred to the end of the frame, so the old turret stays briefly beside the
		// new one.
		AddTurretToObject(parentObject, objectStats, turretSlotIndex);
	}

	public void AddFlightToObject(Transform parentObject, ObjectStats objectStats, int flightSlotIndex)
	{
		GameObject gameObject = NGUITools.AddChild(parentObject.gameObject, flightPrefabs[(int)objectStats.flightClasses[flightSlotIndex]]);
		FlightManager component = gameObject.GetComponent<FlightManager>();
		component.myComponentStats = SingletonPersistent<StatsManager>.Instance.CreateFlightStats(objectStats.flightClasses[flightSlotIndex]);
		component.myComponentStats.componentSelectorPosition = objectStats.flightSelectorPositions[flightSlotIndex];
	}

	public void ReplaceFlightOnObject(Transform parentObject, ObjectStats objectStats, int flightSlotIndex)
	{
		Transform[] componentsInChildren = parentObject.GetComponentsInChildren<Transform>();
		Transform[] array = componentsInChildren;
		foreach (Transform transform in array)
		{
			if (transform != parentObject)
			{
				Object.Destroy(transform.gameObject);
			}
		}
		// Same deferred removal as for turrets; the new flight is added before the old one is
		// gone.
		AddFlightToObject(parentObject, objectStats, flightSlotIndex);
	}
}
