using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

//makes sure this gameobject has these components
[RequireComponent(typeof(TweenPosition))]
[RequireComponent(typeof(TweenRotation))]

public class ShipManager : ObjectManager {

	//ship control variables
	[SerializeField] public TweenRotation modelRotationTween;
	[SerializeField] public TweenPosition diveTweenPosition;
	[SerializeField] public ComponentManager engineComponent;

	[HideInInspector] public AIMoveType myAIMoveMode = AIMoveType.None;
	[HideInInspector] public Transform myAIChaseTarget;

	private ParticleSystem shipWakeParticles;
	
	private float moveSpeed;
	
	//components
	private TweenPosition tweenPosition;
	private TweenRotation tweenRotation;

	private float originalRotationTweenTime;
	private Vector3 originalRotationTweenFrom;
	private Vector3 originalRotationTweenTo;


	private Vector3 turnTweenStartRotation;
	
	private bool edgeWarningIssued = false;
	private bool inCollision = false;
	
// Use this for initialization
	protected override void Start () {

		base.Start ();

		edgeWarningIssued = false;
		inCollision = false;

		//get a reference to the components
		tweenPosition = gameObject.GetComponent<TweenPosition>();
		tweenRotation = gameObject.GetComponent<TweenRotation>();
		
		if (modelRotationTween != null)	{
			originalRotationTweenTime = modelRotationTween.duration;
			originalRotationTweenFrom = modelRotationTween.from;
			originalRotationTweenTo = modelRotationTween.to;
		}

		submergedStatus = SubmergedStatusType.Surfaced;

		shipWakeParticles = myTransform.Find("ShipWake").GetComponentInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	protected override void Update () {
		
		base.Update();
	}
	

	
	public override void ObjectSelected(bool isSelected) {
		
		//make sure the selection modes are clear
		mySelectionPackage.availableModes.Clear();
		
		//make sure an order mode is not active and the unit is active
		if (Singleton<BattleManager>.Instance.currentOrderPackage.orderMode != ObjectModeType.Powerup && myObjectStatus == ObjectStatusType.Active) {

			ComponentStatus engineStatus = engineComponent.myComponentStats.componentStatus;

			if (SingletonPersistent<Globals>.Instance.oneShipPerTurn == false || 
			    (SingletonPersistent<Globals>.Instance.oneShipPerTurn == true && 
			 	 Singleton<BattleManager>.Instance.currentTurnObject == gameObject)) {
				//see what the ship can do right now
				if (!objectHasMoved && !objectHasFiredAllTurrets) {
					
					//can move and shoot at the same time
					if (engineStatus == ComponentStatus.Functional) {
						mySelectionPackage.availableModes.Add(ObjectModeType.Move);
					}
					
					if (submergedStatus != SubmergedStatusType.Submerged) 
						mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
					
				} else if (!objectHasMoved) {
					
					//hasn't moved yet
					if (engineStatus == ComponentStatus.Functional) {
						mySelectionPackage.availableModes.Add(ObjectModeType.Move);
					}
					
					if (objectFlightsLaunched < myObjectStats.objectFlightsPerTurnLimit) {
						//can launch a flight
						if (submergedStatus != SubmergedStatusType.Submerged) 
							mySelectionPackage.availableModes.Add (ObjectModeType.Fire);
					}
					
				} else if (!objectHasFiredAllTurrets) {
					
					//hasn't fired yet, but has moved
					if (submergedStatus != SubmergedStatusType.Submerged) 
						mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
					
				} else if (objectFlightsLaunched < myObjectStats.objectFlightsPerTurnLimit) {

					//can launch a flight
					if (submergedStatus != SubmergedStatusType.Submerged) 
						mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
				}
			}
		}

		base.ObjectSelected(isSelected);
	}
	
	private void ReceiveAngle(OrderPackage order) {

		float angleMin = 0f;
		float angleMax = 0f;

		switch (order.orderMode) {
			
		case ObjectModeType.Move:

				// Angles of 180 and above are read as turning left and clamped to the last half
				// turning radius below 360, e.g. radius 60 allows 330..360.
				if (order.angle >= 180f) {
					angleMin = 360f - (myObjectStats.shipTurningRadius / 2f);
					angleMax = 360f;
				} else {
					angleMin = 0f;
					angleMax = (myObjectStats.shipTurningRadius / 2f);
				}

				order.angle = Mathf.Clamp(order.angle, angleMin, angleMax); 

				break;
		}
   
		HUDManager.Instance.AngleChanged(order.angle);

		Singleton<BattleManager>.Instance.currentOrderPackage.angle = order.angle;
	}
	
	private void ReceivePower() {

		float updatedPowerDistance = (myObjectStats.shipMaxSpeed * Singleton<BattleManager>.Instance.currentOrderPackage.power);

		if (submergedStatus == SubmergedStatusType.Submerged)
			updatedPowerDistance /= 2f;


		Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance = updatedPowerDistance;

		HUDManager.Instance.PowerChanged(updatedPowerDistance);
	}
	
	private void ReceivePowerDistance() {
		
		float powerDistance = 0f;

		//user is browsing forward distance slider
		if (Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance >= 0f) {
			if (submergedStatus == SubmergedStatusType.Submerged) {
				powerDistance = Mathf.Min(myObjectStats.shipMaxSpeed / 2f, Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
			} else {
				powerDistance = Mathf.Min(myObjectStats.shipMaxSpeed, Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
			}
			// Power is stored as a fraction of the speed at this depth (half when submerged), as
			// ReceivePower and the move read it, so a zero shipMaxSpeed (destroyed engine) divides
			// by zero here.
			Singleton<BattleManager>.Instance.currentOrderPackage.power = (powerDistance / myObjectStats.shipMaxSpeed) * (submergedStatus == SubmergedStatusType.Submerged ? 2f : 1f);
			
			// Forward slider maps power 0..1 onto 0.25..1 of the bar, e.g. power 0.5 gives 0.625;
			// the lowest quarter of the bar is kept for reverse.
			HUDManager.Instance.UpdatePowerBarSlider((Singleton<BattleManager>.Instance.currentOrderPackage.power * .75f) + .25f);
			
		} else {
			//user is browsing reverse distance slider
			if (submergedStatus == SubmergedStatusType.Submerged) {
				// Submerged reverse is limited to a quarter of max speed, surfaced reverse to
				// half, matching the halved forward range below the surface.
				powerDistance = Mathf.Max(myObjectStats.shipMaxSpeed / 4f * -1f, Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
			} else {
				powerDistance = Mathf.Max(myObjectStats.shipMaxSpeed / 2f * -1f, Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
			}
			
			Singleton<BattleManager>.Instance.currentOrderPackage.power = (powerDistance / myObjectStats.shipMaxSpeed) * (submergedStatus == SubmergedStatusType.Submerged ? 2f : 1f);
			
			// Reverse power is at most -0.5, so power*2*0.25 spans -0.25..0 and the bar lands in
			// 0..0.25; e.g. power -0.25 gives 0.125.
			HUDManager.Instance.UpdatePowerBarSlider((0.25f + (Singleton<BattleManager>.Instance.currentOrderPackage.power * 2f * .25f)));
		}
	}
	
	//handles the new OrderPackage
	public override void ReceiveOrder(OrderPackage order) {

		// The model rotation tween is paused while a mode is chosen or in a collision; it is
		// restored only when no collision is active.
		if (!inCollision && modelRotationTween != null)
			modelRotationTween.enabled = true;

		switch (order.orderMode) {
		case ObjectModeType.Move:

			//process movement here
			float rotationAmount = 0;
			float movementAmount = order.power * myObjectStats.shipMaxSpeed;

			//divide power if submerged
			if (submergedStatus == SubmergedStatusType.Submerged)
				movementAmount /= 2f;

			// A destroyed rudder sets the turning radius to 0, which always means a straight move.
			if (myObjectStats.shipTurningRadius <= 0) {
				rotationAmount = 0;
			} else if (order.angle > 180) {
				// Angles past 180 become a negative turn, e.g. 350 with radius 60 gives -10
				// degrees, and 300 is clamped to -30.
				rotationAmount = Mathf.Clamp(360-order.angle, 0f, (myObjectStats.shipTurningRadius/2)) * -1f;
			} else {
				rotationAmount = Mathf.Clamp(order.angle, 0f, (myObjectStats.shipTurningRadius/2));
			}

			//raycast
			RaycastHit hit;
			
			// Layer mask bits are added, not ORed; this only matches a bitwise OR while the two
			// layers differ.
			int mask = (1 << SingletonPersistent<Globals>.Instance.layerObject) + (1 << SingletonPersistent<Globals>.Instance.layerTerrain);
			Ray ray = new Ray(new Vector3(myTransform.position.x, 0, myTransform.position.z), myTransform.forward);
			// A second ray five units up catches obstacles the waterline ray misses; either hit
			// blocks the move.
			Ray ray2 = new Ray(new Vector3(myTransform.position.x, 5f, myTransform.position.z), myTransform.forward);
 			// Reversing casts both rays backwards so the check faces the direction of travel.
 			if (movementAmount < 0f) {
				ray = new Ray(new Vector3(myTransform.position.x, 0, myTransform.position.z), -myTransform.forward);
				ray2 = new Ray(new Vector3(myTransform.position.x, 5f, myTransform.position.z), -myTransform.forward);
			}

			// Reach is half the hull length plus 20, so only obstacles close to the bow or stern
			// block the order.
			float halfLength = GetComponent<CapsuleCollider>().height/2f + 20f; //20 gives a buffer distance

			if (Physics.Raycast(ray, out hit, halfLength, mask) || Physics.Raycast(ray2, out hit, halfLength, mask)) {
				if (hit.collider.CompareTag("Ship") || hit.collider.CompareTag("Island")) {
					//see if this object is ours
					if (hit.transform.root != myTransform) {
						//test the owner
						if (Singleton<BattleManager>.Instance.isLocalPlayersTurn == true) {
							HUDManager.Instance.ShowMessageWindow(true, "mPathBlocked");
						}
						
						//get out of AI loop
						if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.AI) {
							// An AI turn must be ended here or the AI loop waits for a move that
							// never starts.
							StartCoroutine(AIControlManager.Instance.EndMove());
						} else {
							//cancel and back out of turn
							Singleton<BattleManager>.Instance.CancelOrder();
						}
						
						//exit
						return;
					}
				}
			}


			//fix camera tracking
			CameraControlManager.Instance.SetupToFollowObject(myTransform, false);

			//move ship manually
			moveSpeed = Mathf.Clamp (movementAmount*2f, 50f, 200f) * SingletonPersistent<Globals>.Instance.gameSpeed;
			// Tween speed is twice the distance clamped to 50..200, so short moves still animate
			// and long ones don't drag; e.g. distance 40 gives speed 80 times game speed.
			iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, 0, (movementAmount * SingletonPersistent<Globals>.Instance.distanceMultiplier)),
			                                      "speed", moveSpeed,
			                                      "easetype", "easeInOutQuad",
			                                      "onupdate", "UpdateMove",
			                                      "oncomplete", "EndMove"));


			if (submergedStatus == SubmergedStatusType.Surfaced && shipWakeParticles != null) {
				shipWakeParticles.enableEmission = true;
			}
			
			//see about a change in depth
			if (submergedStatus != order.depth) {
				// The depth change is applied at the start of the move, so the new status already
				// affects this move's wake and later halving.
				submergedStatus = order.depth;
				myHUD.ChangeDepth(submergedStatus);
				
				// The dive tween starts from the current height so a depth change mid-animation
				// does not snap.
				diveTweenPosition.from = new Vector3(0f, diveTweenPosition.transform.position.y, 0f);
				if (submergedStatus == SubmergedStatusType.Surfaced)
					diveTweenPosition.to = Vector3.zero;
				else if (submergedStatus == SubmergedStatusType.Periscope)
					diveTweenPosition.to = new Vector3(0f, -4f, 0f);
				else if (submergedStatus == SubmergedStatusType.Submerged)
					diveTweenPosition.to = new Vector3(0f, -11f, 0f);
				
				diveTweenPosition.enabled = true;
			}
			
			//clean up after collision
			if (inCollision == true) {
				inCollision = false;
				
				if (modelRotationTween != null)	modelRotationTween.enabled = true;
				
			}
			
			//apply manual ship rotation
			if (rotationAmount != 0) {

				// Rotation time matches the move time (distance over speed) so the turn ends as
				// the ship stops.
				float moveTime = Mathf.Abs(movementAmount * SingletonPersistent<Globals>.Instance.distanceMultiplier) / moveSpeed;

				//manual rotation
				
				iTween.RotateAdd(gameObject, iTween.Hash("y", rotationAmount,
				                                         "time", moveTime,
                            							 						 "easetype", "easeInOutQuad", "oncomplete", "FixZPosition"));
			}
			
			//play move sound
			MasterAudio.PlaySound("WaterShipMove", 1.0f);


			//to allow animation time to finish before processing AI control
			//set animation valid to true
			Singleton<BattleManager>.Instance.waitingForAnimationToComplete = true;
			
			//make sure that the camera cannot be touched while the animation is taking place
			CameraControlManager.Instance.ToggleCameraInteraction(false);

			break;
		case ObjectModeType.Fire:
			
			ProcessFireOrder(order);
			
			break;
		case ObjectModeType.LaunchFlight:
			
			ProcessLaunchFlightOrder(order);
			
			break;
		}
	}

	public override void CancelOrder() {

		base.CancelOrder();

		if (!inCollision && modelRotationTween != null)
			modelRotationTween.enabled = true;
	}

	//player is trying to dive submarine
	public void ReceiveDepthChange() {
		
		// Each press cycles the pending depth within one step of the current depth: surfaced ships
		// reach only periscope, submerged ships only periscope.
		if (myObjectStats.objectIsSubmersible) {
			
			//change depth
			if (submergedStatus == SubmergedStatusType.Surfaced && Singleton<BattleManager>.Instance.currentOrderPackage.depth == SubmergedStatusType.Surfaced) {

				Singleton<BattleManager>.Instance.currentOrderPackage.depth = SubmergedStatusType.Periscope;

			} else if (submergedStatus == SubmergedStatusType.Surfaced && Singleton<BattleManager>.Instance.currentOrderPackage.depth == SubmergedStatusType.Periscope) {

				Singleton<BattleManager>.Instance.currentOrderPackage.depth = SubmergedStatusType.Surfaced;

			} else if (submergedStatus == SubmergedStatusType.Periscope && Singleton<BattleManager>.Instance.currentOrderPackage.depth == SubmergedStatusType.Periscope) {

				Singleton<BattleManager>.Instance.currentOrderPackage.depth = SubmergedStatusType.Surfaced;

			} else if (submergedStatus == SubmergedStatusType.Periscope && Singleton<BattleManager>.Instance.currentOrderPackage.depth == SubmergedStatusType.Surfaced) {

				Singleton<BattleManager>.Instance.currentOrderPackage.depth = SubmergedStatusType.Submerged;

			} else if (submergedStatus == SubmergedStatusType.Periscope && Singleton<BattleManager>.Instance.currentOrderPackage.depth == SubmergedStatusType.Submerged) {
				
				Singleton<BattleManager>.Instance.currentOrderPackage.depth = SubmergedStatusType.Periscope;

			} else if (submergedStatus == SubmergedStatusType.Submerged && Singleton<BattleManager>.Instance.currentOrderPackage.depth == SubmergedStatusType.Submerged) {
				
				Singleton<BattleManager>.Instance.currentOrderPackage.depth = SubmergedStatusType.Periscope;

			} else if (submergedStatus == SubmergedStatusType.Submerged && Singleton<BattleManager>.Instance.currentOrderPackage.depth == SubmergedStatusType.Periscope) {
				
				Singleton<BattleManager>.Instance.currentOrderPackage.depth = SubmergedStatusType.Submerged;

			}
			
			HUDManager.Instance.ToggleDepthButton();
			
		} else {
			
			Debug.LogWarning("non submersible object attempting to dive");
			
		}
	}
	
	public override void MoveModeSelected() {
		
		base.MoveModeSelected ();
		
		if (modelRotationTween != null)
			modelRotationTween.enabled = false;
	}

	public override GameObject TurretSelected(int turretIndex) {

		GameObject returnComponent = base.TurretSelected(turretIndex);


		if (modelRotationTween != null)
			modelRotationTween.enabled = false;

		return returnComponent;
	}

	private void UpdateMove() {

		CameraControlManager.Instance.FollowObject(myTransform.position);
		HUDManager.Instance.MoveSelectionHighlight(new Vector3(myTransform.position.x, 0, myTransform.position.z));
	}

	private void EndMove() {

		if (Singleton<BattleManager>.Instance.isLocalPlayersTurn == true) {

			//show first time message
			if (SingletonPersistent<Globals>.Instance.saveTurnMessage < 1) {
				SingletonPersistent<Globals>.Instance.saveTurnMessage = 1;
				HUDManager.Instance.ShowMessageWindow(true, "mTurnTip");
				PlayerPrefs.SetInt("turnMessage", SingletonPersistent<Globals>.Instance.saveTurnMessage);
				PlayerPrefs.Save();
			}

		}

		MasterAudio.FadeOutAllOfSound("WaterShipMove", 1f);

		//the move is done
		objectHasMoved = true;
		
		//reset position of camera to active object
		CameraControlManager.Instance.ViewingPosition();
		
		//clear current values
		Singleton<BattleManager>.Instance.ResetOrderValues();
		
		//FOW revealer to catch up to current position
		myFOWRevealer.Rebuild();
		
		//send this back into object selected to evaluate it's condition after a move is completed
		//this will also update the info in the HUD as to this objects status
		if (Singleton<BattleManager>.Instance.isLocalPlayersTurn == true) {
			// Reselecting after the move refreshes the available modes, now without Move.
			ObjectSelected(true);
		}
		
		if (shipWakeParticles != null) {
			shipWakeParticles.enableEmission = false;
		}
		
		//determine submarine visibility
		Singleton<BattleManager>.Instance.CheckVisibilityOfSubmarines();

		//see if the object is over the edge of the map currently
		Vector3 currentPosition = myTransform.position;
		// Leaving the map first only warns; a ship still past the limit plus a 300 unit cushion on
		// a later move retreats, and one that comes back inside clears the warning.
		if (edgeWarningIssued == false) {
			if ((Mathf.Abs(currentPosition.x) > CameraControlManager.Instance.gameMapXLimit) 
			    || (Mathf.Abs(currentPosition.z) > CameraControlManager.Instance.gameMapZLimit)) {

				//warning
				edgeWarningIssued = true;

				//cpu warning test
				if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.Player) {
					HUDManager.Instance.ShowMessageWindow(true, "mMapEdge");
				} else {
					// AI ships retreat at once instead of being warned.
					RetreatFromBattle();
				}

			}
		} else {
			float cushion = 300f;
			if ((Mathf.Abs(currentPosition.x) > (CameraControlManager.Instance.gameMapXLimit + cushion)) 
			    || (Mathf.Abs(currentPosition.z) > (CameraControlManager.Instance.gameMapZLimit + cushion))) {
				
				//has been gone for too long
				RetreatFromBattle();

			} else if ((Mathf.Abs(currentPosition.x) <= CameraControlManager.Instance.gameMapXLimit) 
			           && (Mathf.Abs(currentPosition.z) <= CameraControlManager.Instance.gameMapZLimit)) {

				//object has slipped back into the map boundaries - cancel the exit
				edgeWarningIssued = false;

			}

		}

		//have to make sure you tell the AI that it's move is completed
		if (myObjectStatus != ObjectStatusType.LeftBattle &&
		    SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.AI) {
			StartCoroutine(AIControlManager.Instance.EndMove());
		}
		
		//animation has finished
		Singleton<BattleManager>.Instance.waitingForAnimationToComplete = false;
		
		//allow camera interaction again
		CameraControlManager.Instance.ToggleCameraInteraction(true);
	}

	private void RetreatFromBattle() {

		//show a message
		if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.Player) {
			HUDManager.Instance.ShowMessageWindow(true, "mYourShipLeftBattle");
		} else {
			HUDManager.Instance.ShowMessageWindow(true, "mThisShipLeftBattle");
		}
		
		// The selection is cleared before the ship is removed so the HUD and BattleManager hold no
		// reference to it.
		if (Singleton<BattleManager>.Instance.currentSelectedObject == gameObject) {
			//clear object
			ObjectSelectionPackage tempPackage = new ObjectSelectionPackage();
			tempPackage.isSelected = false;
			
			//send notice to the BattleManager and the HUDManager
			Singleton<BattleManager>.Instance.ObjectSelected(tempPackage);
			HUDManager.Instance.ObjectSelected(tempPackage);
		}
		
		//stop all animation on the ship
		iTween.Stop(gameObject);
		
		//remove the ship from the battle
		myObjectStatus = ObjectStatusType.LeftBattle;
		
		//call AIControlManager if needed
		if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.AI) {
			
			StartCoroutine(AIControlManager.Instance.EndMove());
			
		}
		
		//removing the ship also ends its turn
		RemoveObject();
		
		//check whether the battle has ended
		Singleton<BattleManager>.Instance.CheckForBattleEnd();
	}
	
	private void TurnOffFOWSystem() {
		
	}
	
	private void OnShipCollision(Collider other) {
		
		// Collisions after the battle ends or after the ship is gone are ignored so no damage
		// lands twice.
		if (Singleton<BattleManager>.Instance.gameOver || myObjectStatus == ObjectStatusType.Destroyed || myObjectStatus == ObjectStatusType.LeftBattle)
			return;
		
		int damage = 0;
		bool allowPush = true;
		
		Debug.Log("collision " + other.name);
		
		// Collision damage scales with the current order power, up to a quarter of max hull HP;
		// e.g. power 0.8 and 400 HP gives 80.
		damage = (int)(Mathf.Abs(Singleton<BattleManager>.Instance.currentOrderPackage.power) * (myObjectStats.objectMaxHullHP / 4));
		
		//build damage package
		DamagePackage package = new DamagePackage();
		package.damageAmount = damage;
		package.damagedBasicType = BasicType.Objects;
		package.allowDamageMessage = true;
		package.allowDamageSmoke = true;
		
		// Hitting an island damages only this ship, at its own bound closest to the island.
		if (other.CompareTag("Island")) {
			
			//self harm
			package.damagePosition = GetComponent<Collider>().ClosestPointOnBounds(other.transform.position);
			package.damageObject = gameObject;
			
			//apply damage to this ship
			Singleton<BattleManager>.Instance.SendDamage(package);
			
		} else {
			
			//check objects
			
			//avoid collision if submerged
			if (submergedStatus == SubmergedStatusType.Submerged) return;
			
			ObjectManager otherObject = other.transform.root.GetComponent<ObjectManager>();
			if (otherObject != null) {
				
				// A submerged target is not hit at all, a periscope-depth target is damaged
				// without stopping this ship.
				if (otherObject.submergedStatus == SubmergedStatusType.Submerged) {
					
					//twilight zone - not there
					return;
					
				} else if (otherObject.submergedStatus == SubmergedStatusType.Periscope) {
					
					//dont bump - just damage
					allowPush = false;
				}				
			}
			
			package.damagePosition = other.ClosestPointOnBounds(myTransform.position);
			package.damageObject = other.transform.root.gameObject;
			
			//apply damage
			StartCoroutine(WaitToSendCollisionDamage(package));
			
		}	
		
		
		//fun shake fun
		if (Singleton<BattleManager>.Instance.currentSelectedObject == gameObject) {
			CameraControlManager.Instance.ShakeCamera(5.0f);
			
			//cancel the current movement only if the ship is already moving into the other object
			if (allowPush == true) {
				iTween.Stop(gameObject);
				Invoke("EndMove", SingletonPersistent<Globals>.Instance.collisionShakeLength);
			}
		}
		
		//turn off the rotation tween
		inCollision = true;
		if (modelRotationTween != null)	modelRotationTween.enabled = false;
		
	}

	private IEnumerator WaitToSendCollisionDamage(DamagePackage package) {

		yield return new WaitForEndOfFrame();

		Singleton<BattleManager>.Instance.SendDamage(package);
	}

	public override void CustomDestroyedBehavior() {

		// The collision sink achievement counts only for an enemy ship sunk on the local player's
		// turn.
		if (inCollision == true && myObjectStats.objectOwnerIndex != Singleton<BattleManager>.Instance.currentPlayerIndex && Singleton<BattleManager>.Instance.isLocalPlayersTurn == true) {
			SingletonPersistent<AchievementManager>.Instance.CheckAchievement(AchievementType.SINK_WITH_COLLISION, 1);
		}
		
		//tween the ship
		tweenPosition.from = myTransform.position;
		tweenPosition.to = new Vector3(myTransform.position.x, myTransform.position.y-60.0f, myTransform.position.z);
		tweenPosition.enabled = true;
		
		//move in random direction
		tweenRotation.from = myTransform.localEulerAngles;
		
		// A single random sign makes the pitch and roll lean the same way as the ship sinks 60
		// units.
		float directionCheck = Random.Range(-1f, 1f);
		if (directionCheck >= 0f)	directionCheck = 1f;
		else						directionCheck = -1f;
		tweenRotation.to = new Vector3(myTransform.localEulerAngles.x + (Random.Range(20f, 45f) * directionCheck), 
		                               myTransform.localEulerAngles.y, 
		                               myTransform.localEulerAngles.z + (Random.Range(20f, 80f) * directionCheck));
		
		tweenRotation.enabled = true;
	}

	public override void CheckForSystemDamage(ObscuredInt damage, ObscuredVector3 position) {
		
		//check damage position
		Bounds newBounds = new Bounds(position, new Vector3(damage, damage, damage));
		
		//setup local list
		BetterList<Transform> componentList = new BetterList<Transform>();
		
		for (int i=0; i<components.Length; i++) {
			if (newBounds.Contains(components[i].position)) {
				componentList.Add(components[i]);
			}
		}
		if (componentList.size > 0) {
			// One component inside the box is chosen at random; none in range means no system
			// damage.
			int hitIndex = Random.Range(0, componentList.size);
			
			//build damage package
			DamagePackage package = new DamagePackage();
			package.damageAmount = damage;
			package.damageObject = componentList[hitIndex].gameObject;
			package.damagedBasicType = BasicType.Components;
			package.allowDamageMessage = true;
			package.allowDamageSmoke = true;
			
			//apply damage
			Singleton<BattleManager>.Instance.SendDamage(package);
			
			//dual system hit
			ComponentManager cm = componentList[hitIndex].GetComponent<ComponentManager>();
			switch (cm.myComponentStats.componentType) {
			case ComponentTypes.Bridge:
				if (cm.myComponentStats.componentStatus == ComponentStatus.Destroyed) {
					myObjectStatus = ObjectStatusType.BridgeDisabled;
					// Each destroyed-bridge hit adds another disabled turn.
					disabledTurnsLeft ++;
					myHUD.ChangeStatus(Mvvm.LocalizationService.Instance.Get("statusBridgeDisabled"));
				}
				break;
			case ComponentTypes.Rudder:
				if (cm.myComponentStats.componentStatus == ComponentStatus.Destroyed) {
					myObjectStats.shipTurningRadius = 0;
				}
				break;
			case ComponentTypes.Engine:
				if (cm.myComponentStats.componentStatus == ComponentStatus.Destroyed) {
					myObjectStats.shipMaxSpeed = 0;
				} else {
					// Every engine hit short of destruction halves max speed again, e.g. 40 then
					// 20 then 10.
					myObjectStats.shipMaxSpeed /= 2;
				}
				break;
			}
		}
	}
}
