using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Runs one airstrike or recon flight at a time: it positions itself 400 units short of the target,
/// tweens forward along the attack heading, and drives pooled plane models plus per-flight effects
/// until RemoveAircraft clears them.
/// </summary>
public class AircraftManager : MonoBehaviour {
	
	#region Public Variables
	public GameObject bombExplosionPrefab;		
	public GameObject planeExplosionPrefab;
	public GameObject flakPrefab;
	public GameObject damageSmokePrefab;
	public GameObject waterSplashPrefab;
	public GameObject reconPositionPrefab;
	public GameObject planeModel;

	public int planeCount;
	public Vector3[] planeOffsets;
	
	public GameObject[] airstrikePaths;
	public GameObject[] airstrikeFailedPaths;
	public GameObject[] airstrikeDestroyedPaths;
	public GameObject[] airstrikeFailedDestroyedPaths;	
    #endregion
	
	#region Private Variables
	private Transform myTransform;
	
	private ObscuredInt numberOfAirDefendersDestroyed = 0;
	
	private ObscuredBool airstrikeSuccessful = true;
	private ObscuredBool destroyBomber = false;
	
	private ObscuredFloat bomberExplosionInterval = 0.0f;
	private ObscuredFloat bomberExplosionTimer = 0.0f;
	private ObscuredFloat flakExplosionTimer = 0.0f;
	private ObscuredFloat flakExplosionInterval = 0.0f;
	
	private ObscuredFloat[] shellOffsetX;
	private ObscuredFloat[] shellOffsetZ;
	private ObscuredFloat[] shellDamageModifiers;
	
	private FlightStats firingFlightStats;
	private OrderPackage firingOrder;

	// Physics	
	private ObscuredFloat aaRange = 400.0f;
	private int flakAmount;
	
	// Other variables
	private ObscuredInt airAttackBomberHP;
	
	// Lists
	private BetterList<ParticleSystem> firingAAGuns;
	private BetterList<GameObject> planes;
	private BetterList<AirplanePath> planePaths;
	private BetterList<GameObject> damageSmokeList;
	
	private Transform aaTargetPlane;
	#endregion	
	
	#region Awake
	void Awake(){
		myTransform = transform;	
		aaTargetPlane = myTransform;
				
		firingAAGuns = new BetterList<ParticleSystem>();
		planes = new BetterList<GameObject>();
		planePaths = new BetterList<AirplanePath>();
		damageSmokeList = new BetterList<GameObject>();
		
		// Create the planes
		for(int i=0; i<planeCount; i++){
			// Planes are created once and reused by every flight; planeOffsets must hold at least
			// planeCount entries because each launch indexes it per plane.
			GameObject plane = (GameObject)GameObject.Instantiate(planeModel);
			planes.Add(plane);
			plane.SetActive(false);
		}
	} // End of Awake
	#endregion
	
	#region Airstrike
	/*! \brief Launches an airstrike onto the current target
	 * 
	 */		
	public void LaunchAirstrike( GameObject attackingFlight, FlightStats stats, OrderPackage order ){	
		// Hotseat games share one device, so only real local turns in other modes count toward the
		// lifetime airstrike tally.
		if( BattleManager.Instance.isLocalPlayersTurn && SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerHotseat ){
			SingletonPersistent<AchievementManager>.Instance.AirstrikesUsedAllTime++;
		}
		
		firingOrder = order;
		firingFlightStats = stats;
		BattleManager.Instance.waitingForAnimationToComplete = true;
		BattleManager.Instance.hostileActionTaken = true;	
		
		string displayString = string.Empty;
		
		flakAmount = 0;
		
		// Release the firing gun list
		firingAAGuns.Release();
		
		ObscuredInt aaDamage = 0;
		ObscuredInt aaDefendersCount = 0;
		numberOfAirDefendersDestroyed = 0;
		ObscuredInt aaInterceptors = 0;
		ObscuredInt totalAAHits = 0;
		
		airstrikeSuccessful = true;
		
		// Determine the airstrike's Total HitPoints
		airAttackBomberHP = firingFlightStats.componentHealth;
		
		int layerMask = 1 << SingletonPersistent<Globals>.Instance.layerObject;
		// Max keeps the upper bound above the lower one: with 100 HP the roll is 10 to 79, while a
		// 30 HP flight still rolls 10 to 19.
		ObscuredInt interceptorDamage = UnityEngine.Random.Range( 10, Mathf.Max( 20, airAttackBomberHP - 20 ) );
		
		// The interceptor roll also serves as the threshold the total AA damage is compared
		// against when deciding whether the strike is repelled.
		totalAAHits = interceptorDamage;
			
		// Check to see if the target is in the enemy's airDefense Zone
		Vector3 center = BattleManager.Instance.currentOrderPackage.targetPosition;
		float radius = SingletonPersistent<Globals>.Instance.airDefenseRadius;
		float distanceMultiplier = SingletonPersistent<Globals>.Instance.distanceMultiplier;
		Collider[] hitColliders = Physics.OverlapSphere(center, radius*distanceMultiplier, layerMask );
		
		foreach( Collider col in hitColliders ){
			// Fire AA guns if they are in range of it
			if( col.CompareTag( "Ship" ) ){
				ObjectManager myObjectManager = col.transform.root.GetComponent<ObjectManager>();
				
				// Only ships owned by a player on another team defend, so friendly ships never
				// fire on their own strike.
				if( SingletonPersistent<Globals>.Instance.playerList[ myObjectManager.myObjectStats.objectOwnerIndex ].playerTeam != BattleManager.Instance.currentTeamIndex ){			
					
					// Must destroy this bomber
					if( myObjectManager.myObjectStatus != ObjectStatusType.Destroyed ){				
						// Check the turrets first
						TurretManager[] turrets = myObjectManager.myTurrets;
						// The same distance multiplier is applied here as to the search radius, so
						// turretRange is compared in those scaled units.
						float distance = Vector3.Distance( myObjectManager.myTransform.position, BattleManager.Instance.currentOrderPackage.targetPosition )*SingletonPersistent<Globals>.Instance.distanceMultiplier;
						
						for( int x=0; x<turrets.Length; x++ ){
							TurretStats turretStats = turrets[x].myTurretStats;
							if(  turretStats.turretClass == TurretClassType.AA && turretStats.componentStatus == ComponentStatus.Functional && distance <= turretStats.turretRange ){
								aaDefendersCount++;
								aaDamage += turretStats.turretDamage + UnityEngine.Random.Range( -10, 10 );
								flakAmount++;
							}
						}					
								
						// Add the gun flash of ships guns	
						if( distance < aaRange && myObjectManager.submergedStatus == SubmergedStatusType.Surfaced ){
							ParticleSystem[] gunFlashes = myObjectManager.myAAGuns;
					
							for( int x=0; x<gunFlashes.Length; x++ ){
								// Random start delays stagger the muzzle flashes so the guns do
								// not all fire in the same frame.
								gunFlashes[x].startDelay = UnityEngine.Random.Range( 2f, 4f );
								gunFlashes[x].enableEmission = true;
								MasterAudio.FireCustomEvent( "AAFiring" );					
								firingAAGuns.Add( gunFlashes[x] );
															
								// Muzzle
								aaDefendersCount++;		
								// Each flash also adds a defender and a point of damage, and
								// battleships add two more per gun.
								aaDamage += 1;
															
								// Tracers and Smoke for the battleship
								if( myObjectManager.myObjectStats.shipClass == ShipClassType.Battleship ){
									aaDamage += 2;
								}									
							}
						}
						
						// Fire the CAP down
						FlightManager[] flights = myObjectManager.myFlights;
						for( int y=0; y<flights.Length; y++ ){
							FlightStats defenderStats = flights[y].myFlightStats;
							if( flights[y].myFlightStatus == FlightStatus.OnDefendMission && defenderStats.componentStatus == ComponentStatus.Functional ){
								aaDefendersCount++;
								aaInterceptors++;
								aaDamage += UnityEngine.Random.Range( 10, Mathf.Max( 20, defenderStats.componentHealth ) );
								
								// Only shoot down the fighter 1 time
								if( aaInterceptors == 1 ){
									// If the fighter will be shot down: checked before SendDamage, which
									// offline takes the damage off defenderStats at once
									if( ( defenderStats.componentHealth - interceptorDamage ) <= 0 ){
										numberOfAirDefendersDestroyed++;
									}
									
									// Send the damage
									DamagePackage package = new DamagePackage();
									package.damageAmount = interceptorDamage;
									package.damagePosition = myTransform.position;
									package.damageObject = flights[y].gameObject;
									package.damagedBasicType = BasicType.Components;
									package.allowDamageMessage = false;
									package.allowDamageSmoke = false;
									BattleManager.Instance.SendDamage( package );
								}
							}
						}
					}
				}
			}
		} // End of AirDefense foreach
		
		// Send down the Damage!
		if( aaDefendersCount > 0 ){
			// With no defender in range the flight takes no damage and airstrikeSuccessful stays
			// true from the reset above.
			airAttackBomberHP = airAttackBomberHP - aaDamage;
			
			// Send the damage
			if( attackingFlight != null ){
				DamagePackage package = new DamagePackage();
				package.damageAmount = aaDamage;
				package.damageObject = attackingFlight;
				package.damagedBasicType = BasicType.Components;
				package.allowDamageMessage = false;
				package.allowDamageSmoke = false;
				BattleManager.Instance.SendDamage( package );
			}
			
			// If the mission is aborted
			if( airAttackBomberHP <= 0 ){
				displayString = Mvvm.LocalizationService.Instance.Get( "airShotDown" ) + "\n";
			}
			
			// Check to see if any fighters were destroyed
			if( aaInterceptors > 0 && numberOfAirDefendersDestroyed > 0 ){
				displayString = displayString + Mvvm.LocalizationService.Instance.Get( "airDestroyedDefense" ) + "\n";
			}
					
			// Do some extra checking
			float randomNumber = UnityEngine.Random.Range( 0f, 1.0f );
			if( aaDamage > (interceptorDamage*2) && randomNumber < 0.4f ){
				airstrikeSuccessful = false;
			}
			else if( airAttackBomberHP <= 0 && randomNumber < 0.6f ){
				airstrikeSuccessful = false;
			}
			else if( aaDamage >= interceptorDamage && randomNumber < 0.2f ){
				airstrikeSuccessful = false;
			}
			else {
				airstrikeSuccessful = true;
			}
		}
		
		
		// Position the models at the target location
		bool finalStrike = true;
		float targetHeight = 150f;
		if( Terrain.activeTerrain != null ){
			// The flight stays at least 150 high and climbs over terrain at the target so it is
			// never below an island.
			targetHeight = Mathf.Max( 150f, Terrain.activeTerrain.transform.position.y + Terrain.activeTerrain.SampleHeight( BattleManager.Instance.currentOrderPackage.targetPosition ) );
		}
		myTransform.position = new Vector3( BattleManager.Instance.currentOrderPackage.targetPosition.x, targetHeight, BattleManager.Instance.currentOrderPackage.targetPosition.z );	
		myTransform.localEulerAngles = new Vector3( 0, firingOrder.angle, 0 );
		// Starting 400 back along the heading makes the 800 move end 400 past the target, with the
		// target at the midpoint.
		myTransform.Translate( Vector3.forward * -400 );
		
		// Point camera at the target
		CameraControlManager.Instance.MoveAndZoomToPosition( BattleManager.Instance.currentOrderPackage.targetPosition, ( targetHeight + 400 ) * -1 );
		
		float moveAmount = 0f;
		float speed = 100f;
		string updateFunction = "UpdateAirstrike";
		string finishedFunction = "RemoveAircraft";
		GameObject[] pathArray = airstrikePaths;
		if( airstrikeSuccessful ){			
			if( airAttackBomberHP <= 0 ){
				// A downed flight travels only 600, which ends the pass 200 past the target.
				moveAmount = 600;			
				finishedFunction = "RemoveAircraft";
				pathArray = airstrikeDestroyedPaths;
			}		
			else{		
				moveAmount = 800;
				finishedFunction = "RemoveAircraft";
			}
		}
		else{
			if( airAttackBomberHP <= 0 ){
				moveAmount = 600;
				finishedFunction = "RemoveAircraft";
				pathArray = airstrikeFailedDestroyedPaths;
			}
			else{	
				displayString += Mvvm.LocalizationService.Instance.Get( "airFailed" );
				moveAmount = 800;
				finishedFunction = "RemoveAircraft";
				pathArray = airstrikeFailedPaths;
			}
		}
		
		// finalStrike is always true here, so the multi-plane branch below always runs.
		if( finalStrike == false ){		
			// Spawn and Move the Bomber forward at the appropriate speed
			iTween.MoveBy(gameObject, iTween.Hash("z", moveAmount, "delay", 0.5f, "speed", speed, "easetype", "linear", "onupdate", updateFunction, "onupdatetarget", gameObject, "oncomplete", finishedFunction, "oncompletetarget", gameObject ));
		}
		else{
			// Set double strike by spawning two bombers
			for( int i=0; i<planeCount; i++ ){
				planes[i].SetActive( true );	
				GameObject[] planeArray = planes[i].GetComponentInChildren<AircraftModelManager>().modelsByFaction;
				for( int k=0; k<planeArray.Length; k++ ){					
					// Only the model whose index matches the current player's faction is shown;
					// null slots are skipped.
					if( k == (int)SingletonPersistent<Globals>.Instance.playerList[ BattleManager.Instance.currentPlayerIndex ].playerFaction ){
						if( planeArray[ k ] != null ){
							planeArray[ k ].SetActive( true );
						}
					}
					else if( planeArray[ k ] != null ){
						planeArray[ k ].SetActive( false );
					} 	
				}
				planes[i].transform.position = myTransform.position + planeOffsets[i];
				planes[i].transform.rotation = myTransform.rotation;
				
				int spawnIndex = UnityEngine.Random.Range( 0, pathArray.Length );
				GameObject path = NGUITools.AddChild( planes[ i ], pathArray[ spawnIndex ] );
				// planePaths is emptied in RemoveAircraft, so within one flight entry i pairs with
				// planes[i].
				planePaths.Add( path.GetComponent<AirplanePath>() );
				planePaths[i].plane = planes[i].transform.Find( "Plane" );
				planePaths[i].speed = speed;
				planePaths[i].StartPath();
			}
			
			// If the opponent's plane is damaged
			int smokeAmount = 0;
			int destroyAmount = 0;
			// Planes get smoke from the front of the list and are destroyed from the back. At 40
			// HP or less, one plane is destroyed; at 0 or less, all of them are.
			if( airAttackBomberHP < 70 && airAttackBomberHP > 40 ){
				smokeAmount = 1;
			}
			else if( airAttackBomberHP <= 40 ){
				smokeAmount = Mathf.Min( 2, planeCount );
				destroyAmount = 1;
			}
			
			for( int i=0; i<smokeAmount; i++ ){
				GameObject damageSmoke = NGUITools.AddChild( planePaths[i].plane.gameObject, damageSmokePrefab );
				damageSmokeList.Add( damageSmoke );
			}
			
			if( airAttackBomberHP <= 0 ){
				destroyAmount = planeCount;
			}
			for( int i=0; i<destroyAmount; i++ ){
				float delayAmount = UnityEngine.Random.Range( 2.5f, 5f );
				StartCoroutine( DestroyAircraft( delayAmount, planePaths[ planes.size - (i+1) ].plane.gameObject ) );
			}
			
			// AA guns and flak follow the first plane, which is never chosen for destruction
			// unless the whole flight goes down.
			aaTargetPlane = planePaths[0].plane;
			
			// Spawn and Move the Bomber forward at the appropriate speed
			iTween.MoveBy(gameObject, iTween.Hash("z", moveAmount, "delay", 0.2f, "speed", speed, "easetype", "linear", "onupdate", updateFunction, "onupdatetarget", gameObject, "oncomplete", finishedFunction, "oncompletetarget", gameObject ));
		}
			
		// Fire the AA!
		if( firingAAGuns.size > 0 ){
			ShowAAGunfire();
		}
		
		// Output the final string
		if( displayString != string.Empty ){
			HUDManager.Instance.ShowMessageWindowText( true, displayString );
		}
		
		MasterAudio.PlaySound( "AircraftFlyby" );
	} // End of LaunchAirstrike
	
	void UpdateAirstrike(){
		// Update the AA and the flak bursts
		ShowFlakSmoke();
		ShowAAGunfire();
		
		if( airstrikeSuccessful == true ){
			
			// Create the bomber explosions
			bomberExplosionTimer = bomberExplosionTimer + Time.deltaTime;
			float dropRange = 200f;
			
			// default to 0.75
			float bombDropInterval = 0.75f;
			// A heavily damaged flight drops bombs half as often.
			if( airAttackBomberHP <= 50 ){
				bombDropInterval = 1.5f;
			}
			if( bomberExplosionTimer >= bombDropInterval ){
				bomberExplosionTimer = 0.0f;
				Vector3 impactPosition = myTransform.position;
				impactPosition.y = 0;
				
				float cachedDistance = Vector3.Distance( impactPosition, BattleManager.Instance.currentOrderPackage.targetPosition );
				
				// Bombs fall only while the flight's ground point is within 200 of the target.
				// Over the 800 pass at speed 100 that is about four seconds, or roughly five bombs
				// at 0.75 s.
				if( cachedDistance <= dropRange ) // Only do bombs that hit in the drop range
				{
					float randomX = UnityEngine.Random.Range( -30f, 30f );
					float randomZ = UnityEngine.Random.Range( -30f, 30f );
					
					Vector3 newPosition = new Vector3( myTransform.position.x + randomX
					                              	, 0 // Should be transform at ground level - already at Sea Level ( 0 )
					                              	, myTransform.position.z + randomZ );
					
					#region Determine Height if near island
					if( Terrain.activeTerrain != null ){
						// The probe height is set before sampling, and Max keeps impacts at sea
						// level or above.
						newPosition.y = 10000;
						newPosition.y = Mathf.Max( 0f, Terrain.activeTerrain.transform.position.y + Terrain.activeTerrain.SampleHeight( newPosition ) );
					}
					#endregion
					
					// Bombs
					ObscuredInt damageAmount = firingFlightStats.flightDamage + UnityEngine.Random.Range( -5, 5 );
					
					CheckBombImpact( newPosition, damageAmount );
				}
			}
		}
		
	} // End of UpdateAirstrike
	
	void ShowAAGunfire(){
		if( aaTargetPlane != null ){
			for( int i=0; i<firingAAGuns.size; i++ ){
				// This check is on the list itself, not the element, so a destroyed gun entry
				// would still be dereferenced.
				if( firingAAGuns != null ){
					firingAAGuns[i].transform.LookAt( aaTargetPlane );
				}
			}			
		} // End of AAtarget null
	} // End of ShowAAGunfire
	
	void ShowFlakSmoke(){
		if( aaTargetPlane == null ){
			return;
		}
		
		if( flakAmount > 0 ){
			flakExplosionTimer = flakExplosionTimer + Time.deltaTime;
			// More AA turrets mean faster flak: four turrets give one burst every 0.375 s.
			flakExplosionInterval = 1.5f / flakAmount;
			float aaRadius = 150;
			
			if( flakExplosionTimer >= flakExplosionInterval ){
				flakExplosionTimer = 0f;
				
				// Flak Miss
				float offSet = 100f;
				float randomX = UnityEngine.Random.Range( offSet*-1, offSet );
				float randomZ = UnityEngine.Random.Range( offSet*-1, offSet );
				
				Vector3 sphereSpawn = new Vector3( aaTargetPlane.position.x + randomX, aaTargetPlane.position.y, aaTargetPlane.position.z + randomZ );
				SpawnUtility.Spawn( flakPrefab.transform, sphereSpawn, Quaternion.identity );
			}
			
		} // End of flakAmount > 0
	} // End of ShowFlakSmoke
	
	/*! \brief Displays the location of the attack on the map, checks to see if ship is in blast range, then package the damage and send it to the battle manager.
	 * 
	 * @param Vector3 impactPos : the location that the bomb has impacted.
	 */
	void CheckBombImpact( Vector3 impactPos, ObscuredInt damage ){
		bool foundTarget = false;
		float explosionHeightOffset = 0f;
		
		// Terrain is included so island colliders can be found by the overlap.
		int layerMask = ( 1 << SingletonPersistent<Globals>.Instance.layerObject ) + ( 1 << SingletonPersistent<Globals>.Instance.layerTerrain );
		Collider[] hitColliders = Physics.OverlapSphere(impactPos, firingFlightStats.flightExplosionRadius, layerMask );
		foreach( Collider col in hitColliders ){
			if( col.CompareTag( "Ship" ) ){
				foundTarget = true;
				
				// Send the damage
				DamagePackage package = new DamagePackage();
				package.damageAmount = damage;
				package.damagePosition = impactPos;
				package.damageObject = col.transform.root.gameObject;
				package.damagedBasicType = BasicType.Objects;
				package.allowDamageMessage = true;
				package.allowDamageSmoke = true;
				BattleManager.Instance.SendDamage( package );
				
				// Explosions on ships are raised at least 20 so they show above the deck.
				explosionHeightOffset = Mathf.Max( 20f, impactPos.y );
			}
			else if( col.CompareTag( "Island" ) ){
				explosionHeightOffset = impactPos.y;
				foundTarget = true;
			}
		}
		
		// For enemies that are airborne
		if( foundTarget == false && impactPos.y > 0 ){
			foundTarget = true;
			explosionHeightOffset = impactPos.y;
		}	
		
		// Create a huge explosion for new ships
		if( foundTarget == true ){
			SpawnUtility.Spawn(bombExplosionPrefab.transform, new Vector3( impactPos.x, explosionHeightOffset + 5, impactPos.z ), Quaternion.identity );
		}
		else{
			// Empty splash
			SpawnUtility.Spawn(waterSplashPrefab.transform, impactPos, Quaternion.identity );
		}
	} // End of CheckBombImpact
	
	IEnumerator DestroyAircraft( float delay, GameObject aircraft ){
		yield return new WaitForSeconds( delay );
		// The plane may already have been hidden by RemoveAircraft before the delay ends; then no
		// explosion spawns.
		if( aircraft.activeSelf ){
			SpawnUtility.Spawn(planeExplosionPrefab.transform, aircraft.transform.position, Quaternion.identity );
			aircraft.SetActive( false );
		}
	} // End of Coroutine to Destroy Aircraft
	
	#endregion
	
	#region Recon
	/*! \brief Launches an recon onto the current target
	 * 
	 */		
	public void LaunchRecon( GameObject reconFlight, FlightStats stats, OrderPackage order ){		
		BattleManager.Instance.waitingForAnimationToComplete = true;
		
		// Position the models at the target location
		float targetHeight = 150f;
		if( Terrain.activeTerrain != null ){
			targetHeight = Mathf.Max( 150f, Terrain.activeTerrain.transform.position.y + Terrain.activeTerrain.SampleHeight( BattleManager.Instance.currentOrderPackage.targetPosition ) );
		}
		myTransform.position = new Vector3( BattleManager.Instance.currentOrderPackage.targetPosition.x, targetHeight, BattleManager.Instance.currentOrderPackage.targetPosition.z );	
		myTransform.localEulerAngles = new Vector3( 0, order.angle, 0 );
		myTransform.Translate( Vector3.forward * -400 );
		
		// Point camera at the target
		CameraControlManager.Instance.MoveAndZoomToPosition( BattleManager.Instance.currentOrderPackage.targetPosition, ( targetHeight + 550 ) * -1 );
		
		// Create the reconLocation
		GameObject reconLocation = (GameObject)Instantiate( reconPositionPrefab, BattleManager.Instance.currentOrderPackage.targetPosition, Quaternion.identity );
		// The recon marker belongs to the team that launched it.
		reconLocation.GetComponent<ReconManager>().teamOwner = BattleManager.Instance.currentTeamIndex;
		
		float moveAmount = 700f;
		float speed = 150f;
		string finishedFunction = "RemoveAircraft";
		// Recon reuses the airstrike paths and takes no AA fire, damage or bombs.
		GameObject[] pathArray = airstrikePaths;
		
		// Set double strike by spawning two bombers
		for( int i=0; i<planeCount; i++ ){
			planes[i].SetActive( true );
			planes[i].transform.position = myTransform.position + planeOffsets[i];
			planes[i].transform.rotation = myTransform.rotation;
			
			int spawnIndex = UnityEngine.Random.Range( 0, pathArray.Length );
			GameObject path = NGUITools.AddChild( planes[ i ], pathArray[ spawnIndex ] );
			planePaths.Add( path.GetComponent<AirplanePath>() );
			planePaths[i].plane = planes[i].transform.Find( "Plane" );
			planePaths[i].speed = speed;
			planePaths[i].StartPath();
		}
		
		// Spawn and Move the Bomber forward at the appropriate speed
		iTween.MoveBy( gameObject, iTween.Hash("z", moveAmount, "delay", 0f, "speed", speed, "easetype", "linear", "oncomplete", finishedFunction, "oncompletetarget", gameObject ) );
		
		MasterAudio.PlaySound( "AircraftFlyby" );
	} // End of LaunchRecon
	
	#endregion
	
	#region Airstrike / Recon Cleanup	
	/*! \brief Removes the aircraft from the scene and does cleanup operations.
	 * 	
	 */	
	void RemoveAircraft(){
		// Remove the aircraft
		for( int i=0; i<planes.size; i++ ){
			// Planes are only hidden so they can be reused by the next flight; the path children
			// are destroyed instead.
			planes[i].SetActive( false );
		}
		
		for( int i=0; i<planePaths.size; i++ ){
			Destroy( planePaths[i].gameObject );
		}			
		planePaths.Release();
		
		// Remove the DamageSmoke if present
		if( damageSmokeList.size > 0 ){
			foreach( GameObject damageSmoke in damageSmokeList ){
				Destroy( damageSmoke );
			}
			damageSmokeList.Release();
		}
		
		// Remove the guns from firing
		for( int i=0; i<firingAAGuns.size; i++ ){
			firingAAGuns[i].enableEmission = false;
		}	
		// Both spellings must match the Master Audio configuration for the firing sound to stop.
		MasterAudio.StopAllOfSound( "AAFire" );
		
		// Release the firing gun list
		firingAAGuns.Release();
		
		EndAirstrike();
	} // End of RemoveAircraft
	
	/*! \brief Gets called from RemoveAircraft function.  This actually ends the targeting and strike mode, and clears the current strike location
	 * 	
	 */
	void EndAirstrike(){
		// Control returns to the selected object if one exists; otherwise the turn object is
		// reselected.
		BattleManager.Instance.lastTargetDestroyed = false;
		if( BattleManager.Instance.currentSelectedObject != null ){
			CameraControlManager.Instance.MoveToObject( BattleManager.Instance.currentSelectedObject.transform.position, 0f, BattleManager.Instance.currentSelectedObject, "EndFlight" );
		}
		else{
			BattleManager.Instance.currentOrderPackage.orderMode = ObjectModeType.Deselected;
			BattleManager.Instance.currentTurnObject.SendMessage( "ObjectSelected", true, SendMessageOptions.DontRequireReceiver );
			CameraControlManager.Instance.MoveToObject( BattleManager.Instance.currentTurnObject.transform.position );
		}
	} // End of EndAirStrike
	#endregion
} // End of AircraftManager
