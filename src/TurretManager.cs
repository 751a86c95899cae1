/*
 * Drives one turret's aiming, target checks, firing and reload cycle in battle. Start must run
 * first: it casts the component stats to TurretStats, which every later method reads, and fills
 * the shot count. ReceiveAngle and the power methods turn swipe input into a clamped angle and
 * distance written to BattleManager's current order package. FireTurret checks range and arc,
 * rotates the turret, spends a shot and spawns shells. EndShot counts volley completions and then
 * returns the camera, and EndTurnCleanup counts down the reload and restores the shots.
 */
using UnityEngine;
using System.Collections;

public class TurretManager : ComponentManager
{
    #region Declarations
    public GameObject    shellPrefab;
    public GameObject    muzzleFlashPrefab;
    
    /// <summary>
    /// Set once shotsLeft runs out; FireTurret refuses to fire while it is true, and only
    /// EndTurnCleanup clears it.
    /// </summary>
    public bool            turretHasFired;

    public TurretStats    myTurretStats;
    [HideInInspector]
    public OrderPackage    myTurretOrder; // This is the last order package sent to this turret

    // Mission Stats
    [HideInInspector]
    public int    shotsLeft;    // This could be more then one depending on turret
    [HideInInspector]
    public int    turnsUntilAvailable;

    /// <summary>
    /// Counts EndShot calls for the current volley; FireTurret resets it to zero before spawning
    /// shells, and EndShot resets it when it reaches the shell count.
    /// </summary>
    private int    shellEndCount;

    /// <summary>
    /// Forward distance from the turret pivot at which shells and the muzzle flash are placed;
    /// Start raises it to 30 for artillery.
    /// </summary>
    public float    barrelLength    = 15f;
    #endregion

    #region Setup Methods
    void Start()
    {
        this.turretHasFired        = false;

        // The component stats must actually be TurretStats, because every later method reads
        // turret values through this field.
        this.myTurretStats        = this.myComponentStats as TurretStats;

        // EndTurnCleanup restores this same value once the reload countdown reaches zero.
        this.shotsLeft            = (int)this.myTurretStats.turretShotsPerTurn;    // Number of shots this turret has until the stats are updated
        this.turnsUntilAvailable         = 0;

        if(this.myTurretStats.turretClass == TurretClassType.Artillery)
        {
            this.barrelLength        = 30f;
        }
    }
    #endregion

    #region aim manager Methods
    // AIM METHODS
    private void ReceiveAngle(OrderPackage order)    // This is set by swiping the ship element in the order canvas.
    {
        float        angle;

        // The clamped angle returned here, not the raw swipe angle, is what the HUD shows and what
        // gets stored on the order package.
        angle        = this.RotateTurret((float)order.angle);

        HUDManager.Instance.AngleChanged(angle);

        BattleManager.Instance.currentOrderPackage.angle = angle;
    }

    private float RotateTurret(float angle)
    {
        float        tempTurretLowArc    = 0f;
        float        tempTurretHighArc    = 0f;

        // The orientation's integer value is used as the centre heading, and the arc is split
        // evenly around it; a centre of 90 with a 120-degree arc gives 30 to 150.
        tempTurretLowArc    = (int)this.myTurretStats.turretOrientation - ((float)this.myTurretStats.turretFiringArc / 2);
        tempTurretHighArc    = (int)this.myTurretStats.turretOrientation + ((float)this.myTurretStats.turretFiringArc / 2);

        // Wrapping can leave low above high when the arc spans 0: a centre of 0 with a 90-degree
        // arc gives 315 and 45, which Mathf.Clamp cannot treat as one interval, so the Fore branch
        // below replaces one bound.
        if(tempTurretLowArc < 0)
        {
            tempTurretLowArc    += 360;
        }
        if(tempTurretHighArc > 360)
        {
            tempTurretHighArc    -= 360;
        }

        // Clamps the input angle to the specific turrets limitations
        if(this.myTurretStats.turretOrientation == TurretOrientationType.Fore)
        {
            // Fore case with bounds 315 and 45: angle 300 gets a high of 360 and clamps to 315,
            // while angle 20 gets a low of 0 and stays at 20.
            if(angle >= 180)
            {
                tempTurretHighArc = 360;
            }
            else
            {
                tempTurretLowArc = 0;
            }
        }
        else if(this.myTurretStats.turretOrientation == TurretOrientationType.Starboard)
        {
            // Angles of 270 and above are treated as 0, so a swipe just past north clamps to the
            // low bound instead of jumping to the high bound.
            if(angle >= 270)
            {
                angle = 0f;
            }
        }
        else if(this.myTurretStats.turretOrientation == TurretOrientationType.Port)
        {
            // Mirror of the starboard case: angles at or below 90 become 360, so they clamp to the
            // high bound.
            if(angle <= 90)
            {
                angle = 360f;
            }
        }
        else if(this.myTurretStats.turretOrientation == TurretOrientationType.Centerline)
        {
            // Centerline turrets pick the side arc centred on 270 or 90, depending on which half
            // the angle lies in; a 60-degree arc with angle 200 gives 240 to 300 and clamps to
            // 240.
            if(angle >= 180)
            {
                tempTurretLowArc = 270 - ((float)this.myTurretStats.turretFiringArc / 2);
                tempTurretHighArc = 270 + ((float)this.myTurretStats.turretFiringArc / 2);
            }
            else
            {
                tempTurretLowArc = 90 - ((float)this.myTurretStats.turretFiringArc / 2);
                tempTurretHighArc = 90 + ((float)this.myTurretStats.turretFiringArc / 2);
            }
        }

        angle = Mathf.Clamp(angle, tempTurretLowArc, tempTurretHighArc);

        // Rotation is local and only about the vertical axis, so the turret turns relative to its
        // ship.
        this.myTransform.localRotation = Quaternion.Euler(0f, angle, 0f);

        return angle;
    }
    #endregion

    #region target manager Methods
    /// <summary>
    /// Uses fixed centres per orientation (0 or 360, 270, 90, 180) with half the arc plus one
    /// degree of tolerance; a 90-degree arc gives 46, so Fore accepts 314 and above or 46 and
    /// below. Orientations that have no case return false.
    /// </summary>
    public bool  IsTargetWithinAngle(float angle)
    {
        float        tempangle;

        tempangle    = ((float)this.myTurretStats.turretFiringArc / 2) + 1;

        switch(this.myTurretStats.turretOrientation)
        {
            case TurretOrientationType.Fore:
                if(angle >= (360 - tempangle) ||
                    angle <= tempangle)
                {
                    return true;
                }
                break;
            case TurretOrientationType.Port:
                if(angle >= (270 - tempangle) &&
                    angle <= (270 + tempangle))
                {
                    return true;
                }
                break;
            case TurretOrientationType.Starboard:
                if(angle <= (90 + tempangle) &&
                    angle >= (90 - tempangle))
                {
                    return true;
                }
                break;
            case TurretOrientationType.Aft:
                if(angle >= (180 - tempangle) &&
                    angle <= (180 + tempangle))
                {
                    return true;
                }
                break;
            case TurretOrientationType.Centerline:
                if(angle >= 180)
                {
                    if(angle >= (270 - tempangle) &&
                        angle <= (270 + tempangle))
                    {
                        return true;
                    }
                }
                else
                {
                    if(angle <= (90 + tempangle) &&
                        angle >= (90 - tempangle))
                    {
                        return true;
                    }
                }
                break;
        }

        return false;
    }

    public bool  IsTargetWithinRange(float distance)
    {
        // Compares the raw distance with turretRange, without the distanceMultiplier that
        // ReceivePower applies for display.
        if(distance <= (float)this.myTurretStats.turretRange)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Passes when the line from the turret to the target hits nothing on the terrain or object
    /// layers, or when the first collider hit has the target or this turret's root as its root.
    /// </summary>
    public bool  IsTargetInLOS(Transform targetTransform)
    {
        int layerMask;
        RaycastHit hit;
        bool returnVal = false;

        layerMask = (1 << SingletonPersistent<Globals>.Instance.layerTerrain) + (1 << SingletonPersistent<Globals>.Instance.layerObject);

        if (Physics.Linecast(this.myTransform.position, targetTransform.position, out hit, layerMask))
        {
            // If the first object hit is one of the original two objects
            if(hit.collider.transform.root == targetTransform || hit.collider.transform.root == this.myTransform.root)
            {
                returnVal = true;
            }
            else
            {
                returnVal = false;
            }
        }
        else
        {
            returnVal = true;
        }
        return returnVal;
    }
    #endregion

    #region FIRE METHODS
    private void FireTurret(OrderPackage order)    // Starts the animations on the ship to fire the guns.
    {
        Transform    shellTransform;
        float        shellSpawnOffset = 2;
        bool        orderIsValid;
        float        distanceToTarget    = 0f;

        // A turret with no shots left this cycle, or a destroyed one, ignores the order entirely.
        if(this.turretHasFired || this.myTurretStats.componentStatus == ComponentStatus.Destroyed)
        {
            return;
        }

        // Resets the volley counter before any new shells are spawned, so EndShot counts only this
        // volley.
        this.shellEndCount = 0;

        orderIsValid        = false;

        // Make sure the order is valid
        if(BattleManager.Instance.currentSelectedTurret == this.gameObject)    // If the turret is the currentSelectedTurret (which is only true before it has been fired) then do the safety checks
        {
            // The selected turret derives distance from swipe power (0 to 1) times range, the same
            // unscaled distance the range check and the salvo branch use.
            distanceToTarget    = (float)order.power * this.myTurretStats.turretRange;
        }
        else    // Otherwise this is a moveOrder and should not do the safety checks as this has already been done at setFiringActions() 
        {
            // For a turret that is not the selected one, a salvo turret recomputes distance and
            // angle to the placeholder target and overwrites the order's power and angle; any
            // other turret returns without firing from here.
            if(this.myTurretStats.turretCanSalvo)    // If it is a salvo order get the distance.
            {
                distanceToTarget    = Vector3.Distance(BattleManager.Instance.placeholderTarget.position, this.myTransform.position);

                // Power is stored as a fraction of range; a distance of 50 with range 200 gives
                // 0.25.
                order.power            = distanceToTarget / (float)this.myTurretStats.turretRange;
                order.angle            = this.FindAngleToTarget(this.myTransform, BattleManager.Instance.placeholderTarget);
            }
            else    // Else this is a Torpedo or a Homing Missile and those are set in the FireOrder() at the BattleManager does not need to be set again
            {
                orderIsValid    = false;
                return;
            }
        }

        // Both checks must pass: distance within range, then angle within the widened arc.
        if(this.IsTargetWithinRange(distanceToTarget))
        {
            if(this.IsTargetWithinAngle(order.angle))
            {
                orderIsValid    = true;
            }
            else
            {
                orderIsValid    = false;
            }
        }
        else
        {
            orderIsValid        = false;
        }

        if(!orderIsValid)    // If this fire order is not valid then return so the turret cannot shoot.
        {
            return;
        }

        this.RotateTurret(order.angle);

        // With two shots per turn, the first fire leaves 1 and the second leaves 0, which sets the
        // reload countdown and blocks further fire.
        this.shotsLeft--;

        if(this.shotsLeft <= 0)
        {
            this.turnsUntilAvailable    = (int)this.myTurretStats.turretTurnsToReload;
            this.turretHasFired            = true;
        }

        // Kept so the shells, which receive this turret through the fire package, can reach the
        // order that launched them.
        this.myTurretOrder            = order;

        // Spawn shells for turret then start the shot
        for(int shellID = 0; shellID < this.myTurretStats.turretShellCount; ++shellID)
        {
            shellTransform    = SpawnUtility.Spawn(this.shellPrefab.transform, this.myTransform.position, Quaternion.identity);

            // Two shells are placed two units to either side; with three, shell 0 stays central
            // and shells 1 and 2 go to either side; any other count spawns all shells at the
            // centre.
            if(this.myTurretStats.turretShellCount == 2)
            {
                if(shellID == 0)
                {
                    shellTransform.Translate(new Vector3(shellSpawnOffset, 0, 0));
                }
                else if(shellID == 1)
                {
                    shellTransform.Translate(new Vector3(-shellSpawnOffset, 0, 0));
                }
            }
            else if(this.myTurretStats.turretShellCount == 3)
            {
                if(shellID == 1)
                {
                    shellTransform.Translate(new Vector3(shellSpawnOffset, 0, 0));
                }
                else if(shellID == 2)
                {
                    shellTransform.Translate(new Vector3(-shellSpawnOffset, 0, 0));
                }
            }

            float artilleryOffset = 0;

            if(this.myTurretStats.turretClass == TurretClassType.Artillery)
            {
                artilleryOffset = 10f;
            }
    
    
            // Copying the turret's rotation first makes the Translate below move along the
            // barrel's own axes: up by 10 for artillery, and forward by the barrel length.
            shellTransform.rotation = this.myTransform.rotation;
            shellTransform.Translate(new Vector3(0, artilleryOffset, this.barrelLength));
    
            ShellFirePackage shellPackage = new ShellFirePackage();
            shellPackage.firingTurretManager    = this;
            shellPackage.shellID                = shellID;
                
            // The package carries this turret and the shell's index to the shell's FireShell
            // handler.
            shellTransform.SendMessage("FireShell", shellPackage);

            // Flags BattleManager to wait for the shot animation; it is set once per spawned
            // shell.
            BattleManager.Instance.waitingForAnimationToComplete = true;
        }

        if(this.muzzleFlashPrefab != null)
        {
            Transform muzzleFlash = SpawnUtility.Spawn(muzzleFlashPrefab.transform, myTransform.position, myTransform.rotation);
            muzzleFlash.Translate(new Vector3(0, 0, this.barrelLength));            
        }

        CameraControlManager.Instance.ToggleCameraInteraction(false);
    }

    #region power swipe methods
    /// <summary>
    /// Clamps the stored power to 0..1 in place, then scales it by range and the global distance
    /// multiplier for the HUD; range 200, power 0.5 and multiplier 2 give 200.
    /// </summary>
    private void ReceivePower()
    {
        float powerDistance;

        BattleManager.Instance.currentOrderPackage.power = Mathf.Clamp((float)BattleManager.Instance.currentOrderPackage.power, 0f, 1f);

        powerDistance = this.myTurretStats.turretRange * BattleManager.Instance.currentOrderPackage.power * SingletonPersistent<Globals>.Instance.distanceMultiplier;

        BattleManager.Instance.currentOrderPackage.powerDistance = powerDistance;
        HUDManager.Instance.PowerChanged(powerDistance);
    }

    /// <summary>
    /// Inverse of ReceivePower: clamps the distance to 0..range and derives power from it with no
    /// multiplier, so 250 with range 200 becomes 200 and power 1.
    /// </summary>
    private void ReceivePowerDistance()
    {
        float powerDistance;

        powerDistance = Mathf.Clamp((float)BattleManager.Instance.currentOrderPackage.powerDistance, 0f, (float)this.myTurretStats.turretRange);

        BattleManager.Instance.currentOrderPackage.power = powerDistance / this.myTurretStats.turretRange;
        HUDManager.Instance.PowerChanged(powerDistance);
        HUDManager.Instance.UpdatePowerBarSlider(BattleManager.Instance.currentOrderPackage.power);
    }
    #endregion

    private float FindAngleToTarget(Transform source, Transform target)
    {
        Vector3 relativePos;
        float angle;

        relativePos = source.TransformPoint(target.position);

        angle = Mathf.Atan2(relativePos.x, relativePos.z) * Mathf.Rad2Deg;

        // Yaw toward the target minus the ship root's local yaw gives the angle relative to the
        // ship's heading; this value replaces the Atan2 result above.
        angle = Quaternion.LookRotation(target.position - source.position, source.up).eulerAngles.y - source.root.localEulerAngles.y;

        // The difference lies between -360 and 360, and negatives are wrapped; 30 minus 90 gives
        // -60, which becomes 300.
        if (angle < 0)
        {
            angle = 360 + angle;
        }

        return angle;
    }
    #endregion

    #region End Shot Methods
    /// <summary>
    /// Counts only while this turret is still the selected one; once the count reaches the shell
    /// count, the selection is cleared, so any further calls for this volley do nothing.
    /// </summary>
    public void EndShot()
    {
        if(this.gameObject == BattleManager.Instance.currentSelectedTurret)
        {
            this.shellEndCount++;
            if(this.shellEndCount >= this.myTurretStats.turretShellCount)
            {
                this.shellEndCount = 0;
                BattleManager.Instance.ClearSelectedTurret();
                StartCoroutine(this.ReturnCamera());
            }
        }
    }

    /// <summary>
    /// Waits one second, then moves the camera back to the current turn object, adding a 3-second
    /// delay and clearing the flag when the last target was destroyed.
    /// </summary>
    private IEnumerator ReturnCamera()
    {
        yield return new WaitForSeconds(1f);

        float delay = 0f;

        if(BattleManager.Instance.lastTargetDestroyed)
        {
            BattleManager.Instance.lastTargetDestroyed = false;
            delay = 3f;
        }

        CameraControlManager.Instance.MoveToObject(BattleManager.Instance.currentTurnObject.transform.position, delay, BattleManager.Instance.currentTurnObject, "EndShot");
    }
    #endregion

    public override void EndTurnCleanup(bool endTurn)
    {
        // Decrements on every call, even for a turret that never fired; from 0 it drops to -1 and
        // is reset to 0 below.
        this.turnsUntilAvailable--;

        // With a reload of 2, the first cleanup leaves 1 and keeps the turret locked, and the
        // second reaches 0 and re-arms it with a full shot count.
        if(this.turnsUntilAvailable <= 0)
        {
            this.turnsUntilAvailable    = 0;
            this.turretHasFired            = false;
            this.shotsLeft                = (int)this.myTurretStats.turretShotsPerTurn;
        }
    }
}
