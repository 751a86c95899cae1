/*
 * Gives a ground unit its selection and order handling: selecting it offers the Fire mode only
 * when the rules allow, orders are routed to fire or launch-flight processing, and destruction
 * leaves a wreck behind before the object is removed.
 */
using UnityEngine;

public class GroundForceManager : ObjectManager {
	public GameObject destroyedVersion;
	
	protected override void Start () {
		base.Start();
	}
	
	protected override void Update () {
		base.Update();
	}
	
	public override void ObjectSelected (bool isSelected) {
		mySelectionPackage.availableModes.Clear();
		
		if(BattleManager.Instance.currentOrderPackage.orderMode != ObjectModeType.Powerup) {
			if(myObjectStatus == ObjectStatusType.Active) {
				if(!SingletonPersistent<Globals>.Instance.oneShipPerTurn || (SingletonPersistent<Globals>.Instance.oneShipPerTurn && BattleManager.Instance.currentTurnObject == gameObject)) {
					// By operator precedence this is true when the unit has no turrets, or has
					// turrets and not all of them have fired.
					if(!objectHasFiredAllTurrets && myTurrets.Length > 0 || myTurrets.Length == 0) {
						mySelectionPackage.availableModes.Add(ObjectModeType.Fire);
					}
				}
			}
		}
		
		base.ObjectSelected (isSelected);
	}
	
	public override void ReceiveOrder(OrderPackage order) {
		// Orders in any other mode are ignored.
		if(order.orderMode == ObjectModeType.Fire) {
			ProcessFireOrder(order);
		}
		else if(order.orderMode == ObjectModeType.LaunchFlight) {
			ProcessLaunchFlightOrder (order);
		}
	}
	
	public override void CustomDestroyedBehavior () {
		// Add destroyed version if it exists
		if(destroyedVersion != null) {
			Instantiate(destroyedVersion, myTransform.position, myTransform.rotation);
		}
		
		// Remove object from main list
		RemoveObject();
	}
}
