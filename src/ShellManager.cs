/*
 * Moves a fired shell or torpedo along a three-point iTween path and resolves where it lands.
 * FireShell reads the firing turret and the current order package to work out distance, speed,
 * spread, a per-shell aim offset and the arc, and may make the camera follow the shell. The shot
 * ends in Impact, called when the tween completes or when the trigger meets a ship or island.
 * Impact chooses a direct hit, near hit, island hit or splash, sends damage through BattleManager,
 * spawns effects, calls the turret's EndShot and despawns the shell.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShellManager : MonoBehaviour 
{
	public GameObject shipExplosionWithDebrisPrefab;
	public GameObject shipExplosionPrefab;
	public GameObject islandExplosionPrefab;
	public GameObject waterSplashPrefab;
	public bool torpedo;
	
	private Transform myTransform;
	
	private ObscuredFloat spreadRange = 0f;
	private ObscuredFloat shellOffsetX;
	private ObscuredFloat shellOffsetZ;
	private ObscuredFloat shellDamageModifier;
	
	private TurretStats firingTurretStats;
	private TurretManager firingTurretManager;
	
	private float fireDistance;
	
	private Collider collidedObject;

	private int shellID;
	private bool followThisShell;
	/// <summary>
	/// Reset in FireShell and set by the first Impact, so later trigger contacts and Impact calls
	/// do nothing for the same firing.
	/// </summary>
	private bool shellUsedUp;
	
	void Awake()
	{
		myTransform = transform;
		shellID = 0;
	}
	
	private void FireShell(ShellFirePackage shellPackage)
	{
		collidedObject = null;
		followThisShell = false;
		shellUsedUp = false;
		firingTurretManager = shellPackage.firingTurretManager;
		firingTurretStats = firingTurretManager.myTurretStats;
		shellID = shellPackage.shellID;
		
		// Only shell 0 from the currently selected turret is followed by the camera, and only that
		// shell reports its impact to the HUD.
		if(firingTurretManager.gameObject == Singleton<BattleManager>.Instance.currentSelectedTurret && shellID == 0)
		{
			followThisShell = true;
		}
		
		// For example, power 0.5, range 1000 and multiplier 2 give a fire distance of 1000. Half
		// of that, 500, is clamped to 500–1500, and gameSpeed then scales the result.
		fireDistance = firingTurretManager.myTurretOrder.power * firingTurretStats.turretRange * SingletonPersistent<Globals>.Instance.distanceMultiplier;
		float shellSpeed = Mathf.Clamp(fireDistance / 2f, 500f, 1500f) * SingletonPersistent<Globals>.Instance.gameSpeed;

		// Spread grows with shell count and distance and has a floor in each case: three or more
		// shells at distance 1000 use max(40, 33.3) = 40. Depth charges override every count. Here
		// the spread only feeds the HUD impact marker.
		spreadRange = 0f;
		if(firingTurretStats.turretShellCount > 2)
		{
			spreadRange = Mathf.Max(40f, fireDistance / 30f);
		}
		else if(firingTurretStats.turretShellCount == 2)
		{
			spreadRange = Mathf.Max(20f, fireDistance / 50f);
		}
		else if(firingTurretStats.turretShellCount == 1)
		{
			spreadRange = Mathf.Max(10f, fireDistance / 80f);
		}
		
		if(firingTurretStats.turretClass == TurretClassType.DepthCharges)
		{
			spreadRange = Mathf.Max(50f, fireDistance / 20f);
		}
		
		// Offsets come from the order package and are halved. When the package has no entry for
		// this shell ID, the shell flies straight.
		if(Singleton<BattleManager>.Instance.currentOrderPackage.shellOffsets.Length > shellID)
		{
			// A followed shell uses its own offset entry; any other shell uses the entry after its
			// ID.
			if(followThisShell)
			{
				shellOffsetX = Singleton<BattleManager>.Instance.currentOrderPackage.shellOffsets[shellID].x / 2f;
				shellOffsetZ = Singleton<BattleManager>.Instance.currentOrderPackage.shellOffsets[shellID].y / 2f;
			}
			else
			{
				//increment for next shell
				int nextShell = shellID + 1;
				// The last shell wraps to the first offset.
				if(nextShell >= Singleton<BattleManager>.Instance.currentOrderPackage.shellOffsets.Length)
				{
					nextShell = 0;
				}
				
				shellOffsetX = Singleton<BattleManager>.Instance.currentOrderPackage.shellOffsets[nextShell].x / 2f;
				shellOffsetZ = Singleton<BattleManager>.Instance.currentOrderPackage.shellOffsets[nextShell].y / 2f;
			}
		}
		else
		{
			shellOffsetX = 0f;
			shellOffsetZ = 0f;
		}

		// The target lies fireDistance along the launcher's forward direction and is shifted on x
		// and z by the offset; its height is set per shell type below.
		Vector3 shellTarget = myTransform.position + myTransform.forward * fireDistance;
		shellTarget = new Vector3(shellTarget.x + shellOffsetX, shellTarget.y, shellTarget.z + shellOffsetZ);
		
		string tweenType = "";
		
		Vector3[] path = new Vector3[3];
		path[0] = myTransform.position;
		path[2] = shellTarget;
		path[1] = 0.5f * (myTransform.position + shellTarget);
		
		if(torpedo)
		{
			// Torpedoes run 25% slower and accelerate with easeInQuad. All three path points sit
			// at depth -1.5, and the shell is moved there first so the path starts at its own
			// position.
			shellSpeed *= 0.75f;
			tweenType = "easeInQuad";
		
			float torpedoHeight = -1.5f;
			path[0] = new Vector3(path[0].x, torpedoHeight, path[0].z);
			path[1] = new Vector3(path[1].x, torpedoHeight, path[1].z);
			path[2] = new Vector3(path[2].x, torpedoHeight, path[2].z);
			
			myTransform.position = path[0];
		}
		else
		{
			tweenType = "easeOutQuad";
		
			// Shells arc: the midpoint is raised by fireDistance/500*30, clamped to 30–200, so a
			// distance of 1000 gives 60. The end point is dropped to height 0.
			path[1] = new Vector3(path[1].x, path[1].y + Mathf.Clamp(fireDistance / 500f*30, 30, 200), path[1].z);
			path[2] = new Vector3(path[2].x, 0, path[2].z);
		}
		
		if(followThisShell)
		{
			CameraControlManager.Instance.SetupToFollowObject(myTransform, true);
		}
		
		// The tween calls UpdateShellMove by name on each update for camera tracking, and calls
		// Impact when it completes.
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", path,
			"speed", shellSpeed,
			"orienttopath", true,
			"name", "shellTween",
			"easetype", tweenType,
			"onupdatetarget", gameObject,
			"onupdate", "UpdateShellMove",
			"oncompletetarget", gameObject, 
			"oncomplete", "Impact"
		));
	}

	private void UpdateShellMove()
	{
		if(followThisShell)
		{
			CameraControlManager.Instance.FollowObject(myTransform.position);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(shellUsedUp)
		{
			return;
		}
		
		if(other.CompareTag("Ship"))
		{
			// Contacts with the firing ship's own colliders are ignored, so a shell does not end
			// as it leaves.
			if(other.transform.root.gameObject == Singleton<BattleManager>.Instance.currentSelectedObject)
			{
				return;
			}
			
			//turn off AI control and zero in for this ship
			if(SingletonPersistent<Globals>.Instance.playerList[Singleton<BattleManager>.Instance.currentPlayerIndex].playerType == OwnerType.AI && SingletonPersistent<Globals>.Instance.difficulty != DifficultyType.Ensign)
			{
				AIControlManager.Instance.zeroedIn = true;
				Singleton<BattleManager>.Instance.currentSelectedObject.GetComponent<ObjectManager>().zeroedInTargetShip = other.transform.root.gameObject;
			}
			
			collidedObject = other;
			Impact();
		}
		else if(other.CompareTag("Island"))
		{
			collidedObject = other;
			Impact();
		}
	}
	
	private void Impact()
	{
		// The tween is stopped before the guard, so even a repeated call halts movement.
		iTween.Stop(gameObject);
		
		if(shellUsedUp)
		{
			return;
		}
		shellUsedUp = true;
		
		// Damage is later divided by a random factor from 1 to 1.4, which lowers it by up to about
		// 29%.
		shellDamageModifier = Random.Range(1f, 1.4f);
		
		bool spawned = false;
		bool hitShip = false;
		bool hitCloseShip = false;
		bool hitIsland = false;
		Collider hitCollider = null;
		
		ObscuredFloat explosionRadius = firingTurretStats.turretExplosionRadius;
		// AI shots use 0.7 of the turret's radius, and human shots on Ensign difficulty use 1.5 of
		// it.
		if(SingletonPersistent<Globals>.Instance.playerList[Singleton<BattleManager>.Instance.currentPlayerIndex].playerType == OwnerType.AI)
		{
			explosionRadius *= 0.7f;
		}
		else if(SingletonPersistent<Globals>.Instance.difficulty == DifficultyType.Ensign)
		{
			explosionRadius *= 1.5f;
		}
		
		int mask = 1 << SingletonPersistent<Globals>.Instance.layerObject;
		
		Collider[] objectsInRadius = Physics.OverlapSphere(myTransform.position, explosionRadius, mask);
		// Within 10 units a ship wins at once, while an island is kept only until a ship turns up
		// later in the same list.
		Collider[] objectsInDirectRange = Physics.OverlapSphere(myTransform.position, 10, mask);
		foreach (Collider col in objectsInDirectRange)
		{
			if(col.CompareTag("Ship"))
			{
				hitShip = true;
				hitIsland = false;
				hitCollider = col;
				break;
			}
			else if(col.CompareTag("Island"))
			{
				hitIsland = true;
				hitCollider = col;
			}
			
		}
		
		// The trigger contact is used only when nothing lay within 10 units.
		if(hitCollider == null)
		{
			if(collidedObject != null)
			{
				if(collidedObject.CompareTag("Ship"))
				{
					hitShip = true;
					hitIsland = false;
					hitCollider = collidedObject;
				}
				else if(collidedObject.CompareTag("Island"))
				{
					hitIsland = true;
					hitCollider = collidedObject;
				}
			}
		}
		
		// Without a direct ship hit, any ship within the explosion radius counts as a near hit.
		// The last such ship in the array becomes the target and replaces an island.
		if(!hitShip)
		{
			foreach (Collider col in objectsInRadius)
			{
				if(col.CompareTag("Ship"))
				{
					hitCloseShip = true;
					hitIsland = false;
					hitCollider = col;
				}
			}
		}
		
		if(hitShip || hitCloseShip)
		{
			//check for damaging own ship
			if(hitCollider.transform.root.gameObject != Singleton<BattleManager>.Instance.currentSelectedObject)
			{
				// A hit resolved to the firing ship spawns nothing here, so the water splash below
				// plays instead.
				spawned = true;
				ObscuredInt shellDamage = 0;
				if(hitShip)
				{
					// With damage 90 and a modifier of 1.2, a direct hit gives 75 and a near hit
					// gives 37.
					shellDamage = (int)(firingTurretStats.turretDamage / shellDamageModifier);
				}
				else if(hitCloseShip)
				{
					shellDamage = (int)(firingTurretStats.turretDamage / 2f / shellDamageModifier);
				}
				
				//for depth charges, push damage up
				if(firingTurretStats.shellType == ShellType.DepthCharge)
				{
					// After this doubling, shellID is subtracted with a floor of one third of
					// turret damage: a near hit of 37 from shell 2 of a 90-damage turret becomes
					// max(30, 35) = 35.
					shellDamage *= 2;
				}
				
				//deduct splash value from turret and make sure we never go below 1/3 of max damage
				shellDamage = Mathf.Max(firingTurretStats.turretDamage / 3, shellDamage - shellID);
				
				
				if(SingletonPersistent<Globals>.Instance.playerList[Singleton<BattleManager>.Instance.currentPlayerIndex].playerType == OwnerType.AI)
				{
					if(SingletonPersistent<Globals>.Instance.difficulty != DifficultyType.Ensign)
					{
						//turn off AI control and zero in for this ship
						AIControlManager.Instance.zeroedIn = true;
						Singleton<BattleManager>.Instance.currentSelectedObject.GetComponent<ObjectManager>().zeroedInTargetShip = hitCollider.transform.root.gameObject;
					}
					
					//reset number of misses for AI
					AIControlManager.Instance.numberOfAIShotsMissed = 0;
					// AI damage is scaled last by a per-difficulty factor indexed by the
					// difficulty enum value.
					shellDamage = (int)(shellDamage * SingletonPersistent<Globals>.Instance.difficultyDamageModifiers[(int)SingletonPersistent<Globals>.Instance.difficulty]);
				}
				
				DamagePackage dp = new DamagePackage();
				dp.damageAmount = shellDamage;
				dp.damagePosition = myTransform.position;
				dp.damageObject = hitCollider.transform.root.gameObject;//use root since we may have hit the child collider
				dp.damagedBasicType = BasicType.Objects;
				dp.allowDamageMessage = true;
				dp.allowDamageSmoke = true;
				dp.shellType = firingTurretStats.shellType;
				Singleton<BattleManager>.Instance.SendDamage(dp);
				
				if(hitShip)
				{
					SpawnUtility.Spawn(shipExplosionWithDebrisPrefab.transform, myTransform.position, Quaternion.identity);
				}
				else if(hitCloseShip)
				{
					SpawnUtility.Spawn(shipExplosionPrefab.transform, myTransform.position, Quaternion.identity);
					SpawnUtility.Spawn(waterSplashPrefab.transform, myTransform.position, Quaternion.identity);
				}
			}
		}
		else if(hitIsland)
		{
			spawned = true;
			
			SpawnUtility.Spawn(islandExplosionPrefab.transform, myTransform.position, Quaternion.identity);
			
			DamagePackage dp = new DamagePackage();
			// Islands take the turret's full damage, applied to the collider's own object rather
			// than its root, with no message or smoke.
			dp.damageAmount = firingTurretStats.turretDamage;
			dp.damagePosition = myTransform.position;
			dp.damageObject = hitCollider.gameObject;
			dp.damagedBasicType = BasicType.Objects;
			dp.allowDamageMessage = false;
			dp.allowDamageSmoke = false;
			dp.shellType = firingTurretStats.shellType;
			Singleton<BattleManager>.Instance.SendDamage(dp);
		}

		if(!spawned)
		{
			SpawnUtility.Spawn(waterSplashPrefab.transform, myTransform.position, Quaternion.identity);
		}

		// EndShot runs on every path through Impact after the guard, including the own-ship case.
		firingTurretManager.EndShot();

		if(followThisShell)
		{
			// The HUD marker radius is at least 10, even when the spread is zero.
			HUDManager.Instance.AddImpactLocation(myTransform.position, Mathf.Max(10f, spreadRange), fireDistance);
		}

		SpawnUtility.Despawn(myTransform);
	}
}
