/*
 * Damages the ship whose turn it is while it moves through a minefield trigger. Entering records
 * its position, and each stretch of travel past a set spacing rolls a chance of an explosion near
 * it plus damage.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MinefieldManager : MonoBehaviour {
	public GameObject explosionPrefab;			// Explosion model

	private Transform myTransform;				// Cached transform
	/// <summary>
	/// Compared against squared distances, so a ship must travel about 34.6 units between rolls.
	/// </summary>
	private float sqrDistanceBetweenMines = 1200f;
	private Vector3 lastExplosionPosition = Vector3.zero;	// Last explosion position
	
	private void Start() {
		// Set transform
		myTransform = transform;
	}
	
	private void OnTriggerEnter(Collider other) {		
		// Check for trigger tag of "Ship"
		if(other.CompareTag ("Ship") && BattleManager.Instance.currentTurnObject != null) {
			if(other.transform.root.gameObject == BattleManager.Instance.currentTurnObject) {
				// The entry point is the start, so the first roll needs a full spacing of travel
				// inside the field.
				lastExplosionPosition = other.transform.position;
			}
		}
	}
	
	private void OnTriggerStay(Collider other) {
		// Check for trigger tag of "Ship"
		if(other.CompareTag ("Ship") && BattleManager.Instance.currentTurnObject != null) {
			if(other.transform.root.gameObject == BattleManager.Instance.currentTurnObject) {
				float dist = (other.transform.position - lastExplosionPosition).sqrMagnitude;
				if(dist >= sqrDistanceBetweenMines) {
					// Update last explosion position
					lastExplosionPosition = other.transform.position;
					
					// Mine field damage pseudorandom variance
					ObscuredInt randomFactor = UnityEngine.Random.Range(-5, 5);
					
					// Integer Range excludes its upper bound, so the factor runs from -5 to 4 and
					// only 0 to 4 (half the values) explode. The offset reaches 20 units in x and
					// z and 8 down. A miss still reset the start point above.
					if(randomFactor > -1) {
						// Damage statistics
						Transform explosion = SpawnUtility.Spawn(explosionPrefab.transform, new Vector3(lastExplosionPosition.x + (int)randomFactor * 5, lastExplosionPosition.y - (int)randomFactor * 2, lastExplosionPosition.z + (int)randomFactor * 5), Quaternion.identity);
						
						DamagePackage tmpPackage = new DamagePackage();
						// The damage varies from -5 to +4 around the global minefield value.
						tmpPackage.damageAmount = SingletonPersistent<Globals>.Instance.minefieldDamage + UnityEngine.Random.Range(-5, 5);
						tmpPackage.damagePosition = explosion.position;
						tmpPackage.damageObject = other.transform.root.gameObject;
						tmpPackage.damagedBasicType = BasicType.Objects;
						tmpPackage.allowDamageMessage = true;
						tmpPackage.allowDamageSmoke = true;
						
						// Send damage
						BattleManager.Instance.SendDamage(tmpPackage);
					}
				}
			}
		}
	}
}
