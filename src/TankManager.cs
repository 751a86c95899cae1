/*
 * Runs one ship or submarine through a battle turn. When the ship is selected it offers Move and
 * Fire modes. It turns HUD angle and power input into the current order. It carries out a move
 * order as an iTween move and turn, after a short raycast checks for blocking ships or islands.
 * While a move runs, LateUpdate keeps the ship on the terrain and UpdateMove keeps the camera and
 * highlight on it; EndMove then resets order state, rebuilds the modes, hands control back to the
 * AI and handles leaving the map edge. Collisions and component hits send damage to BattleManager
 * and can cut speed, turning or bridge control.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;
using System;
using DarkTonic.MasterAudio;

public class TankManager : ObjectManager
{
  public ComponentManager engineComponent;
  public AIMoveType								myAIMoveMode;
  public Transform								myAIChaseTarget;

  /// <summary>
  /// Emission is switched on when a move starts and off in EndMove, and both places check for null
  /// first.
  /// </summary>
  ParticleSystem									shipWakeParticles;
  
  /// <summary>
  /// Tween speed for the current move. ReceiveOrder derives it from the distance and reuses it for
  /// the turn duration.
  /// </summary>
  float												moveSpeed;

  /// <summary>
  /// Set when a move ends beyond the map limits. The end of the next move then decides whether the
  /// ship leaves the battle or the warning is cleared.
  /// </summary>
  bool												edgeWarningIssued;
  /// <summary>
  /// Set after a collision is handled and cleared when the next move order starts. Together with
  /// moving, it makes a ship that was already hit during the current move ignore further contacts.
  /// </summary>
  bool												inCollision;

  /// <summary>
  /// True from the start of a move until EndMove. It gates the terrain height correction and the
  /// repeat-collision guard.
  /// </summary>
  bool												moving;



  protected override void Start()
  {
    base.Start();
    
    edgeWarningIssued = false;
    inCollision = false;

    myAIMoveMode = AIMoveType.None;

    submergedStatus = SubmergedStatusType.Surfaced;

    if (Terrain.activeTerrain != null)
    {
      // SampleHeight gives a height relative to the terrain object, so the terrain's own y is
      // added to put the ship on the ground at its x and z.
      myTransform.position = new Vector3(myTransform.position.x, Terrain.activeTerrain.transform.position.y + Terrain.activeTerrain.SampleHeight(myTransform.position), myTransform.position.z);
    }
  }

  protected override void Update()
  {
    base.Update();
  }

  private void LateUpdate()
  {
    // LateUpdate runs after all Update calls, so the height fix follows any position change made
    // during this frame's updates.
    if (moving)
    {
      UpdateHeight();
    }
  }

  public override void ObjectSelected(bool isSelected)
  {
    // Modes are rebuilt from scratch on every selection, and the list stays empty if any guard
    // below fails.
    mySelectionPackage.availableModes.Clear();

    // No modes are offered while a powerup order is in progress or while the ship is not active.
    if (Singleton<BattleManager>.Instance.currentOrderPackage.orderMode != ObjectModeType.Powerup && myObjectStatus == ObjectStatusType.Active)
		{
      ComponentStatus status = engineComponent.myComponentStats.componentStatus;

      // With one-ship-per-turn on, only the object whose turn it is gets any modes.
      if (!SingletonPersistent<Globals>.Instance.oneShipPerTurn || (SingletonPersistent<Globals>.Instance.oneShipPerTurn && Singleton<BattleManager>.Instance.currentTurnObject == this.gameObject))
      {
        // Four cases, by what has been done this turn: nothing, fired all turrets only, moved
        // only, or both. Move always needs a functional engine, and Fire always needs the ship not
        // to be fully submerged.
        if (!objectHasMoved && !objectHasFiredAllTurrets)
        {
          if (status == ComponentStatus.Functional)
          {
            mySelectionPackage.availableModes.Add(ObjectModeType.Move);
          }

          if (submergedStatus != SubmergedStatusType.Submerged)
          {
            mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
          }
        }
        else if (!objectHasMoved)
        {
          if (status == ComponentStatus.Functional)
          {
            mySelectionPackage.availableModes.Add(ObjectModeType.Move);
          }

          // After all turrets have fired, Fire stays available only while the flights launched
          // this turn are under the per-turn limit.
          if (objectFlightsLaunched < myObjectStats.objectFlightsPerTurnLimit)
          {
            if (submergedStatus != SubmergedStatusType.Submerged)
            {
              mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
            }
          }
        }
        else if (!objectHasFiredAllTurrets)
        {
          if (submergedStatus != SubmergedStatusType.Submerged)
          {
            mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
          }
        }
        else if (objectFlightsLaunched < myObjectStats.objectFlightsPerTurnLimit)
        {
          if (submergedStatus != SubmergedStatusType.Submerged)
          {
            mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
          }
        }
      }
		}

    base.ObjectSelected(isSelected);
  }

  /// <summary>
  /// Limits a move heading to at most half the turning radius on either side of straight ahead,
  /// then reports it to the HUD and writes it back to the current order. Angles of 180 or more
  /// count as turns to the other side: with a radius of 60, 200 clamps to 330 and 20 stays 20.
  /// Other modes keep their angle unchanged.
  /// </summary>
  void ReceiveAngle(OrderPackage order)
  {
    float minAngle = 0;
    float maxAngle = 0;

    switch (order.orderMode)
    {
      case ObjectModeType.Move:
        if ((float)order.angle >= 180)
        {
          minAngle = 360 - myObjectStats.shipTurningRadius / 2f;
          maxAngle = 360;
        }
        else
        {
          minAngle = 0;
          maxAngle = myObjectStats.shipTurningRadius / 2f;
        }
        order.angle = Mathf.Clamp((float)order.angle, minAngle, maxAngle);
        break;
    }

    HUDManager.Instance.AngleChanged((float)order.angle);

    Singleton<BattleManager>.Instance.currentOrderPackage.angle = order.angle;
  }

  /// <summary>
  /// Converts the order's power fraction into a travel distance, halved when submerged. With max
  /// speed 100, power 0.8 gives 80, or 40 when submerged. The distance is stored on the order and
  /// shown on the HUD.
  /// </summary>
  void ReceivePower()
  {
    float distance = myObjectStats.shipMaxSpeed * (float)Singleton<BattleManager>.Instance.currentOrderPackage.power;

    if (submergedStatus == SubmergedStatusType.Submerged)
    {
      distance = distance / 2;
    }

    Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance = distance;

    HUDManager.Instance.PowerChanged(distance);    
  }

  /// <summary>
  /// Works the other way from ReceivePower: it takes a distance from the current order, caps it to
  /// what this depth allows and derives the power from it.
  /// </summary>
  void ReceivePowerDistance()
  {
    float distance = 0f;

    if ((float)Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance >= 0)
    {
      if (submergedStatus == SubmergedStatusType.Submerged)
      {
        // Forward distance is capped at max speed, or at half of it when submerged.
        distance = Mathf.Min(myObjectStats.shipMaxSpeed / 2f, (float)Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
      }
      else
      {
        distance = Mathf.Min(myObjectStats.shipMaxSpeed, (float)Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
      }

      // Power is relative to the speed at this depth (half when submerged), as ReceivePower and
      // the move read it, so a submerged full move stores 1.
      Singleton<BattleManager>.Instance.currentOrderPackage.power = distance / myObjectStats.shipMaxSpeed * (submergedStatus == SubmergedStatusType.Submerged ? 2f : 1f);
      // The slider maps forward power 0..1 onto 0.25..1, so power 0.5 gives 0.625.
      HUDManager.Instance.UpdatePowerBarSlider((float)Singleton<BattleManager>.Instance.currentOrderPackage.power * 0.75f + 0.25f);
    }
    else
    {
      if (submergedStatus == SubmergedStatusType.Submerged)
      {
        // Reverse is capped at half the forward limit: -max/2 on the surface and -max/4 when
        // submerged.
        distance = Mathf.Max(myObjectStats.shipMaxSpeed / 4f * -1f, (float)Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
      }
      else
      {
        distance = Mathf.Max(myObjectStats.shipMaxSpeed / 2f * -1f, (float)Singleton<BattleManager>.Instance.currentOrderPackage.powerDistance);
      }

      // Full reverse gives power -0.5 at either depth. With max speed 100 that is a distance of
      // -50 on the surface or -25 when submerged.
      Singleton<BattleManager>.Instance.currentOrderPackage.power = distance / myObjectStats.shipMaxSpeed * (submergedStatus == SubmergedStatusType.Submerged ? 2f : 1f);
      // Reverse power -0.5..0 maps onto slider 0..0.25, so the lowest quarter of the slider is
      // reverse.
      HUDManager.Instance.UpdatePowerBarSlider(0.25f + (float)Singleton<BattleManager>.Instance.currentOrderPackage.power * 2f * 0.25f);
    }
  }
  
  /// <summary>
  /// Move orders are checked and animated here; Fire and LaunchFlight orders go to the shared
  /// handlers.
  /// </summary>
  public override void ReceiveOrder(OrderPackage order)
  {
    switch (order.orderMode)
    {
      case ObjectModeType.Move:
        float turnDegrees = 0f;		// How much the ship turns
        float distance = (float)order.power * myObjectStats.shipMaxSpeed; // How far the ship moves

        if (submergedStatus == SubmergedStatusType.Submerged)         // Submerged subs move slower
				{
          distance = distance / 2;
				}
        
        // A destroyed rudder sets the turning radius to 0, which lands here and makes the ship go
        // straight.
        if (myObjectStats.shipTurningRadius <= 0)
        {
          turnDegrees = 0f;
        }          
        else if ((float)order.angle > 180)              // Determines which direction to make the movement in, and how much to rotate, depending on the angle
        {
          // With a radius of 60, angle 340 gives -20, and angle 200 gives -30 after clamping to
          // half the radius.
          turnDegrees = Mathf.Clamp(360 - (float)order.angle, 0, (ObscuredInt)(myObjectStats.shipTurningRadius / 2)) * -1;
        }
        else
        {
          turnDegrees = Mathf.Clamp((float)order.angle, 0, (ObscuredInt)(myObjectStats.shipTurningRadius / 2));
        }

        RaycastHit hitInfo;                                // Collision detection along the direction of travel.  We don't want to move into the landmass.
        // Mask with the object and terrain layer bits set, so the rays ignore every other layer.
        int layerMask = (1 << SingletonPersistent<Globals>.Instance.layerObject) + (1 << SingletonPersistent<Globals>.Instance.layerTerrain);

        Ray collisionRay = new Ray(new Vector3(myTransform.position.x, 0, myTransform.position.z), myTransform.forward);                // Near at surface

        Ray damageRay = new Ray(new Vector3(myTransform.position.x, 5, myTransform.position.z), myTransform.forward);                    // Far above surface

        if (distance < 0)			// Moving backwards --> States the same but with a minus sign
        {
          collisionRay = new Ray(new Vector3(myTransform.position.x, 0, myTransform.position.z), - myTransform.forward);

          damageRay = new Ray(new Vector3(myTransform.position.x, 5, myTransform.position.z), - myTransform.forward);
        }

        float dist = myTransform.GetComponent<CapsuleCollider>().height / 2 + 20f; // The range of rays to trigger the collision detection
        
        // The second ray is cast only if the first one misses, and hitInfo holds whichever hit.
        if (Physics.Raycast(collisionRay, out hitInfo, dist, layerMask) || Physics.Raycast(damageRay, out hitInfo, dist, layerMask))
        {
          if (hitInfo.collider.CompareTag("Ship") || hitInfo.collider.CompareTag("Island"))
          {
            // Hits whose root is this ship are ignored, so the ship cannot block itself.
            if (hitInfo.transform.root != myTransform)
            {
              if (Singleton<BattleManager>.Instance.isLocalPlayersTurn)
              {
                HUDManager.Instance.ShowMessageWindow(true, "mPathBlocked");
              }

              // For an AI owner the move is ended through the AI controller; for a human the order
              // is cancelled instead. In both cases the ship does not move.
              if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.AI)
              {
                StartCoroutine(AIControlManager.Instance.EndMove());
              }
              else
              {
                Singleton<BattleManager>.Instance.CancelOrder();
              }

              return;       // Don't carry out the move command
            }

          }
        }

        CameraControlManager.Instance.SetupToFollowObject(myTransform, false);		// Sets the camera to follow while moving (don't want to attack it or lose track)

        // Speed is twice the distance, clamped to 50..200, then scaled by game speed. Distance 10
        // gives 50 and 60 gives 120. Any reverse distance gives 50, because the negative product
        // hits the lower bound.
        moveSpeed = Mathf.Clamp(distance * 2, 50, 200) * SingletonPersistent<Globals>.Instance.gameSpeed;  // Makes sure the move speed is clamped.
        // MoveBy shifts the ship along its own z axis by the distance times the multiplier, so a
        // negative distance moves it backwards. iTween calls UpdateMove on every frame and EndMove
        // when the move is done.
        iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, 0, distance * SingletonPersistent<Globals>.Instance.distanceMultiplier), // This is the main move statement
                  "speed", moveSpeed, "easetype", "easeInOutQuad",
                  "onupdate", "UpdateMove", "oncomplete", "EndMove"));

        // Set once the tween has started, so LateUpdate begins following the terrain and
        // collisions count as happening in motion.
        moving = true;

        if (shipWakeParticles != null)
        {
          shipWakeParticles.enableEmission = true;
        }

        // Clearing this lets the first contact of this move deal damage again.
        if (inCollision)
        {
          inCollision = false;
        }

        if (turnDegrees != 0)
        {
          // The turn lasts as long as the move would at constant speed: 100 units at speed 200
          // gives 0.5 seconds.
          float rotateTime = Mathf.Abs(distance * SingletonPersistent<Globals>.Instance.distanceMultiplier) / moveSpeed; // How long the rotation alone takes

          iTween.RotateAdd(gameObject, iTween.Hash("y", turnDegrees, // This is the main turn statement
                    "time", rotateTime, "easetype", "easeInOutQuad", "oncomplete", "FixZPosition"));
        }

        // Stays true until EndMove clears it, and camera input stays off for the same span.
        Singleton<BattleManager>.Instance.waitingForAnimationToComplete = true;

        CameraControlManager.Instance.ToggleCameraInteraction(false);

        break;
      case ObjectModeType.Fire:
        this.ProcessFireOrder(order);
        break;
      case ObjectModeType.LaunchFlight:
        this.ProcessLaunchFlightOrder(order);
        break;
    }
  }

  public void ReceiveDepthChange()
  {
    if (myObjectStats.objectIsSubmersible)
    {
    }
    else
    {
      Debug.LogWarning("non submersible object attempting to dive");
    }
  }

  public override GameObject TurretSelected(int turretIndex)
  {
    return base.TurretSelected(turretIndex);
  }

  /// <summary>
  /// iTween calls this on each frame of the move tween.
  /// </summary>
  void UpdateMove()
  {
    CameraControlManager.Instance.FollowObject(myTransform.position);      // Keep camera looking at the ship
    HUDManager.Instance.MoveSelectionHighlight(myTransform.position);      // Also move the highlighting on the ship
  }
  

  void UpdateHeight()			// This corrects the height of the object during movement on the terrain.  Don't want ships going through hills.
  {
    if (Terrain.activeTerrain != null)
    {
      // Translates by the gap between the ground height and the current y, which puts the ship on
      // the terrain surface.
      myTransform.Translate(new Vector3(0, Terrain.activeTerrain.transform.position.y + Terrain.activeTerrain.SampleHeight(myTransform.position) - myTransform.position.y, 0));
    }
  }
  
  void EndMove()				// This is called after the ship is done moving, and there is cleanup and for the special case if remaining on the map, etc.
  {
    moving = false;

    // The turn tip shows only once. The flag is also written to PlayerPrefs.
    if (Singleton<BattleManager>.Instance.isLocalPlayersTurn && SingletonPersistent<Globals>.Instance.saveTurnMessage < 1)
		{
      SingletonPersistent<Globals>.Instance.saveTurnMessage = 1;

      HUDManager.Instance.ShowMessageWindow(true, "mTurnTip");
      PlayerPrefs.SetInt("turnMessage", SingletonPersistent<Globals>.Instance.saveTurnMessage);
      PlayerPrefs.Save();
		}

    // Turn off ship moving sound - for cut-offs
    MasterAudio.FadeOutAllOfSound("WaterShipMove", 1f);

    // Marked as moved before the order reset and the reselection below, so ObjectSelected rebuilds
    // the mode list without Move.
    objectHasMoved = true;
    CameraControlManager.Instance.ViewingPosition();

    Singleton<BattleManager>.Instance.ResetOrderValues();
    myFOWRevealer.Rebuild();

    if (Singleton<BattleManager>.Instance.isLocalPlayersTurn)
    {
      ObjectSelected(true);
    }
    
    // For AI owners, every completed move hands control back to the controller coroutine.
    if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.AI)
    {
      StartCoroutine(AIControlManager.Instance.EndMove());
    }

    if (shipWakeParticles != null)
    {
      shipWakeParticles.enableEmission = false;
    }

    Singleton<BattleManager>.Instance.CheckVisibilityOfSubmarines();

    Vector3 endMovePosition = myTransform.position;		// Save the end position of the move

    // Map edge handling spans two moves. The first move that ends beyond the limits only warns. At
    // the end of the next move, a ship more than 300 units beyond the limits leaves the battle;
    // otherwise the warning is cleared. With an X limit of 1000, ending at 1100 warns, and then
    // ending at 1350 leaves while ending at 1200 clears the flag.
    if (!edgeWarningIssued)
    {
      if (Mathf.Abs(endMovePosition.x) > CameraControlManager.Instance.gameMapXLimit || Mathf.Abs(endMovePosition.z) > CameraControlManager.Instance.gameMapZLimit)
      {
        edgeWarningIssued = true;
        // Only human-owned ships get the edge warning.
        if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.Player)
        {
          HUDManager.Instance.ShowMessageWindow(true, "mMapEdge");
        }
      }
    }
    else
    {
      float breakDistance = 300f;
      if (Mathf.Abs(endMovePosition.x) > CameraControlManager.Instance.gameMapXLimit + breakDistance || Mathf.Abs(endMovePosition.z) > CameraControlManager.Instance.gameMapZLimit + breakDistance)
      {
        if (SingletonPersistent<Globals>.Instance.playerList[myObjectStats.objectOwnerIndex].playerType == OwnerType.Player)
        {
          HUDManager.Instance.ShowMessageWindow(true, "mYourShipLeftBattle");
        }
        else
        {
          HUDManager.Instance.ShowMessageWindow(true, "mThisShipLeftBattle");
        }

        // If this ship is selected, it is deselected in both BattleManager and the HUD before it
        // is removed.
        if (Singleton<BattleManager>.Instance.currentSelectedObject == this.gameObject)
        {
          ObjectSelectionPackage deSelectPackage = new ObjectSelectionPackage();
          deSelectPackage.isSelected = false;
          Singleton<BattleManager>.Instance.ObjectSelected(deSelectPackage);
          HUDManager.Instance.ObjectSelected(deSelectPackage);
        }
				
				// Stops any running tween on the ship before it is marked as having left.
				iTween.Stop(this.gameObject);

				myObjectStatus = ObjectStatusType.LeftBattle;

        // Removing the ship also ends its turn.
        RemoveObject();

		    Singleton<BattleManager>.Instance.CheckForBattleEnd();
      }
      else
      {
        edgeWarningIssued = false;
      }
    }

    // Runs on every path, including after a ship leaves, so the battle stops waiting and camera
    // control returns.
    Singleton<BattleManager>.Instance.waitingForAnimationToComplete = false;

    CameraControlManager.Instance.ToggleCameraInteraction(true);
  }

  void TurnOffFOWSystem()
  {
  }

  /// <summary>
  /// Turns a contact into hull damage scaled by the order's power, applies it to the object that
  /// was hit, and can cut the move short.
  /// </summary>
  void OnShipCollision(Collider other)
  {
    // Ignored here: repeat contacts during the same move, any contact after game over, contacts by
    // a destroyed or departed ship, and island contacts.
    if ((inCollision && moving) || Singleton<BattleManager>.Instance.gameOver || myObjectStatus == ObjectStatusType.Destroyed || myObjectStatus == ObjectStatusType.LeftBattle || other.CompareTag("Island"))
    {
      return;
    }

    Debug.Log("collision " + other.name);

    // Damage scales with power, up to a quarter of max hull HP at full power. Power 0.5 on 400 HP
    // gives 50. Reverse power deals the same damage as forward power.
    int collisionDamage = (int)(Mathf.Abs((float)Singleton<BattleManager>.Instance.currentOrderPackage.power) * (myObjectStats.objectMaxHullHP / 4));		// 1/4 damage, but is affected by speed

    bool shakeCamera = true;

    DamagePackage damage = new DamagePackage();
    damage.damageAmount = collisionDamage;
    damage.damagedBasicType = BasicType.Objects;
    damage.allowDamageMessage = true;
    damage.allowDamageSmoke = true;

    if (other.CompareTag("Island"))
    {
      damage.damagePosition = collider.ClosestPointOnBounds(other.transform.position);
      damage.damageObject = this.gameObject;
      
      Singleton<BattleManager>.Instance.SendDamage(damage);
    }
    else
    {
      // A fully submerged ship on either side means no damage. A target at periscope depth still
      // takes damage but does not stop the move.
      if (submergedStatus == SubmergedStatusType.Submerged)
      {
        return;
      }
      else
      {
        ObjectManager otherManager = other.transform.root.GetComponent<ObjectManager>();

        if (otherManager != null)
        {
          if (otherManager.submergedStatus == SubmergedStatusType.Submerged)
          {
            return;
          }
          else if (otherManager.submergedStatus == SubmergedStatusType.Periscope)
          {
            shakeCamera = false;
          }
        }
      }

      damage.damagePosition = other.ClosestPointOnBounds(myTransform.position);
      // Damage goes to the other object's root, at the point on its bounds nearest this ship.
      damage.damageObject = other.transform.root.gameObject;

      Singleton<BattleManager>.Instance.SendDamage(damage);
    }

    // Only while this ship is selected, the camera shakes. Unless the target was at periscope
    // depth, the move tween is also stopped and EndMove runs after the shake length.
    if (Singleton<BattleManager>.Instance.currentSelectedObject == this.gameObject)
    {
      CameraControlManager.Instance.ShakeCamera(5f);

      if (shakeCamera)
      {
        iTween.Stop(this.gameObject);

        Invoke("EndMove", SingletonPersistent<Globals>.Instance.collisionShakeLength);
      }
    }

    // Stays set until the next move order, so further contacts during this move are skipped.
    inCollision = true;
  }

  public override void CustomDestroyedBehavior()
  {
		
  }
  
	/// <summary>
	/// Damages one random component near a hit point. The test box is a cube centred on the hit
	/// with sides equal to the damage, so 20 damage reaches components within 10 units on each
	/// axis.
	/// </summary>
	public override void CheckForSystemDamage(ObscuredInt damage, ObscuredVector3 position)
  {
    Bounds testBounds = new Bounds(position, new Vector3((int)damage, (int)damage, (int)damage));

    BetterList<Transform> affectedComponents = new BetterList<Transform>();

    for (int i = 0; i < components.Length; i++)
    {
      if (testBounds.Contains(components[i].position))
      {
        affectedComponents.Add(components[i]);
      }
    }

    if (affectedComponents.size > 0)
    {
      // The integer overload of Range excludes the upper bound, so the index covers 0..size-1.
      int randomIndex = UnityEngine.Random.Range(0, affectedComponents.size);

      DamagePackage damagePackage = new DamagePackage();
      damagePackage.damageAmount = damage;
      damagePackage.damageObject = affectedComponents[randomIndex].gameObject;
      damagePackage.damagedBasicType = BasicType.Components;
      damagePackage.allowDamageMessage = true;
      damagePackage.allowDamageSmoke = true;
      Singleton<BattleManager>.Instance.SendDamage(damagePackage);

      ComponentManager componentManager = affectedComponents[randomIndex].GetComponent<ComponentManager>();
      switch (componentManager.myComponentStats.componentType)
      {
        case ComponentTypes.Bridge:
          if (componentManager.myComponentStats.componentStatus == ComponentStatus.Destroyed)
          {
            myObjectStatus = ObjectStatusType.BridgeDisabled;
            // Each time a destroyed bridge is picked again, two more disabled turns are added.
            disabledTurnsLeft += 2;
          }
          break;
        case ComponentTypes.Rudder:
          if (componentManager.myComponentStats.componentStatus == ComponentStatus.Destroyed)
          {
            // A turning radius of zero makes ReceiveOrder skip all turning.
            myObjectStats.shipTurningRadius = 0;
          }
          break;
        case ComponentTypes.Engine:
          if (componentManager.myComponentStats.componentStatus == ComponentStatus.Destroyed)
          {
            // A destroyed engine stops all movement, and ObjectSelected only offers Move for a
            // functional engine. Any other hit on the engine halves max speed each time, so 100
            // becomes 50 and then 25.
            myObjectStats.shipMaxSpeed = 0;
          }
          else
          {
            myObjectStats.shipMaxSpeed = myObjectStats.shipMaxSpeed / 2;
          }
          break;
      }
    }
  }
}
